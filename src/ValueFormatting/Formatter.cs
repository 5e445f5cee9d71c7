using System;

namespace ValueFormatting
{
	/// <summary>
	/// Formats a bound value with a .NET format string of up to four sections separated by ';':
	/// positive;negative;zero;null. The fourth section is the text for a null or DBNull value
	/// (empty when the format has none); the first three go to the value's own formatting.
	/// </summary>
	internal class Formatter
	{
		public static string Format(object value, string format, IFormatProvider culture)
		{
			// Find the ';' that starts the null section, skipping quoted text and escaped characters.
			int split = -1, sections = 0;
			char quote = '\0';
			for (int i = 0; i < format.Length && split < 0; i++)
			{
				char c = format[i];
				if (quote != '\0')
				{
					if (c == quote)
						quote = '\0';
				}
				else if (c == '\\')
					i++;
				else if (c == '\'' || c == '"')
					quote = c;
				else if (c == ';' && ++sections == 3)
					split = i;
			}
			if (value == null || value is DBNull)
				return split < 0 ? string.Empty : format.Substring(split + 1);
			IFormattable formattable = value as IFormattable;
			if (formattable == null)
				return value.ToString();
			try
			{
				return formattable.ToString(split < 0 ? format : format.Substring(0, split), culture);
			}
			catch (FormatException)
			{
				return value.ToString();
			}
		}
	}
}
