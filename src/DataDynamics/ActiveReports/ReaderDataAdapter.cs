/*
 * A data adapter for loading only. FillFromReader exposes the protected base Fill, which loads a
 * DataTable from an IDataReader and returns the number of rows added. The row-update event
 * factories return null, and their handlers do nothing.
 */
using System.Data;
using System.Data.Common;

namespace DataDynamics.ActiveReports
{
	#region internal classes

	internal class ReaderDataAdapter : DbDataAdapter
	{
		public int FillFromReader(System.Data.DataTable dataTable, IDataReader dataReader)
		{
			return base.Fill(dataTable, dataReader);
		}

		protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, 
			IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			return null;
		}

		protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, 
			IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
		{
			return null;
		}

		protected override void OnRowUpdated(RowUpdatedEventArgs value)
		{
		}

		protected override void OnRowUpdating(RowUpdatingEventArgs value)
		{
		}
	}

	#endregion
}
