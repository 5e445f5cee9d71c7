/*
 * Tests how a page records drawing: each drawing call stores an item carrying the page's current
 * colours, pen and font, and Page.Draw replays the items onto a Graphics scaled to a target
 * rectangle. Most tests replay onto a bitmap at a chosen pixels-per-inch, then check pixel colours
 * or the bounds of dark pixels, so expected positions are inches times that scale. Text tests also
 * drive TextLayout's wrapping and measuring through a GraphicsCache, and compare line positions
 * with a pitch worked out from the font family's metrics.
 */
using System;
using System.Drawing;
using System.Linq;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.InternalC;
using Xunit;
using Doc = DataDynamics.ActiveReports.Document.Document;

namespace ReportEngine.Tests
{
	public class DocumentTests
	{
		static Font TestFont(float size)
		{
			return new Font(FontFamily.GenericSansSerif, size);
		}

		static Bitmap Replay(Page page, float pixelsPerInch)
		{
			// The bitmap is the page size times pixelsPerInch, truncated to whole pixels; a 4 in
			// page at 50 ppi is 200 pixels wide.
			var bmp = new Bitmap((int)(page.Width * pixelsPerInch), (int)(page.Height * pixelsPerInch));
			using (var g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.White);
				page.Draw(g, new RectangleF(0, 0, bmp.Width, bmp.Height));
			}
			return bmp;
		}

		static bool Near(Color c, Color want)
		{
			// Each channel must be within 39 of the wanted colour, so blended edge pixels still
			// match.
			return Math.Abs(c.R - want.R) < 40 && Math.Abs(c.G - want.G) < 40 && Math.Abs(c.B - want.B) < 40;
		}

		/// <summary>Bounds (pixels) of the non-white pixels inside r, or Rectangle.Empty.</summary>
		static Rectangle Ink(Bitmap bmp, Rectangle r)
		{
			// A pixel counts as ink when any channel is below 160. The loops clamp r to the
			// bitmap, and the result's right and bottom are one past the last ink pixel.
			int l = int.MaxValue, t = int.MaxValue, ri = -1, b = -1;
			for (int y = Math.Max(r.Top, 0); y < Math.Min(r.Bottom, bmp.Height); y++)
			{
				for (int x = Math.Max(r.Left, 0); x < Math.Min(r.Right, bmp.Width); x++)
				{
					Color c = bmp.GetPixel(x, y);
					if (c.R < 160 || c.G < 160 || c.B < 160)
					{
						l = Math.Min(l, x); t = Math.Min(t, y); ri = Math.Max(ri, x); b = Math.Max(b, y);
					}
				}
			}
			return ri < 0 ? Rectangle.Empty : Rectangle.FromLTRB(l, t, ri + 1, b + 1);
		}

		static GraphicsCache Cache()
		{
			// Used only for measuring; the tests divide measured widths by this Graphics' DpiX to
			// get inches.
			return new GraphicsCache(Graphics.FromImage(new Bitmap(1, 1)));
		}

		/// <summary>
		/// Control items mark the start and end of txt1; filtering them out leaves the five drawing
		/// calls in the order they were made.
		/// </summary>
		[Fact]
		public void PageRecordsDrawingInOrderAndReplaysIt()
		{
			var page = new Page();
			page.Font = TestFont(20);
			page.ForeColor = Color.Black;
			page.ControlInfoBegin(ControlType.TextBox, "txt1", new RectangleF(1, 1, 3, 0.5f));
			page.DrawText(new[] { "Hello" }, 1, 1, 3, 0.5f);
			page.ControlInfoEnd();
			page.ForeColor = Color.Blue;
			page.PenStyle = LineStyle.Solid;
			page.PenWidth = 6;
			page.DrawLine(1, 3, 4, 3);
			page.BackColor = Color.Yellow;
			page.DrawRect(1, 4, 1, 1);
			var image = new Bitmap(4, 4);
			using (var g = Graphics.FromImage(image))
				g.Clear(Color.Red);
			page.DrawImage(image, 3, 4, 1, 1, "http://x", "title", "desc");
			var border = new Border { BottomStyle = BorderLineStyle.ExtraThickSolid, BottomColor = Color.Green };
			page.DrawBorder(border, 1, 6, 2, 0.5f);

			var drawn = page.Items.Where(i => i.Kind != PageItemKind.Control).ToList();
			Assert.Equal(new[] { PageItemKind.Text, PageItemKind.Line, PageItemKind.Rect, PageItemKind.Image, PageItemKind.Border },
				drawn.Select(i => i.Kind).ToArray());
			// Each item keeps the page state from when it was drawn. The line took blue and a
			// transparent back colour before yellow was set, and it has no ControlName because
			// ControlInfoEnd came first.
			var text = drawn[0];
			Assert.Equal(new[] { "Hello" }, text.Lines);
			Assert.Equal("Hello", text.Text);
			Assert.Equal(new RectangleF(1, 1, 3, 0.5f), text.Bounds);
			Assert.Equal("txt1", text.ControlName);
			Assert.Equal(ControlType.TextBox, text.ControlType);
			Assert.Equal(20f, text.Font.Size);
			Assert.Equal(Color.Black, text.ForeColor);
			Assert.Equal(new PointF(4, 3), drawn[1].P2);
			Assert.Equal(Color.Blue, drawn[1].ForeColor);
			Assert.Equal((short)6, drawn[1].PenWidth);
			Assert.Null(drawn[1].ControlName);
			Assert.Equal(Color.Yellow, drawn[2].BackColor);
			Assert.Equal(Color.Transparent, drawn[1].BackColor);
			Assert.Same(image, drawn[3].Image);
			Assert.Equal("desc", drawn[3].Description);
			Assert.Same(border, drawn[4].Border);

			// The page is replayed at two scales and every check is in inches times s: the line at
			// y 3, the yellow fill inside a blue-outlined rectangle, the red image, and the green
			// bottom border of the 6 to 6.5 in box, above which the 6.1 to 6.4 in band stays
			// empty.
			foreach (float s in new[] { 100f, 50f })
			{
				Bitmap bmp = Replay(page, s);
				Func<float, float, Color> at = (x, y) => bmp.GetPixel((int)(x * s), (int)(y * s));
				Rectangle ink = Ink(bmp, Rectangle.FromLTRB(0, 0, bmp.Width, (int)(2.5 * s)));
				// The text must start inside its box at (1, 1) and end above 1.5 in, with one
				// pixel of slack.
				Assert.True(ink.Left >= 1 * s - 1 && ink.Top >= 1 * s - 1 && ink.Bottom <= 1.5 * s + 1, "text ink " + ink);
				Assert.True(ink.Width > 0.3 * s && ink.Right < 2.5 * s, "text width " + ink);
				Assert.True(Near(at(2.5f, 3), Color.Blue));
				Assert.True(Near(at(1.5f, 4.5f), Color.Yellow));
				Assert.True(Near(at(1.01f, 4.5f), Color.Blue), "rectangle outline");
				Assert.True(Near(at(3.5f, 4.5f), Color.Red));
				Assert.True(Near(at(2, 6.48f), Color.Green));
				Assert.Equal(Rectangle.Empty, Ink(bmp, Rectangle.FromLTRB(0, (int)(6.1 * s), bmp.Width, (int)(6.4 * s))));
			}
		}

		/// <summary>
		/// Wrapped to 1 in, the lines joined with single spaces give back the text, so here the
		/// breaks fall at spaces; each line measures at most 1 in.
		/// </summary>
		[Fact]
		public void TextLayoutWrapsAlignsAndMeasuresAsTheControls()
		{
			GraphicsCache cache = Cache();
			Font font = TestFont(10);
			string words = "alpha beta gamma delta epsilon zeta eta theta iota kappa";
			var layout = new TextLayout();
			layout.TextAttribute = words;
			layout.ApplyFont(0, words.Length, font, Color.Black);
			layout.Wrap(cache, 1f);
			string[] lines = layout.GetLines();
			Assert.True(lines.Length > 2);
			Assert.Equal(words, string.Join(" ", lines));
			foreach (string line in lines)
				Assert.True(TextLayout.Measure(cache.Graphics, line, font, cache.StringFormat, 0) / cache.DpiX <= 1f, line);

			// Multiline keeps line breaks; single line turns them into spaces; no wrap keeps paragraphs whole.
			layout.TextAttribute = "one two\r\nthree";
			layout.Wrap(cache, 5f);
			Assert.Equal(new[] { "one two", "three" }, layout.GetLines());
			layout.MultiLineAttribute = false;
			layout.Wrap(cache, 5f);
			Assert.Equal(new[] { "one two three" }, layout.GetLines());
			layout.WrapAttribute = false;
			layout.TextAttribute = words;
			layout.Wrap(cache, 1f);
			Assert.Equal(new[] { words }, layout.GetLines());

			// Preferred size: n lines at the pitch the controls' page-cut code uses, less the last gap.
			var info = new TextLayout();
			info.Text = words;
			info.Font(0, words.Length, font, Color.Black);
			info.LineSpacingAttribute = 0.05f;
			SizeF size = info.GetPreferredSize(cache, 1f);
			int n = info.GetLines().Length;
			// Pitch in inches is line spacing over em height, times the font size in inches, plus
			// the 0.05 spacing; n lines are n pitches with no gap after the last.
			float pitch = font.FontFamily.GetLineSpacing(font.Style) / (float)font.FontFamily.GetEmHeight(font.Style) * (font.SizeInPoints / 72f) + 0.05f;
			Assert.Equal(n * pitch - 0.05f, size.Height, 4);
			Assert.True(size.Width <= 1f && size.Width > 0.5f);

			// Alignment, drawn as the controls draw: wrapped lines on a page.
			var page = new Page { Width = 4, Height = 4, Font = font, ForeColor = Color.Black };
			var label = new TextLayout();
			label.text = words;
			label.SetFormat(0, words.Length, font, Color.Black);
			label.WrapText(cache, 2f);
			int y = 0;
			foreach (TextAlignment a in new[] { TextAlignment.Left, TextAlignment.Center, TextAlignment.Right, TextAlignment.Justify })
			{
				page.TextAlignment = a;
				page.DrawText(a == TextAlignment.Justify ? label.GetLinesForJustify(0) : label.GetLines(), 1, y * 1f, 2, 1);
				y++;
			}
			Bitmap bmp = Replay(page, 100);
			// The top 14 pixels hold the left row's first line; its bottom sets the height of the
			// band for the justified first line.
			Rectangle first = Ink(bmp, new Rectangle(0, 0, 400, 14));
			Rectangle left = Ink(bmp, new Rectangle(0, 0, 400, 100));
			Rectangle centre = Ink(bmp, new Rectangle(0, 100, 400, 100));
			Rectangle right = Ink(bmp, new Rectangle(0, 200, 400, 100));
			Assert.InRange(left.Left, 99, 103);
			Assert.InRange(right.Right, 296, 301);
			Assert.True(right.Left > left.Left + 3);
			Assert.InRange((centre.Left + centre.Right) / 2f, 196f, 204f);
			string[] justified = label.GetLinesForJustify(0);
			// Only a paragraph's last line carries "\n", so the first justified line stretches to
			// both edges and the last does not, ending before pixel 290.
			Assert.EndsWith("\n", justified[justified.Length - 1]);
			Assert.False(justified[0].EndsWith("\n"));
			Rectangle justFirst = Ink(bmp, new Rectangle(0, 300, 400, first.Bottom));
			// The band starts 5 pixels above the estimated top of the last line, (count - 1) ×
			// pitch inches into the justified row.
			Rectangle justLast = Ink(bmp, new Rectangle(0, 300 + (int)((justified.Length - 1) * pitch * 100 - 5), 400, 20));
			Assert.InRange(justFirst.Left, 99, 103);
			Assert.InRange(justFirst.Right, 296, 301);
			Assert.True(justLast.Right < 290, "the last line is not stretched");
		}

		[Fact]
		public void TextLinesLieAtTheControlsLinePitchInEachVerticalAlignment()
		{
			Font font = TestFont(20);
			// lh is the font's line height in inches; each line then lies lh + 0.1 in below the
			// previous one.
			float lh = font.FontFamily.GetLineSpacing(font.Style) / (float)font.FontFamily.GetEmHeight(font.Style) * (font.SizeInPoints / 72f);
			var page = new Page { Width = 4, Height = 3, Font = font, LineSpacing = 0.1f };
			var aligns = new[] { VerticalTextAlignment.Top, VerticalTextAlignment.Middle, VerticalTextAlignment.Bottom };
			for (int i = 0; i < 3; i++)
			{
				page.VerticalTextAlignment = aligns[i];
				page.DrawText(new[] { "H", "H", "H" }, i + 0.5f, 0, 1, 3);
			}
			Bitmap bmp = Replay(page, 100);
			// Finds the ink top of a line in a column by searching a band that starts 2 pixels
			// above line × (lh + 0.1) in. Measuring from t0 cancels the space between a glyph's
			// top and the top of its line.
			Func<int, int, int> top = (col, line) => Ink(bmp, new Rectangle(col * 100 + 50, (int)(line * (lh + 0.1f) * 100) - 2, 100, (int)(lh * 100))).Top;
			int t0 = top(0, 0);
			Assert.InRange(top(0, 1) - t0, (lh + 0.1f) * 100 - 1.5f, (lh + 0.1f) * 100 + 1.5f);
			Assert.InRange(top(0, 2) - t0, 2 * (lh + 0.1f) * 100 - 1.5f, 2 * (lh + 0.1f) * 100 + 1.5f);
			// The block is three lines and two gaps, 3 lh + 0.2. Middle shifts it down by half the
			// spare height, (3 - block) / 2, and Bottom by all of it, each to within 1.5 pixels.
			float block = 3 * lh + 2 * 0.1f;
			Assert.InRange(Ink(bmp, new Rectangle(150, 0, 100, 300)).Top - t0, (3 - block) / 2 * 100 - 1.5f, (3 - block) / 2 * 100 + 1.5f);
			Assert.InRange(Ink(bmp, new Rectangle(250, 0, 100, 300)).Top - t0, (3 - block) * 100 - 1.5f, (3 - block) * 100 + 1.5f);
		}

		/// <summary>
		/// SaveClip pushes the clip and RestoreClip pops it. Red fills only (1,1)-(3,3) ∩
		/// (0,0)-(2,2) = (1,1)-(2,2). After one restore, blue shows only inside (1,1)-(3,3), so 2.5
		/// is blue and 3.5 white. The third restore has nothing to pop, and lime in the top-right
		/// corner shows the clip is the whole page again.
		/// </summary>
		[Fact]
		public void ClipsNestAndAnUnmatchedRestoreIsIgnored()
		{
			var page = new Page { Width = 4, Height = 4 };
			page.SaveClip();
			page.IntersectClip(1, 1, 2, 2);
			page.SaveClip();
			page.IntersectClip(new RectangleF(0, 0, 2, 2));
			page.BackColor = Color.Red;
			page.FillRect(0, 0, 4, 4);
			page.RestoreClip();
			page.BackColor = Color.Blue;
			page.FillRect(2, 2, 2, 2);
			page.RestoreClip();
			page.RestoreClip();
			page.BackColor = Color.Lime;
			page.FillRect(3.5f, 0, 0.5f, 0.5f);
			Bitmap bmp = Replay(page, 50);
			Func<float, float, Color> at = (x, y) => bmp.GetPixel((int)(x * 50), (int)(y * 50));
			Assert.True(Near(at(1.5f, 1.5f), Color.Red));
			Assert.True(Near(at(0.5f, 0.5f), Color.White));
			Assert.True(Near(at(2.5f, 2.5f), Color.Blue));
			Assert.True(Near(at(3.5f, 3.5f), Color.White));
			Assert.True(Near(at(3.7f, 0.2f), Color.Lime));
		}

		/// <summary>
		/// With text never set GetContent is null; with an empty string it is an empty array and
		/// the preferred height is zero.
		/// </summary>
		[Fact]
		public void TextLayoutEdgeCases()
		{
			GraphicsCache cache = Cache();
			Font font = TestFont(10);
			var box = new TextLayout();
			box.EnsureCharAttributes(0, 0, font, Color.Black);
			box.EnsureMetrics(cache, 1f);
			Assert.Null(box.GetContent());
			box.text = "";
			box.EnsureMetrics(cache, 1f);
			Assert.Empty(box.GetContent());
			Assert.Equal(0f, box.GetPreferredSize(cache, 1f).Height);

			// A word wider than the line is broken between characters; spaces at a wrap point are dropped.
			string word = "abcdefghijklmnopqrstuvwxyz";
			// At 0.5 in the 26-letter word cannot fit, so it is split across lines that
			// concatenate back to the word, and the three spaces before "end" vanish at the break.
			box.text = word + "   end";
			box.EnsureMetrics(cache, 0.5f);
			string[] lines = box.GetContent();
			Assert.True(lines.Length > 2);
			Assert.Equal(word, string.Concat(lines.Take(lines.Length - 1)));
			Assert.Equal("end", lines[lines.Length - 1]);
			Assert.All(lines, l => Assert.True(TextLayout.Measure(cache.Graphics, l, font, cache.StringFormat, 0) / cache.DpiX <= 0.5f));

			// Lines for justification mark each paragraph's last line, from the line asked for.
			box.text = "one two three four five six\nseven";
			box.EnsureMetrics(cache, 0.8f);
			string[] all = box.GetContent();
			string[] fromOne = box.GetLinesForJustify(1);
			Assert.Equal(all.Length - 1, fromOne.Length);
			Assert.Equal(new[] { "seven\n" }, fromOne.Skip(fromOne.Length - 1));
			Assert.True(all.Length > 3);
			// Two paragraphs give two marked lines; setting justifyLastLine removes every mark.
			Assert.Equal(2, box.GetLines(0).Count(l => l.EndsWith("\n")));
			box.justifyLastLine = true;
			Assert.DoesNotContain(box.GetLines(0), l => l.EndsWith("\n"));
		}

		[Fact]
		public void BorderSpaceAndEmptiness()
		{
			// Shadow alone makes a border non-empty; a thick bottom line reserves more space below
			// than a solid one.
			Assert.False(new Border { Shadow = true }.IsEmpty());
			var border = new Border { BottomStyle = BorderLineStyle.ThickSolid };
			// Section adds -(Height + Top) of an inflated empty rectangle, in points, below a subreport.
			RectangleF r = border.Inflate(new Rectangle(0, 0, 0, 0));
			Assert.Equal(border.Margins.Bottom, -(r.Height + r.Top));
			Assert.True(border.Margins.Bottom > new Border { BottomStyle = BorderLineStyle.Solid }.Margins.Bottom);

			var page = new Page { Width = 2, Height = 2 };
			// A 1 in solid box at 0.5 in with a shadow. Its ink runs from pixel 50 to 152
			// inclusive, reaching past the 100-pixel box only on the right and bottom, where the
			// shadow is.
			page.DrawBorder(new Border { Style = BorderLineStyle.Solid, Shadow = true }, 0.5f, 0.5f, 1, 1);
			Bitmap bmp = Replay(page, 100);
			Assert.Equal(Rectangle.FromLTRB(50, 50, 153, 153), Ink(bmp, new Rectangle(0, 0, 200, 200)));
		}

		[Fact]
		public void RotationSpacingAndRightToLeftPlaceTextInItsBox()
		{
			// With TextAngle -900 the ink is over twice as tall as wide and stays within the 0.4 ×
			// 2 in box. A character spacing of 0.1 widens "Spaced" by about 50 pixels at 100 ppi,
			// which matches 10 pixels at each of its five letter gaps. Right-to-left text ends at
			// the box's right edge, pixel 400.
			var page = new Page { Width = 4, Height = 4, Font = TestFont(14) };
			page.TextAngle = -900;
			page.DrawText(new[] { "Upwards" }, 0.5f, 0.5f, 0.4f, 2);
			page.TextAngle = 0;
			page.DrawText(new[] { "Spaced" }, 1.5f, 0.5f, 2.5f, 0.5f);
			page.CharacterSpacing = 0.1f;
			page.DrawText(new[] { "Spaced" }, 1.5f, 1.5f, 2.5f, 0.5f);
			page.CharacterSpacing = 0;
			page.RightToLeft = true;
			page.DrawText(new[] { "rtl" }, 1.5f, 2.5f, 2.5f, 0.5f);
			Bitmap bmp = Replay(page, 100);
			Rectangle up = Ink(bmp, new Rectangle(0, 0, 140, 400));
			Assert.True(up.Height > 2 * up.Width, "rotated " + up);
			Assert.True(up.Left >= 50 && up.Right <= 90 && up.Top >= 50 && up.Bottom <= 250, "in its box " + up);
			int plain = Ink(bmp, new Rectangle(150, 40, 250, 60)).Width;
			int spaced = Ink(bmp, new Rectangle(150, 140, 250, 60)).Width;
			Assert.InRange(spaced - plain, 45, 55);
			Assert.InRange(Ink(bmp, new Rectangle(150, 240, 250, 60)).Right, 396, 401);
		}
	}
}
