using System.Drawing;
using Symbology;
using Xunit;
using ZXing;

namespace ReportEngine.Tests
{
	public class BarcodeTests
	{
		private static string DecodeDrawn(BarcodeEngine.EngineStyle style, string text, BarcodeFormat format)
		{
			var engine = new BarcodeEngine { Style = style, BarWidth = 2 };
			using (var bmp = new Bitmap(900, 300))
			{
				using (var g = Graphics.FromImage(bmp))
				{
					g.Clear(Color.White);
					engine.Draw(g, new RectangleF(0, 0, 900, 300), text);
				}
				var reader = new BarcodeReader { AutoRotate = false };
				reader.Options.PossibleFormats = new[] { format };
				reader.Options.PureBarcode = true;
				var r = reader.Decode(bmp);
				return r == null ? null : r.Text;
			}
		}

		[Fact]
		public void Scratch()
		{
			Assert.Equal("CODE39-TEST 123/", DecodeDrawn(BarcodeEngine.EngineStyle.Ansi39, "CODE39-TEST 123", BarcodeFormat.CODE_39));
			Assert.Equal("Hello 128", DecodeDrawn(BarcodeEngine.EngineStyle.Code128, "Hello 128", BarcodeFormat.CODE_128));
			Assert.Equal("HELLO QR", DecodeDrawn(BarcodeEngine.EngineStyle.QRCode, "HELLO QR", BarcodeFormat.QR_CODE));
			Assert.Equal("Hello PDF", DecodeDrawn(BarcodeEngine.EngineStyle.PDF417, "Hello PDF", BarcodeFormat.PDF_417));
		}
	}
}
