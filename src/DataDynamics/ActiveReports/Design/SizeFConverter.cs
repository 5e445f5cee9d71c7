using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Collections;
using System.Resources;
using System.ComponentModel.Design;
namespace DataDynamics.ActiveReports.Design
{
	/// <summary>
	/// Provides a type converter to convert <see cref="SizeF"/> objects to and from various other representations.
	/// </summary>
	///
	public class SizeFConverter : TypeConverter
	{   
		/// <summary>
		/// Gets a value indicating whether this converter can convert an object in the given source type
		/// to a <see cref="SizeF"/> using the specified context.
		/// </summary>
		///
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="sourceType">A <see cref="Type"/> that represents the type you want to convert from.</param>
		/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
		///
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Only plain strings are parsed here. Other source types go to the base converter.
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}
		   /// <summary>
        /// Gets a value indicating whether this converter can convert a <see cref="SizeF"/>
        /// to the specified destination type using the specified context.
        /// </summary>
        ///
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="destinationType">A <see cref="Type"/> that represents the type you want to convert to.</param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        ///
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// Lets the designer serializer ask for an InstanceDescriptor, so generated code can
			// rebuild the value through the SizeF(float, float) constructor.
			if (destinationType == typeof(InstanceDescriptor))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}
		
		/// <summary>
		/// Converts the given object to a <see cref="SizeF"/> using the specified context and culture information.
		/// </summary>
		///
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">A <see cref="CultureInfo"/> representing the culture to use as the current culture.</param>
		/// <param name="value">The <see cref="Object"/> to convert.</param>
		/// <returns>The converted <see cref="Object"/>.</returns>
		///
		/// <exception cref ="ArgumentException">The conversion cannot be performed.</exception>
		///
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
            // A non-string value skips all parsing and falls through to the base converter below.
            string strVal = value as string;
            if (strVal != null)
            {
                strVal = strVal.Trim();
                // Empty or whitespace-only text yields null rather than a size, so callers must
                // accept a null result.
                if (strVal.Length == 0)
                    return null;
	
                if (culture == null)
                    culture = CultureInfo.CurrentCulture;
               // Everything from the first "in" onward is dropped, so "1.5, 2 in" becomes "1.5, 2
               // " before splitting. Text after the unit is never read.
               int indexOfInch = strVal.IndexOf("in");
               if (indexOfInch != -1)
               {
                   strVal = strVal.Substring(0, indexOfInch);
                   if (strVal == null)
                       return null;
               }
                // Only the first character of the culture's list separator is used for splitting.
                // With "," this splits "1.5, 2" into "1.5" and " 2". The float converter then
                // parses each token with the same culture.
                char defaultListSeparator = culture.TextInfo.ListSeparator[0];

                string[] tokens = strVal.Split(new char[] { defaultListSeparator });
                float[] values = new float[tokens.Length];
                TypeConverter floatConverter = TypeDescriptor.GetConverter(typeof(float));
                for (int i = 0; i < values.Length; ++i)
                {
                    // A token that is not a valid number makes the float converter throw, so
                    // malformed text fails here before the count check.
                    values[i] = (float)floatConverter.ConvertFromString(context, culture, tokens[i]);
                }

                // Exactly two numbers are required, width first and then height. "1.5" or "1, 2,
                // 3" reach the throw below.
                if (values.Length == 2)
                {
                    return new SizeF(values[0], values[1]);
                }
                throw new ArgumentException("SizeParseFailedFormat", strVal);
            }
            return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the given value object to the specified destination type using the specified context and arguments.
		/// </summary>
		///
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">A <see cref="CultureInfo"/> representing the culture to use as the current culture.</param>
		/// <param name="val">The <see cref="Object"/> to convert.</param>
		/// <param name="destinationType">The <see cref="Type"/> to convert the <see cref="Object"/> to.</param>
		/// <returns>The converted <see cref="Object"/>.</returns>
		///
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="destinationType"/> parameter is <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// The conversion cannot be performed.
		/// </exception>
		///
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object val, Type destinationType) 
		{
			// The null check comes first because the later type comparisons assume a real
			// destination type.
			if (destinationType == null) {
				throw new ArgumentNullException(Resources2.ReportStrings.GetString("ControlException2", "destinationType"));
			}
			if (destinationType == typeof(string) && val is SizeF) 
			{
				SizeF sizeF = (SizeF) val;
				if (culture == null) {
					culture = CultureInfo.CurrentCulture;
				}
				// The separator is the culture's list separator plus one space. This keeps the
				// output splittable by ConvertFrom under the same culture.
				string sep = string.Concat(culture.TextInfo.ListSeparator, " ");
				// The format keeps at most two decimals and always appends the unit. SizeF(1.5, 2)
				// gives "1.5, 2 in" and 1.234 gives "1.23", so a round trip can lose precision.
				return string.Format(culture, "{0:0.##}{2}{1:0.##} in", sizeF.Width, sizeF.Height, sep);
			}

			// to InstanceDescriptor
			if (destinationType == typeof(InstanceDescriptor) && val is SizeF) 
			{
				SizeF size = (SizeF) val;
				
				Type type = typeof(SizeF);
				// The lookup asks for the public two-float constructor. If it is not found, the
				// call falls through to the base converter.
				ConstructorInfo ctor = type.GetConstructor(new Type[] {typeof(float), typeof(float)});
				if (ctor != null) 
				{
					// The argument order matches the constructor, width then height, so generated
					// code reads as new SizeF(width, height).
					return new InstanceDescriptor(ctor, new object[] { size.Width, size.Height });
				}
			}

			return base.ConvertTo(context, culture, val, destinationType);
		}
		
		/// <summary>
		/// Gets a value indicating whether this object supports properties.
		/// </summary>
		///
		/// <param name="aContext">A type descriptor through which additional
		/// context can be provided.</param>
		/// <returns>
		/// Always true.
		/// </returns>
		///
		public override bool GetPropertiesSupported(ITypeDescriptorContext aContext) 
		{
			// Reporting property support lets the property grid expand the size into its Width and
			// Height sub-properties.
			return true;
		}

        /// <summary>
        /// Gets a value indicating whether this object supports creating a new instance.
        /// </summary>
        ///
        /// <param name="context">A type descriptor through which additional context
        /// can be provided.</param>
        /// <returns>
        /// <c>true</c> if <see cref="CreateInstance"/> should be called
        /// to create a new instance of this type of object; otherwise <c>false</c>.
        /// </returns>
        ///
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{			
			// Returning false means the grid does not rebuild the value through CreateInstance
			// when a sub-property is edited.
			return false;
		}

		/// <summary>
		/// Creates an instance of a <see cref="SizeF"/> using the <see cref="IDictionary"/>
		/// of new property values.
		/// </summary>
		///
		/// <param name="context">A type descriptor through which additional context
		/// can be provided.</param>
		/// <param name="propertyValues">An <see cref="IDictionary"/>
		/// of new property values.</param>
		/// <returns>
		/// An <see cref="Object"/> representing the given
		/// <see cref="IDictionary"/>, or <c>null</c> if the object
		/// cannot be created.
		/// </returns>
		///
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// Both keys must be present and hold boxed floats. A missing key or another numeric
			// type makes the cast throw.
			return new SizeF((float)propertyValues["Width"], (float)propertyValues["Height"]);
		}

		/// <summary>
		/// Gets a collection of properties for the type of the array specified by the value
		/// parameter using the specified context and attributes.
		/// </summary>
		///
		/// <param name="context">A type descriptor through which additional
		/// context can be provided.</param>
		/// <param name="value">A value of the type to retrieve properties for.</param>
		/// <param name="array">
		/// An array of <see cref="Attribute"/> objects that describe the
		/// properties.
		/// </param>
		/// <returns>A <see cref="PropertyDescriptorCollection"/> with the properties that are exposed
		/// for this data type.</returns>
		///
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] array)
		{
            // The properties come from SizeF itself, filtered by the given attributes, rather than
            // from the passed value.
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(typeof(SizeF), array);
            // Sorting by explicit names puts Width before Height instead of alphabetical order.
            pdc.Sort(new string[] { "Width", "Height" });
            return pdc;
		}
	}
}
