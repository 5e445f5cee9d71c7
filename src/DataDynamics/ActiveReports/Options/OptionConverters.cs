using System.ComponentModel;
using System.Globalization;

namespace DataDynamics.ActiveReports.Options
{
	/// <summary>
	/// Property-grid converter of <see cref="Code49Options"/>, named by the Barcode control.
	/// </summary>
	public class Code49Converter : TypeConverterBase
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if(value is string)
				return new Code49Options((string)value);
			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// Property-grid converter of <see cref="PDF417Options"/>, named by the Barcode control.
	/// </summary>
	public class PDF417Converter : TypeConverterBase
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if(value is string)
				return new PDF417Options((string)value);
			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// Property-grid converter of <see cref="Code128Options"/>, named by the Barcode control.
	/// </summary>
	public class Code128Converter : TypeConverterBase
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if(value is string)
				return new Code128Options((string)value);
			return base.ConvertFrom(context, culture, value);
		}
	}
}
