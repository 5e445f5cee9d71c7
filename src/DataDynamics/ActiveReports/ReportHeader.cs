using System.ComponentModel;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// The ReportHeader class is used to print a title or header information upon the opening of the report.
	/// </summary>
	public class ReportHeader : Section
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportHeader" /> class.
		/// </summary>
		public ReportHeader()
		{
			// The section type is fixed at construction and never changes afterwards; a new
			// section is 0.25 tall before any designer or code resizes it.
			this.sectionType = SectionType.ReportHeader;
			this.Height = 0.25f;
		}

		/// <summary>
		/// Gets or sets the control's new page setting.
		/// </summary>
		/// <value>One of the <see cref="NewPage" /> values. The default is <see cref="NewPage.None" />.</value>
		[Category("Data"), DefaultValue(NewPage.None)]
		public NewPage NewPage
		{
			get
			{
				return this.newPage;
			}
			set
			{
				this.newPage = value;
			}
		}
	}
}
