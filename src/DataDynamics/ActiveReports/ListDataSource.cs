/*
 * Exposes an in-memory list through the IDataReader interface, so code that reads data readers can
 * walk plain objects. Read moves a position over the list, and Current turns that position into
 * the item or null. Every value call reads a property of Current through the descriptors fixed in
 * the constructor. GetValue(int) maps null to DBNull, and the typed getters cast its result.
 * GetValue(string, int) instead walks a dotted path on the item's runtime type. Close only sets a
 * flag, and Rewind clears it and moves back before the first item so the list can be read again.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Reads an IList as a forward-only data reader: each item is a record and its properties
	/// are the fields. The properties come from ITypedList when the list has it, else from the
	/// first item, else from the list's element type.
	/// </summary>
	internal class ListDataSource : IDataReader
	{
		private IList list;
		private PropertyDescriptorCollection properties;
		/// <summary>
		/// -1 is before the first record, so Read must be called before any value is read; after
		/// the end it equals list.Count.
		/// </summary>
		private int position = -1;
		private bool closed;

		public ListDataSource(IList list)
		{
			this.list = list;
			ITypedList typedList = list as ITypedList;
			if (typedList != null)
				properties = typedList.GetItemProperties(null);
			else if (list.Count > 0 && list[0] != null)
				properties = TypeDescriptor.GetProperties(list[0]);
			else
			{
				Type listType = list.GetType();
				// For an empty, untyped list, the item type comes from the array element type or
				// from the return type of the int indexer, so a list of orders still reports the
				// order's fields.
				Type itemType = listType.IsArray ? listType.GetElementType() : listType.GetProperty("Item", new Type[] { typeof(int) }).PropertyType;
				properties = TypeDescriptor.GetProperties(itemType);
			}
		}

		public IList List
		{
			get { return list; }
		}

		private object Current
		{
			// Outside the list, before the first Read or past the end, this is null, so values
			// read as null or DBNull.
			get { return position >= 0 && position < list.Count ? list[position] : null; }
		}

		/// <summary>
		/// Walks a dotted property path such as "Customer.Name" from the current item; null when
		/// a step is missing. The cookie is not used.
		/// </summary>
		public object GetValue(string fieldName, int cookie)
		{
			object value = Current;
			foreach (string part in fieldName.Split('.'))
			{
				if (value == null)
					return null;
				// Each step is looked up, ignoring case, on the runtime type of the value reached
				// so far, so subclasses expose their own properties.
				PropertyDescriptor property = TypeDescriptor.GetProperties(value).Find(part, true);
				if (property == null)
					return null;
				value = property.GetValue(value);
			}
			return value;
		}

		internal void Rewind()
		{
			position = -1;
			closed = false;
		}

		public bool Read()
		{
			// The position stops at list.Count. For two items, calls return true, true, false, and
			// further calls stay false.
			if (position < list.Count)
				position++;
			return position < list.Count;
		}

		public int FieldCount
		{
			get { return properties.Count; }
		}

		public object GetValue(int i)
		{
			// Null becomes DBNull, which is the value IsDBNull tests for.
			object value = Current == null ? null : properties[i].GetValue(Current);
			return value ?? DBNull.Value;
		}

		public DataTable GetSchemaTable()
		{
			DataTable schema = new DataTable("SchemaTable");
			schema.Columns.Add("ColumnName", typeof(string));
			for (int i = 0; i < properties.Count; i++)
				schema.Rows.Add(properties[i].Name);
			return schema;
		}

		public string GetName(int i)
		{
			return properties[i].Name;
		}

		public int GetOrdinal(string name)
		{
			PropertyDescriptor property = properties.Find(name, true);
			// The name is matched ignoring case, and -1 means no such field.
			return property == null ? -1 : properties.IndexOf(property);
		}

		public Type GetFieldType(int i)
		{
			return properties[i].PropertyType;
		}

		public int GetValues(object[] values)
		{
			// Only the smaller count is copied. With five slots and three fields, three are filled
			// and 3 is returned.
			int n = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < n; i++)
				values[i] = GetValue(i);
			return n;
		}

		public void Close()
		{
			closed = true;
		}

		public void Dispose()
		{
			Close();
		}

		public bool IsClosed { get { return closed; } }
		public int Depth { get { return 0; } }
		public int RecordsAffected { get { return -1; } }
		public bool NextResult() { return false; }
		public object this[int i] { get { return GetValue(i); } }
		public object this[string name] { get { return GetValue(GetOrdinal(name)); } }
		public bool IsDBNull(int i) { return GetValue(i) == DBNull.Value; }
		public string GetDataTypeName(int i) { return GetFieldType(i).Name; }
		/// <summary>
		/// These getters cast the boxed value directly, so DBNull or another type throws
		/// InvalidCastException.
		/// </summary>
		public bool GetBoolean(int i) { return (bool)GetValue(i); }
		public byte GetByte(int i) { return (byte)GetValue(i); }
		public char GetChar(int i) { return (char)GetValue(i); }
		public DateTime GetDateTime(int i) { return (DateTime)GetValue(i); }
		public decimal GetDecimal(int i) { return (decimal)GetValue(i); }
		public double GetDouble(int i) { return (double)GetValue(i); }
		public float GetFloat(int i) { return (float)GetValue(i); }
		public Guid GetGuid(int i) { return (Guid)GetValue(i); }
		public short GetInt16(int i) { return (short)GetValue(i); }
		public int GetInt32(int i) { return (int)GetValue(i); }
		public long GetInt64(int i) { return (long)GetValue(i); }
		public string GetString(int i) { return (string)GetValue(i); }
		public IDataReader GetData(int i) { throw new NotSupportedException(); }
		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }
		public long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }
	}
}
