using System;
using System.Collections;
using System.Globalization;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// The fields of a report: bound fields of the current record, unbound and calculated fields.
	/// Positions never change once a field is added, so callers may keep an index. Names are
	/// matched without regard to case.
	/// </summary>
	public class FieldCollection : CollectionBase
	{
		private DataLayer dataLayer;

		public FieldCollection()
		{
		}

		internal FieldCollection(DataLayer dataLayer)
		{
			this.dataLayer = dataLayer;
		}

		public Field this[int index]
		{
			get { return (Field)List[index]; }
		}

		/// <summary>
		/// The field with this name, or null when there is none.
		/// </summary>
		public Field this[string name]
		{
			get
			{
				int index = IndexOf(name);
				return index < 0 ? null : this[index];
			}
		}

		public int Add(Field field)
		{
			field.owner = this;
			return List.Add(field);
		}

		/// <summary>
		/// Adds an unbound field, whose value is set by code.
		/// </summary>
		public int Add(string name)
		{
			return Add(name, false);
		}

		/// <summary>
		/// Adds a field bound by name to the data layer (its column index is set when the data is
		/// opened), or an unbound one.
		/// </summary>
		internal int Add(string name, bool bound)
		{
			Field field = bound ? new Field(dataLayer, name) : new Field();
			field.fieldName = name;
			return Add(field);
		}

		public int IndexOf(string name)
		{
			for (int i = 0; i < Count; i++)
				if (string.Compare(this[i].Name, name, true, CultureInfo.InvariantCulture) == 0)
					return i;
			return -1;
		}

		internal int cyn(string name)
		{
			return IndexOf(name);
		}

		public bool Contains(string name)
		{
			return IndexOf(name) != -1;
		}

		/// <summary>
		/// Called when the data layer moves to another record: column values are read again on
		/// next use, fields bound by name lose their value, unbound fields keep theirs.
		/// </summary>
		internal void IncrementIndex()
		{
			foreach (Field field in List)
			{
				if (field.fieldIndex >= 0)
					field.isValueLoaded = false;
				else if (field.fieldIndex == -1)
					field.Value = null;
			}
		}
	}
}
