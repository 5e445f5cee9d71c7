/*
 * Builds small reports, runs them and checks what each kind of control recorded on the pages.
 * Report creates a report with one Detail section, Add places a named control in it, and Table
 * makes the data source. After Run, Items and Texts pick the recorded page items by control name
 * and item kind. Render replays a page into a white bitmap at 96 pixels an inch, so tests can
 * check pixels or read barcodes with ZXing. Snapshot copies one control's state into another
 * through QuickSave and QuickLoad.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using Xunit;

namespace ReportEngine.Tests
{
	/// <summary>
	/// A small Windows Forms control for a CustomControl to host (the wrapper derives from it, so it is not nested).
	/// </summary>
	public class Hello : System.Windows.Forms.Label
	{
		/// <summary>
		/// The CustomControl test expects yellow near the bottom-right corner of the hosted
		/// control's image, which comes from this back colour.
		/// </summary>
		public Hello()
		{
			Text = "Hi";
			BackColor = Color.Yellow;
		}
	}

	/// <summary>
	/// Each control drawn inside a report run, read back from the pages' recorded items.
	/// </summary>
	public class ControlsInRunTests
	{
		/// <summary>
		/// Inserts a Detail section at index 0 and hands it back through the out parameter, so
		/// callers can add controls to it. A null data source is passed by the tests that need no
		/// records; they assert a single printing of the section.
		/// </summary>
		static ActiveReport3 Report(object data, float detailHeight, out Section detail)
		{
			ActiveReport3 rpt = new ActiveReport3();
			rpt.Sections.Insert(0, SectionType.Detail, "Detail");
			detail = rpt.Sections["Detail"];
			detail.Height = detailHeight;
			rpt.DataSource = data;
			return rpt;
		}

		/// <summary>
		/// The name matters because Items matches recorded items on ControlName. Location and size
		/// are in inches, as Render's factor of 96 shows. The control is returned so a caller can
		/// set one more property in the same statement, for example Add(...).Text = "before".
		/// </summary>
		static T Add<T>(Section s, T c, string name, float x, float y, float w, float h) where T : ARControl
		{
			c.Name = name;
			c.Location = new PointF(x, y);
			c.Size = new SizeF(w, h);
			s.Controls.Add(c);
			return c;
		}

		/// <summary>
		/// Columns is a comma list of "name" or "name:TypeName"; "Month,Sales:System.Double" gives
		/// a string column Month and a double column Sales. Each row array gives its values in
		/// column order.
		/// </summary>
		static DataTable Table(string columns, params object[][] rows)
		{
			DataTable t = new DataTable("T");
			foreach (string c in columns.Split(','))
			{
				string[] nt = c.Split(':');
				// With no ":TypeName" part, the column is a string column.
				t.Columns.Add(nt[0], nt.Length > 1 ? Type.GetType(nt[1]) : typeof(string));
			}
			foreach (object[] r in rows)
				t.Rows.Add(r);
			return t;
		}

		// Every recorded item of a control, over all pages, with its page index.
		static List<KeyValuePair<int, PageItem>> Items(ActiveReport3 rpt, string control, PageItemKind kind)
		{
			// Each key is the index of the page the item is on; the page-break test checks these
			// indexes, and the barcode test uses them to pick the page to crop.
			List<KeyValuePair<int, PageItem>> list = new List<KeyValuePair<int, PageItem>>();
			for (int p = 0; p < rpt.Document.Pages.Count; p++)
				foreach (PageItem i in rpt.Document.Pages[p].Items)
					if (i.ControlName == control && i.Kind == kind)
						list.Add(new KeyValuePair<int, PageItem>(p, i));
			return list;
		}

		/// <summary>
		/// Keeps the text items only, in page order, without their page indexes.
		/// </summary>
		static List<PageItem> Texts(ActiveReport3 rpt, string control)
		{
			return Items(rpt, control, PageItemKind.Text).Select(i => i.Value).ToList();
		}

		// Replays one page at 96 pixels an inch.
		static Bitmap Render(Page page)
		{
			// The size is truncated to whole pixels; clearing to white first lets a test tell
			// undrawn parts of the page from drawn ones.
			Bitmap bmp = new Bitmap((int)(page.Width * 96), (int)(page.Height * 96));
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Color.White);
				page.Draw(g, new RectangleF(0, 0, bmp.Width, bmp.Height));
			}
			return bmp;
		}

		static Bitmap Solid(int w, int h, Color c)
		{
			Bitmap b = new Bitmap(w, h);
			using (Graphics g = Graphics.FromImage(b))
				g.Clear(c);
			return b;
		}

		static byte[] Png(Bitmap b)
		{
			// PNG bytes stand in a byte-array column, as the value a bound Picture reads.
			MemoryStream ms = new MemoryStream();
			b.Save(ms, ImageFormat.Png);
			return ms.ToArray();
		}

		// Copies a control's state the way a section snapshot does: QuickSave, then QuickLoad.
		static void Snapshot(ARControl from, ARControl to)
		{
			// The stream must be rewound after QuickSave so that QuickLoad reads from the start of
			// what was written.
			MemoryStream ms = new MemoryStream();
			((IDesignableControl)from).QuickSave(new BinaryWriter(ms));
			ms.Position = 0;
			((IDesignableControl)to).QuickLoad(new BinaryReader(ms));
		}

		[Fact]
		public void TextControlsDrawWithTheirFormatsColoursAndGrowth()
		{
			// Two records, so every detail control draws twice; only the first record is paid.
			DataTable t = Table("Amount:System.Double,Paid:System.Boolean",
				new object[] { 1234.5, true }, new object[] { 7.0, false });
			Section d;
			ActiveReport3 rpt = Report(t, 0.5f, out d);
			Label lbl = Add(d, new Label(), "lbl", 0f, 0f, 1f, 0.2f);
			lbl.Text = "Total";
			lbl.ForeColor = Color.Red;
			// Set between BeginInit and EndInit, as designer code does.
			lbl.BeginInit();
			// Recorded in inches: 2 points become 2/72, about 0.0278 inch.
			lbl.CharacterSpacing = 2;
			lbl.EndInit();
			TextBox amt = Add(d, new TextBox(), "txtAmt", 1f, 0f, 1.5f, 0.2f);
			amt.DataField = "Amount";
			amt.OutputFormat = "#,##0.00";
			amt.Alignment = TextAlignment.Right;
			TextBox lng = Add(d, new TextBox(), "txtLong", 3f, 0f, 1f, 0.2f);
			// Thirty words cannot fit on one line of a 1-inch box, so the text wraps.
			lng.Text = string.Join(" ", Enumerable.Repeat("word", 30));
			lng.CanGrow = true;
			lng.WordWrap = true;
			CheckBox chk = Add(d, new CheckBox(), "chk", 4.5f, 0f, 1f, 0.2f);
			chk.DataField = "Paid";
			ReportInfo ri = Add(d, new ReportInfo(), "ri", 5.5f, 0f, 1f, 0.2f);
			ri.FormatString = "{RunDateTime:yyyy}";
			// Zero height makes a horizontal line from (0, 0.1) to (2, 0.1) in the section.
			Line ln = Add(d, new Line(), "ln", 0f, 0.1f, 2f, 0f);
			ln.LineColor = Color.Green;
			ln.LineStyle = LineStyle.Dash;
			ln.LineWeight = 3f;
			Shape sh = Add(d, new Shape(), "sh", 2f, 0.05f, 0.5f, 0.1f);
			sh.Style = ShapeType.Ellipse;
			sh.BackColor = Color.Blue;
			sh.LineStyle = LineStyle.Dot;
			// Its height of 0.1 inch is the shorter side, so the default corner is 0.01 inch.
			Add(d, new Shape(), "rr", 2.6f, 0.05f, 0.5f, 0.1f).Style = ShapeType.RoundRect;
			rpt.Run();

			Assert.Equal(new[] { "Total", "Total" }, Texts(rpt, "lbl").Select(i => i.Text));
			Assert.All(Texts(rpt, "lbl"), i => Assert.Equal(Color.Red.ToArgb(), i.ForeColor.ToArgb()));
			Assert.All(Texts(rpt, "lbl"), i => Assert.Equal(2f / 72, i.CharacterSpacing, 5));
			// A text-only snapshot loaded over a spaced label takes its spacings back to 0.
			Label plain = new Label(), spaced = new Label();
			plain.Text = "a";
			spaced.CharacterSpacing = 5;
			spaced.LineSpacing = 3;
			Snapshot(plain, spaced);
			Assert.Equal(new[] { 0f, 0f }, new[] { spaced.CharacterSpacing, spaced.LineSpacing });
			List<PageItem> amounts = Texts(rpt, "txtAmt");
			// The expected strings use the same format under the current culture, for example
			// "1,234.50" and "7.00" under en-US.
			Assert.Equal(new[] { 1234.5.ToString("#,##0.00"), 7.0.ToString("#,##0.00") }, amounts.Select(i => i.Text));
			Assert.All(amounts, i => Assert.Equal(TextAlignment.Right, i.TextAlignment));
			// The long text wraps into lines no wider than the box and grows the section.
			List<PageItem> longs = Texts(rpt, "txtLong");
			Assert.True(longs[0].Lines.Length > 3);
			Assert.Equal(lng.Text, string.Join(" ", longs[0].Lines.Select(s => s.Trim())));
			// The second record starts more than the 0.5-inch section height plus 0.1 below the
			// first, so the wrapped box grew the first record's section.
			Assert.True(longs[1].Bounds.Top - longs[0].Bounds.Top > 0.5f + 0.1f);
			// Only the checked record draws the two strokes of the tick.
			List<KeyValuePair<int, PageItem>> ticks = Items(rpt, "chk", PageItemKind.Line);
			Assert.Equal(2, ticks.Count);
			// Both strokes lie above the second record, so they belong to the first, paid record.
			Assert.True(ticks.All(i => i.Value.Bounds.Top < longs[1].Bounds.Top));
			Assert.Equal(rpt.RunDateTime.ToString("yyyy"), Texts(rpt, "ri")[0].Text);
			// Line and shape stand where they were put (beside the growing box, so not moved by it).
			PageItem top = Items(rpt, "lbl", PageItemKind.Control)[0].Value;
			PageItem line = Items(rpt, "ln", PageItemKind.Line)[0].Value;
			Assert.Equal(Color.Green.ToArgb(), line.ForeColor.ToArgb());
			Assert.Equal(LineStyle.Dash, line.PenStyle);
			Assert.Equal(3, line.PenWidth);
			Assert.Equal(new PointF(top.Bounds.X, top.Bounds.Y + 0.1f), line.Bounds.Location);
			Assert.Equal(new PointF(top.Bounds.X + 2f, top.Bounds.Y + 0.1f), line.P2);
			PageItem shape = Items(rpt, "sh", PageItemKind.Ellipse)[0].Value;
			Assert.Equal(Color.Blue.ToArgb(), shape.BackColor.ToArgb());
			Assert.Equal(LineStyle.Dot, shape.PenStyle);
			Assert.Equal(new RectangleF(top.Bounds.X + 2f, top.Bounds.Y + 0.05f, 0.5f, 0.1f), shape.Bounds);
			// A new rounded rectangle has its default corners of 10% of the shorter side.
			Assert.Equal(0.01f, Items(rpt, "rr", PageItemKind.RoundRect)[0].Value.CornerW, 4);
		}

		[Fact]
		public void StylesOnControlsComeFromTheSheetRuleAndTheirOwnStyle()
		{
			Section d;
			ActiveReport3 rpt = Report(null, 0.5f, out d);
			((IStyleSheetProvider)rpt).StyleSheet.Add("Big", "font-family: Arial; font-size: 20pt; font-weight: bold");
			// Class and style are set before the label joins a section with the sheet.
			Label lbl = new Label();
			lbl.Text = "Styled";
			// The sheet rule gives 20-point bold Arial and the inline style adds the green colour;
			// both are expected on the drawn text.
			lbl.ClassName = "Big";
			lbl.Style = "color: #00ff00";
			Add(d, lbl, "lbl", 0f, 0f, 3f, 0.4f);
			// A control sited in a designer's container takes its class at once too.
			ReportInfo ri = Add(d, new ReportInfo(), "ri", 3f, 0f, 3f, 0.4f);
			// Siting the control in a container before ClassName is set still applies the class,
			// as the 20-point check below shows.
			new System.ComponentModel.Container().Add(ri, "ri");
			ri.FormatString = "Sited";
			ri.ClassName = "Big";
			rpt.Run();

			PageItem t = Texts(rpt, "lbl")[0];
			Assert.Equal(20f, t.Font.SizeInPoints);
			Assert.True(t.Font.Bold);
			Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), t.ForeColor.ToArgb());
			Assert.Equal(20f, Texts(rpt, "ri")[0].Font.SizeInPoints);
		}

		[Fact]
		public void PicturesDrawFromAFileABoundColumnAndALayout()
		{
			// A red image twice as wide as it is high (40 by 20 pixels).
			string file = Path.Combine(Path.GetTempPath(), "controls-red.png");
			Solid(40, 20, Color.Red).Save(file, ImageFormat.Png);
			DataTable t = Table("Photo:System.Byte[]", new object[] { Png(Solid(24, 12, Color.Blue)) }, new object[] { Png(Solid(24, 12, Color.Lime)) });
			Section d;
			ActiveReport3 rpt = Report(t, 1f, out d);
			Picture fromFile = Add(d, new Picture(), "picFile", 0f, 0f, 2f, 0.5f);
			fromFile.Image = Image.FromFile(file);
			// Zoomed into the 2 by 0.5 inch box, the 2:1 image becomes 1 by 0.5 inch; top-right
			// alignment puts it in the box's right half.
			fromFile.SizeMode = SizeModes.Zoom;
			fromFile.PictureAlignment = PictureAlignment.TopRight;
			fromFile.LineWeight = 1.5f;
			Picture bound = Add(d, new Picture(), "picRow", 3f, 0f, 0.5f, 0.5f);
			bound.DataField = "Photo";
			bound.SizeMode = SizeModes.Clip;
			bound.PictureAlignment = PictureAlignment.BottomRight;
			Picture made = Add(d, new Picture(), "picMade", 4f, 0f, 1f, 0.5f);
			// 48 by 24 pixels taken at 96 pixels an inch gives 0.5 by 0.25 inch.
			made.Image = Solid(48, 24, Color.Blue);
			made.SizeMode = SizeModes.Clip;
			rpt.Run();

			// Zoomed to the height, the 2:1 image takes the right half of the box.
			PageItem img = Items(rpt, "picFile", PageItemKind.Image)[0].Value;
			Bitmap page = Render(rpt.Document.Pages[0]);
			// The control's left edge is 0, so it starts at the page's left margin.
			float x = rpt.Document.Pages[0].Margins.Left, y = img.Bounds.Top;
			Assert.Equal(Color.Red.ToArgb(), page.GetPixel((int)((x + 1.5f) * 96), (int)((y + 0.25f) * 96)).ToArgb());
			Assert.Equal(Color.White.ToArgb(), page.GetPixel((int)((x + 0.5f) * 96), (int)((y + 0.25f) * 96)).ToArgb());
			List<KeyValuePair<int, PageItem>> rows = Items(rpt, "picRow", PageItemKind.Image);
			Assert.Equal(2, rows.Count);
			Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)rows[0].Value.Image).GetPixel(4, 4).ToArgb());
			Assert.Equal(Color.Lime.ToArgb(), ((Bitmap)rows[1].Value.Image).GetPixel(4, 4).ToArgb());
			// Clipped at its natural size (96 pixels an inch) in the bottom right corner, inside the frame.
			RectangleF box = Items(rpt, "picRow", PageItemKind.Control)[0].Value.Bounds;
			RectangleF at = rows[0].Value.Bounds;
			// 24 by 12 pixels at 96 pixels an inch is 0.25 by 0.125 inch.
			Assert.Equal(0.25f, at.Width, 3);
			Assert.Equal(0.125f, at.Height, 3);
			// The image stops 1/144 inch short of the box's right and bottom edges.
			Assert.Equal(box.Right - 1f / 144, at.Right, 3);
			Assert.Equal(box.Bottom - 1f / 144, at.Bottom, 3);
			// A bitmap made in memory has no resolution of its own: it is taken at 96 pixels an inch.
			Assert.Equal(new SizeF(0.5f, 0.25f), Items(rpt, "picMade", PageItemKind.Image)[0].Value.Bounds.Size);

			// Embedded in a saved layout, the picture loads and draws the same pixels.
			MemoryStream layout = new MemoryStream();
			rpt.SaveLayout(layout);
			layout.Position = 0;
			ActiveReport3 again = new ActiveReport3();
			again.LoadLayout(layout);
			// The loaded report is given the data again before it runs.
			again.DataSource = t;
			again.Run();
			Bitmap reloaded = (Bitmap)Items(again, "picFile", PageItemKind.Image)[0].Value.Image;
			// The centre pixel of the 40 by 20 red image.
			Assert.Equal(Color.Red.ToArgb(), reloaded.GetPixel(20, 10).ToArgb());
			Assert.Equal(1.5f, ((Picture)again.Sections["Detail"].Controls["picFile"]).LineWeight);
		}

		[Fact]
		public void BarcodesDrawEachRecordsSymbolAndReportBadData()
		{
			// Both values use only upper-case letters, digits and '-', all of which Code 39
			// encodes.
			DataTable t = Table("Sku", new object[] { "ABC-1" }, new object[] { "XYZ-22" });
			Section d;
			ActiveReport3 rpt = Report(t, 1.2f, out d);
			Barcode c39 = Add(d, new Barcode(), "c39", 0f, 0f, 3f, 0.6f);
			c39.Style = BarCodeStyle.Ansi39;
			c39.DataField = "Sku";
			// Without the check character the decoded text equals the field value exactly.
			c39.CheckSumEnabled = false;
			Barcode qr = Add(d, new Barcode(), "qr", 3.5f, 0f, 1f, 1f);
			qr.Style = BarCodeStyle.QRCode;
			qr.DataField = "Sku";
			rpt.Run();

			ZXing.BarcodeReader reader = new ZXing.BarcodeReader();
			reader.Options.TryHarder = true;
			Bitmap[] pages = rpt.Document.Pages.Cast<Page>().Select(Render).ToArray();
			foreach (string name in new[] { "c39", "qr" })
			{
				List<KeyValuePair<int, PageItem>> boxes = Items(rpt, name, PageItemKind.Control);
				Assert.Equal(2, boxes.Count);
				for (int r = 0; r < 2; r++)
				{
					RectangleF b = boxes[r].Value.Bounds;
					// The crop grows the box by 8 pixels on each side so the symbol keeps a margin
					// of white for the reader.
					Bitmap crop = pages[boxes[r].Key].Clone(new Rectangle((int)(b.X * 96) - 8, (int)(b.Y * 96) - 8, (int)(b.Width * 96) + 16, (int)(b.Height * 96) + 16), PixelFormat.Format24bppRgb);
					ZXing.Result res = reader.Decode(crop);
					Assert.NotNull(res);
					// Boxes come in record order, so box r holds the symbol of row r.
					Assert.Equal(t.Rows[r][0], res.Text);
				}
			}

			// Lower case letters are not Code 39: the run reports the barcode's own error.
			t.Rows[1][0] = "bad";
			Assert.Throws<Barcode.BarCodeDataException>(() => rpt.Run());
			// The failed run still ends in the Completed state, so the report can be run again
			// below.
			Assert.Equal(ActiveReport3.ReportState.Completed, rpt.State);
			t.Rows[1][0] = "OK-2";
			rpt.Run();
			// The new run gives exactly two boxes, one per record.
			Assert.Equal(2, Items(rpt, "c39", PageItemKind.Control).Count);
		}

		/// <summary>
		/// The bold field [CustomerName] is meant to be replaced by each record's value; colour 1
		/// of the table is red and marks "thanks".
		/// </summary>
		const string Letter = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}{\colortbl;\red255\green0\blue0;}\pard\f0\fs20 Dear \b [CustomerName]\b0 , \cf1 thanks\cf0\par}";

		[Fact]
		public void RichTextFillsFieldsPerRecordAndSplitsLongTextAcrossPages()
		{
			DataTable t = Table("CustomerName", new object[] { "Ann" }, new object[] { "Bob" });
			Section d;
			ActiveReport3 rpt = Report(t, 0.4f, out d);
			RichTextBox rtb = Add(d, new RichTextBox(), "rtb", 0f, 0f, 4f, 0.3f);
			rtb.RTF = Letter;
			// Replaces bracketed field names with the current record's column values.
			rtb.AutoReplaceFields = true;
			rpt.Run();

			List<PageItem> runs = Texts(rpt, "rtb");
			Assert.Contains(runs, i => i.Text.Contains("Ann") && i.Font.Bold);
			Assert.Contains(runs, i => i.Text.Contains("Bob") && i.Font.Bold);
			Assert.DoesNotContain(runs, i => i.Text.Contains("[CustomerName]"));
			Assert.Contains(runs, i => i.Text.Contains("thanks") && i.ForeColor.ToArgb() == Color.Red.ToArgb());

			// 150 numbered paragraphs in a box that can grow: every line is drawn once, over several pages.
			string rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0\fs20 " + string.Concat(Enumerable.Range(1, 150).Select(n => "line" + n + @"\par ")) + "}";
			ActiveReport3 big = Report(null, 0.4f, out d);
			RichTextBox longBox = Add(d, new RichTextBox(), "rtbLong", 0f, 0f, 4f, 0.3f);
			longBox.RTF = rtf;
			longBox.CanGrow = true;
			big.Run();
			List<KeyValuePair<int, PageItem>> lines = Items(big, "rtbLong", PageItemKind.Text);
			Assert.True(big.Document.Pages.Count > 1);
			// The drawn lines, split on line breaks, trimmed and with empty ones dropped, must be
			// line1 to line150 in order, so none is lost or repeated across the page breaks.
			Assert.Equal(Enumerable.Range(1, 150).Select(n => "line" + n), lines.SelectMany(i => i.Value.Text.Split('\n')).Select(s => s.Trim()).Where(s => s.Length > 0));
		}

		[Fact]
		public void ChartHandsItsBoundRowsToTheSeriesAndDrawsInItsBox()
		{
			// Three rows, each to become one chart point.
			DataTable t = Table("Month,Sales:System.Double", new object[] { "Jan", 120.0 }, new object[] { "Feb", 30.0 }, new object[] { "Mar", 150.0 });
			Section rh;
			ActiveReport3 rpt = Report(null, 0f, out rh);
			rh.Height = 2f;
			ChartControl chart = Add(rh, new ChartControl(), "chart", 0f, 0f, 3f, 1.75f);
			chart.ImageType = ImageTypes.PNG;
			// The chart gets the data itself; the report has none, so the section prints once and
			// a single image is expected.
			chart.DataSource = t;
			DataDynamics.ActiveReports.Chart.Series s = new DataDynamics.ActiveReports.Chart.Series();
			// The series joins the collection before its value members are set, since joining sets
			// its owner and only then do the setters reach SeriesCollectionChangedHandler.
			chart.Series.Add(s);
			s.ValueMemberX = "Month";
			s.ValueMembersY = "Sales";
			rpt.Run();

			Assert.Equal(3, s.Points.Count);
			PageItem img = Items(rpt, "chart", PageItemKind.Image).Single().Value;
			Assert.Equal(3f, img.Bounds.Width, 3);
			PageItem box = Items(rpt, "chart", PageItemKind.Control).Single().Value;
			Assert.Equal(img.Bounds, box.Bounds);
		}

		[Fact]
		public void PageBreakStartsANewPageAtItsPlace()
		{
			Section d;
			// The 2-inch section has a break at 1 inch; "before" lies above it and "after" below
			// it.
			ActiveReport3 rpt = Report(null, 2f, out d);
			Add(d, new Label(), "before", 0f, 0f, 1f, 0.2f).Text = "before";
			Add(d, new PageBreak(), "brk", 0f, 1f, 1f, 0f);
			Add(d, new Label(), "after", 0f, 1.2f, 1f, 0.2f).Text = "after";
			rpt.Run();
			Assert.Equal(0, Items(rpt, "before", PageItemKind.Text).Single().Key);
			Assert.Equal(1, Items(rpt, "after", PageItemKind.Text).Single().Key);
		}

		[Fact]
		public void CSharpScriptErrorNamesItsLineAndTheRunEnds()
		{
			DataTable t = Table("Name", new object[] { "ann" }, new object[] { "bob" });
			Section d;
			ActiveReport3 rpt = Report(t, 0.3f, out d);
			Add(d, new TextBox(), "txtName", 0f, 0f, 1f, 0.2f).DataField = "Name";
			rpt.ScriptLanguage = "C#";
			rpt.Script = "public void Detail_Format()\n{\n\ttxtName.Text = 5;\n}";
			ReportScriptException ex = Assert.Throws<ReportScriptException>(() => rpt.Run());
			Assert.Contains("line 3", ex.Message);
			Assert.Equal(ActiveReport3.ReportState.Completed, rpt.State);

			// After a Reset a new expression is compiled under its own name, not a dropped one.
			ReportScripting.ScriptHost h = new ReportScripting.ScriptHost();
			h.SetContext(rpt);
			h.AddExpression("exprA", "1");
			h.Reset();
			h.SetContext(rpt);
			// Only "exprB" exists after the Reset, and it must give back its own value "b".
			h.AddExpression("exprB", "\"b\"");
			Assert.Equal("b", h.InvokeMethod("exprB"));

			// An item added by its type name compiles as a field of that type.
			ReportScripting.ScriptHost host = new ReportScripting.ScriptHost();
			host.SetContext(rpt);
			// The value "hi" is given as a System.String named item; the added code reads it as
			// the field greeting.
			host.AddNamedItem("greeting", "System.String", "hi");
			host.AddCode("public object Get() { return greeting; }");
			Assert.Equal("hi", host.InvokeMethod("Get"));
		}

		[Fact]
		public void OleObjectKeepsItsDataAndCustomControlDrawsItsControl()
		{
			// Sizes are in twips, 1440 to the inch, so the object is 1 by 0.5 inch. Its element
			// text is expected to load as the bytes of "ABC" and to be written back unchanged, and
			// BackColor 255 is expected to draw red.
			string layout = "<Report Version=\"3.1\"><Sections><Section Type=\"Detail\" Name=\"Detail\" Height=\"1440\">"
				+ "<Control Type=\"AR.OleObject\" Name=\"ole\" Left=\"0\" Top=\"0\" Width=\"1440\" Height=\"720\" Class=\"Sample.Object\" BackStyle=\"1\" BackColor=\"255\">QUJD</Control>"
				+ "</Section></Sections></Report>";
			ActiveReport3 rpt = new ActiveReport3();
			rpt.LoadLayout(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(layout)));
			Section d = rpt.Sections["Detail"];
			CustomControl cc = Add(d, new CustomControl(), "cc", 2f, 0f, 1f, 0.5f);
			// A custom control with no type yet can be saved.
			rpt.SaveLayout(new MemoryStream());
			cc.ImageType = ImageTypes.PNG;
			// The control hosts a Hello label and is drawn as a PNG image.
			cc.Type = typeof(Hello);
			rpt.Run();

			OleObject ole = (OleObject)d.Controls["ole"];
			Assert.Equal(new byte[] { (byte)'A', (byte)'B', (byte)'C' }, (byte[])ole.Value);
			Assert.Contains(Items(rpt, "ole", PageItemKind.Fill), i => i.Value.BackColor.ToArgb() == Color.Red.ToArgb());
			MemoryStream saved = new MemoryStream();
			rpt.SaveLayout(saved);
			Assert.Contains(">QUJD</Control>", System.Text.Encoding.UTF8.GetString(saved.ToArray()));
			// A snapshot of an object with no data clears the data of the one it is loaded into.
			Snapshot(new OleObject(), ole);
			Assert.Null(ole.Value);
			// A custom control whose type is not found keeps its image type.
			ActiveReport3 lost = new ActiveReport3();
			// The layout is changed into a custom control with a type and assembly that cannot be
			// found, and ImageType "1" must still load as PNG.
			lost.LoadLayout(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(layout.Replace("AR.OleObject\"", "AR.CustomControl\" ControlType=\"No.Such\" Assembly=\"NoSuch\" ImageType=\"1\""))));
			Assert.Equal(ImageTypes.PNG, ((CustomControl)lost.Sections["Detail"].Controls["ole"]).ImageType);

			Bitmap img = (Bitmap)Items(rpt, "cc", PageItemKind.Image).Single().Value.Image;
			// The pixel sits 3 pixels in from the image's bottom-right corner.
			Assert.Equal(Color.Yellow.ToArgb(), img.GetPixel(img.Width - 3, img.Height - 3).ToArgb());
		}
	}
}
