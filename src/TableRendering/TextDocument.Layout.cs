using System;
using System.Collections;
using System.Drawing;
using DataDynamics.ActiveReports.Document;

namespace TableRendering
{
	/// <summary>
	/// Line layout, measuring and painting. Lines are laid out in inches and painted by TableCell.
	/// </summary>
	internal partial class TextDocument
	{
		/// <summary>
		/// The document's pictures with their data and size in inches.
		/// </summary>
		internal class PictureList
		{
			internal class Entry
			{
				internal Image img;
				internal byte[] data;
				internal PictureInfo.hy kind;
				internal float w, h;
			}

			private ArrayList items = new ArrayList();

			internal Entry this[int index]
			{
				get
				{
					return (Entry)items[index];
				}
			}

			internal int Add(Image img, byte[] data, PictureInfo.hy kind, float w, float h)
			{
				Entry e = new Entry();
				e.img = img;
				e.data = data;
				e.kind = kind;
				e.w = w;
				e.h = h;
				return items.Add(e);
			}

			/// <summary>Draws picture index at x, y in device pixels.</summary>
			internal void eic(Graphics g, int index, float x, float y)
			{
				Entry e = this[index];
				g.DrawImage(e.img, x, y, e.w * g.DpiX, e.h * g.DpiY);
			}

			/// <summary>Draws picture index at x, y in page inches.</summary>
			internal void eid(Page page, int index, float x, float y)
			{
				Entry e = this[index];
				page.DrawImage(e.img, x, y, e.w, e.h);
			}
		}

		private Hashtable fontCache = new Hashtable();

		private string FontKey(CharFormat cf)
		{
			return FaceOf(cf) + "|" + cf.gxr + "|" + cf.gxf + cf.gxg + cf.gxn + cf.gxl;
		}

		private Font FontOf(CharFormat cf)
		{
			string key = FontKey(cf);
			Font font = (Font)fontCache[key];
			if (font == null)
			{
				FontStyle style = (cf.gxf ? FontStyle.Bold : 0) | (cf.gxg ? FontStyle.Italic : 0) | (cf.gxn ? FontStyle.Underline : 0) | (cf.gxl ? FontStyle.Strikeout : 0);
				font = new Font(FaceOf(cf), cf.gxr > 0 ? cf.gxr / 2f : 12f, style, GraphicsUnit.Point);
				fontCache[key] = font;
			}
			return font;
		}

		/// <summary>Ascent and descent of the font in inches, shifted by the offset in points (+ = down).</summary>
		private static void Metrics(Font font, int offset, out float ascent, out float descent)
		{
			FontFamily family = font.FontFamily;
			float em = family.GetEmHeight(font.Style);
			float size = font.SizeInPoints / 72f;
			ascent = size * family.GetCellAscent(font.Style) / em;
			descent = size * family.GetLineSpacing(font.Style) / em - ascent;
			ascent -= offset / 72f;
			descent += offset / 72f;
		}

		private static bool Same(CharFormat a, CharFormat b)
		{
			return !(a is PictureFormat) && !(b is PictureFormat) && a.gxf == b.gxf && a.gxg == b.gxg && a.gxh == b.gxh && a.gxi == b.gxi && a.gxj == b.gxj && a.gxk == b.gxk
				&& a.gxl == b.gxl && a.gxm == b.gxm && a.gxn == b.gxn && a.gxp == b.gxp && a.gxr == b.gxr && a.gxs == b.gxs;
		}

		/// <summary>
		/// Lays the text out at widthIn inches: TextLayout2.TextLine items, each with pieces of one
		/// format. A paragraph wraps at word ends when WordWrap is on; a word longer than the line
		/// stays whole.
		/// </summary>
		internal ArrayList Layout(float widthIn)
		{
			ArrayList lines = new ArrayList();
			string s = text.ToString();
			using (Bitmap bmp = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bmp))
			using (StringFormat fmt = (StringFormat)StringFormat.GenericTypographic.Clone())
			{
				fmt.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
				int start = 0;
				for (int p = 0; p < paras.Count; p++)
				{
					int end = s.IndexOf('\n', start);
					if (end < 0)
					{
						end = s.Length;
						// An empty last paragraph (after the last paragraph mark, or of an empty text) has no line.
						if (start == end)
							break;
					}
					LayoutParagraph(g, fmt, lines, (ParaFormat)paras[p], s, start, end, widthIn);
					start = end + 1;
				}
			}
			return lines;
		}

		private void LayoutParagraph(Graphics g, StringFormat fmt, ArrayList lines, ParaFormat pf, string s, int start, int end, float widthIn)
		{
			float left = pf.gyr / 1440f, right = widthIn - pf.gys / 1440f;
			float x = left + pf.gyt / 1440f, ascent = 0, descent = 0, contentLeft = -1, contentRight = 0;
			TextLayout2.TextLine line = new TextLayout2.TextLine();
			CharFormat lastFormat = null;
			bool first = true, empty = true;
			for (int i = start; i < end; )
			{
				CharFormat cf = (CharFormat)chars[i];
				int j = i + 1;
				if (cf.gxh)
				{
					i = j;
					continue;
				}
				float a, d, w, trimmed;
				string token = null;
				Font font = null;
				PictureFormat pic = cf as PictureFormat;
				if (pic != null)
				{
					w = trimmed = knq[pic.pic].w;
					a = knq[pic.pic].h;
					d = 0;
				}
				else
				{
					font = FontOf(cf);
					Metrics(font, cf.gxp, out a, out d);
					if (s[i] == '\t')
						w = trimmed = NextTab(pf, x) - x;
					else
					{
						if (s[i] != ' ')
						{
							while (j < end && s[j] != ' ' && s[j] != '\t' && Same(cf, (CharFormat)chars[j]))
								j++;
						}
						while (j < end && s[j] == ' ' && Same(cf, (CharFormat)chars[j]))
							j++;
						token = s.Substring(i, j - i);
						if (cf.gxk)
							token = token.ToUpper();
						w = Measure(g, fmt, token, font);
						string trim = token.TrimEnd(' ');
						trimmed = trim.Length == token.Length ? w : trim.Length == 0 ? 0 : Measure(g, fmt, trim, font);
					}
				}
				if (wordWrap && !empty && x + trimmed > right)
				{
					FinishLine(lines, line, pf, first, ascent, descent, contentLeft, contentRight);
					line = new TextLayout2.TextLine();
					first = false;
					x = left;
					ascent = descent = 0;
					contentLeft = -1;
					contentRight = 0;
				}
				empty = false;
				ascent = Math.Max(ascent, a);
				descent = Math.Max(descent, d);
				if (pic != null || token != null)
				{
					TextLayout2.TextLine.TextPiece last = line.frf() > 0 ? line.frg(line.frf() - 1) : null;
					if (last != null && token != null && last.frs == -1 && Same(cf, lastFormat) && Math.Abs(last.frn + last.fro - x) < 1e-4f)
					{
						last.frp += token;
						last.fro += w;
					}
					else
					{
						TextLayout2.TextLine.TextPiece piece = new TextLayout2.TextLine.TextPiece();
						piece.frn = x;
						piece.fro = w;
						piece.frj = a;
						piece.frl = a + d;
						if (pic != null)
							piece.frs = pic.pic;
						else
						{
							piece.frp = token;
							piece.frm = font;
							piece.frq = ForeOf(cf);
							piece.frr = BackOf(cf);
						}
						line.pieces.Add(piece);
						lastFormat = cf;
					}
					if (contentLeft < 0)
						contentLeft = x;
					contentRight = x + trimmed;
				}
				x += w;
				i = j;
			}
			if (empty)
			{
				CharFormat cf = end < chars.Count ? (CharFormat)chars[end] : current;
				Metrics(FontOf(cf), cf.gxp, out ascent, out descent);
			}
			FinishLine(lines, line, pf, first, ascent, descent, contentLeft, contentRight);
			line.fqt += pf.gyv / 1440f;
		}

		/// <summary>Width of s in inches.</summary>
		private static float Measure(Graphics g, StringFormat fmt, string s, Font font)
		{
			return g.MeasureString(s, font, PointF.Empty, fmt).Width / g.DpiX;
		}

		private void FinishLine(ArrayList lines, TextLayout2.TextLine line, ParaFormat pf, bool first, float ascent, float descent, float contentLeft, float contentRight)
		{
			float height = ascent + descent;
			int sl = pf.gyz.gxz;
			if (sl != 0)
			{
				if (pf.gyz.gya)
					height = height * sl / 240f;
				else if (sl > 0)
					height = Math.Max(height, sl / 1440f);
				else
					height = -sl / 1440f;
			}
			line.fqt = height;
			line.fqu = ascent;
			if (first)
			{
				line.fqt += pf.gyq / 1440f;
				line.fqu += pf.gyq / 1440f;
			}
			line.fqv = pf.gys / 1440f;
			line.fqw = pf.gyu == 1 ? 1 : pf.gyu == 2 ? 2 : 0;
			line.fqx = contentLeft < 0 ? 0 : contentRight - contentLeft;
			line.fqz = pf.gzf ? 1 : 0;
			lines.Add(line);
		}

		/// <summary>The next tab stop after x (inches): the paragraph's stops, then the default ones.</summary>
		private float NextTab(ParaFormat pf, float x)
		{
			if (pf.gzh != null)
			{
				foreach (short stop in pf.gzh)
				{
					if (stop / 1440f > x + 1e-4f)
						return stop / 1440f;
				}
			}
			float tab = defaultTab / 1440f;
			return ((int)Math.Floor(x / tab + 1e-4f) + 1) * tab;
		}

		/// <summary>Designer view: draws the text at location (inches) on g.</summary>
		internal void DrawText(Graphics g, PointF location, float widthIn, float startOffset, float heightIn)
		{
			TableCell cell = new TableCell();
			cell.Context = this;
			cell.Lines = Layout(widthIn);
			cell.DrawLines(g, new RectangleF(location.X, location.Y, widthIn, heightIn), startOffset, heightIn);
		}

		/// <summary>
		/// Draws the lines between startPos and endPos (inches from the top of the text) onto page,
		/// the line at startPos at location.
		/// </summary>
		internal void PrintText(Graphics g, Page page, PointF location, float widthIn, float startPos, float endPos)
		{
			// The pieces are already wrapped.
			page.WordWrap = false;
			TableCell cell = new TableCell();
			cell.Context = this;
			cell.Lines = Layout(widthIn);
			cell.DrawLinesToPage(page, location, widthIn, startPos, endPos);
		}

		/// <summary>Height of the text in inches at widthIn.</summary>
		internal float MeasureHeight(float widthIn)
		{
			float height = 0;
			foreach (TextLayout2.TextLine line in Layout(widthIn))
				height += line.fqt;
			return height;
		}

		/// <summary>
		/// Where to cut the text at pos (inches): the bottom of the last line that ends at or above
		/// pos, or pos when the text fits or no line does.
		/// </summary>
		internal float HandleCut(float widthIn, float pos)
		{
			float y = 0;
			foreach (TextLayout2.TextLine line in Layout(widthIn))
			{
				if (y + line.fqt > pos)
					return y > 0 ? y : pos;
				y += line.fqt;
			}
			return pos;
		}
	}
}
