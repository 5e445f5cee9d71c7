using System;
using System.Drawing;

namespace MivoVia
{
	/// <summary>
	/// One CSS value: a unit and its payload (an int, a float, a string or a colour with its text).
	/// A value type, so default(CSSValue) has the Null unit and means "not set".
	/// </summary>
	public struct CSSValue
	{
		private eCSSUnit m_eUnit;
		private int m_nValue;
		private float m_fValue;
		private string m_sValue;
		private Color m_cValue;

		public CSSValue(eCSSUnit unit)
		{
			this = new CSSValue();
			m_eUnit = unit;
		}

		public CSSValue(int value, eCSSUnit unit)
		{
			this = new CSSValue();
			SetIntValue(value, unit);
		}

		public CSSValue(float value, eCSSUnit unit)
		{
			this = new CSSValue();
			SetFloatValue(value, unit);
		}

		public CSSValue(string value, eCSSUnit unit)
		{
			this = new CSSValue();
			SetStringValue(value, unit);
		}

		public CSSValue(eCSSUnit unit, Color color, string text)
		{
			this = new CSSValue();
			SetColorValue(unit, color, text);
		}

		/// <summary>
		/// Setting Null marks the value as not set; the payload stays as it was.
		/// </summary>
		public eCSSUnit Unit
		{
			get { return m_eUnit; }
			set { m_eUnit = value; }
		}

		public int GetIntValue()
		{
			return m_nValue;
		}

		public float GetFloatValue()
		{
			return m_fValue;
		}

		/// <summary>
		/// Percentages are kept as fractions in the float payload: 50% is 0.5.
		/// </summary>
		public float GetPercentValue()
		{
			return m_fValue;
		}

		/// <summary>
		/// For colour units this is the colour's text, such as "#ff0000" or "red".
		/// </summary>
		public string GetStringValue()
		{
			return m_sValue;
		}

		public Color GetColorValue()
		{
			return m_cValue;
		}

		public void SetIntValue(int value, eCSSUnit unit)
		{
			this = new CSSValue();
			m_eUnit = unit;
			m_nValue = value;
		}

		public void SetFloatValue(float value, eCSSUnit unit)
		{
			this = new CSSValue();
			m_eUnit = unit;
			m_fValue = value;
		}

		public void SetPercentValue(float value)
		{
			SetFloatValue(value, eCSSUnit.Percent);
		}

		public void SetStringValue(string value, eCSSUnit unit)
		{
			this = new CSSValue();
			m_eUnit = unit;
			m_sValue = value;
		}

		public void SetColorValue(eCSSUnit unit, Color color, string text)
		{
			this = new CSSValue();
			m_eUnit = unit;
			m_cValue = color;
			m_sValue = text;
		}

		public void SetAutoValue()
		{
			this = new CSSValue(eCSSUnit.Auto);
		}

		public void SetInheritValue()
		{
			this = new CSSValue(eCSSUnit.Inherit);
		}

		public void SetNoneValue()
		{
			this = new CSSValue(eCSSUnit.None);
		}

		public void SetNormalValue()
		{
			this = new CSSValue(eCSSUnit.Normal);
		}

		public void Reset()
		{
			this = new CSSValue();
		}

		/// <summary>
		/// The colour units lie in the 80s band of eCSSUnit.
		/// </summary>
		public bool IsColorUnit()
		{
			return eCSSUnit.Color_Hex <= m_eUnit && m_eUnit <= eCSSUnit.Color_System;
		}

		/// <summary>
		/// The length units run from Inch (100) to Pixel (900).
		/// </summary>
		public bool IsLengthUnit()
		{
			return eCSSUnit.Inch <= m_eUnit && m_eUnit <= eCSSUnit.Pixel;
		}

		public static bool operator ==(CSSValue a, CSSValue b)
		{
			return a.m_eUnit == b.m_eUnit && a.m_nValue == b.m_nValue && a.m_fValue == b.m_fValue
				&& a.m_sValue == b.m_sValue && a.m_cValue == b.m_cValue;
		}

		public static bool operator !=(CSSValue a, CSSValue b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is CSSValue && this == (CSSValue)obj;
		}

		public override int GetHashCode()
		{
			return ((int)m_eUnit * 31 + m_nValue) ^ m_fValue.GetHashCode();
		}
	}

	/// <summary>
	/// Four sides (or corners) of a box.
	/// </summary>
	public struct CSSRect
	{
		public CSSValue m_vTop;
		public CSSValue m_vRight;
		public CSSValue m_vBottom;
		public CSSValue m_vLeft;
	}

	/// <summary>
	/// A node of a value list; m_oNext is the next boxed CSSValueList or null.
	/// </summary>
	public struct CSSValueList
	{
		public CSSValue m_vValue;
		public object m_oNext;
	}

	/// <summary>
	/// A node of a counter list; m_oNext is the next boxed CSSCounterData or null.
	/// </summary>
	public struct CSSCounterData
	{
		public CSSValue m_vCounter;
		public CSSValue m_vValue;
		public object m_oNext;
	}

	/// <summary>
	/// One text shadow; m_oNext is the next boxed CSSShadow or null.
	/// </summary>
	public struct CSSShadow
	{
		public CSSValue m_vColor;
		public CSSValue m_vRadius;
		public CSSValue m_vXOffset;
		public CSSValue m_vYOffset;
		public object m_oNext;
	}

	/// <summary>
	/// One pair of quotes; m_oNext is the next boxed CSSQuotes or null.
	/// </summary>
	public struct CSSQuotes
	{
		public CSSValue m_vOpen;
		public CSSValue m_vClose;
		public object m_oNext;
	}

	public struct CSSFont
	{
		public CSSValue m_vFamily;
		public CSSValue m_vStyle;
		public CSSValue m_vVariant;
		public CSSValue m_vWeight;
		public CSSValue m_vSize;
		public CSSValue m_vSizeAdjust;
		public CSSValue m_vStretch;

		public void Reset()
		{
			this = new CSSFont();
		}
	}

	public struct CSSColor
	{
		public CSSValue m_vColor;
		public CSSValue m_vBackColor;
		public CSSValue m_vBackImage;
		public CSSValue m_vBackRepeat;
		public CSSValue m_vBackAttachment;
		public CSSValue m_vBackPositionX;
		public CSSValue m_vBackPositionY;
		public CSSValue m_vOpacity;
		public CSSValueList m_vlCursor;

		public void Reset()
		{
			this = new CSSColor();
		}
	}

	public struct CSSText
	{
		public CSSValue m_vLetterSpacing;
		public CSSValue m_vDecoration;
		public CSSValue m_vTextTransform;
		public CSSValue m_vTextAlign;
		public CSSValue m_vTextIndent;
		public CSSValue m_vUnicodeBidi;
		public CSSValue m_vLineHeight;
		public CSSValue m_vVerticalAlign;
		public CSSValue m_vWhiteSpace;
		public CSSValue m_vWordSpacing;
		public CSSShadow m_pTextShadow;

		public void Reset()
		{
			this = new CSSText();
		}
	}

	public struct CSSDisplay
	{
		public CSSValue m_vFloat;
		public CSSValue m_vClear;
		public CSSValue m_vDisplay;
		public CSSValue m_vDirection;
		public CSSValue m_vVisibility;
		public CSSValue m_vOverflow;
		public CSSRect m_rcClip;

		public void Reset()
		{
			this = new CSSDisplay();
		}
	}

	public struct CSSMargin
	{
		public CSSRect m_rcMargin;
		public CSSRect m_rcPadding;
		public CSSRect m_rcBorderWidth;
		public CSSRect m_rcBorderColor;
		public CSSRect m_rcBorderStyle;
		public CSSRect m_rcBorderRadius;
		public CSSRect m_rcOutlineRadius;
		public CSSValue m_vOutlineWidth;
		public CSSValue m_vOutlineColor;
		public CSSValue m_vOutlineStyle;
		public CSSValue m_vFloatEdge;

		public void Reset()
		{
			this = new CSSMargin();
		}
	}

	public struct CSSPosition
	{
		public CSSValue m_vPosition;
		public CSSValue m_vWidth;
		public CSSValue m_vMinWidth;
		public CSSValue m_vMaxWidth;
		public CSSValue m_vHeight;
		public CSSValue m_vMinHeight;
		public CSSValue m_vMaxHeight;
		public CSSValue m_vBoxSizing;
		public CSSValue m_vZIndex;
		public CSSRect m_rcOffset;

		public void Reset()
		{
			this = new CSSPosition();
		}
	}

	public struct CSSList
	{
		public CSSValue m_vType;
		public CSSValue m_vImage;
		public CSSValue m_vPosition;

		public void Reset()
		{
			this = new CSSList();
		}
	}

	public struct CSSTable
	{
		public CSSValue m_vBorderCollapse;
		public CSSValue m_vBorderSpacingX;
		public CSSValue m_vBorderSpacingY;
		public CSSValue m_vCaptionSide;
		public CSSValue m_vEmptyCells;
		public CSSValue m_vLayout;

		public void Reset()
		{
			this = new CSSTable();
		}
	}

	public struct CSSBreaks
	{
		public CSSValue m_vOrphans;
		public CSSValue m_vWidows;
		public CSSValue m_vPage;
		public CSSValue m_vPageBreakAfter;
		public CSSValue m_vPageBreakBefore;
		public CSSValue m_vPageBreakInside;

		public void Reset()
		{
			this = new CSSBreaks();
		}
	}

	public struct CSSPage
	{
		public CSSValue m_vMarks;
		public CSSValue m_vSizeWidth;
		public CSSValue m_vSizeHeight;

		public void Reset()
		{
			this = new CSSPage();
		}
	}

	public struct CSSContent
	{
		public CSSValueList m_vlContent;
		public CSSCounterData m_cdCounterIncrement;
		public CSSCounterData m_cdCounterReset;
		public CSSValue m_vMarkerOffset;
		public CSSQuotes m_Quotes;

		public void Reset()
		{
			this = new CSSContent();
		}
	}

	public struct CSSUserInterface
	{
		public CSSValue m_vUserInput;
		public CSSValue m_vUserModify;
		public CSSValue m_vUserSelect;
		public CSSValue m_vUserFocus;
		public CSSValue m_vResizer;
		public CSSValue m_vBehavior;
		public CSSValueList m_vlKeyEquivalent;

		public void Reset()
		{
			this = new CSSUserInterface();
		}
	}

	public struct CSSAural
	{
		public CSSValue m_vAzimuth;
		public CSSValue m_vCueAfter;
		public CSSValue m_vCueBefore;
		public CSSValue m_vElevation;
		public CSSValue m_vPauseAfter;
		public CSSValue m_vPauseBefore;
		public CSSValue m_vPitch;
		public CSSValue m_vPitchRange;
		public CSSValue m_vPlayDuring;
		public CSSValue m_vPlayDuringFlags;
		public CSSValue m_vRichness;
		public CSSValue m_vSpeak;
		public CSSValue m_vSpeakHeader;
		public CSSValue m_vSpeakNumeral;
		public CSSValue m_vSpeakPunctuation;
		public CSSValue m_vSpeechRate;
		public CSSValue m_vStress;
		public CSSValue m_vVoiceFamily;
		public CSSValue m_vVolume;

		public void Reset()
		{
			this = new CSSAural();
		}
	}

	/// <summary>
	/// The report's own ddo-line-* properties.
	/// </summary>
	public struct CSSLine
	{
		public CSSValue m_vColor;
		public CSSValue m_vStyle;
		public CSSValue m_vWeight;
		public CSSValue m_vMulti;

		public void Reset()
		{
			this = new CSSLine();
		}
	}

	/// <summary>
	/// The report's own ddo-can-grow, ddo-can-shrink and ddo-char-set properties.
	/// </summary>
	public struct CSSMisc
	{
		public CSSValue m_vCanGrow;
		public CSSValue m_vCanShrink;
		public CSSValue m_vCharset;

		public void Reset()
		{
			this = new CSSMisc();
		}
	}
}
