using System.ComponentModel;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// The ReportFooter class is used to print specified information at the end of a report.
	/// </summary>
	public class ReportFooter : Section
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ReportFooter" /> class.
		/// </summary>
		public ReportFooter()
		{
			// The section type is fixed here so the base class treats this section as a report
			// footer; it starts 0.25 tall like the other bands.
			this.sectionType = SectionType.ReportFooter;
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

		/// <summary>
		/// Gets or sets whether the footer always prints at the bottom of the page instead of following the detail section.
		/// </summary>
		/// <value>
		/// <b>True</b> if the report footer is set to always print at the bottom of the page;
		/// <b>False</b> if the report footer is set to follow the detail section.
		/// The default is <b>False</b>.
		/// </value>
		[Category("Behavior"), DefaultValue(false)]
		public bool PrintAtBottom
		{
			get
			{
				// The footer only stores this flag; it has no effect on its own until layout reads
				// it.
				return printAtBottom;
			}
			set
			{
				printAtBottom = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to allow the section to be split between pages.
		/// </summary>
		/// <value><b>true</b> if the report footer is not allowed to be split between pages; otherwise, <b>false</b>.</value>
		[Category("Behavior"), DefaultValue(false)]
		public bool KeepTogether
		{
			get
			{
				// This setting reads and writes the keepTogether field inherited from the base, so
				// it is shared with any base logic that reads that field.
				return base.keepTogether;
			}
			set
			{
				base.keepTogether = value;
			}
		}
	}
}
