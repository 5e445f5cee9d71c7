/*
 * Tests the point and size type converters on text in a given culture: parsing, writing, reading
 * back what was written, and refusing text with the wrong number of parts.
 */
using System;
using System.Drawing;
using System.Globalization;
using DataDynamics.ActiveReports.Design;
using SizeFConverter = DataDynamics.ActiveReports.Design.SizeFConverter;
using Xunit;

namespace ReportEngine.Tests
{
	public class DesignConverterTests
	{
		static readonly CultureInfo En = CultureInfo.GetCultureInfo("en-US");

		[Fact]
		public void PointFConverterParsesTextAndWritesItBack()
		{
			var converter = new PointFConverter();
			// A trailing " in" is accepted when parsing. Writing rounds to two decimals, so 1.256
			// becomes "1.26", and appends the unit.
			Assert.Equal(new PointF(1.5f, 2f), converter.ConvertFrom(null, En, "1.5, 2 in"));
			string text = (string)converter.ConvertTo(null, En, new PointF(1.256f, 2f), typeof(string));
			Assert.Equal("1.26, 2 in", text);
			Assert.Equal(new PointF(1.26f, 2f), converter.ConvertFrom(null, En, text));
		}

		[Fact]
		public void SizeFConverterParsesTextAndWritesItBack()
		{
			var converter = new SizeFConverter();
			var size = (SizeF)converter.ConvertFrom(null, En, "3, 0.25");
			Assert.Equal(new SizeF(3f, 0.25f), size);
			string text = (string)converter.ConvertTo(null, En, size, typeof(string));
			Assert.Equal(size, converter.ConvertFrom(null, En, text));
			// The numbers are written in the given culture, so they read back in it.
			CultureInfo de = CultureInfo.GetCultureInfo("de-DE");
			Assert.Equal(size, converter.ConvertFrom(null, de, converter.ConvertTo(null, de, size, typeof(string))));
		}

		[Fact]
		public void ConvertersRejectBadText()
		{
			// Three numbers or one give ArgumentException, non-numeric parts give some exception,
			// and blank text gives null.
			Assert.Throws<ArgumentException>(() => new PointFConverter().ConvertFrom(null, En, "1, 2, 3"));
			Assert.Throws<ArgumentException>(() => new SizeFConverter().ConvertFrom(null, En, "1.5"));
			Assert.ThrowsAny<Exception>(() => new SizeFConverter().ConvertFrom(null, En, "a, b"));
			Assert.Null(new PointFConverter().ConvertFrom(null, En, "  "));
		}
	}
}
