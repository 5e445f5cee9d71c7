using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using DataDynamics.ActiveReports.Document;
using GrapeCity.DD.BarCode;
using Symbology;
using Xunit;
using ZXing;
using Style = Symbology.BarcodeEngine.EngineStyle;

namespace ReportEngine.Tests
{
	public class BarcodeTests
	{
		private static readonly RectangleF Box = new RectangleF(0.5f, 0.5f, 4.5f, 1.5f);

		private static Page DrawOnPage(BarcodeEngine engine, string text)
		{
			var page = new Page { Width = 6, Height = 2.5f };
			engine.Draw(page, Box, text);
			return page;
		}

		/// <summary>Replays the page at 250 dpi on white and reads it with ZXing.Net.</summary>
		private static Result Read(Page page, BarcodeFormat format, RotateFlipType turn = RotateFlipType.RotateNoneFlipNone)
		{
			using (var bmp = new Bitmap(1500, 625))
			{
				using (var g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.White);
					page.Draw(g, new RectangleF(0, 0, 1500, 625));
				}
				bmp.RotateFlip(turn);
				var reader = new BarcodeReader { AutoRotate = false };
				reader.Options.PossibleFormats = new[] { format };
				reader.Options.AssumeGS1 = true;
				return reader.Decode(bmp);
			}
		}

		private static string ReadText(Style style, string text, BarcodeFormat format)
		{
			var result = Read(DrawOnPage(new BarcodeEngine { Style = style, BarWidth = 2 }, text), format);
			return result == null ? null : result.Text;
		}

		private static PageItem[] Bars(Page page)
		{
			return page.Items.Where(i => i.Kind == PageItemKind.Fill).ToArray();
		}

		[Fact]
		public void EachStyleDrawnOnAPageReadsBackWithItsCheckCharacter()
		{
			// Code 39 adds its mod 43 check character: A+B+C+1+2+3 = 10+11+12+1+2+3 = 39 = '$'.
			Assert.Equal("ABC123$", ReadText(Style.Ansi39, "ABC123", BarcodeFormat.CODE_39));
			// The reader rejects a Code 128 symbol whose mod 103 check symbol is wrong.
			Assert.Equal("Hello 128", ReadText(Style.Code128, "Hello 128", BarcodeFormat.CODE_128));
			// GS1-128 starts with FNC1 ("]C1"); EAN128FNC1 turns each line break into FNC1 (GS).
			Assert.Equal("]C10112345678901231", ReadText(Style.EAN128, "0112345678901231", BarcodeFormat.CODE_128));
			Assert.Equal("]C10112345678901231\u001d10ABC", ReadText(Style.EAN128FNC1, "0112345678901231\r\n10ABC", BarcodeFormat.CODE_128));
			Assert.Equal("QR 2026-12-13", ReadText(Style.QRCode, "QR 2026-12-13", BarcodeFormat.QR_CODE));
		}

		[Fact]
		public void ACharacterCode39CannotEncodeRaisesBarcodeDataError()
		{
			var engine = new BarcodeEngine { BarWidth = 1 };
			var e = Assert.Throws<BarcodeEngine.BarcodeDataError>(() => DrawOnPage(engine, "AB-c1"));
			Assert.Contains("'c'", e.Message);
			Assert.Throws<BarcodeEngine.BarcodeDataError>(() => engine.CalcSize(Box, "*"));
			// Called from property setters, auto-size keeps the current size instead of throwing.
			Assert.Equal(SizeF.Empty, engine.GetAutoSize("abc", new SizeF(2, 0.5f)));
		}

		[Fact]
		public void AutoSizeGivesTheSymbolWidthAndAVerticalDirectionLaysTheBarsAcross()
		{
			var engine = new BarcodeEngine { Style = Style.Code128, BarWidth = 1 };
			// Start C, four digit pairs, check symbol (11 modules each), stop (13) and two 10-module quiet zones.
			Assert.Equal(99, engine.CalcSize(Box, "12345678"));
			SizeF size = engine.GetAutoSize("12345678", new SizeF(2, 0.5f));
			Assert.Equal(99 * 0.012f, size.Width, 4);
			Assert.Equal(0.5f, size.Height);
			// The control swaps the result for vertical directions but not the size it passes in.
			engine.Direction = BarcodeEngine.EngineDirection.TopToBottom;
			Assert.Equal(2f, engine.GetAutoSize("12345678", new SizeF(2, 0.5f)).Height);

			Page page = DrawOnPage(engine, "12345678");
			PageItem[] bars = Bars(page);
			Assert.All(bars, b => Assert.Equal(new[] { Box.X, Box.Width }, new[] { b.Bounds.X, b.Bounds.Width }));
			// The start edge is at the top: the first bar begins after the quiet zone.
			Assert.Equal(Box.Y + 10 * 0.012f, bars.Min(b => b.Bounds.Y), 4);
			Assert.Equal("12345678", Read(page, BarcodeFormat.CODE_128, RotateFlipType.Rotate270FlipNone).Text);
		}

		[Fact]
		public void Code39CheckCharacterIsOptionalAndTheSymbolReadsTheSameRightToLeft()
		{
			var engine = new BarcodeEngine { BarWidth = 2, Direction = BarcodeEngine.EngineDirection.RightToLeft };
			engine.SetChecksum(false);
			Page page = DrawOnPage(engine, "ABC123");
			Assert.Equal("ABC123", Read(page, BarcodeFormat.CODE_39, RotateFlipType.Rotate180FlipNone).Text);
			// Drawn from the right edge: ten quiet modules, then the start character's narrow bar.
			Assert.Equal(Box.Right - 10 * 0.024f, Bars(page).Max(b => b.Bounds.Right), 4);
		}

		[Fact]
		public void Code128KeepsControlCharactersAndAcceptsAFunctionCodeAtTheEnd()
		{
			Assert.Equal("abc\tdef", ReadText(Style.Code128, "abc\tdef", BarcodeFormat.CODE_128));
			// Shift-JIS "～" is 81 60: byte 81 is FNC4 + 01 after a full switch to set A, not a Shift.
			Assert.Equal("a\u0081`a", ReadText(Style.Code128, "a\uFF5Ea", BarcodeFormat.CODE_128));
			var coder = new Code128Barcode { Value = "AB\u2001", ShowChecksum = true };
			// Start A, 'A', 'B', FNC2, check (103 + 33 + 2*34 + 3*97) % 103 = 83.
			Assert.Equal(new byte[] { 103, 33, 34, 97, 83 }, coder.GetEncodedBits());
			// A new value replaces the caption instead of adding to it.
			coder.Value = "XYZ";
			coder.GetEncodedBits();
			Assert.Equal("XYZ", typeof(BarCodeBase).GetField("DisplayText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(coder));
		}

		[Fact]
		public void QRCodeAndPdf417OptionsReachTheSymbol()
		{
			// The control's error levels carry QR's own bits: M=0, L=1, H=2, Q=3.
			var engine = new BarcodeEngine { Style = Style.QRCode, BarWidth = 2, QRCErrorLevel = 2, QRCVersion = 3 };
			Page page = DrawOnPage(engine, "LEVEL H");
			Assert.Equal("H", Read(page, BarcodeFormat.QR_CODE).ResultMetadata[ResultMetadataType.ERROR_CORRECTION_LEVEL]);
			// Version 3 is 29 modules wide.
			PageItem[] modules = Bars(page);
			Assert.Equal(29 * 0.024f, modules.Max(b => b.Bounds.Right) - modules.Min(b => b.Bounds.Left), 4);
			engine.QRCVersion = 1;
			Assert.Throws<BarcodeEngine.BarcodeDataError>(() => engine.CalcSize(Box, new string('9', 100)));

			// One column makes this symbol taller than wide, which the package hands back turned.
			const string text = "PDF417 drawn in 1 or 4 columns";
			foreach (int columns in new[] { 1, 4 })
			{
				engine = new BarcodeEngine { Style = Style.PDF417, BarWidth = 1, PDF417ColCount = columns };
				// 17 modules per column plus start, stop, two row indicators and the quiet zones.
				Assert.Equal(17 * columns + 69 + 4, engine.CalcSize(Box, text));
				Assert.Equal(text, Read(DrawOnPage(engine, text), BarcodeFormat.PDF_417).Text);
			}
		}

		[Fact]
		public void ZeroBarWidthStretchesAndAPrinterResolutionSnapsCode128Modules()
		{
			var engine = new BarcodeEngine { Style = Style.Code128 };
			PageItem[] bars = Bars(DrawOnPage(engine, "12345678"));
			float module = Box.Width / 99;
			Assert.Equal(Box.X + 10 * module, bars.Min(b => b.Bounds.Left), 4);
			Assert.Equal(Box.Right - 10 * module, bars.Max(b => b.Bounds.Right), 4);
			Assert.Equal(SizeF.Empty, engine.GetAutoSize("12345678", new SizeF(2, 0.5f)));

			// 0.012 in at 300 dpi is 3.6 dots: the module takes 3 dots, and each bar loses one.
			engine = new BarcodeEngine { Style = Style.Code128, BarWidth = 1, Dpi = 300, BarAdjust = -1 };
			bars = Bars(DrawOnPage(engine, "12345678"));
			Assert.Equal(3f / 300 - 1f / 300, bars.Min(b => b.Bounds.Width), 5);
			Assert.Equal(Box.X + 10 * 3f / 300 + 0.5f / 300, bars.Min(b => b.Bounds.Left), 5);
		}

		[Fact]
		public void Code49IsReportedAsNotSupported()
		{
			var engine = new BarcodeEngine { Style = Style.Code49, BarWidth = 1 };
			Assert.Contains("not supported", Assert.Throws<BarcodeEngine.BarcodeDataError>(() => DrawOnPage(engine, "CODE49")).Message);
			Assert.Equal(SizeF.Empty, engine.GetAutoSize("CODE49", new SizeF(2, 0.5f)));
		}
	}
}
