using DataDynamics.ActiveReports;

namespace TableRendering
{
	/// <summary>
	/// Field replacement from a data record.
	/// </summary>
	internal partial class TextDocument
	{
		/// <summary>
		/// Replaces each "[name]" of the collection's fields with the field's value.
		/// </summary>
		internal void ReplaceFields(FieldCollection fields)
		{
			for (int i = 0; i < fields.Count; i++)
				FindReplace(fields[i].Name, fields[i].Value == null ? "" : fields[i].Value.ToString());
		}
	}
}
