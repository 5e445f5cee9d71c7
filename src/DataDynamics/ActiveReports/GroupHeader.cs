using System;
using System.ComponentModel;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// The GroupHeader class is used to print special information at the beginning of a group.
	/// </summary>
	public class GroupHeader : Section
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GroupHeader" /> class.
		/// </summary>
		public GroupHeader()
		{
			// This writes the height field directly rather than going through the Height property,
			// so none of the property setter's work runs while the header is being built.
			this.sectionType = SectionType.GroupHeader;
			height = 0.25f;
		}

		/// <summary>
		/// Gets or sets the control's new page setting.
		/// </summary>
		/// <value>One of the <see cref="NewPage" /> values. The default is <see cref="NewPage.None" />.</value>
		[DefaultValue(NewPage.None), Category("Data")]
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
		/// Gets or sets the report's new keep together style for grouping.
		/// </summary>
		/// <value>One of the <see cref="GroupKeepTogether" /> values. The default is <see cref="GroupKeepTogether.None" />.</value>
		[Category("Behavior"), DefaultValueAttribute(typeof(GroupKeepTogether), "None")]
		public GroupKeepTogether GroupKeepTogether
		{
			get
			{
				return this.groupKeepTogether;
			}
			set
			{
				this.groupKeepTogether = value;
			}
		}
		/// <summary>
		/// Gets or sets whether to keep all groups on the same page.
		/// </summary>
		/// <value>
		/// <b>True</b> if all the groups should be kept on the same page;
		/// otherwise, <b>False</b>. The default is <b>False</b>.
		/// </value>
		[DefaultValue(false), Category("Behavior")]
		public bool ColumnGroupKeepTogether
		{
			get
			{
				return this.colKeepTogether;
			}
			set
			{
				this.colKeepTogether = value;
			}
		}
		/// <summary>
		/// Gets or sets the section's new column setting.
		/// </summary>
		/// <value>One of the <see cref="NewColumn" /> values. The default is <see cref="NewColumn.None" />.</value>
		[Category("Data"), DefaultValue(NewColumn.None)]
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
		/// Gets or sets whether the section should repeat.
		/// </summary>
		/// <value>Returns a value from <see cref="RepeatStyle" /> enumeration. The default is <b>None</b>.</value>
		[Category("Behavior"), DefaultValueAttribute(typeof(RepeatStyle), "None")]
		public RepeatStyle RepeatStyle
		{
			get
			{
				return this.repeatStyle;
			}
			set
			{
				this.repeatStyle = value;
			}
		}
		/// <summary>
		/// Gets whether the header is repeating.
		/// </summary>
		[Browsable(false)]
		public bool IsRepeating
		{
			get
			{
				// IsRepeating returns keepLayout, not repeatStyle, so setting RepeatStyle does not
				// by itself change this value.
				return this.keepLayout;
			}
		}
		/// <summary>
		/// Gets or sets the data source's group field.
		/// </summary>
		/// <value>The default is a <see langword="null" /> reference (Nothing in Visual Basic).</value>
		[Category("Data"), DefaultValue(null)]
		[TypeConverter("DataDynamics.ActiveReports.Design.ReportFieldNameConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
		public string DataField
		{
			get
			{
				return this.dataField;
			}
			// Any string is stored as given, including null or empty; a null group field is the
			// declared default.
			set
			{
				this.dataField = value;
			}
		}
		/// <summary>
		/// Gets or sets whether the next sibling detail will be layed out side by side with
		/// the group.
		/// </summary>
		[DefaultValue(false), Category("Behavior")]
		public bool UnderlayNext
		{
			get
			{
				return this.underlayNext;
			}
			set
			{
				this.underlayNext = value;
			}
		}
		/// <summary>
		/// Gets or sets whether the subsequent child groups will be layouted side by side
		/// </summary>
		/// <value>
		/// <b>True</b> if all the subsequent child groups should be layouted side by side;
		/// otherwise, <b>False</b>.
		/// </value>
		[Category("Behavior"), DefaultValue(true)]
		public bool ColumnLayout
		{
			// The attribute declares a default of true, yet the constructor never sets
			// columnLayoutEnabled, so the stored value is whatever the base class starts it with.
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
		/// <b>True</b> if the group header wants to be kept on the same page than the next detail;
		/// otherwise, <b>False</b>.
		/// </value>
		[Category("Behavior"), DefaultValue(false)]
		public bool KeepTogether
		{
			get
			{
				// This shares the inherited keepTogether field with the base class, and
				// GroupKeepTogether and ColumnGroupKeepTogether are stored in separate fields.
				return this.keepTogether;
			}
			set
			{
				this.keepTogether = value;
			}
		}
	}
}
