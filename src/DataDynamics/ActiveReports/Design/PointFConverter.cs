using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using System.Drawing;
using System.Reflection;
using System.ComponentModel.Design.Serialization;

namespace DataDynamics.ActiveReports.Design
{
	/// <summary>
	/// TypeConverter to convert PointF values.
	/// </summary>
	public class PointFConverter : TypeConverter
	{
		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the type
		/// of this converter.
		/// </summary>
		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
		{
			if( sourceType == typeof( string ) ) 
				return true;
			return base.CanConvertFrom( context, sourceType );
		}
		
		/// <summary>
		/// Returns whether this converter can convert the object to the specified type.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) 
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts the given object to the type of this converter.
		/// </summary>
		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			string text = value as string;

			if( text == null ) 
				return base.ConvertFrom(context, culture, value);

			text = text.Trim();
			if( text.Length == 0 ) 
				return null;

			if (culture == null)
				culture = CultureInfo.CurrentCulture;
			// Everything from the first "in" onward is dropped, so "1.5, 2 in" parses the same as
			// "1.5, 2".
			int startIndex = text.IndexOf("in");

			if( startIndex != -1 )
			{
				text = text.Substring(0, startIndex);

				if( text == null )
					return null;

			}

			// Values are split on the first character of the culture's list separator. For example
			// "1,2" gives (1,2) under en-US, and exactly two numbers are needed.
			char listSeparator = culture.TextInfo.ListSeparator[0];
			string[] str = text.Split( listSeparator );
			float[] nums = new float[str.Length];
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(float));
			for( int i = 0;i < nums.Length; i++)
					nums[i] = (float)converter.ConvertFromString( context, culture, str[i] );

			if (nums.Length == 2)
				return new PointF( nums[0], nums[1]);
			else
				throw new ArgumentException( "TextParseFailedFormat", text );
		}

		/// <summary>
		/// Converts the given object to another type.  The most common types to convert
		/// are to and from a string object.  The default implementation will make a call
		/// to ToString on the object if the object is valid and if the destination
		/// type is string.  If this cannot convert to the desitnation type, this will
		/// throw a NotSupportedException.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) 
		{
			if (destinationType == null) 
				throw new ArgumentNullException("destinationType");

			if (value is PointF) 
			{
				PointF point = (PointF)value;
						
				if (destinationType == typeof(string)) 
				{
					if ((object)culture == null) 
					{
						culture = CultureInfo.CurrentCulture;
					}
					TypeConverter intConverter = TypeDescriptor.GetConverter(typeof(float));

					if (intConverter != null) 
					{
						// Writes up to two decimals and the unit, so for example (1.256, 2)
						// becomes "1.26, 2 in" under en-US. This is the form that ConvertFrom
						// parses.
						return string.Format(culture, "{0:0.##}{2}{1:0.##} in", 
							point.X, point.Y,
							culture.TextInfo.ListSeparator + " " );
					}
				}

				if (destinationType == typeof(InstanceDescriptor)) 
				{
					PointF p = (PointF)value;
					Type[] types = new Type[] {typeof(float), typeof(float)};
					ConstructorInfo info = typeof(PointF).GetConstructor(types);
					object[] args = new object[] { p.X, p.Y };
					if( info != null)
						return new InstanceDescriptor(info, args);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Creates an instance of this type given a set of property values
		/// for the object.  This is useful for objects that are immutable, but still
		/// want to provide changable properties.
		/// </summary>
		public override object CreateInstance( ITypeDescriptorContext context, IDictionary propertyValues )
		{
			if( propertyValues == null)
				throw new ArgumentNullException("propertyValues");

			object x = propertyValues["X"];
			object y = propertyValues["Y"];

			// Both values must already be boxed floats; a double or int in the dictionary throws.
			if (x == null || y == null || !(x is float) || !(y is float))
				throw new ArgumentException( "PropertyValueInvalidEntry" );

			return new PointF((float)x, (float)y);
		}

		/// <summary>
		/// Determines if changing a value on this object should require a call to
		/// CreateInstance to create a new value.
		/// </summary>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
		{
			return true;
		}

		/// <summary>
		/// Retrieves the set of properties for this type.  By default, a type does not
		/// return any properties and an empty PropertyDescriptorCollection is returned.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes) 
		{
			PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(PointF), attributes);
			return props.Sort(new string[] { "X", "Y"});
		}

		/// <summary>
		/// Determines if this object supports properties.  By default, this
		/// is false.
		/// </summary>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context) 
		{
			return true;
		}
	}
}
