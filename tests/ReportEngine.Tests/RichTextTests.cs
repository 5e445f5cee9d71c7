/*
 * Exercises TextDocument: it loads RTF, HTML and plain files into text with per-character fonts,
 * colours, offsets and paragraph formats, and it edits, searches, measures, lays out, prints to a
 * Page and paints to a Graphics. Most tests load content and check character ranges by their index
 * into Text. They then write the document out and load it again to compare the two. Describe and
 * PrintAll turn a document into comparable strings, one from the per-character formats and line
 * values, the other from the text items printed on a page. The last test paints a transparent
 * TableCell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using DataDynamics.ActiveReports.Document;
using TableRendering;
using Xunit;

namespace ReportEngine.Tests
{
	public class RichTextTests
	{
		/// <summary>
		/// Holds two paragraphs: Arial at \fs24 (12 pt, since RTF sizes are half-points) with bold,
		/// italic and colour-table entry 1 (red) runs, then Times New Roman at \fs32 (16 pt) under
		/// \qc.
		/// </summary>
		private const string Sample = @"{\rtf1\ansi\deff0{\fonttbl{\f0\fswiss Arial;}{\f1\froman Times New Roman;}}{\colortbl;\red255\green0\blue0;}" +
			@"\pard\f0\fs24 Hello \b bold\b0  \i italic\i0  \cf1 red\cf0\par" + "\r\n" + @"\pard\qc\f1\fs32 Centered\par}";

		private static TextDocument Load(string rtf)
		{
			TextDocument doc = new TextDocument();
			doc.Rtf = rtf;
			return doc;
		}

		/// <summary>Face, size, bold, italic and colour of each character, and each line's alignment.</summary>
		private static string Describe(TextDocument doc)
		{
			StringBuilder sb = new StringBuilder();
			// Queries one character at a time so that every index gets a single font and colour; a
			// wider range comes back null when its formats differ.
			for (int i = 0; i < doc.GetTextLen(); i++)
			{
				Font f = (Font)doc.GetSelectionFont(i, 1);
				sb.AppendFormat("{0}:{1}/{2}/{3}/{4}/{5};", doc.GetTextRange(i, 1), f.Name, f.SizeInPoints, f.Bold, f.Italic, ((Color)doc.GetCharColor(i, 1)).ToArgb());
			}
			foreach (TextLayout2.TextLine line in doc.Layout(5f))
				sb.Append(line.fqw);
			return sb.ToString();
		}

		private static List<PageItem> Texts(Page page)
		{
			return page.Items.Where(it => it.Kind == PageItemKind.Text).ToList();
		}

		[Fact]
		public void RtfLoadsAndWritesBackTheSameTextAndFormats()
		{
			TextDocument doc = Load(Sample);
			// Index map: Hello 0-4, space 5, bold 6-9, italic 11-16, red 18-20, line end 21,
			// Centered 22-29. Of the doubled space after \b0, one ends the control word and the
			// other is kept.
			Assert.Equal("Hello bold italic red\nCentered\n", doc.Text);
			Assert.Equal("Arial", doc.GetCharFontName(0, 6));
			Assert.False(((Font)doc.GetSelectionFont(0, 5)).Bold);
			Assert.True(((Font)doc.GetSelectionFont(6, 4)).Bold);
			Assert.True(((Font)doc.GetSelectionFont(11, 6)).Italic);
			Assert.False(((Font)doc.GetSelectionFont(11, 6)).Bold);
			// Range 5-7 spans the plain space and the bold "bo", so mixed bold gives null instead
			// of a font.
			Assert.Null(doc.GetSelectionFont(5, 3));
			Assert.Equal(Color.Red.ToArgb(), ((Color)doc.GetCharColor(18, 3)).ToArgb());
			Assert.Equal(Color.Black.ToArgb(), ((Color)doc.GetCharColor(0, 5)).ToArgb());
			Font centered = (Font)doc.GetSelectionFont(22, 8);
			Assert.Equal("Times New Roman", doc.GetCharFontName(22, 8));
			Assert.Equal(16f, centered.SizeInPoints);
			ArrayList lines = doc.Layout(5f);
			Assert.Equal(2, lines.Count);
			// The left paragraph's line reads 0 and the \qc line reads 1.
			Assert.Equal(0, ((TextLayout2.TextLine)lines[0]).fqw);
			Assert.Equal(1, ((TextLayout2.TextLine)lines[1]).fqw);

			string written = doc.Rtf;
			// Every written character is below 128, so non-ASCII text must be escaped on writing.
			Assert.True(written.All(c => c < 128));
			TextDocument back = Load(written);
			Assert.Equal(doc.Text, back.Text);
			Assert.Equal(Describe(doc), Describe(back));
			// Writing the reloaded copy must give the same RTF, so a second round trip changes
			// nothing.
			Assert.Equal(written, back.Rtf);
		}

		[Fact]
		public void MeasureHeightGrowsWhenTheWidthShrinks()
		{
			TextDocument doc = new TextDocument();
			doc.Text = string.Join(" ", Enumerable.Repeat("words that wrap", 12));
			float oneLine = doc.MeasureHeight(100f), wide = doc.MeasureHeight(6f), narrow = doc.MeasureHeight(1.5f);
			Assert.True(oneLine < wide && narrow > wide * 2, oneLine + " " + wide + " " + narrow);
			doc.WordWrap = false;
			// With wrapping off the width no longer matters, so even 1.5 gives the width-100
			// height, to four places.
			Assert.Equal(oneLine, doc.MeasureHeight(1.5f), 4);
			Assert.Equal(0f, new TextDocument().MeasureHeight(2f));
		}

		[Fact]
		public void HtmlLoadsParagraphsWithBoldAndItalicRuns()
		{
			TextDocument doc = new TextDocument();
			doc.Html = "<p>Hello <b>bold</b> <i>world</i></p><p>second</p>";
			// Each p ends with a line break; bold is 6-9, world is 11-15 and second is 17-22.
			Assert.Equal("Hello bold world\nsecond\n", doc.Text);
			Assert.True(((Font)doc.GetSelectionFont(6, 4)).Bold);
			Assert.True(((Font)doc.GetSelectionFont(11, 5)).Italic);
			Assert.False(((Font)doc.GetSelectionFont(11, 5)).Bold);
			Assert.False(((Font)doc.GetSelectionFont(0, 6)).Bold);
			Assert.False(((Font)doc.GetSelectionFont(17, 6)).Italic);

			TextDocument back = new TextDocument();
			// Html read back from the document must rebuild the same formats and line values.
			back.Html = doc.Html;
			Assert.Equal(Describe(doc), Describe(back));
		}
			[Fact]
		public void RtfKeywordsReachTheirParserCases()
		{
			TextDocument doc = Load(@"{\rtf1\ansi{\*\generator Writer 1.0;}{\fonttbl{\f0 Arial;}}\pard\f0 x{\up6 a}{\dn6 b}{\v hidden}c{\strike s}{\ul u}{\caps k}" +
				@"\'e9\u8364?\{\}\\\tab end\" + "\n" + @"\pard\qr right\par\pard\qj just\par}");
			Assert.Equal("xabhiddencsuk\u00e9\u20ac{}\\\tend\nright\njust\n", doc.Text);
			Assert.Equal(3f, doc.GetCharOffset(1, 1));
			Assert.Equal(-3f, doc.GetCharOffset(2, 1));
			Assert.Equal(0f, doc.GetCharOffset(0, 1));
			Assert.True(((Font)doc.GetSelectionFont(10, 1)).Strikeout);
			Assert.True(((Font)doc.GetSelectionFont(11, 1)).Underline);
			Page page = new Page();
			doc.PrintText(null, page, PointF.Empty, 6f, 0f, 10f);
			string printed = string.Join("|", Texts(page).Select(it => it.Text));
			// Printing leaves out the \v text and prints the \caps text in upper case.
			Assert.DoesNotContain("hidden", printed);
			Assert.Contains("K", printed);
			ArrayList lines = doc.Layout(6f);
			// Line values, in order, for the leading paragraph, the \qr paragraph and the \qj
			// paragraph.
			Assert.Equal(new[] { 0, 2, 0 }, lines.Cast<TextLayout2.TextLine>().Select(l => l.fqw).ToArray());
			// Written back, the hidden text stays hidden and the offsets keep their size.
			TextDocument back = Load(doc.Rtf);
			Assert.Equal(doc.Text, back.Text);
			Assert.Equal(-3f, back.GetCharOffset(2, 1));
			Assert.Equal(printed, PrintAll(back));

			// \cell between cells gives a tab and \row ends the paragraph.
			Assert.Equal("A1\tB1\nafter\n", Load(@"{\rtf1\ansi\trowd\cellx1000\cellx2000\intbl A1\cell B1\cell\row\pard after\par}").Text);
			// \brsp after a row border side sets the row's margin on that side.
			RtfImport.RtfParser parser = new RtfImport.RtfParser();
			parser.ParseString(@"{\rtf1\ansi\trowd\trbrdrl\brsp144 ", new TextDocument());
			// currentRow is a private parser field, read by reflection to see the margins of the
			// row being built.
			CellMargins row = ((jv)typeof(RtfImport.RtfParser).GetField("currentRow", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(parser)).kqv;
			// \brsp144 is 144 twips, which is 0.1 inch at 1440 twips per inch, and it lands only
			// in the second margin value.
			Assert.Equal(new[] { 0f, 0.1f, 0f, 0f }, new[] { row.kry, row.krz, row.ksa, row.ksb });
			// \f3 names a font that has no font table entry, so loading must throw hd.
			Assert.Throws<hd>(() => Load(@"{\rtf1\ansi\f3 text}"));
		}

		private static string PrintAll(TextDocument doc)
		{
			Page page = new Page();
			doc.PrintText(null, page, PointF.Empty, 6f, 0f, 10f);
			return string.Join("|", Texts(page).Select(it => it.Text));
		}

		[Fact]
		public void EditsKeepParagraphsAndFormatsInStep()
		{
			TextDocument doc = new TextDocument();
			doc.Text = "one\ntwo\nthree";
			// HorizontalAlignment order: 1 is right, 2 is center.
			doc.ApplyParaAlignment(0, 1, 1);
			doc.ApplyParaAlignment(4, 5, 2);
			Assert.Equal(new[] { 2, 1, 1 }, doc.Layout(5f).Cast<TextLayout2.TextLine>().Select(l => l.fqw).ToArray());
			// An alignment left on the page by an earlier control does not move the pieces.
			Page page = new Page();
			page.TextAlignment = DataDynamics.ActiveReports.TextAlignment.Center;
			// PrintText must set each piece's alignment itself and not inherit the page's Center.
			doc.PrintText(null, page, PointF.Empty, 5f, 0f, 5f);
			Assert.All(Texts(page), it => Assert.Equal(DataDynamics.ActiveReports.TextAlignment.Left, it.TextAlignment));
			// Position 9 lies in three (one\n is 0-3, two\n is 4-7, three is 8-12), so only the
			// third paragraph gets the 36 start indent, and position 5 in two stays 0.
			doc.SetParagraphIndent(TextDocument.IndentKind.StartIndent, 9, 2, 36f);
			Assert.Equal(36f, doc.GetParaFormat(TextDocument.IndentKind.StartIndent, 10));
			Assert.Equal(0f, doc.GetParaFormat(TextDocument.IndentKind.StartIndent, 5));

			// Removing a paragraph mark joins two paragraphs in the format of the first.
			doc.RemoveCharsAt(3, 1);
			Assert.Equal("onetwo\nthree", doc.Text);
			Assert.Equal(new[] { 2, 1 }, doc.Layout(5f).Cast<TextLayout2.TextLine>().Select(l => l.fqw).ToArray());
			// After the join three starts at 7, so index 8 still finds its 36 indent.
			Assert.Equal(36f, doc.GetParaFormat(TextDocument.IndentKind.StartIndent, 8));

			// Bold Courier covers one (0-2), blue covers two (3-5), and yellow covers only its
			// first letter at 3.
			doc.SetSelectionFont(0, 3, new Font("Courier New", 14f, FontStyle.Bold));
			doc.SetCharColor(3, 3, Color.Blue);
			doc.SetBackColor(3, 1, Color.Yellow);
			doc.SetSel(3);
			doc.InsertText("X");
			// The test expects X, inserted at 3 between one and two, to be bold like the one
			// before it.
			Assert.True(((Font)doc.GetSelectionFont(3, 1)).Bold);
			// Range 0-4 covers one, X and t, whose font names differ, so the result is null.
			Assert.Null(doc.GetCharFontName(0, 5));
			// X and the blue t differ in colour, so X did not take blue.
			Assert.Null(doc.GetCharColor(3, 2));
			doc.InsertCharAt(0, '\n');
			Assert.Equal("\noneXtwo\nthree", doc.Text);
			// The new empty first paragraph takes the first paragraph's value of 2.
			Assert.Equal(new[] { 2, 2, 1 }, doc.Layout(5f).Cast<TextLayout2.TextLine>().Select(l => l.fqw).ToArray());

			TextDocument back = Load(doc.Rtf);
			Assert.Equal(Describe(doc), Describe(back));
			// The inserted newline and X shift the yellow t from 3 to 5; the w at 6 never had a
			// back colour.
			Assert.Equal(Color.Yellow.ToArgb(), ((Color)back.GetBackColor(5, 1)).ToArgb());
			Assert.Equal(Color.Empty, back.GetBackColor(6, 1));
			// three now runs 9-13, so index 12 checks that its indent survived the RTF round trip.
			Assert.Equal(36f, back.GetParaFormat(TextDocument.IndentKind.StartIndent, 12));
		}

		[Fact]
		public void FindFollowsItsOptions()
		{
			TextDocument doc = new TextDocument();
			// Occurrences start at 0, 6, 12 and 18, the last one inside helloworld.
			doc.Text = "Hello hello HELLO helloworld";
			Assert.Equal(0, doc.Find("hello", 0));
			Assert.Equal(6, doc.Find("hello", 1, TextDocument.SearchFlags.MatchCase));
			Assert.Equal(12, doc.Find("HELLO", 1, TextDocument.SearchFlags.MatchCase));
			// Reverse from 0 returns the last occurrence, 18.
			Assert.Equal(18, doc.Find("hello", 0, TextDocument.SearchFlags.Reverse));
			// From 13 only helloworld is left, and it is not a whole word.
			Assert.Equal(-1, doc.Find("hello", 13, TextDocument.SearchFlags.WholeWord));
			// Without MatchCase, a whole-word search from 7 matches HELLO at 12.
			Assert.Equal(12, doc.Find("hello", 7, TextDocument.SearchFlags.WholeWord));
			// The first 'w' is in helloworld, at 23.
			Assert.Equal(23, doc.Find(new[] { 'w' }));
		}

		[Fact]
		public void FilesLoadByTheirContent()
		{
			TextDocument doc = new TextDocument();
			byte[] rtf = Encoding.ASCII.GetBytes(@"{\rtf1\ansi caf? \'e9\par}");
			// A raw 0xE9 byte replaces the ?, so the file holds one unescaped non-ASCII byte and
			// one \'e9 escape, and both must read as é.
			rtf[Array.IndexOf(rtf, (byte)'?')] = 0xE9;
			doc.LoadRtfFile(new MemoryStream(rtf));
			Assert.Equal("caf\u00e9 \u00e9\n", doc.Text);
			// Bytes without an RTF header load as plain text, with \r\n turned into \n.
			doc.LoadRtfFile(new MemoryStream(Encoding.UTF8.GetBytes("plain\r\ntext \u00e9")));
			Assert.Equal("plain\ntext \u00e9", doc.Text);
			// The bytes begin with a UTF-8 preamble, and the expected é shows that the preamble
			// wins over the 1252 encoding passed in.
			doc.LoadHtmlFile(new MemoryStream(Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes("<p>\u00e9t\u00e9</p>")).ToArray()), Encoding.GetEncoding(1252));
			Assert.Equal("\u00e9t\u00e9\n", doc.Text);
		}

		[Fact]
		public void PicturesLoadDrawAndWriteBack()
		{
			byte[] png;
			using (Bitmap bmp = new Bitmap(4, 2))
			using (MemoryStream ms = new MemoryStream())
			{
				bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				png = ms.ToArray();
			}
			string hex = string.Concat(png.Select(b => b.ToString("x2")));
			// \picwgoal1440 and \pichgoal720 are twips, giving the 1 by 0.5 inch print size; the
			// pixel size is 4 by 2.
			string pict = @"{\pict\pngblip\picw4\pich2\picwgoal1440\pichgoal720 " + hex + "}";
			TextDocument doc = Load(@"{\rtf1\ansi a" + pict + @"b\par}");
			// The picture stands in the text as U+FFFC between a and b.
			Assert.Equal("a\ufffcb\n", doc.Text);
			// A line break inside a hex byte is skipped in a string as in a stream.
			Assert.Equal(doc.Text, Load(@"{\rtf1\ansi a" + pict.Insert(pict.Length - 10, "\r\n") + @"b\par}").Text);
			// A centred picture keeps the first-line indent: "cd" starts where it ends.
			Page centred = new Page();
			centred.TextAlignment = DataDynamics.ActiveReports.TextAlignment.Right;
			// The paragraph is centred with a 1440-twip left indent, and the page is set to Right
			// beforehand.
			Load(@"{\rtf1\ansi\qc\li1440 ab" + pict + @"cd\par}").PrintText(null, centred, PointF.Empty, 6f, 0f, 5f);
			// The picture is 1 wide, so cd must begin at the picture's X plus 1, to three places.
			Assert.Equal(Texts(centred)[1].Bounds.X - 1f, centred.Items.Single(it => it.Kind == PageItemKind.Image).Bounds.X, 3);
			Assert.All(Texts(centred), it => Assert.Equal(DataDynamics.ActiveReports.TextAlignment.Left, it.TextAlignment));
			Page page = new Page();
			doc.PrintText(null, page, new PointF(1f, 1f), 5f, 0f, 5f);
			PageItem image = page.Items.Single(it => it.Kind == PageItemKind.Image);
			Assert.Equal(1f, image.Bounds.Width, 3);
			Assert.Equal(0.5f, image.Bounds.Height, 3);
			// The line holding the picture must be at least the picture's 0.5 high.
			Assert.True(doc.MeasureHeight(5f) >= 0.5f);
			TextDocument back = Load(doc.Rtf);
			Assert.Equal(doc.Text, back.Text);
			// After writing and reloading, the picture must measure the same.
			Assert.Equal(doc.MeasureHeight(5f), back.MeasureHeight(5f), 4);
		}

		[Fact]
		public void HtmlReaderCollapsesSpaceAndReadsFontsAlignmentAndEntities()
		{
			TextDocument doc = new TextDocument();
			// Title, style and comment content are skipped, runs of spaces and line breaks
			// collapse to one space, &amp; becomes &, and align=center sets the paragraph.
			doc.Html = "<html><head><title>T</title><style>p{}</style></head><body><!-- note -->\r\n<p align=center>  A&amp;B\r\n  <font face=\"Courier New\" size=5 color=\"#ff0000\">big <b>red</font> plain</b></p>line<br>next</body></html>";
			// Indices: A&B 0-2, big 4-6, red 8-10, plain 12-16.
			Assert.Equal("A&B big red plain\nline\nnext\n", doc.Text);
			Assert.Equal(new[] { 1, 0, 0 }, doc.Layout(5f).Cast<TextLayout2.TextLine>().Select(l => l.fqw).ToArray());
			Assert.Equal("Courier New", doc.GetCharFontName(4, 7));
			// Font size 5 reads as 18 points.
			Assert.Equal(18f, ((Font)doc.GetSelectionFont(4, 3)).SizeInPoints);
			Assert.Equal(Color.Red.ToArgb(), ((Color)doc.GetCharColor(4, 7)).ToArgb());
			Assert.True(((Font)doc.GetSelectionFont(8, 3)).Bold);
			// Closing the font closes the b inside it.
			Assert.False(((Font)doc.GetSelectionFont(12, 5)).Bold);
			// Closing the font also ends its red, so plain is black.
			Assert.Equal(Color.Black.ToArgb(), ((Color)doc.GetCharColor(12, 5)).ToArgb());

			// Headings, blocks and table rows end their paragraph; cells are separated by tabs.
			doc.Html = "<h1>Title</h1>Body<table>\r\n<tr> <td>A</td> <td>B</td> </tr>\r\n<tr><td>C</td><td>D</td></tr></table><div>E</div><li>F</li>";
			Assert.Equal("Title\nBody\nA\tB\nC\tD\nE\nF\n", doc.Text);
		}

		[Fact]
		public void DrawTextPaintsTextAndHighlightInPixels()
		{
			// \highlight1 picks colour-table entry 1, yellow, for "marked words" only.
			TextDocument doc = Load(@"{\rtf1\ansi{\colortbl;\red255\green255\blue0;}\pard plain {\highlight1 marked words}\par}");
			using (Bitmap bmp = new Bitmap(400, 100))
			{
				float dpi;
				using (Graphics g = Graphics.FromImage(bmp))
				{
					dpi = g.DpiX;
					g.Clear(Color.White);
					doc.DrawText(g, new PointF(0.1f, 0.1f), 4f, 0f, 0.9f);
				}
				int yellow = 0, dark = 0, firstYellow = bmp.Width;
				// Counts strong yellow pixels and keeps the leftmost one, and counts dark pixels
				// as drawn text.
				for (int x = 0; x < bmp.Width; x++)
				{
					for (int y = 0; y < bmp.Height; y++)
					{
						Color c = bmp.GetPixel(x, y);
						if (c.R > 200 && c.G > 200 && c.B < 60)
						{
							yellow++;
							firstYellow = Math.Min(firstYellow, x);
						}
						else if (c.R < 100 && c.G < 100)
							dark++;
					}
				}
				// Uses the same width 4 as the drawing; the yellow count must exceed this
				// DPI-scaled value eight times over.
				float markedWidth = ((TextLayout2.TextLine)doc.Layout(4f)[0]).frg(1).fro * dpi;
				Assert.True(yellow > markedWidth * 8, yellow + " yellow pixels for " + markedWidth);
				// "plain " comes before the highlight, so the yellow must not start at the left
				// edge.
				Assert.True(firstYellow > 20, "highlight starts at " + firstYellow);
				Assert.True(dark > 50);
			}

			// A right-to-left line does not turn the left-to-right line after it right-to-left.
			TextDocument mixed = Load(@"{\rtf1\ansi\pard\rtlpar WWW\par\pard\ltrpar WWW\par}");
			using (Bitmap bmp = new Bitmap(400, 100))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.White);
					// The first paragraph is \rtlpar and the second \ltrpar, drawn 3 wide.
					mixed.DrawText(g, new PointF(0.1f, 0.1f), 3f, 0f, 0.9f);
				}
				int right = 0;
				for (int x = 0; x < bmp.Width; x++)
					for (int y = 0; y < bmp.Height; y++)
						if (bmp.GetPixel(x, y).R < 128)
							right = Math.Max(right, x);
				Assert.True(right > 40, "text ends at " + right);
			}

			// A transparent cell leaves what is under it, even in copy mode.
			TableCell cell = new TableCell();
			cell.BackColor = Color.Transparent;
			((DataDynamics.ActiveReports.ILayoutItem)cell).Bounds = new RectangleF(0f, 0f, 1f, 1f);
			using (Bitmap bmp = new Bitmap(20, 20))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.Red);
					g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
					((DataDynamics.ActiveReports.ILayoutItem)cell).Render(new DataDynamics.ActiveReports.DrawingContext { ktr = g });
				}
				Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(10, 10).ToArgb());
			}
		}
	}
}
