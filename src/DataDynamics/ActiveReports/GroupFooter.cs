using System.ComponentModel;

namespace DataDynamics.ActiveReports
{
	/// <summary>
    /// The GroupFooter class is used to print special information (such as group summaries) at the end of a group.
	/// </summary>
	public class GroupFooter : Section
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GroupFooter" /> class.
		/// </summary>
		public GroupFooter()
		{
			// This writes the height field directly instead of going through Height, the same as
			// GroupHeader, so the property setter does not run here.
			this.sectionType = SectionType.GroupFooter;
			height = 0.25f;
		}

		/// <summary>
		/// Gets or sets the control's new page setting.
		/// </summary>
		/// <value>One of the <see cref="NewPage" /> values. The default is <see cref="NewPage.None" />.</value>
		[Category("Behavior"), DefaultValue(NewPage.None)]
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
		/// Gets or sets the section's new column setting.
		/// <see cref="NewColumn" />
		/// </summary>
		[Category("Behavior"), DefaultValue(NewColumn.None)]
		public NewColumn NewColumn
		{
			get
			{
				return this.newColumn;
			}
			set
			{
				this.newColumn = value;
			}
		}
		/// <summary>
		/// Gets or sets whether the footer always prints at the bottom of the page instead of following the detail section.
		/// </summary>
		/// <value>
		/// <b>True</b> if the group footer  is set to always print at the bottom of the page;
		/// <b>False</b> if the group footer  is set to follow the detail section.
		/// The default is <b>False</b>.
		/// </value>
		[Category("Behavior"), DefaultValue(false)]
		public bool PrintAtBottom
		{
			get
			{
				// This is stored in the same inherited printAtBottom field that ReportFooter uses.
				return printAtBottom;
			}
			set
			{
				printAtBottom = value;
			}
		}
		/// <summary>
		/// Gets or sets whether the subsequent child groups will be layouted side by side
		/// </summary>
		/// <value>
		/// <b>True</b> if all the subsequent child groups should be layouted side by side;
		/// otherwise, <b>False</b>.
		/// </value>
		[DefaultValue(true), Category("Behavior")]
		public bool ColumnLayout
		{
			// The attribute declares true, but this class never initializes the field, so the real
			// starting value comes from the base class.
			get
			{
				return this.columnLayoutEnabled;
			}
			set
			{
				this.columnLayoutEnabled = value;
			}
		}
		/// <summary>
		/// Gets or sets whether the section wants to be kept on the same page than the next detail.
		/// </summary>
		/// <value>
		/// <b>True</b> if the group footer wants to be kept on the same page than the next detail;
		/// otherwise, <b>False</b>.
		/// </value>
		[Category("Behavior"), DefaultValue(false)]
		public bool KeepTogether
		{
			get
			{
				return this.keepTogether;
			}
			set
			{
				this.keepTogether = value;
			}
		}
	}
}
