using System;
using System.ComponentModel;
using System.Globalization;

namespace DataDynamics.ActiveReports.Options
{
	/// <summary>
	/// Base of the barcode option converters: an option object expands in the property grid and
	/// converts to and from its option string.
	/// </summary>
	public class TypeConverterBase : ExpandableObjectConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if(sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if(destinationType == typeof(string))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if(destinationType == typeof(string) && value != null)
				return value.ToString();
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
