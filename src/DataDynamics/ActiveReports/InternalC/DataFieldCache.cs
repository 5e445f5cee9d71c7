/*
 * Caches the current values of the report fields that a section's controls are bound to.
 * CollectDataFields must run first: it builds the entry list and the name lookup from the
 * section's controls, skipping any DataField that is empty or begins with "=". LoadFieldValues
 * then copies each field's value from the report, and GetValue reads a cached value by name.
 */
namespace DataDynamics.ActiveReports.InternalC
{
	// Represents a mapping between field names and values for those fields
	internal class DataFieldCache
	{
		#region Variables
		private System.Collections.ArrayList fields; // The collection of fields
		private System.Collections.Hashtable fieldLookup; // The fields keyed by field name
		#endregion

		#region Constructor

		public DataFieldCache()
		{
			fields = null;
		}
		#endregion
		public void CollectDataFields(Section section)
		{
			ControlCollection controls = section.Controls;
			ARControl control;
			int count = controls.Count;
			fields = new System.Collections.ArrayList();
			fieldLookup = new System.Collections.Hashtable();
			for (int index = 0; index < count; index++)
			{
				control = controls[index];
				if (control.DataField != null && control.DataField.Length != 0 && !control.DataField.StartsWith("="))
				{
					DataFieldCache.FieldEntry entry = new DataFieldCache.FieldEntry(control.DataField);
					// If two controls share a DataField, the lookup keeps only the later entry
					// while both stay in the list; both get the same value on load.
					fieldLookup[control.DataField] = entry;
					fields.Add(entry);
				}
			}
		}
		public void LoadFieldValues(ActiveReport3 report)
		{
			// Before CollectDataFields has run, fields is null and nothing is loaded.
			int count = (fields == null ? 0 : fields.Count);
			if (count == 0) return;
			FieldCollection reportFields = report.AllFields();
			for (int index = 0; index < count; index++)
			{
				DataFieldCache.FieldEntry entry = (DataFieldCache.FieldEntry)fields[index];
				try
				{
					Field field = reportFields[entry.FieldName];
					if (field == null)
						entry.Value = null;
					else
						entry.Value = field.Value;
				}
				catch
				{
					// A field that is missing or fails to read caches null, the same as a null
					// value.
					entry.Value = null;
				}
			}
		}
		public object GetValue(string FieldName)
		{
			DataFieldCache.FieldEntry entry = (DataFieldCache.FieldEntry)fieldLookup[FieldName];
			// Names that no control is bound to also return null.
			if (entry == null) return null;
			else return entry.Value;
		}

		private class FieldEntry
		{
			public string FieldName = null;

			public object Value = null;

			public FieldEntry(string FieldName)
			{
				this.FieldName = FieldName;
			}
		}
	}
}
