using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DataDynamics.ActiveReports.Document
{
	/// <summary>
	/// The kind of a recorded page call.
	/// </summary>
	public enum PageItemKind
	{
		Fill,
		Rect,
		RoundRect,
		Ellipse,
		Line,
		Image,
		Border,
		Text,
		SaveClip,
		IntersectClip,
		RestoreClip,
		Bookmark,
		Control,
		Section
	}

	/// <summary>
	/// One recorded page call with the drawing state it was made in. Bounds are page inches;
	/// a line runs from Bounds.Location to P2.
	/// </summary>
	public class PageItem
	{
		public PageItemKind Kind;
		public RectangleF Bounds;
		public PointF P2;
		public float CornerW, CornerH;
		/// <summary>Text lines as drawn, and the plain text (the lines before justification, joined by "\n").</summary>
		public string[] Lines;
		public string Text;
		public string HyperLink, Title, Description;
		public Image Image;
		public Border Border;
		public string ControlName, SectionName;
		public ControlType ControlType;
		public Enum SectionType;

		public Font Font;
		public Color ForeColor = Color.Black;
		public Color BackColor = Color.Transparent;
		public LineStyle PenStyle = LineStyle.Solid;
		public short PenWidth = 1;
		public TextAlignment TextAlignment;
		public VerticalTextAlignment VerticalTextAlignment;
		public int TextAngle;
		public float CharacterSpacing, LineSpacing;
		public bool WordWrap, RightToLeft;

		internal PageItem Clone()
		{
			return (PageItem)MemberwiseClone();
		}
	}

	/// <summary>
	/// A page of the output document. Callers set the drawing state (font, colours, pen, text
	/// alignment ...) and then draw in page inches; the page records each call with a copy of the
	/// state, stays writable after it is added to a document, and replays itself onto any
	/// Graphics at any scale.
	/// </summary>
	public class Page
	{
		private float _width = 8.5f, _height = 11f;
		private Margins _margins = new Margins();
		private PageOrientation _orientation;
		private PageItem _state = new PageItem();
		private List<PageItem> _items = new List<PageItem>();
		private Stack<PageItem> _sections = new Stack<PageItem>();
		private static Graphics _measure;

		#region Layout
		/// <summary>Paper width in inches, margins included.</summary>
		public float Width
		{
			get { return _width; }
			set { _width = value; }
		}
		/// <summary>Paper height in inches, margins included.</summary>
		public float Height
		{
			get { return _height; }
			set { _height = value; }
		}
		public Margins Margins
		{
			get { return _margins; }
			set { _margins = value; }
		}
		public PageOrientation Orientation
		{
			get { return _orientation; }
			set { _orientation = value; }
		}
		/// <summary>The recorded calls in the order they were made.</summary>
		public IList<PageItem> Items
		{
			get { return _items; }
		}
		#endregion

		#region Drawing state
		/// <summary>Font of text calls; null draws in the default font.</summary>
		public Font Font
		{
			get { return _state.Font; }
			set { _state.Font = value; }
		}
		public Color ForeColor
		{
			get { return _state.ForeColor; }
			set { _state.ForeColor = value; }
		}
		public Color BackColor
		{
			get { return _state.BackColor; }
			set { _state.BackColor = value; }
		}
		public LineStyle PenStyle
		{
			get { return _state.PenStyle; }
			set { _state.PenStyle = value; }
		}
		/// <summary>Pen width in 1/144 inch; 0 draws the thinnest line.</summary>
		public short PenWidth
		{
			get { return _state.PenWidth; }
			set { _state.PenWidth = value; }
		}
		public TextAlignment TextAlignment
		{
			get { return _state.TextAlignment; }
			set { _state.TextAlignment = value; }
		}
		public VerticalTextAlignment VerticalTextAlignment
		{
			get { return _state.VerticalTextAlignment; }
			set { _state.VerticalTextAlignment = value; }
		}
		/// <summary>Text rotation in tenths of a degree, clockwise.</summary>
		public int TextAngle
		{
			get { return _state.TextAngle; }
			set { _state.TextAngle = value; }
		}
		/// <summary>Extra space between characters, in inches.</summary>
		public float CharacterSpacing
		{
			get { return _state.CharacterSpacing; }
			set { _state.CharacterSpacing = value; }
		}
		/// <summary>Extra space between lines, in inches.</summary>
		public float LineSpacing
		{
			get { return _state.LineSpacing; }
			set { _state.LineSpacing = value; }
		}
		public bool WordWrap
		{
			get { return _state.WordWrap; }
			set { _state.WordWrap = value; }
		}
		public bool RightToLeft
		{
			get { return _state.RightToLeft; }
			set { _state.RightToLeft = value; }
		}
		#endregion

		#region Recording
		private PageItem Add(PageItemKind kind, float x, float y, float w, float h)
		{
			PageItem it = _state.Clone();
			it.Kind = kind;
			it.Bounds = new RectangleF(x, y, w, h);
			_items.Add(it);
			return it;
		}

		public void FillRect(float x, float y, float w, float h)
		{
			Add(PageItemKind.Fill, x, y, w, h);
		}
		public void FillRect(RectangleF r)
		{
			FillRect(r.X, r.Y, r.Width, r.Height);
		}
		/// <summary>Fills with BackColor (unless transparent) and outlines with the pen.</summary>
		public void DrawRect(float x, float y, float w, float h)
		{
			Add(PageItemKind.Rect, x, y, w, h);
		}
		public void DrawRect(RectangleF r)
		{
			DrawRect(r.X, r.Y, r.Width, r.Height);
		}
		/// <summary>As DrawRect with rounded corners of the given ellipse size.</summary>
		public void DrawRoundRect(float x, float y, float w, float h, float cornerW, float cornerH)
		{
			PageItem it = Add(PageItemKind.RoundRect, x, y, w, h);
			it.CornerW = cornerW;
			it.CornerH = cornerH;
		}
		public void DrawEllipse(float x, float y, float w, float h)
		{
			Add(PageItemKind.Ellipse, x, y, w, h);
		}
		public void DrawLine(float x1, float y1, float x2, float y2)
		{
			Add(PageItemKind.Line, x1, y1, 0, 0).P2 = new PointF(x2, y2);
		}
		public void DrawImage(Image image, float x, float y, float w, float h)
		{
			DrawImage(image, x, y, w, h, null, null, null);
		}
		public void DrawImage(Image image, float x, float y, float w, float h, string hyperLink)
		{
			DrawImage(image, x, y, w, h, hyperLink, null, null);
		}
		public void DrawImage(Image image, float x, float y, float w, float h, string title, string description)
		{
			DrawImage(image, x, y, w, h, null, title, description);
		}
		/// <summary>Stretches the image into the rectangle; a null image draws nothing.</summary>
		public void DrawImage(Image image, float x, float y, float w, float h, string hyperLink, string title, string description)
		{
			if (image == null)
			{
				return;
			}
			PageItem it = Add(PageItemKind.Image, x, y, w, h);
			it.Image = image;
			it.HyperLink = hyperLink;
			it.Title = title;
			it.Description = description;
		}
		public void DrawBorder(Border border, float x, float y, float w, float h)
		{
			Add(PageItemKind.Border, x, y, w, h).Border = border;
		}
		/// <summary>Draws a cell border; the cell margins (1/144 inch) do not move it.</summary>
		public void DrawBorder(Border border, RectangleF r, float left, float top, float right, float bottom)
		{
			DrawBorder(border, r.X, r.Y, r.Width, r.Height);
		}
		public void DrawText(string text, float x, float y, float w, float h)
		{
			DrawText(new string[] { text }, x, y, w, h);
		}
		/// <summary>Draws lines already wrapped to the width; they are never wrapped again.</summary>
		public void DrawText(string[] lines, float x, float y, float w, float h)
		{
			DrawTextFallback(lines, x, y, w, h, null, lines);
		}
		public void DrawTextFallback(string[] lines, float x, float y, float w, float h, string[] plainLines)
		{
			DrawTextFallback(lines, x, y, w, h, null, plainLines);
		}
		/// <summary>
		/// Draws lines (for Justify, with "\n" ending each paragraph's last line); plainLines, the
		/// same lines before justification, give the item's plain Text.
		/// </summary>
		public void DrawTextFallback(string[] lines, float x, float y, float w, float h, string hyperLink, string[] plainLines)
		{
			PageItem it = Add(PageItemKind.Text, x, y, w, h);
			it.Lines = lines;
			it.HyperLink = hyperLink;
			string[] plain = new string[plainLines.Length];
			for (int i = 0; i < plain.Length; i++)
			{
				plain[i] = plainLines[i] == null ? "" : plainLines[i].TrimEnd('\n');
			}
			it.Text = string.Join("\n", plain);
		}

		/// <summary>Size in inches of the text in the current font and character spacing.</summary>
		public SizeF MeasureText(string text)
		{
			if (_measure == null)
			{
				_measure = Graphics.FromImage(new Bitmap(1, 1));
			}
			Font f = TextLayout.FontOrDefault(Font);
			SizeF sz = _measure.MeasureString(text, f, PointF.Empty, StringFormat.GenericTypographic);
			return new SizeF((sz.Width + CharacterSpacing * _measure.DpiX * Math.Max(text.Length - 1, 0)) / _measure.DpiX, sz.Height / _measure.DpiY);
		}

		public void SaveClip()
		{
			Add(PageItemKind.SaveClip, 0, 0, 0, 0);
		}
		public void IntersectClip(float x, float y, float w, float h)
		{
			Add(PageItemKind.IntersectClip, x, y, w, h);
		}
		public void IntersectClip(RectangleF r)
		{
			IntersectClip(r.X, r.Y, r.Width, r.Height);
		}
		/// <summary>Goes back to the clip of the matching SaveClip; without one it does nothing.</summary>
		public void RestoreClip()
		{
			Add(PageItemKind.RestoreClip, 0, 0, 0, 0);
		}
		/// <summary>Adds a table of contents entry at page position y (inches).</summary>
		public void AddBookmark(string text, float y)
		{
			Add(PageItemKind.Bookmark, 0, y, 0, 0).Text = text;
		}
		/// <summary>
		/// Items drawn until ControlInfoEnd carry the control's name and type. A second Begin
		/// replaces the first; End without Begin does nothing.
		/// </summary>
		public void ControlInfoBegin(ControlType type, string name, RectangleF bounds)
		{
			_state.ControlType = type;
			_state.ControlName = name;
			Add(PageItemKind.Control, bounds.X, bounds.Y, bounds.Width, bounds.Height);
		}
		public void ControlInfoEnd()
		{
			_state.ControlName = null;
			_state.ControlType = ControlType.Control;
		}
		/// <summary>Items drawn until the matching SectionInfoEnd carry the section's name and type.</summary>
		public void SectionInfoBegin(Enum type, string name)
		{
			_sections.Push(_state.Clone());
			_state.SectionType = type;
			_state.SectionName = name;
			Add(PageItemKind.Section, 0, 0, 0, 0);
		}
		public void SectionInfoEnd()
		{
			if (_sections.Count > 0)
			{
				PageItem outer = _sections.Pop();
				_state.SectionType = outer.SectionType;
				_state.SectionName = outer.SectionName;
			}
		}
		#endregion

		#region Replay
		/// <summary>
		/// Replays the page onto g, mapping the whole paper (Width x Height inches) onto bounds,
		/// which is in g's pixels.
		/// </summary>
		public void Draw(Graphics g, RectangleF bounds)
		{
			float sx = bounds.Width / _width, sy = bounds.Height / _height;
			GraphicsState outer = g.Save();
			Stack<GraphicsState> clips = new Stack<GraphicsState>();
			g.IntersectClip(bounds);
			foreach (PageItem it in _items)
			{
				RectangleF r = new RectangleF(bounds.X + it.Bounds.X * sx, bounds.Y + it.Bounds.Y * sy, it.Bounds.Width * sx, it.Bounds.Height * sy);
				switch (it.Kind)
				{
					case PageItemKind.Fill:
						Fill(g, it, r);
						break;
					case PageItemKind.Rect:
					case PageItemKind.RoundRect:
					case PageItemKind.Ellipse:
						using (GraphicsPath path = Shape(it, r, sx, sy))
						{
							if (it.BackColor.A != 0)
							{
								using (SolidBrush b = new SolidBrush(it.BackColor))
								{
									g.FillPath(b, path);
								}
							}
							using (Pen pen = MakePen(it, sy))
							{
								if (pen != null)
								{
									g.DrawPath(pen, path);
								}
							}
						}
						break;
					case PageItemKind.Line:
						using (Pen pen = MakePen(it, sy))
						{
							if (pen != null)
							{
								g.DrawLine(pen, r.X, r.Y, bounds.X + it.P2.X * sx, bounds.Y + it.P2.Y * sy);
							}
						}
						break;
					case PageItemKind.Image:
						g.DrawImage(it.Image, r);
						break;
					case PageItemKind.Border:
						it.Border.Render(g, r, sy);
						break;
					case PageItemKind.Text:
						TextLayout.DrawLines(g, it.Lines, r, sy, it.Font, it.ForeColor, it.TextAlignment, it.VerticalTextAlignment,
							it.CharacterSpacing, it.LineSpacing, it.RightToLeft, it.TextAngle);
						break;
					case PageItemKind.SaveClip:
						clips.Push(g.Save());
						break;
					case PageItemKind.IntersectClip:
						g.IntersectClip(r);
						break;
					case PageItemKind.RestoreClip:
						if (clips.Count > 0)
						{
							g.Restore(clips.Pop());
						}
						break;
				}
			}
			g.Restore(outer);
		}

		private static void Fill(Graphics g, PageItem it, RectangleF r)
		{
			if (it.BackColor.A == 0)
			{
				return;
			}
			using (SolidBrush b = new SolidBrush(it.BackColor))
			{
				g.FillRectangle(b, r);
			}
		}

		private static GraphicsPath Shape(PageItem it, RectangleF r, float sx, float sy)
		{
			GraphicsPath path = new GraphicsPath();
			if (it.Kind == PageItemKind.Ellipse)
			{
				path.AddEllipse(r);
			}
			else if (it.Kind == PageItemKind.RoundRect && it.CornerW > 0 && it.CornerH > 0)
			{
				float cw = Math.Min(it.CornerW * sx, r.Width), ch = Math.Min(it.CornerH * sy, r.Height);
				path.AddArc(r.X, r.Y, cw, ch, 180, 90);
				path.AddArc(r.Right - cw, r.Y, cw, ch, 270, 90);
				path.AddArc(r.Right - cw, r.Bottom - ch, cw, ch, 0, 90);
				path.AddArc(r.X, r.Bottom - ch, cw, ch, 90, 90);
				path.CloseFigure();
			}
			else
			{
				path.AddRectangle(r);
			}
			return path;
		}

		/// <summary>The item's pen at scale s pixels per inch, or null for a transparent pen.</summary>
		private static Pen MakePen(PageItem it, float s)
		{
			if (it.PenStyle == LineStyle.Transparent || it.ForeColor.A == 0)
			{
				return null;
			}
			Pen pen = new Pen(it.ForeColor, Math.Max(it.PenWidth * s / 144f, 1f));
			pen.DashStyle = (DashStyle)(it.PenStyle - 1);
			return pen;
		}
		#endregion
	}
}
