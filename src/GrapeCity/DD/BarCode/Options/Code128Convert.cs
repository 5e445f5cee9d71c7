/*
 * Turns a string into Code128Options2 through that type's string constructor; any other input goes
 * to the base converter, and property listing reports the value's own properties.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.DD.BarCode.ValueType;

namespace GrapeCity.DD.BarCode.Options.Code128
{
	/// <summary>
	/// Converts Code128Options2 from its "dpi;barAdjust;moduleSize" string and lists its properties.
	/// </summary>
	internal class Code128Convert : StringValueConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if(value is string)
				return new Code128Support.Code128Options2((string)value);
			return base.ConvertFrom(context, culture, value);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Only the properties of value that carry the given attributes are listed, whatever
			// the context.
			return TypeDescriptor.GetProperties(value, attributes);
		}
	}
}
