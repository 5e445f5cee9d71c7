/*
 * Represents one table cell as a layout item: it stores the sizes a layout pass computes, a list
 * of laid-out text lines, and draws itself either onto a Graphics surface or onto a document page.
 * ApplySize fills _right, _bottom and _height, which the ILayoutItem width and height queries then
 * return unchanged. Render chooses the path by context type: a PageRenderContext goes through
 * RenderToContext and DrawLinesToPage in page units, while a DrawingContext fills the background,
 * draws the border and calls DrawLines in device pixels. GetTextRect shrinks the bounds by margins
 * and padding and caches the result in _textRect, which RenderToContext reads right after calling
 * it.
 */
namespace TableRendering 
{
internal class TableCell : DataDynamics.ActiveReports.ITableCell, System.IDisposable, DataDynamics.ActiveReports.ILayoutItem, System.IComparable
{
	private bool _isPlaceholder;
	private System.Drawing.RectangleF _textRect;
	private System.Drawing.SizeF _size;
	private System.Drawing.RectangleF _bounds;
	private DataDynamics.ActiveReports.IReportComponents _owner;
	private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
	/// <summary>
	/// -1 marks an index that has not been assigned yet.
	/// </summary>
	private int _rowIndex = -1;
	private int _spanCount = -1;
	private int _columnIndex = -1;
	private CellMargins _margins = null;
	private CellStyleInfo _cellStyle = null;
	private LayoutUtil _layoutHelper = null;
	private CellFormat _options = null;
	/// <summary>
	/// The White initializer is replaced by Color.Empty in the constructor, so a new cell paints no
	/// background until BackColor is set.
	/// </summary>
	private System.Drawing.Color _backColor = System.Drawing.Color.White;
	private System.Drawing.Color _foreColor = System.Drawing.Color.Black;
	private bool _isHtmlCell;
	private bool _isSpanned;
	internal bool IsEnabled = true;
	/// <summary>
	/// Supplies Context.knq, which draws the pieces whose frs is not -1 in both drawing passes;
	/// while this is null those pieces are skipped.
	/// </summary>
	internal TextDocument Context = null;
	/// <summary>
	/// Holds TextLayout2.TextLine items; both drawing methods cast each entry back to that type.
	/// </summary>
	private System.Collections.ArrayList _lines;
	private DataDynamics.ActiveReports.TableCellAttributes _attributes = new DataDynamics.ActiveReports.TableCellAttributes();
	private string _tagName = "TD";
	private int _column = -1;
	private int _row = -1;
	/// <summary>
	/// _right, _bottom and _height are set by ApplySize and returned by CalculateMinWidth,
	/// CalculateMaxWidth and CalculateHeight; ResetLayoutData does not touch them.
	/// </summary>
	private float _right = 0;
	private float _bottom = 0;
	private float _height = 0;
	private float _left = 0;
	private float _top = 0;
	/// <summary>
	/// Render draws nothing while this is false.
	/// </summary>
	private bool _isSelected = true;
	/// <summary>
	/// Sets up padding in inches, a Border with style None and an Empty back color; the padding
	/// value differs between html and other cells.
	/// </summary>
	internal TableCell(bool isHtmlCell)
	{
		this._isHtmlCell = isHtmlCell;
		this._options = new CellFormat();
		this._margins = new CellMargins();
		this._textRect = System.Drawing.RectangleF.Empty;
		this._lines = new System.Collections.ArrayList();
		this.CellAttributes.Padding.SameAsWholeTable = false;
		this._attributes.Border = new DataDynamics.ActiveReports.Border();
		this._attributes.Border.Style = DataDynamics.ActiveReports.BorderLineStyle.None;
		this._backColor = System.Drawing.Color.Empty;
		this.CellAttributes.Padding.Type = DataDynamics.ActiveReports.UnitType.Inches;
		if (this._isHtmlCell)
		{
			this.CellAttributes.Padding.Value =(float) System.Convert.ToSingle(0.002);
			this.CellAttributes.Padding.SameAsWholeTable = false;
		}
		else
		{
			this.CellAttributes.Padding.Value = -1.1F;
		}
	}

	/// <summary>
	/// The parameterless form builds a non-html cell.
	/// </summary>
	internal TableCell() : this(false)
	{
	}

	/// <summary>
	/// Releases nothing; it only tells the garbage collector not to run a finalizer for this
	/// instance.
	/// </summary>
	public void Dispose()
	{
		System.GC.SuppressFinalize(this);
	}

	internal bool IsPlaceholder
	{
		get
		{
			return _isPlaceholder;
		}
		set
		{
			_isPlaceholder = value;
		}
	}

	internal LayoutUtil LayoutHelper
	{
		get
		{
			return _layoutHelper;
		}
		set
		{
			_layoutHelper = value;
		}
	}

	internal CellStyleInfo CellStyle
	{
		get
		{
			return _cellStyle;
		}
		set
		{
			_cellStyle = value;
		}
	}

	internal CellFormat Options
	{
		get
		{
			return _options;
		}
		set
		{
			_options = value;
		}
	}

	internal CellMargins Margins
	{
		get
		{
			return _margins;
		}
		set
		{
			_margins = value;
		}
	}

	internal int RowIndex
	{
		get
		{
			return _rowIndex;
		}
		set
		{
			_rowIndex = value;
		}
	}

	internal int ColumnIndex
	{
		get
		{
			return _columnIndex;
		}
		set
		{
			_columnIndex = value;
		}
	}

	internal int SpanCount
	{
		set
		{
			if (_spanCount == value)
			{
				return;
			}

			_spanCount = value;

		}
		get
		{
			return _spanCount;
		}
	}


	internal bool IsSpanned
	{
		get
		{
			return _isSpanned;
		}
		set
		{
			_isSpanned = value;
		}
	}

	/// <summary>
	/// Returns the text of the cell width, not the cell content.
	/// </summary>
	public override string ToString()
	{
		return CellAttributes.Width.ToString();
	}

	public System.Drawing.Color BackColor
	{
		get
		{
			return _backColor;
		}
		set
		{
			if (_backColor == value)
			{
				return;
			}

			_backColor = value;
		}
	}

	public System.Drawing.Color ForeColor
	{
		get
		{
			return _foreColor;
		}
		set
		{
			if (_foreColor == value)
			{
				return;
			}

			_foreColor = value;
		}
	}
	/// <summary>
	/// Both accessors are Synchronized, which locks on the instance, so concurrent subscriptions
	/// cannot lose each other's handlers between Combine or Remove and the assignment.
	/// </summary>
	public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
	{
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		add
		{
			_propertyChanged = (System.ComponentModel.PropertyChangedEventHandler) System.Delegate.Combine(_propertyChanged, value);
		}
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		remove
		{
			_propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)System.Delegate.Remove(_propertyChanged, value);
		}
	}

	float DataDynamics.ActiveReports.ILayoutItem.Left
	{
		get
		{
return _left;
		}
		set
		{
_left = value;
		}
	}

	float DataDynamics.ActiveReports.ILayoutItem.Top
	{
		get
		{
return _top;
		}
		set
		{
_top = value;
		}
	}

	float DataDynamics.ActiveReports.ILayoutItem.Right
	{
		get
		{
			return _right;
		}
		set
		{
			_right = value;
		}
	}

	float DataDynamics.ActiveReports.ILayoutItem.Bottom
	{
		get
		{
			return _bottom;
		}
		set
		{
			_bottom = value;
		}
	}

	float DataDynamics.ActiveReports.ILayoutItem.Height
	{
		get
		{
			return _height;
		}
	}

	/// <summary>
	/// Returns the width stored by ApplySize; graphics and noWrap are not consulted.
	/// </summary>
	float DataDynamics.ActiveReports.ILayoutItem.CalculateMinWidth(System.Drawing.Graphics graphics, bool noWrap)
	{
		return _right;
	}

	/// <summary>
	/// Returns _bottom, which ApplySize sets to the same width as _right.
	/// </summary>
	float DataDynamics.ActiveReports.ILayoutItem.CalculateMaxWidth(System.Drawing.Graphics graphics, bool noWrap)
	{
		return _bottom;
	}

	/// <summary>
	/// Returns the height computed by ApplySize; the width argument is not read.
	/// </summary>
	float DataDynamics.ActiveReports.ILayoutItem.CalculateHeight(System.Drawing.Graphics graphics, float width)
	{
		return _height;
	}

	System.Drawing.RectangleF DataDynamics.ActiveReports.ILayoutItem.Bounds
	{
		get
		{
			return _bounds;
		}
		set
		{
			_bounds = value;
		}
	}

	System.Drawing.SizeF DataDynamics.ActiveReports.ILayoutItem.Size
	{
		get
		{
			return _size;
		}
		set
		{
			_size = value;
		}
	}

	DataDynamics.ActiveReports.IReportComponents DataDynamics.ActiveReports.ILayoutItem.Owner
	{
		get
		{
			return _owner;
		}
		set
		{
			_owner = value;
		}
	}

	int DataDynamics.ActiveReports.ILayoutItem.Column
	{
		get
		{
			return _column;
		}
		set
		{
			_column = value;
		}
	}

	int DataDynamics.ActiveReports.ILayoutItem.Row
	{
		get
		{
			return _row;
		}
		set
		{
			_row = value;
		}
	}

	/// <summary>
	/// Clears only position data; the sizes from ApplySize survive, so the item can be placed again
	/// without measuring it again.
	/// </summary>
	void DataDynamics.ActiveReports.ILayoutItem.ResetLayoutData()
	{
_bounds = System.Drawing.RectangleF.Empty;
_column = -1;
_row = -1;
_size = System.Drawing.SizeF.Empty;
_top = 0;
_left = 0;
	}

	/// <summary>
	/// Orders cells by layout column through subtraction, e.g. column 2 against 5 gives -3. A
	/// non-ILayoutItem argument makes the cast throw InvalidCastException, and null fails with
	/// NullReferenceException.
	/// </summary>
	int System.IComparable.CompareTo(object obj)
	{
		int result = _column - ((DataDynamics.ActiveReports.ILayoutItem)obj).Column;
		return result;
	}

	/// <summary>
	/// Binary and XML persistence do nothing here; the XML hooks report success.
	/// </summary>
	void DataDynamics.ActiveReports.ILayoutItem.Save(System.IO.BinaryWriter writer, short fileVersion)
	{
	}

	void DataDynamics.ActiveReports.ILayoutItem.Load(System.IO.BinaryReader reader, short fileVersion)
	{
	}

	bool DataDynamics.ActiveReports.ILayoutItem.ReadXml(System.Xml.XmlNode cellNode)
	{
		return true;
	}

	bool DataDynamics.ActiveReports.ILayoutItem.WriteXml(System.Xml.XmlElement cellNode)
	{
		return true;
	}

	/// <summary>
	/// A page context is handed entirely to RenderToContext; a drawing context is painted here in
	/// pixels of rc.ktr.
	/// </summary>
	void DataDynamics.ActiveReports.ILayoutItem.Render(DataDynamics.ActiveReports.RenderContext context)
	{
		if (!((DataDynamics.ActiveReports.ITableCell)this).IsSelected)
		{
			return;
		}
		if (context is DataDynamics.ActiveReports.PageRenderContext)
		{
			DataDynamics.ActiveReports.PageRenderContext renderCtx = (DataDynamics.ActiveReports.PageRenderContext) context;
			RenderToContext(renderCtx);
			return;
		}
		else if (context is DataDynamics.ActiveReports.DrawingContext)
		{
			var rc = context as DataDynamics.ActiveReports.DrawingContext;
			try
			{
				// Bounds are in inches; the rc.kts offset is added before multiplying by DPI, so X
				// 0.5 plus an offset of 1.0 at 96 dpi lands at 144 pixels.
				System.Drawing.RectangleF rect = _bounds;
				rect.Offset(rc.kts);
				// Both Transparent and Empty mean no fill, and Empty is what the constructor sets.
				if (this.BackColor != System.Drawing.Color.Transparent && this.BackColor != System.Drawing.Color.Empty)
				{
					var objBackPaint = new System.Drawing.SolidBrush(this.BackColor);
					float rectX = rect.X * rc.ktr.DpiX;
					float rectY = rect.Y * rc.ktr.DpiY;
					float rectWidth = rect.Width * rc.ktr.DpiX;
					float rectHeight = rect.Height * rc.ktr.DpiY;
                    rc.ktr.FillRectangle(objBackPaint, rectX, rectY, rectWidth, rectHeight);
					objBackPaint.Dispose();
				}

				// The border goes on after the fill so the fill cannot cover it, and before the
				// text.
				CellAttributes.Border.Render(rc.ktr, rect);
				System.Drawing.RectangleF textRect = GetTextRect(rc.ktr);
				textRect.Offset(rc.kts);
				// With endOffset 100, DrawLines stops only after 100 inches of lines, e.g. 9600
				// pixels at 96 dpi.
				DrawLines(rc.ktr, textRect, 0, 100);
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}
	}

	/// <summary>
	/// Returns the full cell bounds, not the margin- and padding-reduced text rectangle.
	/// </summary>
	System.Drawing.RectangleF DataDynamics.ActiveReports.ITableCell.ContentBounds
	{
get
{
	return _bounds;
}
	}
	public DataDynamics.ActiveReports.TableCellAttributes CellAttributes
	{
		get
		{
			return _attributes;
		}
		set
		{
			_attributes = value;
		}
	}

	/// <summary>
	/// Returns the tag name, "TD" by default, rather than any text.
	/// </summary>
	string DataDynamics.ActiveReports.ITableCell.CellText
	{
		get
		{
			return _tagName;
		}
	}
	bool DataDynamics.ActiveReports.ITableCell.IsSelected
	{
		get
		{
			return _isSelected;
		}
		set
		{
			_isSelected = value;
		}
	}

	/// <summary>
	/// The new cell shares the Options, attribute and margin objects with this one, so a change
	/// made through either cell shows in both. Indexes, Context and BackColor are copied; layout
	/// fields and Lines start fresh.
	/// </summary>
	DataDynamics.ActiveReports.ILayoutItem DataDynamics.ActiveReports.ILayoutItem.ShallowClone()
	{
		TableCell cell = new TableCell(_isHtmlCell);
		cell.Options = Options;
		// Replaces the attributes the constructor just configured with this cell's own instance.
		cell._attributes = _attributes;
		cell.Margins = Margins;
		cell._rowIndex = this._rowIndex;
		cell._columnIndex = this._columnIndex;
		cell.Context = this.Context;
		cell.BackColor = this.BackColor;
		return cell;
	}

	/// <summary>
	/// Unlike ShallowClone, takes a separate CellFormat copy with Flags cleared to 0; attributes
	/// and margins stay shared.
	/// </summary>
	DataDynamics.ActiveReports.ITableCell DataDynamics.ActiveReports.ITableCell.Clone()
	{
		TableCell cell = new TableCell(_isHtmlCell);
		cell._options = _options.Clone() as CellFormat;
		cell._options.Flags = 0;
		cell._attributes = _attributes;
		cell.Margins = Margins;
		cell._rowIndex = this._rowIndex;
		cell._columnIndex = this._columnIndex;
		cell.Context = this.Context;
		cell.BackColor = this.BackColor;
		return cell;
	}

	/// <summary>
	/// Height starts from rowHeight in twips at 1440 per inch, or from 0 for html cells. An Empty
	/// size zeroes both widths and keeps that height. Otherwise the measured height wins when
	/// larger, and non-negative kry and ksa margins are added. Example: rowHeight 720 gives 0.5;
	/// size 2 x 0.3 keeps 0.5; kry 0.05 and ksa 0.05 give _height 0.6, with _right and _bottom both
	/// 2.
	/// </summary>
	internal void ApplySize(System.Drawing.SizeF sizeInDpi, int rowHeight)
	{
		System.Drawing.SizeF size = new System.Drawing.SizeF(sizeInDpi.Width, sizeInDpi.Height);
		float width = size.Width;
		ToInches(null, CellAttributes.Width.Value, CellAttributes.Width.Type);
		float height = (float) (rowHeight / 1440f);
		if (this._isHtmlCell)
		{
			height = 0;
		}
		if (size == System.Drawing.SizeF.Empty)
		{
			_right = 0;
			_bottom = 0;
			_height = height;
		}
		else
		{
			width = size.Width;
			if (height <= size.Height)
			{
				height = size.Height;
			}

			_right = width;
			_bottom = width;
			float val = _margins.kry;
			// A negative margin is skipped rather than subtracted.
			if (val >= 0)
			{
				height += val;
			}

			val = _margins.ksa;
			if (val >= 0)
			{
				height += val;
			}

			_height = height;
		}
	}

	/// <summary>
	/// Shrinks the bounds in two rounds through LayoutUtil.gnz: first by the margins, with
	/// negatives treated as 0, then by the padding converted to inches. The result is cached in
	/// _textRect; if it comes out Empty, the unreduced bounds are returned instead.
	/// </summary>
	private System.Drawing.RectangleF GetTextRect(System.Drawing.Graphics g)
	{
		System.Drawing.RectangleF rect = _bounds;
		float leftExtra = (_margins.krz <= 0 ? 0 : _margins.krz), rightExtra = (_margins.ksb <= 0 ? 0 : _margins.ksb), topExtra = (_margins.kry <= 0 ? 0 : _margins.kry), bottomExtra = (_margins.ksa <= 0 ? 0 : _margins.ksa);
		rect = LayoutUtil.gnz(rect, leftExtra, rightExtra, topExtra, bottomExtra);
		// No Graphics is passed, so pixel paddings go through unconverted.
		leftExtra = ToInches(null, _attributes.Padding.Left.Value, _attributes.Padding.Left.Type);
		rightExtra = ToInches(null, _attributes.Padding.Right.Value, _attributes.Padding.Right.Type);
		topExtra = ToInches(null, _attributes.Padding.Top.Value, _attributes.Padding.Top.Type);
		bottomExtra = ToInches(null, _attributes.Padding.Bottom.Value, _attributes.Padding.Bottom.Type);
		rect = LayoutUtil.gnz(rect, leftExtra, rightExtra, topExtra, bottomExtra);
		_textRect = rect;
		if (_textRect == System.Drawing.RectangleF.Empty)
		{
			return _bounds;
		}

		return _textRect;
	}

	/// <summary>
	/// Returns the inner width in inches, clamped to 0: cell width, minus left and right padding,
	/// minus the krz and ksb margins. A zero or negative cell width returns 0 at once.
	/// </summary>
	internal float GetContentWidth(float docWidth, bool isDesigntime)
	{
		float docWidthPx = 0;
		if (_isHtmlCell)
		{
			docWidthPx = ToInches(null, CellAttributes.Width.Value, CellAttributes.Width.Type);
			if (docWidthPx <= 0)
			{
				docWidthPx = 0;
				return docWidthPx;
			}

			docWidthPx -= ToInches(null, CellAttributes.Padding.Left.Value + CellAttributes.Padding.Right.Value, CellAttributes.Padding.Type);
			// The margins are already in inches, so this conversion returns them unchanged.
			docWidthPx -= ToInches(null, Margins.krz + Margins.ksb, DataDynamics.ActiveReports.UnitType.Inches);
			if (docWidthPx <= 0)
			{
				docWidthPx = 0;
				return docWidthPx;
			}

			return docWidthPx;
		}

		docWidthPx = ToInches(null, CellAttributes.Width.Value, CellAttributes.Width.Type);
		if (docWidthPx <= 0)
		{
			docWidthPx = 0;
			return docWidthPx;
		}

		// Only non-html cells multiply by ColSpan: 1.5 in with ColSpan 2 gives 3.0, and
		// subtracting 0.1 + 0.1 padding and 0.05 + 0.05 margins leaves 2.7.
		docWidthPx *= CellAttributes.ColSpan;
		docWidthPx -= ToInches(null, CellAttributes.Padding.Left.Value + CellAttributes.Padding.Right.Value, CellAttributes.Padding.Type);
		docWidthPx -= ToInches(null, Margins.krz + Margins.ksb, DataDynamics.ActiveReports.UnitType.Inches);
		if (docWidthPx <= 0)
		{
			docWidthPx = 0;
			return docWidthPx;
		}

		return docWidthPx;
	}

	/// <summary>
	/// The getter recreates an empty list when the field was set to null; the drawing methods read
	/// the field directly and return early on null.
	/// </summary>
	internal System.Collections.ArrayList Lines
	{
		get
		{
			if (_lines == null)
			{
				_lines = new System.Collections.ArrayList();
			}

			return _lines;
		}
		set
		{
			_lines = value;
		}
	}

	/// <summary>
	/// outRect is in inches and is scaled by the surface DPI, as are piece offsets and heights.
	/// pieceRect.Y tracks the top of the current line and advances by fqt per line; drawing stops
	/// once a line starts below outRect or the drawn height reaches endOffset inches.
	/// </summary>
	internal void DrawLines(System.Drawing.Graphics g, System.Drawing.RectangleF outRect, float startOffset, float endOffset)
	{
		if (_lines == null)
		{
			return;
		}

		int lineCount = _lines.Count;
		if (lineCount <= 0)
		{
			return;
		}

		float horzDpi = g.DpiX;
		float vertDpi = g.DpiY;
		System.Drawing.RectangleF rect = new System.Drawing.RectangleF(outRect.Left * horzDpi, outRect.Top * vertDpi, outRect.Width * horzDpi, outRect.Height * vertDpi);
		bool changeHint = false;
		System.Drawing.Text.TextRenderingHint oldHint = g.TextRenderingHint;
		// SystemDefault and the single-bit hints are switched to ClearTypeGridFit for this call;
		// changeHint records the switch so the old hint can be put back at the end.
		switch(oldHint) {
			case System.Drawing.Text.TextRenderingHint.SystemDefault:
			case System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit:
			case System.Drawing.Text.TextRenderingHint.SingleBitPerPixel:
				changeHint = true;
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
				break;
			default:
				break;
		}
		
		System.Drawing.RectangleF pieceRect = System.Drawing.RectangleF.Empty;
		pieceRect.Y = rect.Top;
		// Works on a clone so the shared GenericTypographic instance is not modified; its flags
		// are cleared, then set per piece.
		System.Drawing.StringFormat format = (System.Drawing.StringFormat) (System.Drawing.StringFormat.GenericTypographic.Clone());
		format.FormatFlags = 0;
		for (int l = 0; l < lineCount; l++)
		{
			TextLayout2.TextLine line = (TextLayout2.TextLine) (_lines[l]);
			
			float bottom = outRect.Bottom * vertDpi;
			if (pieceRect.Y > bottom)
			{
				break;
			}
			
			for (int count = line.frf(), k = 0; k < count; k++)
			{
				TextLayout2.TextLine.TextPiece fragment = line.frg(k);
				
				// Each piece starts frn inches in from the left edge and gets the remaining width.
				pieceRect.X = rect.Left + fragment.frn* horzDpi;
				pieceRect.Width = rect.Width - fragment.frn * horzDpi;
				pieceRect.Height = fragment.frl * vertDpi;
				// A piece that would extend past the bottom is cut to end there.
				if (pieceRect.Y + pieceRect.Height > bottom)
				{
					pieceRect.Height = bottom - pieceRect.Y;
				}
					
				// With fqw 2, the last piece is drawn against the far edge, while earlier ones
				// move right by the width left over after fqx and back by fqv. Example: outRect 3
				// in, fqx 2 in, fqv 0.1 in at 96 dpi shifts a piece by 96 - 9.6 = 86.4 pixels.
				if (line.fqw == 2) {
					if (k == count-1) {
						format.Alignment = System.Drawing.StringAlignment.Far;
						format.FormatFlags |= System.Drawing.StringFormatFlags.FitBlackBox;
					} else {
						format.Alignment = System.Drawing.StringAlignment.Near;
						float left = (outRect.Width-line.fqx)* horzDpi;
						pieceRect.X += left;
						pieceRect.Width -= left;
						pieceRect.X -= line.fqv * horzDpi;

					}
					
				}
				// Set or cleared on every piece, so a right-to-left piece does not carry the flag
				// into the next one.
				if (line.fqz != 0)
				{
					format.FormatFlags |= System.Drawing.StringFormatFlags.DirectionRightToLeft;
				}
				else
				{
					format.FormatFlags &= ~System.Drawing.StringFormatFlags.DirectionRightToLeft;
				}

				// frs -1 marks a text piece; any other value goes to Context.knq.eic with the
				// piece position.
				if (fragment.frs == -1)
				{
					float oldTop = pieceRect.Y;
					// Moves down by the gap between fqu and frj; the same amount is subtracted
					// after drawing, so the next piece starts from the line top again.
					pieceRect.Y += (line.fqu - fragment.frj) * vertDpi;
					if (line.fqw != 1 && line.fqw != 2)
					{
						format.Alignment = System.Drawing.StringAlignment.Near;

						System.Drawing.PointF loc = new System.Drawing.PointF(pieceRect.Left, pieceRect.Top);

						if (fragment.frr != System.Drawing.Color.Empty)
						{
							var backBrush = new System.Drawing.SolidBrush(fragment.frr);
							// The background runs from the line top for the full line height fqt
							// and the piece width fro.
							g.FillRectangle(backBrush, loc.X, oldTop, fragment.fro * horzDpi, line.fqt * vertDpi);
							backBrush.Dispose();
							backBrush = null;
						}

						System.Drawing.Brush brush = new System.Drawing.SolidBrush(fragment.frq);
						g.DrawString(fragment.frp, fragment.frm, brush, loc, format);
						brush.Dispose();
						brush = null;
					}
					else if (line.fqw == 2)
					{
						// Trailing whitespace is trimmed, and a piece that is blank after trimming
						// draws nothing.
						string text = fragment.frp.TrimEnd();
						if (text.Length != 0)
						{
							if (line.fqz != 0)
							{
								format.FormatFlags |= System.Drawing.StringFormatFlags.DirectionRightToLeft;
							}

							if (fragment.frr != System.Drawing.Color.Empty)
							{
								var backBrush = new System.Drawing.SolidBrush(fragment.frr);
								g.FillRectangle(backBrush, pieceRect.Left, oldTop, fragment.fro * horzDpi, line.fqt * vertDpi);
								backBrush.Dispose();
								backBrush = null;
							}

							System.Drawing.Brush brush = new System.Drawing.SolidBrush(fragment.frq);
							g.DrawString(text, fragment.frm, brush, pieceRect, format);
							brush.Dispose();
							brush = null;
						}
					}
					else if (line.fqw == 1)
					{
						format.Alignment = System.Drawing.StringAlignment.Center;
						string text = fragment.frp.TrimEnd();
						if (text.Length != 0)
						{
							// A fresh format is built here, so pieces drawn after this one start
							// without alignment or flags set earlier.
							format = (System.Drawing.StringFormat)System.Drawing.StringFormat.GenericTypographic.Clone();
							format.Alignment = System.Drawing.StringAlignment.Near;
							format.FormatFlags = 0;
							if (line.fqz != 0)
							{
								format.FormatFlags |= System.Drawing.StringFormatFlags.DirectionRightToLeft;
							}
							// Half the unused width: a 192 px rectangle with fqx 1 in at 96 dpi
							// gives (192 - 96) / 2 = 48 px.
							float offset = ((rect.Width - (line.fqx *horzDpi))/ 2);
							pieceRect.Width -= offset;
							pieceRect.X += offset;

							if (fragment.frr != System.Drawing.Color.Empty)
							{
								var backBrush = new System.Drawing.SolidBrush(fragment.frr);
								g.FillRectangle(backBrush, pieceRect.Left, oldTop, fragment.fro * horzDpi, line.fqt * vertDpi);
								backBrush.Dispose();
								backBrush = null;
							}

							System.Drawing.Brush brush = new System.Drawing.SolidBrush(fragment.frq);
							g.DrawString(text, fragment.frm, brush, pieceRect, format);
							brush.Dispose();
							brush = null;
						}
					}

					pieceRect.Y -= (line.fqu - fragment.frj) * vertDpi;
				}
				else
				{
					if (Context != null)
					{
						if (Context.knq != null)
						{
							Context.knq.eic(g, fragment.frs, pieceRect.X, pieceRect.Y);
						}
					}
				}
			}
			// Advances one line height, then stops once the height drawn reaches endOffset inches.
			pieceRect.Y += line.fqt * vertDpi;
			if ((pieceRect.Y - rect.Top) >= endOffset * vertDpi)
			{
				break;
			}
		}
	
		// Restores the caller's hint only when it was changed above.
		if (changeHint)
			g.TextRenderingHint = oldHint;
	}

	/// <summary>
	/// Page-unit version of DrawLines with no DPI scaling. startPos and endPos pick a vertical
	/// window of the lines: pieceRect.Y starts at pageOffset.Y - startPos, lines that end above
	/// pageOffset.Y are stepped over, and the loop stops once a line starts beyond endPos. Page
	/// colors are reassigned only when they differ.
	/// </summary>
	internal void DrawLinesToPage(DataDynamics.ActiveReports.Document.Page page, System.Drawing.PointF pageOffset, float docWidth, float startPos, float endPos)
	{
		if (_lines == null)
		{
			return;
		}
		int lineCount = _lines.Count;
		if (lineCount <= 0)
		{
			return;
		}
		System.Drawing.RectangleF rect = new System.Drawing.RectangleF(pageOffset.X, pageOffset.Y, docWidth, endPos - startPos);
		System.Drawing.RectangleF pieceRect = System.Drawing.RectangleF.Empty;
		pieceRect.Y = pageOffset.Y - startPos;
		for (int l = 0; l < lineCount; l++)
		{
			TextLayout2.TextLine line = (TextLayout2.TextLine) (_lines[l]);
			// The 1e-5 tolerance absorbs float rounding. With startPos 1 and pageOffset.Y 2, a
			// first line of height 0.5 starts at 1 and ends at 1.5, so it is skipped.
			if ((pieceRect.Y + line.fqt) < pageOffset.Y + 1e-005f)
			{
				pieceRect.Y += line.fqt;
				continue;
			}
			if ((pieceRect.Y - pageOffset.Y + startPos + 1e-005f) > endPos)
			{
				break;
			}
			float bottom = pageOffset.Y + endPos - startPos;

			float idtLeft = 0;

			for (int count = line.frf(), k = 0; k < count; k++)
			{
				TextLayout2.TextLine.TextPiece fragment = line.frg(k);
				// The first piece's frn becomes the line indent, which the alignment offsets below
				// subtract from the free width.
				if ((k == 0))
					idtLeft = fragment.frn;
				pieceRect.X = rect.Left + fragment.frn;
				pieceRect.Width = rect.Width - fragment.frn;
				pieceRect.Height = fragment.frl;
				if ((pieceRect.Y + pieceRect.Height) > bottom)
				{
					pieceRect.Height = bottom - pieceRect.Y;
				}

				if (line.fqw == 2)
				{
					// Unlike DrawLines, every piece of an fqw 2 line moves right by the width left
					// after fqx and the indent, then back by fqv.
					float left = rect.Width - line.fqx - idtLeft;
					pieceRect.X += left;
					pieceRect.X -= line.fqv; 
					pieceRect.Width -= left;


				}
				if (fragment.frs == -1)
				{
					pieceRect.Y += line.fqu - fragment.frj;
					if ((line.fqw != 1) && (line.fqw != 2))
					{
						// The piece background is overwritten with the cell back color, and each
						// text piece fills only its own area with it.
						fragment.frr =  this.BackColor;
						if (fragment.frr != System.Drawing.Color.Empty)
						{
							if (page.BackColor != fragment.frr)
							{
								page.BackColor = fragment.frr;
							}

							page.FillRect(pieceRect.Left, pieceRect.Top, fragment.fro, pieceRect.Height);
						}

						if (page.ForeColor != fragment.frq)
						{
							page.ForeColor = fragment.frq;
						}

						page.TextAlignment = DataDynamics.ActiveReports.TextAlignment.Left;
						page.Font = fragment.frm;
						if (line.fqz != 0)
						{
							page.RightToLeft = true;
						}
						else
						{
							page.RightToLeft = false;
						}

						page.DrawText(new string[] {fragment.frp}, pieceRect.Left, pieceRect.Top, pieceRect.Width, pieceRect.Height);

					}
					else if (line.fqw == 2)
					{
						fragment.frr = this.BackColor;
						string text = fragment.frp.TrimEnd();
						if (fragment.frr != System.Drawing.Color.Empty)
						{
							if (page.BackColor != fragment.frr)
							{
								page.BackColor = fragment.frr;
							}
							page.FillRect(pieceRect.Left, pieceRect.Top, fragment.fro, pieceRect.Height);

						}

						if (text.Length != 0)
						{
							if (page.ForeColor != fragment.frq)
							{
								page.ForeColor = fragment.frq;
							}
							page.TextAlignment = DataDynamics.ActiveReports.TextAlignment.Left;
							page.Font = fragment.frm;
							if (line.fqz != 0)
							{
								page.RightToLeft = true;
							}
							else
							{
								page.RightToLeft = false;
							}

							page.DrawText(new string[] {fragment.frp}, pieceRect.Left, pieceRect.Top, pieceRect.Width, pieceRect.Height);

						}
					}
					else if (line.fqw == 1)
					{
						fragment.frr = this.BackColor;
						if (fragment.frr != System.Drawing.Color.Empty)
						{
							if (page.BackColor != fragment.frr)
							{
								page.BackColor = fragment.frr;
							}

							// The fill is moved by the same centering offset the text gets below.
							page.FillRect(pieceRect.Left + (rect.Width - line.fqx - idtLeft) / 2, pieceRect.Top, fragment.fro, pieceRect.Height);
						}
						string text = fragment.frp.TrimEnd();
						if (text.Length != 0)
						{
							if (page.ForeColor != fragment.frq)
							{
								page.ForeColor = fragment.frq;
							}
							page.TextAlignment = DataDynamics.ActiveReports.TextAlignment.Left;
							page.Font = fragment.frm;
							if (line.fqz != 0)
							{
								page.RightToLeft = true;
							}
							else
							{
								page.RightToLeft = false;
							}

							float offset = 0;
							if (line.fqw == 1) {
								 // Width 3, fqx 1 and indent 0.2 give (3 - 1 - 0.2) / 2 = 0.9.
								 offset = ((rect.Width-(line.fqx)- idtLeft)/ 2);
							}

							page.DrawText(new string[] {fragment.frp}, pieceRect.Left+offset, pieceRect.Top, pieceRect.Width, pieceRect.Height);

						}
					}
					pieceRect.Y -= line.fqu - fragment.frj;
				}
				else  
				{
					// Non-text pieces get the same centering offset as text on fqw 1 lines before
					// going to Context.knq.eid.
					float offSetX = 0;
						if (line.fqw == 1) 
							offSetX = ((rect.Width-(line.fqx)- idtLeft) / 2);

						if (Context != null && Context.knq != null)
						{
							Context.knq.eid(page, fragment.frs, pieceRect.Left+offSetX, pieceRect.Y);
						}
				}
			}
				
			// Advances by the line height, whether or not the line was drawn.
			pieceRect.Y += line.fqt;
		}
	}

	/// <summary>
	/// Draws the text within the first ctx.xc units of the text rectangle onto the page, then the
	/// border around the full bounds.
	/// </summary>
	public void RenderToContext(DataDynamics.ActiveReports.PageRenderContext ctx)
	{
		DataDynamics.ActiveReports.Document.Page page = (DataDynamics.ActiveReports.Document.Page) (ctx.xe);
		float endOffset = ctx.xc;
		System.Drawing.RectangleF textRect = GetTextRect(ctx.wy.Graphics);
		// Reads the _textRect that the GetTextRect call above has just cached.
		float width = _textRect.Width;
		DrawLinesToPage(page, new System.Drawing.PointF(textRect.X, textRect.Y), width, 0, endOffset);
		System.Drawing.RectangleF dims = _bounds;
		// The border is drawn after the text, with each margin multiplied by 144.
		page.DrawBorder(CellAttributes.Border, dims, _margins.kry * 144, _margins.krz * 144, _margins.ksa * 144, _margins.ksb * 144);
	}

	/// <summary>
	/// Inches pass through; twips divide by 1440, so 720 gives 0.5; pixels divide by DpiX, so 96 at
	/// 96 dpi gives 1, but without a Graphics they come back unchanged, as in every call in this
	/// class. Other unit types are returned as given.
	/// </summary>
	internal float ToInches(System.Drawing.Graphics graphics, float val, DataDynamics.ActiveReports.UnitType unitType)
	{
		DataDynamics.ActiveReports.UnitType unit = unitType;
		if (unit.Equals(DataDynamics.ActiveReports.UnitType.Inches))
		{
			return val;
		}
		else if (unit.Equals(DataDynamics.ActiveReports.UnitType.Pixel))
		{
			if (graphics == null)
			{
				return val;
			}

			return val / graphics.DpiX;
		}
		else if (unit.Equals(DataDynamics.ActiveReports.UnitType.Twips))
		{
			return val / 1440;
		}
		return val;
	}

	/// <summary>
	/// Builds a text dump: the line count, then for each line its piece count, each piece's frn,
	/// and the line's fqt and fqu.
	/// </summary>
	internal string DescribeLines()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		int lineCount = _lines.Count;
		sb.AppendFormat("\r\nlineCount: " + lineCount, new object[]{});
		for (int l = 0; l < lineCount; l++)
		{
			TextLayout2.TextLine line = (TextLayout2.TextLine) (_lines[l]);
			sb.AppendFormat("\r\nlinePieceCount: " + line.frf(), new object[]{});

			int count = 0;
			for (count = 0; count < line.frf(); count++)
			{
				sb.AppendFormat("\r\npiece.X: " + line.frg(count).frn, new object[]{});
			}

			sb.AppendFormat("\r\nline lineHeight: {0} baselinepos: {1} ", line.fqt, line.fqu);
		}

		return sb.ToString();
	}

	/// <summary>
	/// Returns the bounds assigned through ILayoutItem.Bounds, without margins or padding removed.
	/// </summary>
	internal System.Drawing.RectangleF GetLayoutRect()
	{
		return _bounds;
	}
}
}
