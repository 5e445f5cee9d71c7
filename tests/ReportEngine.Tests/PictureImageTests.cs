using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using DataDynamics.ActiveReports;
using Xunit;

namespace ReportEngine.Tests
{
	public class PictureImageTests
	{
		static Bitmap Sample()
		{
			var bmp = new Bitmap(5, 3, PixelFormat.Format32bppArgb);
			for (int x = 0; x < 5; x++)
				for (int y = 0; y < 3; y++)
					bmp.SetPixel(x, y, Color.FromArgb(255, x * 50, y * 100, 30));
			return bmp;
		}

		static void AssertSamePixels(Bitmap expected, Image actual)
		{
			Assert.Equal(expected.Size, actual.Size);
			var bmp = new Bitmap(actual);
			for (int x = 0; x < expected.Width; x++)
				for (int y = 0; y < expected.Height; y++)
					Assert.Equal(expected.GetPixel(x, y).ToArgb(), bmp.GetPixel(x, y).ToArgb());
		}

		[Fact]
		public void StoredImageReadsBackWithSameSizeAndPixels()
		{
			var bmp = Sample();
			var image = new PictureImage(bmp);

			// Layout form: Int32 3, then kind byte, length and payload.
			var layout = new MemoryStream();
			image.Write(layout);
			layout.Position = 0;
			Assert.Equal(3, new BinaryReader(layout).ReadInt32());
			AssertSamePixels(bmp, PictureImage.FromStreamWithType(layout).Image);

			// Typed form behind the magic number, as a database column may hold it.
			var typed = new MemoryStream();
			image.Write(new BinaryWriter(typed), true);
			typed.Position = 0;
			AssertSamePixels(bmp, PictureImage.FromStreamWithTypeCheck(typed, true).Image);
		}

		[Fact]
		public void RawPngBytesLoadAsImage()
		{
			var bmp = Sample();
			var png = new MemoryStream();
			bmp.Save(png, ImageFormat.Png);
			byte[] bytes = png.ToArray();

			var image = PictureImage.FromStreamWithTypeCheck(new MemoryStream(bytes), true);
			AssertSamePixels(bmp, image.Image);

			// Its stored form keeps the original bytes: kind Png (2), length, payload.
			var stored = new MemoryStream();
			image.Write(new BinaryWriter(stored), false);
			byte[] form = stored.ToArray();
			Assert.Equal(2, form[0]);
			Assert.Equal(bytes.Length, BitConverter.ToInt32(form, 1));
			Assert.Equal(bytes, form.Skip(5).ToArray());
		}
	}
}
