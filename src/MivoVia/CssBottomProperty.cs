/*
 * Translates between parsed CSS values, each a unit plus an integer, float, string or color
 * payload, and the style settings of a report stylesheet rule. Most conversions come in pairs: a
 * ToCss method writes an enum as an integer code under the Enumerated, Integer, Normal or Inherit
 * unit, and the matching FromCss method reads the same codes back. Any input a reader does not
 * recognise falls back to the Inherit member, except font size, which throws because it must
 * produce a number. ApplyFontChanges compares two fonts and writes only the differing properties
 * onto a rule. CssDataValue is a small tagged holder that remembers which kind of value was stored
 * last.
 */
namespace MivoVia
{
	using System;
	using System.Drawing;
	using System.Drawing.Design;
	using ActiveReports.Design;
	using ActiveReports;
	using ActiveReports.Interfaces;
	using ActiveReports.RenderingEngine.Shapes;

	#region Supporting Types

	/// <summary>
	/// Tagged value holder: each setter records its kind, and ToString formats only that kind. A
	/// default instance has kind Empty (0) and formats as an empty string.
	/// </summary>
	internal struct CssDataValue
	{
		/// <summary>
		/// Fields of the other kinds keep their old contents when a new kind is set; getters return
		/// them regardless of the active kind.
		/// </summary>
		private int _IntVal;
		private float _FloatVal;
		private string _StringVal;
		private Color _ColorVal;
		/// <summary>
		/// Changed only by the setters; decides which field ToString uses.
		/// </summary>
		private ValueKind _activeVal;

		public int IntValue
		{
			get { return _IntVal; }
			set
			{
				_activeVal = ValueKind.Int;
				_IntVal = value;
			}
		}
		public float FloatValue
		{
			get { return _FloatVal; }
			set
			{
				_activeVal = ValueKind.Float;
				_FloatVal = value;
			}
		}
		public string StringValue
		{
			get { return _StringVal; }
			set
			{
				_activeVal = ValueKind.String;
				_StringVal = value;
			}
		}
		public Color ColorValue
		{
			get { return _ColorVal; }
			set
			{
				_activeVal = ValueKind.Color;
				_ColorVal = value;
			}
		}

		public override string ToString()
		{
			// Example: setting IntValue to 5 and then FloatValue to 2.5 makes ToString return the
			// float's text, while IntValue still reads 5.
			switch (_activeVal)
			{
				case ValueKind.Color:
					return _ColorVal.ToString();
				case ValueKind.Float:
					return _FloatVal.ToString();
				case ValueKind.Int:
					return _IntVal.ToString();
				case ValueKind.String:
					return _StringVal;
				case ValueKind.Empty:
					return string.Empty;
			}
			return string.Empty;
		}

		private enum ValueKind
		{
			Empty = 0,
			Int,
			Float,
			String,
			Color
		}
	}

	#endregion

	internal class CssConverter
	{
		/// <summary>
		/// Returns the payload of a color unit; every other input, including the Enumerated unit,
		/// yields Color.Transparent.
		/// </summary>
		public static Color ParseColor(CSSValue cssColor)
		{
			if (cssColor.IsColorUnit())
				return cssColor.GetColorValue();

			if (eCSSUnit.Enumerated == cssColor.Unit)
			{
				if (27 == cssColor.GetIntValue())
					return Color.Transparent;
				else
					return Color.Transparent;
			}

			return Color.Transparent;
		}

		/// <summary>
		/// Reduces a family list to its first name. Example: "'Times New Roman', serif" splits into
		/// "'Times New Roman'" and " serif", and trimming quotes and spaces gives Times New Roman.
		/// A null string gives "Arial".
		/// </summary>
		public static String FontFamilyFromCss(CSSValue cssFamily)
		{
			string family = cssFamily.GetStringValue();
			if (null == family)
				return "Arial";
			// The split also cuts at '|', but only when a comma is present; a string with pipes
			// and no comma is just trimmed.
			if (family.IndexOf(",") != -1)
			{
				char[] trimChars = new char[] { ',', '|' };
				// A limit of 2 keeps the split to the first separator, so the rest of the list is
				// left in one piece.
				string[] firstTwo = family.Split(trimChars, 2);
				return firstTwo[0].Trim('\'', '"', ' ');
			}
			else
				return family.Trim('\'', '"', ' ');
		}

		/// <summary>
		/// 从<see cref="CSSValue"/>转换到float
		/// </summary>
		/// <param name="cssFontSize">要转换的CSSValue对象</param>
		/// <param name="parentStyle">要转换3.0型css必须知道父style才能转换正确</param>
		public static float FontSizeFromCss(CSSValue cssFontSize, IStyleSheetRule parentStyle)
		{
			switch (cssFontSize.Unit)
			{
				case eCSSUnit.Enumerated:
					// Integer codes 0 to 8 map to fixed point sizes, for example 3 gives 13.5.
					// Codes 7 and 8 reuse the 12 and 10 values of codes 2 and 1.
					switch (cssFontSize.GetIntValue())
					{
						case 0:
							return 7.5f;
						case 1:
							return 10f;
						case 2:
							return 12f;
						case 3:
							return 13.5f;
						case 4:
							return 18f;
						case 5:
							return 24f;
						case 6:
							return 36f;
						case 7:
							return 12f;
						case 8:
							return 10f;
						default:
							throw new System.ApplicationException(Localization.ResourceStrings.ixf("CSSException6", "Font-size was specified in an unknown enumerated unit, not enough data to convert value."));
					};

				case eCSSUnit.Inch:
					return UnitConverter.ConvertTwips(UnitConverter.InchesToTwips(cssFontSize.GetFloatValue()), 1f);

				case eCSSUnit.Centimeter:
					return UnitConverter.ConvertTwips(UnitConverter.CentimetersToTwips(cssFontSize.GetFloatValue()), 1f);

				case eCSSUnit.Millimeter:
					return UnitConverter.ConvertTwips(UnitConverter.MillimetersToTwips(cssFontSize.GetFloatValue()), 1f);

				case eCSSUnit.Point:
					// No scaling is applied; a point value is returned unchanged.
					return cssFontSize.GetFloatValue(); // convert from points - it's what gdip wants

				case eCSSUnit.Percent:
					// Percent and EM both multiply the parent's size by the raw float. Example: a
					// parent of 10 and a value of 1.5 give 15.
					if (parentStyle != null)
						return parentStyle.FontSize * cssFontSize.GetFloatValue();
					else
						throw new System.ApplicationException(Localization.ResourceStrings.ixf("CSSException8", "Size was specified in Percent, and there's no parent, not enough data to convert value."));

				case eCSSUnit.EM:
					if (parentStyle != null)
						return parentStyle.FontSize * cssFontSize.GetFloatValue();
					else
						throw new System.ApplicationException(Localization.ResourceStrings.ixf("CSSException5", "Size was specified in EM height (relative to parent), not enough data to convert value."));

				case eCSSUnit.Pixel:
					// Pixels become points at three quarters. Example: 16px gives 12.
					return cssFontSize.GetFloatValue() * (3.0f / 4.0f);

				case eCSSUnit.XHeight:
					throw new System.ApplicationException(Localization.ResourceStrings.ixf("CSSException7", "Font-size was specified in XHeight, not enough data to convert value."));

				default:
					throw new System.ApplicationException(Localization.ResourceStrings.ixf("CSSException9", "Font-size was specified in an unknown unit, not enough data to convert value."));
			}
		}

		/// <summary>
		/// The codes written here are the ones FontStyleFromCss reads: Italic as Enumerated 1,
		/// Oblique as Enumerated 2.
		/// </summary>
		public static CSSValue FontStyleToCss(ddFontStyleTypes fsValue)
		{
			switch (fsValue)
			{
				case ddFontStyleTypes.Inherit:
					return new CSSValue(eCSSUnit.Inherit);
				case ddFontStyleTypes.Italic:
					return new CSSValue(1, eCSSUnit.Enumerated);
				case ddFontStyleTypes.Normal:
					return new CSSValue(eCSSUnit.Normal);
				case ddFontStyleTypes.Oblique:
					return new CSSValue(2, eCSSUnit.Enumerated);

				default:
					return new CSSValue(eCSSUnit.Inherit);
			}
		}

		/// <summary>
		/// Enumerated 0 and the Normal unit both read as Normal, so the Normal unit written by
		/// FontStyleToCss survives a round trip.
		/// </summary>
		public static ddFontStyleTypes FontStyleFromCss(CSSValue cssVal)
		{
			switch (cssVal.Unit)
			{
				case eCSSUnit.Normal:
					return ddFontStyleTypes.Normal;
				case eCSSUnit.Enumerated:
					switch (cssVal.GetIntValue())
					{
						case 1:
							return ddFontStyleTypes.Italic;
						case 0:
							return ddFontStyleTypes.Normal;
						case 2:
							return ddFontStyleTypes.Oblique;
						default:
							return ddFontStyleTypes.Inherit;
					}

				default:
					return ddFontStyleTypes.Inherit;
			}
		}

		/// <summary>
		/// The named weights use the Enumerated unit: Bold is 700, Bolder 1, Lighter -1. The
		/// numeric weights use the Integer unit. This lets FontWeightFromCss tell Bold from dd700
		/// even though both carry 700.
		/// </summary>
		public static CSSValue FontWeightToCss(ddFontWeightTypes fwValue)
		{
			switch (fwValue)
			{
				case ddFontWeightTypes.Bold:
					return new CSSValue(700, eCSSUnit.Enumerated);
				case ddFontWeightTypes.Bolder:
					return new CSSValue(1, eCSSUnit.Enumerated);
				case ddFontWeightTypes.Inherit:
					return new CSSValue(eCSSUnit.Inherit);
				case ddFontWeightTypes.Lighter:
					return new CSSValue(-1, eCSSUnit.Enumerated);
				case ddFontWeightTypes.Normal:
					return new CSSValue(eCSSUnit.Normal);

				case ddFontWeightTypes.dd100:
					return new CSSValue(100, eCSSUnit.Integer);
				case ddFontWeightTypes.dd200:
					return new CSSValue(200, eCSSUnit.Integer);
				case ddFontWeightTypes.dd300:
					return new CSSValue(300, eCSSUnit.Integer);
				case ddFontWeightTypes.dd400:
					return new CSSValue(400, eCSSUnit.Integer);
				case ddFontWeightTypes.dd500:
					return new CSSValue(500, eCSSUnit.Integer);
				case ddFontWeightTypes.dd600:
					return new CSSValue(600, eCSSUnit.Integer);
				case ddFontWeightTypes.dd700:
					return new CSSValue(700, eCSSUnit.Integer);
				case ddFontWeightTypes.dd800:
					return new CSSValue(800, eCSSUnit.Integer);
				case ddFontWeightTypes.dd900:
					return new CSSValue(900, eCSSUnit.Integer);

				default:
					return new CSSValue(eCSSUnit.Inherit);
			}
		}

		public static ddFontWeightTypes FontWeightFromCss(CSSValue cssVal)
		{
			switch (cssVal.Unit)
			{
				// Enumerated 2 and 700 both give Bold. Enumerated 400 gives Normal, and so does
				// the Normal unit handled below.
				case eCSSUnit.Enumerated:
					int val = cssVal.GetIntValue();
					switch (val)
					{
						case 2:
						case 700:
							return ddFontWeightTypes.Bold;
						case 1:
							return ddFontWeightTypes.Bolder;
						case -1:
							return ddFontWeightTypes.Lighter;
						case 400:
							return ddFontWeightTypes.Normal;
						default:
							return ddFontWeightTypes.Inherit;
					}
				// Only exact hundreds from 100 to 900 are accepted; any other number, such as 450,
				// gives Inherit.
				case eCSSUnit.Integer:
					int fW = cssVal.GetIntValue();
					switch (fW)
					{
						case 100:
							return ddFontWeightTypes.dd100;
						case 200:
							return ddFontWeightTypes.dd200;
						case 300:
							return ddFontWeightTypes.dd300;
						case 400:
							return ddFontWeightTypes.dd400;
						case 500:
							return ddFontWeightTypes.dd500;
						case 600:
							return ddFontWeightTypes.dd600;
						case 700:
							return ddFontWeightTypes.dd700;
						case 800:
							return ddFontWeightTypes.dd800;
						case 900:
							return ddFontWeightTypes.dd900;
						default:
							return ddFontWeightTypes.Inherit;
					}

				case eCSSUnit.Normal:
					return ddFontWeightTypes.Normal;

				default:
					return ddFontWeightTypes.Inherit;
			}
		}

		/// <summary>
		/// Same as ParseColor for color units. Every non-color input gives Transparent without
		/// checking for the Enumerated unit.
		/// </summary>
		public static Color ParseColorUnit(CSSValue cssColor)
		{
			if (cssColor.IsColorUnit())
				return cssColor.GetColorValue();
			else
				return Color.Transparent;
		}

		public static ddTextAlignTypes TextAlignFromCss(CSSValue cssAlign)
		{
			if (cssAlign.Unit == eCSSUnit.Inherit)
				return ddTextAlignTypes.Inherit;

			// Codes 1 to 4 are the ones TextAlignToCss writes. Codes 6 and 7 are also accepted, as
			// Center and Right, so they do not survive a round trip unchanged.
			if (eCSSUnit.Enumerated == cssAlign.Unit)
			{
				switch (cssAlign.GetIntValue())
				{
					case 1:
						return ddTextAlignTypes.Left;
					case 2:
						return ddTextAlignTypes.Right;
					case 3:
						return ddTextAlignTypes.Center;
					case 4:
						return ddTextAlignTypes.Justify;
					case 6:
						return ddTextAlignTypes.Center;
					case 7:
						return ddTextAlignTypes.Right;
					default:
						return ddTextAlignTypes.Inherit;
				}
			}
			else
				return ddTextAlignTypes.Inherit;
		}

		/// <summary>
		/// Builds a bitmask: Underline 1, Overline 2, Linethrough 4, Blink 8. Example: Underline
		/// together with Linethrough gives Enumerated 5.
		/// </summary>
		public static CSSValue TextDecorationToCss(ddTextDecorationTypes tdValue)
		{
			// A value of zero is written as Enumerated 0; no bits are set.
			if (0 == tdValue)
				return new CSSValue(0, eCSSUnit.Enumerated);
			if (ddTextDecorationTypes.Inherit == tdValue)
				return new CSSValue(eCSSUnit.Inherit);

			int val = 0;
			if ((tdValue & ddTextDecorationTypes.Blink) != 0)
				val = val | 8;
			if ((tdValue & ddTextDecorationTypes.Linethrough) != 0)
				val = val | 4;
			if ((tdValue & ddTextDecorationTypes.Overline) != 0)
				val = val | 2;
			if ((tdValue & ddTextDecorationTypes.Underline) != 0)
				val = val | 1;

			return new CSSValue(val, eCSSUnit.Enumerated);
		}

		/// <summary>
		/// The None and Inherit units are special; any other unit has its integer cast straight to
		/// the flag type, so the bits written by TextDecorationToCss must match that type's values.
		/// </summary>
		public static ddTextDecorationTypes TextDecorationFromCss(CSSValue cssTD)
		{
			// An Enumerated 0 written for no decoration is not caught here; it is cast like any
			// other integer.
			if (eCSSUnit.None == cssTD.Unit)
				return ddTextDecorationTypes.None;
			if (eCSSUnit.Inherit == cssTD.Unit)
				return ddTextDecorationTypes.Inherit;

			return (ddTextDecorationTypes)cssTD.GetIntValue();
		}

		public static CSSValue TextAlignToCss(ddTextAlignTypes taValue)
		{
			switch (taValue)
			{
				case ddTextAlignTypes.Center:
					return new CSSValue(3, eCSSUnit.Enumerated);
				case ddTextAlignTypes.Inherit:
					return new CSSValue(eCSSUnit.Inherit);
				case ddTextAlignTypes.Justify:
					return new CSSValue(4, eCSSUnit.Enumerated);
				case ddTextAlignTypes.Left:
					return new CSSValue(1, eCSSUnit.Enumerated);
				case ddTextAlignTypes.Right:
					return new CSSValue(2, eCSSUnit.Enumerated);

				default:
					return new CSSValue(eCSSUnit.Inherit);
			}
		}

		/// <summary>
		/// Codes 10 to 17 are written here; VerticalAlignFromCss reads the same table back. Inherit
		/// and unknown members use the Inherit unit.
		/// </summary>
		public static CSSValue VerticalAlignToCss(ddVerticalAlignTypes vaValue)
		{
			switch (vaValue)
			{
				case ddVerticalAlignTypes.BaseLine:
					return new CSSValue(10, eCSSUnit.Enumerated);
				case ddVerticalAlignTypes.Bottom:
					return new CSSValue(17, eCSSUnit.Enumerated);
				case ddVerticalAlignTypes.Inherit:
					return new CSSValue(eCSSUnit.Inherit);
				case ddVerticalAlignTypes.Middle:
					return new CSSValue(15, eCSSUnit.Enumerated);
				case ddVerticalAlignTypes.Sub:
					return new CSSValue(11, eCSSUnit.Enumerated);
				case ddVerticalAlignTypes.Super:
					return new CSSValue(12, eCSSUnit.Enumerated);
				case ddVerticalAlignTypes.TextBottom:
					return new CSSValue(16, eCSSUnit.Enumerated);
				case ddVerticalAlignTypes.TextTop:
					return new CSSValue(14, eCSSUnit.Enumerated);
				case ddVerticalAlignTypes.Top:
					return new CSSValue(13, eCSSUnit.Enumerated);

				default:
					return new CSSValue(eCSSUnit.Inherit);
			}
		}

		/// <summary>
		/// Any unit other than Enumerated, and any code outside 10 to 17, gives Inherit.
		/// </summary>
		public static ddVerticalAlignTypes VerticalAlignFromCss(CSSValue cssVAlign)
		{
			if (eCSSUnit.Enumerated == cssVAlign.Unit)
			{
				switch (cssVAlign.GetIntValue())
				{
					case 10:
						return ddVerticalAlignTypes.BaseLine;
					case 11:
						return ddVerticalAlignTypes.Sub;
					case 12:
						return ddVerticalAlignTypes.Super;
					case 13:
						return ddVerticalAlignTypes.Top;
					case 14:
						return ddVerticalAlignTypes.TextTop;
					case 15:
						return ddVerticalAlignTypes.Middle;
					case 17:
						return ddVerticalAlignTypes.Bottom;
					case 16:
						return ddVerticalAlignTypes.TextBottom;
					default:
						break;
				}
			}
			return ddVerticalAlignTypes.Inherit;
		}

		/// <summary>
		/// Pre is written as Enumerated 1 and NoWrap as Enumerated 2; WhiteSpaceFromCss reads the
		/// same codes.
		/// </summary>
		public static CSSValue WhiteSpaceToCss(ddWhiteSpaceTypes wsValue)
		{
			switch (wsValue)
			{
				case ddWhiteSpaceTypes.Inherit:
					return new CSSValue(eCSSUnit.Inherit);
				case ddWhiteSpaceTypes.Normal:
					return new CSSValue(eCSSUnit.Normal);
				case ddWhiteSpaceTypes.NoWrap:
					return new CSSValue(2, eCSSUnit.Enumerated);
				case ddWhiteSpaceTypes.Pre:
					return new CSSValue(1, eCSSUnit.Enumerated);

				default:
					return new CSSValue(eCSSUnit.Inherit);
			}
		}

		/// <summary>
		/// Writes a rule property only where the two fonts differ, so properties both fonts share
		/// keep their current values in the rule. Example: changing only the size leaves weight,
		/// style and decoration untouched.
		/// </summary>
		public static void ApplyFontChanges(IStyleSheetRule rule, Font oldFont, Font newFont)
		{
			if (oldFont.Bold != newFont.Bold)
			{
				if (newFont.Bold)
					rule.FontWeight = ddFontWeightTypes.Bold;
				else
					rule.FontWeight = ddFontWeightTypes.Normal;
			}
			if (oldFont.Italic != newFont.Italic)
			{
				if (newFont.Italic)
					rule.FontStyle = ddFontStyleTypes.Italic;
				else
					rule.FontStyle = ddFontStyleTypes.Normal;
			}
			// SizeInPoints is stored directly, in the same unit FontSizeFromCss returns for point
			// values.
			if (oldFont.SizeInPoints != newFont.SizeInPoints)
				rule.FontSize = newFont.SizeInPoints;
			// The decoration flags are updated in place from the rule's current value. This lets a
			// strikeout change and an underline change in the same call add up, rather than
			// overwrite each other.
			if (oldFont.Strikeout != newFont.Strikeout)
			{
				if (newFont.Strikeout)
					rule.TextDecoration = rule.TextDecoration | ddTextDecorationTypes.Linethrough;
				else
					rule.TextDecoration = rule.TextDecoration ^ ddTextDecorationTypes.Linethrough;
			}
			if (newFont.Underline != oldFont.Underline)
			{
				if (newFont.Underline)
					rule.TextDecoration = rule.TextDecoration | ddTextDecorationTypes.Underline;
				else
					rule.TextDecoration = rule.TextDecoration ^ ddTextDecorationTypes.Underline;
			}
			if (newFont.FontFamily.Name != oldFont.FontFamily.Name)
				rule.FontFamily = newFont.FontFamily.Name;
			// The GDI character set byte is stored as its decimal text.
			if (newFont.GdiCharSet != oldFont.GdiCharSet)
				rule.DdCharset = newFont.GdiCharSet.ToString();
		}

		public static ddWhiteSpaceTypes WhiteSpaceFromCss(CSSValue cssWhiteSpace)
		{
			if (eCSSUnit.Enumerated == cssWhiteSpace.Unit)
			{
				// Any other Enumerated code falls through to the Normal check below, which fails
				// for this unit, so the result is Inherit.
				switch (cssWhiteSpace.GetIntValue())
				{
					case 2:
						return ddWhiteSpaceTypes.NoWrap;
					case 1:
						return ddWhiteSpaceTypes.Pre;
				}
			}
			if (eCSSUnit.Normal == cssWhiteSpace.Unit)
			{
				return ddWhiteSpaceTypes.Normal;
			}
			return ddWhiteSpaceTypes.Inherit;
		}
	}
}
