namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// The PageHeader class is used to print column headers and other auxiliary information at the top of every page.
	/// </summary>
	public class PageHeader : Section
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PageHeader" /> class.
		/// </summary>
		public PageHeader()
		{
			// A page header has only a type and a starting height of 0.25; it adds none of the
			// page, column or keep-together settings the other bands have.
			this.sectionType = SectionType.PageHeader;
			this.Height = 0.25f;
		}
	}
}
