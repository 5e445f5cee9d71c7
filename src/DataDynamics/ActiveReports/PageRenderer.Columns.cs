using System;
using System.Drawing;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Details in columns (Detail.ColumnCount above 1): the print width is shared by the columns
	/// and the spacing between them. DownAcross fills a column down the page before the next one
	/// starts at the same top; AcrossDown fills a row of columns before the next row starts under
	/// its tallest detail. Any other section ends the columns and goes under them.
	/// </summary>
	internal partial class PageRenderer
	{
		private bool inColumns;
		private int column;
		private float columnTop, columnBottom;

		private bool InColumns(RenderItem item)
		{
			return item.jtx == SectionType.Detail && layout.HasMultipleColumns();
		}

		/// <summary>
		/// Sets y (and the column) where a piece of the given height goes.
		/// </summary>
		private void BeginColumn(RenderItem item, float height)
		{
			if (!InColumns(item))
			{
				if (inColumns)
					y = columnBottom;
				inColumns = false;
				return;
			}
			if (!inColumns)
			{
				inColumns = true;
				column = 0;
				columnTop = columnBottom = y;
			}
			else if (layout.ColumnLayout == ColumnDirection.DownAcross && y > columnTop
				&& height > areaBottom - bottomReserve - y && column < layout.ColumnCount - 1)
			{
				column++;
				y = columnTop;
			}
		}

		/// <summary>
		/// After a piece is placed in a column: AcrossDown moves to the next column of the row, or
		/// under the row when it is full.
		/// </summary>
		private void EndColumn(RenderItem item, float height)
		{
			if (!inColumns || !InColumns(item))
				return;
			if (layout.ColumnLayout == ColumnDirection.DownAcross)
			{
				columnBottom = Math.Max(columnBottom, y);
				return;
			}
			columnBottom = Math.Max(columnBottom, columnTop + height);
			if (++column == layout.ColumnCount)
			{
				column = 0;
				columnTop = columnBottom;
			}
			y = columnTop;
		}

		private RectangleF ColumnBounds(RenderItem item, float top, float height)
		{
			if (!inColumns || !InColumns(item))
				return new RectangleF(areaLeft, top, Width, height);
			// ReportLayout.ColumnWidth holds the detail's column spacing.
			float width = (Width - layout.ColumnWidth * (layout.ColumnCount - 1)) / layout.ColumnCount;
			return new RectangleF(areaLeft + column * (width + layout.ColumnWidth), top, width, height);
		}
	}
}
