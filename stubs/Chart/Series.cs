// Stand-in for the outside chart engine: series and their data points, bound from a data source.
// Only the members ChartControl calls.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;

namespace DataDynamics.ActiveReports.Chart
{
	/// <summary>
	/// Called when a value member of a series changes.
	/// </summary>
	public delegate void XYValueChangedEventHandler( object sender, XYVAlueChangedEventArgs e );

	/// <summary>
	/// The name of the changed value member with its old and new value.
	/// </summary>
	public class XYVAlueChangedEventArgs : EventArgs
	{
		public string PropertyName { get; }
		public string OldValue { get; }
		public string NewValue { get; }

		public XYVAlueChangedEventArgs( string propertyName, string oldValue, string newValue )
		{
			PropertyName = propertyName;
			OldValue = oldValue;
			NewValue = newValue;
		}
	}

	/// <summary>
	/// One point of a series: an X value (a category label) and its Y values.
	/// </summary>
	public class DataPoint
	{
		public object XValue { get; set; }
		public double[] YValues { get; set; }
	}

	/// <summary>
	/// The points of a series.
	/// </summary>
	public class DataPointCollection : CollectionBase
	{
		public DataPoint this[int index]
		{
			get { return (DataPoint)List[index]; }
		}

		public int Add( object x, params double[] y )
		{
			return List.Add( new DataPoint { XValue = x, YValues = y } );
		}

		/// <summary>
		/// Adds one point per row of the sources: X from the xField column (1, 2, ... when it is
		/// empty), Y from each column of the comma list yFields (0 for a null value).
		/// </summary>
		public void DataBindXY( object xSource, string xField, object ySource, string yFields )
		{
			ArrayList xRows = Rows( xSource );
			ArrayList yRows = Rows( ySource );
			string[] names = ( yFields == null ? "" : yFields ).Split( ',' );
			for ( int i = 0; i < yRows.Count; i++ )
			{
				object x = i < xRows.Count ? Value( xRows[i], xField ) : null;
				double[] y = new double[names.Length];
				for ( int j = 0; j < names.Length; j++ )
				{
					object v = Value( yRows[i], names[j].Trim() );
					y[j] = v == null ? 0 : Convert.ToDouble( v, CultureInfo.InvariantCulture );
				}
				Add( x == null ? (object)( i + 1 ) : x, y );
			}
		}

		private static ArrayList Rows( object source )
		{
			if ( source is DataSet )
			{
				source = ( (DataSet)source ).Tables[0];
			}
			if ( source is DataTable )
			{
				source = ( (DataTable)source ).Rows;
			}
			ArrayList rows = new ArrayList();
			if ( source is IEnumerable )
			{
				foreach ( object row in (IEnumerable)source )
				{
					rows.Add( row );
				}
			}
			return rows;
		}

		private static object Value( object row, string field )
		{
			if ( string.IsNullOrEmpty( field ) )
			{
				return null;
			}
			object v;
			if ( row is DataRow )
			{
				v = ( (DataRow)row )[field];
			}
			else
			{
				PropertyDescriptor pd = TypeDescriptor.GetProperties( row )[field];
				v = pd == null ? null : pd.GetValue( row );
			}
			return v is DBNull ? null : v;
		}
	}

	/// <summary>
	/// A series of points bound to the columns named by ValueMemberX and ValueMembersY.
	/// </summary>
	public class Series
	{
		private string _valueMemberX;
		private string _valueMembersY;
		internal SeriesCollection owner;

		public string Name { get; set; } = "";
		public DataPointCollection Points { get; } = new DataPointCollection();

		/// <summary>
		/// The column the X values come from.
		/// </summary>
		public string ValueMemberX
		{
			get { return _valueMemberX; }
			set
			{
				string old = _valueMemberX;
				_valueMemberX = value;
				OnValueMemberChanged( "ValueMemberX", old, value );
			}
		}

		/// <summary>
		/// The columns the Y values come from, as a comma list.
		/// </summary>
		public string ValueMembersY
		{
			get { return _valueMembersY; }
			set
			{
				string old = _valueMembersY;
				_valueMembersY = value;
				OnValueMemberChanged( "ValueMembersY", old, value );
			}
		}

		private void OnValueMemberChanged( string name, string oldValue, string newValue )
		{
			if ( owner != null && owner.SeriesCollectionChangedHandler != null )
			{
				owner.SeriesCollectionChangedHandler( this, new XYVAlueChangedEventArgs( name, oldValue, newValue ) );
			}
		}
	}

	/// <summary>
	/// The series of a chart.
	/// </summary>
	public class SeriesCollection : CollectionBase
	{
		/// <summary>
		/// Called when a value member of one of the series changes.
		/// </summary>
		public XYValueChangedEventHandler SeriesCollectionChangedHandler;

		public Series this[int index]
		{
			get { return (Series)List[index]; }
		}

		public int Add( Series series )
		{
			return List.Add( series );
		}

		protected override void OnInsertComplete( int index, object value )
		{
			( (Series)value ).owner = this;
		}
	}
}
