namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// The PageFooter class is used to print information at the bottom of every page. 
	/// </summary>
	public class PageFooter : Section
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PageFooter" /> class.
		/// </summary>
		public PageFooter()
		{
			// A page footer has only a type and a starting height of 0.25; it adds no settings of
			// its own.
			this.sectionType = SectionType.PageFooter;
			this.Height = 0.25f;
		}
	}
}
