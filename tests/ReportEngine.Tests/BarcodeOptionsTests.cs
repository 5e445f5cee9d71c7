/*
 * Checks that the barcode option classes write themselves as comma-separated strings and parse
 * those strings back, including what an empty string gives each class.
 */
using DataDynamics.ActiveReports.Options;
using Xunit;

namespace ReportEngine.Tests
{
	public class BarcodeOptionsTests
	{
		[Fact]
		public void Pdf417OptionsRoundTripThroughTheirString()
		{
			var options = new PDF417Options { Column = 3, Row = 10, ErrorLevel = 2, Type = PDF417Type.Simple };
			// Fields come out as column, row and error level under short keys, then the type name
			// alone with no key.
			Assert.Equal("Col=3,Row=10,Err=2,Simple", options.ToString());
			var back = new PDF417Options(options.ToString());
			Assert.Equal(3, back.Column);
			Assert.Equal(10, back.Row);
			Assert.Equal(2, back.ErrorLevel);
			Assert.Equal(PDF417Type.Simple, back.Type);
			// Default options write an empty string.
			Assert.Equal("", new PDF417Options().ToString());
			// The Barcode control names its option converters by string.
			var converter = System.ComponentModel.TypeDescriptor.GetProperties(typeof(DataDynamics.ActiveReports.Barcode))["PDF417"].Converter;
			Assert.Equal(3, ((PDF417Options)converter.ConvertFromInvariantString("Col=3")).Column);
		}

		[Fact]
		public void QRCodeOptionsRoundTripTheirMaskByName()
		{
			var options = new QRCodeOptions { ErrorLevel = QRCodeErrorLevel.H, Version = 5, Mask = QRCodeMask.Mask101 };
			// The mask is written by its enum name alone, after the Err and Ver keys.
			Assert.Equal("Err=H,Ver=5,Mask101", options.ToString());
			var back = new QRCodeOptions(options.ToString());
			Assert.Equal(QRCodeMask.Mask101, back.Mask);
			Assert.Equal(QRCodeErrorLevel.H, back.ErrorLevel);
			Assert.Equal(5, back.Version);
			// Parsing an empty string leaves the mask at Auto.
			Assert.Equal(QRCodeMask.Auto, new QRCodeOptions("").Mask);
		}

		[Fact]
		public void Code49OptionsKeepTheGroupOnlyWhileGrouping()
		{
			var options = new Code49Options("Group=5");
			Assert.True(options.Grouping);
			Assert.Equal(5, options.Group);
			Assert.Equal("Group=5", options.ToString());
			// The Group setter range-checks, so 9 throws ArgumentOutOfRangeException.
			Assert.Throws<System.ArgumentOutOfRangeException>(() => options.Group = 9);
			options.Grouping = false;
			// With Grouping off, the group is not written, so parsing the empty result gives Group
			// 0 rather than 5.
			Assert.Equal("", options.ToString());
			Assert.Equal(0, new Code49Options(options.ToString()).Group);
		}
	}
}
