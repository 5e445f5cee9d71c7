namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// The kind of a report section.
	/// </summary>
	public enum SectionType
	{
		ReportHeader,
		ReportFooter,
		PageHeader,
		PageFooter,
		GroupHeader,
		GroupFooter,
		Detail
	}
}
