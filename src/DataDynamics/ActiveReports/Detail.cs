using System;
using System.ComponentModel;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// The Detail class is used to iterate through the data source and print information contained in it.
	/// </summary>
	public class Detail : Section
	{
		/// <summary>
		/// Gets or sets whether the section wants to be kept on the same page.
		/// </summary>
		/// <value>
		/// <b>True</b> if the section wants to be kept on the same page;
		/// otherwise, <b>False</b>.
		/// </value>
		[Category("Behavior"), DefaultValue(false)]
		public bool KeepTogether
		{
			get
			{
				return base.keepTogether;
			}
			set
			{
				base.keepTogether = value;
			}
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
		/// Gets or sets the control's new column setting.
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
		/// Gets or sets a detail section's column count.
		/// </summary>
		/// <value>The detail section column count must be equal to or greater than one. The default is 1;</value>
		[Category("Data"), DefaultValue(1)]
		public int ColumnCount
		{
			get
			{
				return this.columnCount;
			}
			set
			{
				// Zero or negative counts are rejected before anything is stored, so columnCount
				// is always at least one once a value has been set.
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException(Resources2.ReportStrings.GetString("SectionException4", "ColumnCount"));
				}
				else
				{
					// The value is written only when it differs, so setting the same count again
					// leaves the field untouched.
					if (this.columnCount != value)
						this.columnCount = value;
				}
			}
		}
		/// <summary>
		/// Gets or sets a detail section's column direction
		/// </summary>
		[Category("Behavior"), DefaultValue(ColumnDirection.DownAcross)]
		public ColumnDirection ColumnDirection
		{
			get
			{
				return this.columnDirection;
			}
			set
			{
				this.columnDirection = value;
			}
		}
		/// <summary>
		/// Gets or sets the control's column spacing.
		/// </summary>
		/// <value>The column spacing must be non-negative. If column spacing is negative,
		/// <see cref="ColumnSpacing" /> is set to 0.</value>
		[Category("Data"), DefaultValue(0.0f)]
		public float ColumnSpacing
		{
			get
			{
				return this.columnSpacing;
			}
			set
			{
				// Returning early on an equal value means setting the current spacing again does
				// nothing.
				if (this.columnSpacing == value)
					return;

				// A negative value is clamped to 0 instead of throwing, so a value of -0.5 is
				// stored as 0 while 0.25 is stored as 0.25.
				if (value < 0)
					this.columnSpacing = 0;
				else
					this.columnSpacing = value;
			}
		}
	}
}
