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
			Assert.Equal("Hello bold italic red\nCentered\n", doc.Text);
			Assert.Equal("Arial", doc.GetCharFontName(0, 6));
			Assert.False(((Font)doc.GetSelectionFont(0, 5)).Bold);
			Assert.True(((Font)doc.GetSelectionFont(6, 4)).Bold);
			Assert.True(((Font)doc.GetSelectionFont(11, 6)).Italic);
			Assert.False(((Font)doc.GetSelectionFont(11, 6)).Bold);
			Assert.Null(doc.GetSelectionFont(5, 3));
			Assert.Equal(Color.Red.ToArgb(), ((Color)doc.GetCharColor(18, 3)).ToArgb());
			Assert.Equal(Color.Black.ToArgb(), ((Color)doc.GetCharColor(0, 5)).ToArgb());
			Font centered = (Font)doc.GetSelectionFont(22, 8);
			Assert.Equal("Times New Roman", doc.GetCharFontName(22, 8));
			Assert.Equal(16f, centered.SizeInPoints);
			ArrayList lines = doc.Layout(5f);
			Assert.Equal(2, lines.Count);
			Assert.Equal(0, ((TextLayout2.TextLine)lines[0]).fqw);
			Assert.Equal(1, ((TextLayout2.TextLine)lines[1]).fqw);

			string written = doc.Rtf;
			Assert.True(written.All(c => c < 128));
			TextDocument back = Load(written);
			Assert.Equal(doc.Text, back.Text);
			Assert.Equal(Describe(doc), Describe(back));
			Assert.Equal(written, back.Rtf);
		}

		[Fact]
		public void FieldsAreReplacedByTheirValuesAndTheRestIsUntouched()
		{
			TextDocument doc = Load(@"{\rtf1\ansi Dear {\b [CustomerName]}, you owe [Total]; [Total] is due. [Other] stays.}");
			Assert.Equal(1, doc.FindReplace("CustomerName", "Ann Smith"));
			Assert.Equal(2, doc.FindReplace("[Total]", "12.50"));
			Assert.Equal("Dear Ann Smith, you owe 12.50; 12.50 is due. [Other] stays.", doc.Text);
			Assert.True(((Font)doc.GetSelectionFont(5, 9)).Bold);
			Assert.False(((Font)doc.GetSelectionFont(14, 10)).Bold);

			// InsertField types "[!name]" at the caret and ApplyField makes it a field.
			doc.SetSel(5);
			doc.InsertText("[!Title] ");
			doc.ApplyField();
			Assert.StartsWith("Dear [Title] Ann", doc.Text);
			doc.FindReplace("Title", "Ms");
			Assert.StartsWith("Dear Ms Ann Smith,", doc.Text);
		}

		[Fact]
		public void PrintTextPutsTheLinesOnThePageInOrderAndBetweenOffsets()
		{
			TextDocument doc = Load(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}{\f1 Times New Roman;}{\f2 Courier New;}}" +
				@"\pard\f0\fs24 First line\par\pard\f1\fs32\b Second\par\pard\f2\fs20 Third\par}");
			Page page = new Page();
			doc.PrintText(null, page, new PointF(1f, 2f), 4f, 0f, 10f);
			List<PageItem> items = Texts(page);
			Assert.Equal(new[] { "First line", "Second", "Third" }, items.Select(it => it.Text.TrimEnd()).ToArray());
			Assert.Equal(new[] { "Arial", "Times New Roman", "Courier New" }, items.Select(it => it.Font.OriginalFontName).ToArray());
			Assert.Equal(new[] { 12f, 16f, 10f }, items.Select(it => it.Font.SizeInPoints).ToArray());
			Assert.True(items[1].Font.Bold);
			Assert.True(items[0].Bounds.Y >= 2f && items[0].Bounds.Y < items[1].Bounds.Y && items[1].Bounds.Y < items[2].Bounds.Y);
			Assert.All(items, it => Assert.True(it.Bounds.X >= 1f));

			// A cut after the first line: each part draws only its own lines.
			float total = doc.MeasureHeight(4f);
			float cut = doc.HandleCut(4f, doc.MeasureHeight(4f) / 3f + 0.01f);
			Assert.True(cut > 0 && cut < total);
			Page top = new Page(), rest = new Page();
			doc.PrintText(null, top, new PointF(1f, 2f), 4f, 0f, cut);
			doc.PrintText(null, rest, new PointF(1f, 2f), 4f, cut, total);
			Assert.Equal(new[] { "First line" }, Texts(top).Select(it => it.Text.TrimEnd()).ToArray());
			Assert.Equal(new[] { "Second", "Third" }, Texts(rest).Select(it => it.Text.TrimEnd()).ToArray());
			Assert.Equal(2f, Texts(rest)[0].Bounds.Y, 3);
		}

		[Fact]
		public void MeasureHeightGrowsWhenTheWidthShrinks()
		{
			TextDocument doc = new TextDocument();
			doc.Text = string.Join(" ", Enumerable.Repeat("words that wrap", 12));
			float oneLine = doc.MeasureHeight(100f), wide = doc.MeasureHeight(6f), narrow = doc.MeasureHeight(1.5f);
			Assert.True(oneLine < wide && narrow > wide * 2, oneLine + " " + wide + " " + narrow);
			doc.WordWrap = false;
			Assert.Equal(oneLine, doc.MeasureHeight(1.5f), 4);
			Assert.Equal(0f, new TextDocument().MeasureHeight(2f));
		}

		[Fact]
		public void HtmlLoadsParagraphsWithBoldAndItalicRuns()
		{
			TextDocument doc = new TextDocument();
			doc.Html = "<p>Hello <b>bold</b> <i>world</i></p><p>second</p>";
			Assert.Equal("Hello bold world\nsecond\n", doc.Text);
			Assert.True(((Font)doc.GetSelectionFont(6, 4)).Bold);
			Assert.True(((Font)doc.GetSelectionFont(11, 5)).Italic);
			Assert.False(((Font)doc.GetSelectionFont(11, 5)).Bold);
			Assert.False(((Font)doc.GetSelectionFont(0, 6)).Bold);
			Assert.False(((Font)doc.GetSelectionFont(17, 6)).Italic);

			TextDocument back = new TextDocument();
			back.Html = doc.Html;
			Assert.Equal(Describe(doc), Describe(back));
		}
	}
}
