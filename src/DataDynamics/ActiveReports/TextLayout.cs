using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using DataDynamics.ActiveReports.InternalC;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Wraps and measures a control's text in inches. Label, TextBox, ReportInfo and CheckBox each
	/// call it under their own member names, which all reach the same state. A line advances by
	/// the font's line spacing (family line spacing / em height * size / 72) plus the extra line
	/// spacing, the pitch the controls' page-cut code uses.
	/// </summary>
	internal class TextLayout
	{
		internal string text;
		internal TextAlignment alignment = TextAlignment.Left;
		internal VerticalTextAlignment verticalAlignment = VerticalTextAlignment.Top;
		internal bool multiline = true;
		internal bool wordWrap = true;
		internal bool rightToLeft;
		/// <summary>Rotation in whole degrees, counter-clockwise (designer drawing only).</summary>
		internal int angle;
		internal float charSpacing;
		internal float lineSpace;
		internal bool justifyLastLine;
		internal bool Internal;
		internal float TopAttribute;
		internal float Pad;
		internal bool WantBox;
		internal bool m_bEllipsis;

		private Font font;
		private Color color = Color.Black;
		// Wrapped lines; a line ending a paragraph ends with "\n".
		private List<string> lines = new List<string>();

		#region Caller names
		internal string TextAttribute
		{
			get { return text; }
			set { text = value; }
		}
		internal string Text
		{
			get { return text; }
			set { text = value; }
		}
		internal TextAlignment TextAlign
		{
			get { return alignment; }
			set { alignment = value; }
		}
		internal TextAlignment LeftToRight
		{
			get { return alignment; }
			set { alignment = value; }
		}
		internal VerticalTextAlignment VerticalAlignment
		{
			get { return verticalAlignment; }
			set { verticalAlignment = value; }
		}
		internal VerticalTextAlignment TopDown
		{
			get { return verticalAlignment; }
			set { verticalAlignment = value; }
		}
		internal VerticalTextAlignment lineAlignment
		{
			get { return verticalAlignment; }
			set { verticalAlignment = value; }
		}
		internal bool MultiLineAttribute
		{
			get { return multiline; }
			set { multiline = value; }
		}
		internal bool IsMultiline
		{
			get { return multiline; }
			set { multiline = value; }
		}
		internal bool WrapAttribute
		{
			get { return wordWrap; }
			set { wordWrap = value; }
		}
		internal bool m_bWordWrap
		{
			get { return wordWrap; }
			set { wordWrap = value; }
		}
		internal bool RTLAttribute
		{
			get { return rightToLeft; }
			set { rightToLeft = value; }
		}
		internal bool IsRTL
		{
			get { return rightToLeft; }
			set { rightToLeft = value; }
		}
		internal float CharacterSpacingAttribute
		{
			get { return charSpacing; }
			set { charSpacing = value; }
		}
		internal float LineSpacingAttribute
		{
			get { return lineSpace; }
			set { lineSpace = value; }
		}

		/// <summary>Sets the font and colour; the range always covers the whole text.</summary>
		internal void SetFormat(int start, int length, Font f, Color c)
		{
			font = f;
			color = c;
		}
		internal void ApplyFont(int start, int length, Font f, Color c)
		{
			SetFormat(start, length, f, c);
		}
		internal void Font(int start, int length, Font f, Color c)
		{
			SetFormat(start, length, f, c);
		}
		internal void EnsureCharAttributes(int start, int length, Font f, Color c)
		{
			SetFormat(start, length, f, c);
		}

		internal void Wrap(GraphicsCache cache, float width)
		{
			WrapText(cache, width);
		}
		internal void Prepare(GraphicsCache cache, float width)
		{
			WrapText(cache, width);
		}
		internal void EnsureMetrics(GraphicsCache cache, float width)
		{
			WrapText(cache, width);
		}
		internal string[] GetContent()
		{
			return GetLines();
		}
		internal string[] GetLinesForJustify(int start)
		{
			return GetLines(start);
		}
		internal SizeF GetOptimizeSize(GraphicsCache cache, float width)
		{
			return GetPreferredSize(cache, width);
		}
		internal void Draw(GraphicsCache cache, RectangleF r)
		{
			DrawText(cache, r);
		}
		internal void Paint(GraphicsCache cache, RectangleF r)
		{
			DrawText(cache, r);
		}
		internal void RenderNormal(GraphicsCache cache, RectangleF r)
		{
			DrawText(cache, r);
		}
		#endregion

		/// <summary>
		/// Breaks the text into lines no wider than width inches: at line breaks when multiline
		/// (otherwise they count as spaces), then at spaces when wordWrap is on and width is above
		/// zero; a word wider than width is broken between characters.
		/// </summary>
		internal void WrapText(GraphicsCache cache, float width)
		{
			lines.Clear();
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			Font f = FontOrDefault(font);
			string s = multiline ? text.Replace("\r\n", "\n").Replace('\r', '\n') : text.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
			bool wrap = wordWrap && width > 0;
			float limit = width * cache.DpiX;
			float spacing = charSpacing * cache.DpiX;
			foreach (string para in s.Split('\n'))
			{
				if (!wrap)
				{
					lines.Add(para + "\n");
					continue;
				}
				string line = null;
				foreach (string word in para.Split(' '))
				{
					if (line == null)
					{
						line = word;
					}
					else if (Measure(cache.Graphics, line + " " + word, f, cache.StringFormat, spacing) <= limit)
					{
						line += " " + word;
						continue;
					}
					else
					{
						// Spaces at a wrap point neither end this line nor start the next.
						lines.Add(line.TrimEnd(' '));
						line = word;
						if (word.Length == 0)
						{
							line = null;
							continue;
						}
					}
					// Break a word too wide for the line between characters, at least one a line.
					while (line.Length > 1 && Measure(cache.Graphics, line, f, cache.StringFormat, spacing) > limit)
					{
						int n = line.Length - 1;
						while (n > 1 && Measure(cache.Graphics, line.Substring(0, n), f, cache.StringFormat, spacing) > limit)
						{
							n--;
						}
						lines.Add(line.Substring(0, n));
						line = line.Substring(n);
					}
				}
				lines.Add((line ?? "") + "\n");
			}
		}

		/// <summary>The wrapped lines; null when the text is null, empty for empty text.</summary>
		internal string[] GetLines()
		{
			if (text == null)
			{
				return null;
			}
			string[] res = new string[lines.Count];
			for (int i = 0; i < res.Length; i++)
			{
				res[i] = lines[i].TrimEnd('\n');
			}
			return res;
		}

		/// <summary>
		/// The wrapped lines from index start, for justified drawing: a line that ends a paragraph
		/// keeps a trailing "\n" (so it is not stretched) unless justifyLastLine is set.
		/// </summary>
		internal string[] GetLines(int start)
		{
			if (text == null)
			{
				return null;
			}
			string[] res = new string[Math.Max(lines.Count - start, 0)];
			for (int i = 0; i < res.Length; i++)
			{
				res[i] = justifyLastLine ? lines[start + i].TrimEnd('\n') : lines[start + i];
			}
			return res;
		}

		/// <summary>
		/// Size in inches of the text wrapped at width: the widest line, and n lines of the font's
		/// line height with the extra line spacing between them.
		/// </summary>
		internal SizeF GetPreferredSize(GraphicsCache cache, float width)
		{
			WrapText(cache, width);
			Font f = FontOrDefault(font);
			float w = 0;
			foreach (string line in GetLines())
			{
				w = Math.Max(w, Measure(cache.Graphics, line, f, cache.StringFormat, charSpacing * cache.DpiX) / cache.DpiX);
			}
			int n = lines.Count;
			return new SizeF(w, n == 0 ? 0 : n * LineHeight(f) + (n - 1) * lineSpace);
		}

		/// <summary>Draws the wrapped lines onto the cache's Graphics; r is in inches.</summary>
		internal void DrawText(GraphicsCache cache, RectangleF r)
		{
			string[] l = alignment == TextAlignment.Justify ? GetLines(0) : GetLines();
			if (l == null)
			{
				return;
			}
			RectangleF px = new RectangleF(r.X * cache.DpiX, r.Y * cache.DpiY, r.Width * cache.DpiX, r.Height * cache.DpiY);
			DrawLines(cache.Graphics, l, px, cache.DpiY, font, color, alignment, verticalAlignment, charSpacing, lineSpace, rightToLeft, -angle * 10);
		}

		#region Shared measuring and drawing
		internal static Font FontOrDefault(Font f)
		{
			return f == null ? SystemFonts.DefaultFont : f;
		}

		/// <summary>Height in inches of one line of the font, without extra spacing.</summary>
		internal static float LineHeight(Font f)
		{
			FontFamily ff = f.FontFamily;
			return ff.GetLineSpacing(f.Style) / (float)ff.GetEmHeight(f.Style) * (f.SizeInPoints / 72f);
		}

		/// <summary>Width of s in g's units, plus spacing between each pair of characters.</summary>
		internal static float Measure(Graphics g, string s, Font f, StringFormat fmt, float spacing)
		{
			if (s.Length == 0)
			{
				return 0;
			}
			float w = g.MeasureString(s, f, PointF.Empty, fmt).Width;
			return w + spacing * (s.Length - 1);
		}

		/// <summary>
		/// Draws wrapped lines into px (pixels of g) at s pixels to the inch; spacing is in inches,
		/// angle in tenths of a degree clockwise. Line i lies at top + i * (line height + lineSpacing);
		/// the lines are not wrapped again, and a line wider than the box is squeezed to fit.
		/// For Justify, a line is stretched unless it ends with "\n" or is the last one.
		/// </summary>
		internal static void DrawLines(Graphics g, string[] lines, RectangleF px, float s, Font font, Color color,
			TextAlignment align, VerticalTextAlignment valign, float charSpacing, float lineSpacing, bool rtl, int angle)
		{
			if (lines == null || lines.Length == 0 || color.A == 0)
			{
				return;
			}
			Font f0 = FontOrDefault(font);
			GraphicsState state = g.Save();
			RectangleF box = px;
			if (angle != 0)
			{
				g.TranslateTransform(px.X + px.Width / 2, px.Y + px.Height / 2);
				g.RotateTransform(angle / 10f);
				box = (angle % 1800 == 900 || angle % 1800 == -900)
					? new RectangleF(-px.Height / 2, -px.Width / 2, px.Height, px.Width)
					: new RectangleF(-px.Width / 2, -px.Height / 2, px.Width, px.Height);
			}
			g.IntersectClip(box);
			g.TextRenderingHint = TextRenderingHint.AntiAlias;
			if (rtl && align == TextAlignment.Left || align == TextAlignment.General)
			{
				align = rtl ? TextAlignment.Right : TextAlignment.Left;
			}
			else if (rtl && align == TextAlignment.Right)
			{
				align = TextAlignment.Left;
			}
			StringFormat fmt = StringFormat.GenericTypographic;
			float lh = LineHeight(f0) * s, ls = lineSpacing * s, cs = charSpacing * s;
			float height = lines.Length * lh + (lines.Length - 1) * ls;
			float y = box.Y;
			if (valign == VerticalTextAlignment.Middle)
			{
				y += (box.Height - height) / 2;
			}
			else if (valign == VerticalTextAlignment.Bottom)
			{
				y += box.Height - height;
			}
			using (Font f = new Font(f0.FontFamily, f0.SizeInPoints * s / 72f, f0.Style, GraphicsUnit.Pixel))
			using (SolidBrush brush = new SolidBrush(color))
			{
				for (int i = 0; i < lines.Length; i++, y += lh + ls)
				{
					string line = lines[i] ?? "";
					bool stretch = align == TextAlignment.Justify && !line.EndsWith("\n") && i < lines.Length - 1;
					line = line.TrimEnd('\n');
					if (stretch)
					{
						DrawJustified(g, line, f, brush, fmt, cs, box.X, y, box.Width);
						continue;
					}
					float w = Measure(g, line, f, fmt, cs);
					float x = box.X;
					if (align == TextAlignment.Right)
					{
						x = box.Right - w;
					}
					else if (align == TextAlignment.Center)
					{
						x = box.X + (box.Width - w) / 2;
					}
					if (w > box.Width)
					{
						// Zooming can widen text a little; squeeze it rather than lose characters.
						GraphicsState sq = g.Save();
						g.TranslateTransform(box.X, y);
						g.ScaleTransform(box.Width / w, 1);
						DrawRun(g, line, f, brush, fmt, cs, 0, 0);
						g.Restore(sq);
					}
					else
					{
						DrawRun(g, line, f, brush, fmt, cs, x, y);
					}
				}
			}
			g.Restore(state);
		}

		private static void DrawJustified(Graphics g, string line, Font f, Brush brush, StringFormat fmt, float cs, float x, float y, float width)
		{
			string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			float[] widths = new float[words.Length];
			float total = 0;
			for (int i = 0; i < words.Length; i++)
			{
				widths[i] = Measure(g, words[i], f, fmt, cs);
				total += widths[i];
			}
			float gap = words.Length > 1 ? (width - total) / (words.Length - 1) : 0;
			for (int i = 0; i < words.Length; i++)
			{
				DrawRun(g, words[i], f, brush, fmt, cs, x, y);
				x += widths[i] + gap;
			}
		}

		private static void DrawRun(Graphics g, string s, Font f, Brush brush, StringFormat fmt, float cs, float x, float y)
		{
			if (cs == 0)
			{
				g.DrawString(s, f, brush, x, y, fmt);
				return;
			}
			foreach (char c in s)
			{
				string one = c.ToString();
				g.DrawString(one, f, brush, x, y, fmt);
				x += g.MeasureString(one, f, PointF.Empty, fmt).Width + cs;
			}
		}
		#endregion
	}
}
