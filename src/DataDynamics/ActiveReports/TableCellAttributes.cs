using System.Drawing;
using System.Globalization;
using DataDynamics.ActiveReports.InternalC;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// A number with its unit.
	/// </summary>
	internal class NumericUnit
	{
		internal float Value;
		internal UnitType Type;

		public override string ToString()
		{
			return Value.ToString(CultureInfo.InvariantCulture) + " " + Type;
		}
	}

	/// <summary>
	/// Padding of a cell or row: one value for all sides and one per side.
	/// </summary>
	internal class CellPadding : NumericUnit
	{
		internal NumericUnit Top = new NumericUnit();
		internal NumericUnit Bottom = new NumericUnit();
		internal NumericUnit Left = new NumericUnit();
		internal NumericUnit Right = new NumericUnit();
		internal bool SameAsWholeTable;
	}

	/// <summary>
	/// Attributes of a table cell: padding, border, width, column span and vertical alignment.
	/// </summary>
	internal class TableCellAttributes
	{
		internal CellPadding Padding = new CellPadding();
		internal Border Border;
		internal NumericUnit Width = new NumericUnit();
		internal int ColSpan = 1;
		internal CellAlignmentTypes VAlign;
	}

	/// <summary>
	/// Where a layout item renders to.
	/// </summary>
	internal class RenderContext
	{
	}

	/// <summary>
	/// Rendering onto a report page (xe) down to an end offset (xc, inches).
	/// </summary>
	internal class PageRenderContext : RenderContext
	{
		internal object xe;
		internal float xc;
		internal GraphicsCache wy;
	}

	/// <summary>
	/// Drawing on a Graphics with an offset in inches.
	/// </summary>
	internal class DrawingContext : RenderContext
	{
		internal Graphics ktr;
		internal PointF kts;
	}

	/// <summary>
	/// A block of table rows.
	/// </summary>
	internal class RowBlock
	{
	}
}
