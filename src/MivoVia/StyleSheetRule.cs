/*
 * Wraps a CSS declaration block and exposes it as typed style properties, with fallback to a
 * parent rule. The block is parsed by CssParser into a CSSDeclaration. Each getter first reads its
 * own slot. A slot whose unit is Null or Inherit counts as unset, and the getter then asks
 * m_ParentStyleSheetRule or returns a fallback such as an empty string, Transparent or an Inherit
 * enum value. Setters write through AppendValue, creating the declaration if needed. Font-related
 * setters mark a cached System.Drawing.Font as stale so that SetFont rebuilds it from the resolved
 * values on the next read. The parent rule is set directly, or looked up by name in the owning
 * StyleSheet when ParentStyleSheet is assigned.
 */
using System;
using System.Drawing;

namespace MivoVia
{
    [System.ComponentModel.TypeConverter("DataDynamics.ActiveReports.Design.StyleSheetRuleTypeConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
    public class StyleSheetRule : IStyleSheetRule, IDisposable
    {
        /// <summary>
        /// Values parsed from or written into this rule. Getters treat a slot whose unit is Null or
        /// Inherit as not set here.
        /// </summary>
        private CSSDeclaration				m_pCSSDeclaration;
        /// <summary>
        /// Rule consulted when this rule leaves a value unset. It is assigned directly
        /// (StyleSheet's default Heading rules point at Normal) or resolved from m_sStyle by the
        /// ParentStyleSheet setter.
        /// </summary>
        private IStyleSheetRule				m_ParentStyleSheetRule;
        /// <summary>
        /// Starts true so the first Font read builds the font. Font-related setters and the CSSText
        /// setter set it again, and SetFont clears it.
        /// </summary>
        private bool						m_bFontChanged = true;
        /// <summary>
        /// Cached font built by SetFont. It is released by Dispose and rebuilt on the next Font
        /// read.
        /// </summary>
        private Font						m_Font = null;
        private string						m_ClassName = string.Empty;
        private StyleSheet					m_ParentStyleSheet = null;
        /// <summary>
        /// Class name of the parent rule, kept only by the constructor that takes parentStyleName.
        /// An empty value means the ParentStyleSheet setter performs no lookup.
        /// </summary>
        private string						m_sStyle = string.Empty;

        /// <summary>
        /// Rule with an empty declaration, no name and no parent, so every getter returns its
        /// fallback until values are set.
        /// </summary>
        public StyleSheetRule()
        {
            m_pCSSDeclaration = new CSSDeclaration();
            m_ParentStyleSheetRule = null;
            m_ParentStyleSheet = null;
            m_ClassName = string.Empty;
        }
        /// <summary>
        /// Constructor used by StyleSheet.Add(string, string), which passes the sheet itself. A
        /// null or whitespace-only cssText leaves the declaration empty, so every property resolves
        /// through the parent or its fallback. Unlike setting ParentStyleSheet, assigning the sheet
        /// here does not resolve a named parent.
        /// </summary>
        public StyleSheetRule(string cssText, string className, StyleSheet parentStyleSheet)
        {
            m_ClassName = className;
            m_ParentStyleSheet = parentStyleSheet;
            m_ParentStyleSheetRule = null;
            m_pCSSDeclaration = new CSSDeclaration();
            // The null check has to come before Trim, which would otherwise throw on null text.
            if (cssText == null)
            {
                return;
            }
            if (string.Empty != cssText.Trim())
            {
                CssParser parser = new CssParser();
                parser.ParseDeclarationBlock(cssText, m_pCSSDeclaration);
            }
        }

        /// <summary>
        /// Stores the parent's name without resolving it, because no sheet is known yet. The lookup
        /// happens once ParentStyleSheet is assigned, for example by StyleSheet.Add(object) or
        /// StyleSheet.Insert.
        /// </summary>
        public StyleSheetRule(string cssText, string className, string parentStyleName)
        {
            m_ClassName = className;
            m_pCSSDeclaration = new CSSDeclaration();
            m_sStyle = parentStyleName;
            if (cssText == null)
            {
                return;
            }
            if (string.Empty != cssText.Trim())
            {
                CssParser parser = new CssParser();
                parser.ParseDeclarationBlock(cssText, m_pCSSDeclaration);
            }
        }

        /// <summary>
        /// Same parsing as the other constructors, but with no owning sheet and no parent name.
        /// </summary>
        public StyleSheetRule(string cssText, string className)
        {
            m_ClassName = className;
            m_ParentStyleSheetRule = null;
            m_pCSSDeclaration = new CSSDeclaration();
            if (cssText == null)
            {
                return;
            }
            if (string.Empty != cssText.Trim())
            {
                CssParser parser = new CssParser();
                parser.ParseDeclarationBlock(cssText, m_pCSSDeclaration);
            }
        }

        public IStyleSheetRule ParentStyleSheetRule
        {
            get{ return m_ParentStyleSheetRule; }
            set{ m_ParentStyleSheetRule = value; }
        }

        public string ClassName
        {
            get{ return m_ClassName; }
            set{ m_ClassName = value; }
        }

        public StyleSheet ParentStyleSheet
        {
            get{ return m_ParentStyleSheet; }
            // A named parent is resolved only when a sheet is given, no parent rule is set yet and
            // a name was stored, so an explicitly assigned parent always wins.
            set
            {
                m_ParentStyleSheet = value;
                if((null != m_ParentStyleSheet) && (null == m_ParentStyleSheetRule) && (m_sStyle != string.Empty))
                {
                    // The sheet's table compares names case-insensitively, so "heading1" finds
                    // "Heading1". A missing name returns null from the Hashtable, which leaves the
                    // parent unset. The lookup is then tried again on the next assignment.
                    m_ParentStyleSheetRule = m_ParentStyleSheet.GetRuleByClassName(m_sStyle);
                }
            }

        }
        /// <summary>
        ///   Retrieves a CSSDeclaration object
        ///   to access the internal implementation
        ///   of the CSS Style
        ///        </summary>
        ///        <value></value>
        ///        <returns> </returns>
        public CSSDeclaration Declaration
        {
            get
            {
                return m_pCSSDeclaration;
            }
            set
            {
                m_pCSSDeclaration = value;
            }
        }

        /// <summary>
        /// Reports only whether this rule's own slot is Null or Inherit, whether or not a parent
        /// exists. The parent is checked only when there is no declaration at all. The other
        /// Inherits properties follow the same pattern.
        /// </summary>
        public bool InheritsFontFamily
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    return eCSSUnit.Null == m_pCSSDeclaration.m_pFont.m_vFamily.Unit ||
                        eCSSUnit.Inherit == m_pCSSDeclaration.m_pFont.m_vFamily.Unit;
                }
                if (null != m_ParentStyleSheetRule)
                    return true;

                return false;
            }
        }

        public string FontFamily
        {
            get
            {
                // Example: Heading1 never sets a family, so its slot is unset and the value comes
                // from its parent Normal, giving "Arial". Heading2 returns its own "Times New
                // Roman".
                if (m_pCSSDeclaration != null)
                {
                    bool bIsNull = eCSSUnit.Null == m_pCSSDeclaration.m_pFont.m_vFamily.Unit ||
                        eCSSUnit.Inherit == m_pCSSDeclaration.m_pFont.m_vFamily.Unit;
                    if (!bIsNull)
                        return CssConverter.FontFamilyFromCss(m_pCSSDeclaration.m_pFont.m_vFamily);
                }
                if (HasStyleReference())
                    return m_ParentStyleSheetRule.FontFamily;

                return string.Empty;
            }
            set
            {
                // Marks the cached Font stale, since the family is one of SetFont's inputs.
                m_bFontChanged = true;
                if (m_pCSSDeclaration == null)
                    m_pCSSDeclaration = new CSSDeclaration();

                m_pCSSDeclaration.AppendValue(eCSSProperty.Font_family, new CSSValue(value, eCSSUnit.String));
            }
        }

        /// <summary>
        /// Stored as a string. SetFont parses it into the byte character set of the font.
        /// </summary>
        public string DdCharset
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    bool bIsNull = eCSSUnit.Null == m_pCSSDeclaration.m_pMisc.m_vCharset.Unit ||
                        eCSSUnit.Inherit == m_pCSSDeclaration.m_pMisc.m_vCharset.Unit;
                    if (!bIsNull)
                        return m_pCSSDeclaration.m_pMisc.m_vCharset.GetStringValue();
                }
                if (HasStyleReference())
                    return m_ParentStyleSheetRule.DdCharset;

                return string.Empty;
            }
            set
            {
                m_bFontChanged = true;
                if (m_pCSSDeclaration == null)
                    m_pCSSDeclaration = new CSSDeclaration();

                m_pCSSDeclaration.AppendValue(eCSSProperty.Ddo_char_set, new CSSValue(value, eCSSUnit.String));
            }
        }

        public bool InheritsFontSize
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    return eCSSUnit.Null == m_pCSSDeclaration.m_pFont.m_vSize.Unit ||
                        eCSSUnit.Inherit == m_pCSSDeclaration.m_pFont.m_vSize.Unit;
                }
                if (null != m_ParentStyleSheetRule)
                    return true;

                return false;
            }
            // Setting true clears this rule's own size so it falls back to the parent. Setting
            // false changes nothing except marking the font stale.
            set
            {
                m_bFontChanged = true;
                if (value && m_pCSSDeclaration != null)
                    m_pCSSDeclaration.m_pFont.m_vSize.Unit = eCSSUnit.Null;
            }
        }

        public float FontSize
        {
            get
            {
                // Unlike the other getters, this one checks the parent directly rather than
                // through HasStyleReference, and it throws instead of returning a fallback when no
                // value is found. SetFont catches that exception.
                if (m_pCSSDeclaration != null)
                {
                    bool bIsNull = eCSSUnit.Null == m_pCSSDeclaration.m_pFont.m_vSize.Unit ||
                        eCSSUnit.Inherit == m_pCSSDeclaration.m_pFont.m_vSize.Unit;
                    // The parent rule is passed to the converter together with the stored size.
                    if (!bIsNull)
                        return CssConverter.FontSizeFromCss(m_pCSSDeclaration.m_pFont.m_vSize, m_ParentStyleSheetRule);

                    if (null != m_ParentStyleSheetRule)
                        return m_ParentStyleSheetRule.FontSize;

                    throw new ApplicationException(Localization2.ResourceStrings.GetLocalizedString("CSSException14", "Font-size was not specified."));
                }
                if (null != m_ParentStyleSheetRule)
                    return m_ParentStyleSheetRule.FontSize;

                throw new ApplicationException(Localization2.ResourceStrings.GetLocalizedString("CSSException15", "There is no value in this instance nor the parent."));
            }
            set
            {
                m_bFontChanged = true;
                if (m_pCSSDeclaration == null)
                    m_pCSSDeclaration = new CSSDeclaration();

                // Stored in points. For example, FontSize = 13 on Heading3 is read back as 13, and
                // SetFont uses it with GraphicsUnit.Point.
                m_pCSSDeclaration.AppendValue(eCSSProperty.Font_size, new CSSValue(value, eCSSUnit.Point));
            }
        }

        public bool InheritsFontStyle
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    return eCSSUnit.Null == m_pCSSDeclaration.m_pFont.m_vStyle.Unit ||
                        eCSSUnit.Inherit == m_pCSSDeclaration.m_pFont.m_vStyle.Unit;
                }
                if (null != m_ParentStyleSheetRule)
                    return true;

                return false;
            }
        }

        public bool InheritsFontWeight
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    return eCSSUnit.Null == m_pCSSDeclaration.m_pFont.m_vWeight.Unit ||
                        eCSSUnit.Inherit == m_pCSSDeclaration.m_pFont.m_vWeight.Unit;
                }
                if (null != m_ParentStyleSheetRule)
                    return true;

                return false;
            }
        }

        public bool InheritsTextDecoration
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    return eCSSUnit.Null == m_pCSSDeclaration.m_pText.m_vDecoration.Unit ||
                        eCSSUnit.Inherit == m_pCSSDeclaration.m_pText.m_vDecoration.Unit;
                }
                if (null != m_ParentStyleSheetRule)
                    return true;

                return false;
            }
        }

        public ddFontStyleTypes FontStyle
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    bool bIsNull = eCSSUnit.Null == m_pCSSDeclaration.m_pFont.m_vStyle.Unit ||
                        eCSSUnit.Inherit == m_pCSSDeclaration.m_pFont.m_vStyle.Unit;
                    if (!bIsNull)
                        return CssConverter.FontStyleFromCss(m_pCSSDeclaration.m_pFont.m_vStyle);

                    if (HasStyleReference())
                        return m_ParentStyleSheetRule.FontStyle;

                    // Neither an own value nor a usable parent exists, so the Inherit member is
                    // returned. SetFont treats this like a non-italic style.
                    return ddFontStyleTypes.Inherit;
                }
                if (HasStyleReference())
                    return m_ParentStyleSheetRule.FontStyle;

                return ddFontStyleTypes.Inherit;
            }
            set
            {
                m_bFontChanged = true;
                if (m_pCSSDeclaration == null)
                    m_pCSSDeclaration = new CSSDeclaration();

                m_pCSSDeclaration.AppendValue(eCSSProperty.Font_style, CssConverter.FontStyleToCss(value));
            }
        }

        public ddFontWeightTypes FontWeight
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    bool bIsNull = eCSSUnit.Null == m_pCSSDeclaration.m_pFont.m_vWeight.Unit ||
                        eCSSUnit.Inherit == m_pCSSDeclaration.m_pFont.m_vWeight.Unit;
                    if (!bIsNull)
                        return CssConverter.FontWeightFromCss(m_pCSSDeclaration.m_pFont.m_vWeight);

                    if (HasStyleReference())
                        return m_ParentStyleSheetRule.FontWeight;
                }
                else if (HasStyleReference())
                    return m_ParentStyleSheetRule.FontWeight;

                // Reached when the slot is unset and there is no usable parent. SetFont sends this
                // value through the default branch of its weight switch.
                return ddFontWeightTypes.Inherit;
            }
            set
            {
                m_bFontChanged = true;
                if (m_pCSSDeclaration == null)
                    m_pCSSDeclaration = new CSSDeclaration();

                m_pCSSDeclaration.AppendValue(eCSSProperty.Font_weight, CssConverter.FontWeightToCss(value));
            }
        }

        public ddTextDecorationTypes TextDecoration
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    bool bIsNull = eCSSUnit.Null == m_pCSSDeclaration.m_pText.m_vDecoration.Unit ||
                        eCSSUnit.Inherit == m_pCSSDeclaration.m_pText.m_vDecoration.Unit;
                    if (!bIsNull)
                        return CssConverter.TextDecorationFromCss(m_pCSSDeclaration.m_pText.m_vDecoration);

                    if (HasStyleReference())
                        return m_ParentStyleSheetRule.TextDecoration;
                }
                else if (HasStyleReference())
                    return m_ParentStyleSheetRule.TextDecoration;

                return ddTextDecorationTypes.Inherit;
            }
            set
            {
                m_bFontChanged = true;
                if (m_pCSSDeclaration == null)
                    m_pCSSDeclaration = new CSSDeclaration();

                m_pCSSDeclaration.AppendValue(eCSSProperty.Text_decoration, CssConverter.TextDecorationToCss(value));
            }
        }

        /// <summary>
        /// Creates a Font from the CSSStyle based on all Font attributes specified in the style. If 
        /// no font attributes are specified, the Normal CSSStyle Font attributes apply.
        /// </summary>
        public Font Font
        {
            // Rebuilds only when stale or never built. Otherwise repeated reads return the same
            // Font instance.
            get
            {
                if (m_bFontChanged || m_Font == null)
                    SetFont();

                return m_Font;
            }
            set
            {
                // Makes sure m_Font is built and current before the converter receives it, so
                // ApplyFontChanges gets the cached font, the new font and this rule.
                if (m_Font == null || m_bFontChanged)
                    SetFont();
                CssConverter.ApplyFontChanges(this, m_Font, value);
            }
        }

        /// <summary>
        /// Builds the font from the resolved properties, so values inherited from the parent are
        /// included. Example: Heading2 resolves to "Times New Roman", 14, with Italic and Bold
        /// added to the style.
        /// </summary>
        private void SetFont()
        {
            string	family = this.FontFamily;
            float	size = 10;//default
            FontStyle style = 0;

            // FontSize throws when neither this rule nor a parent gives a size, so 10 is kept in
            // that case.
            try
            {
                size = this.FontSize;
            }
            catch (Exception)
            {
                size = 10;
            }

            MivoVia.ddFontStyleTypes fStyle = FontStyle;
            ddTextDecorationTypes td = TextDecoration;

            if (ddFontStyleTypes.Italic == fStyle)
                style |= System.Drawing.FontStyle.Italic;

            // Decoration is tested as bit flags, so underline and line-through can both be applied
            // to the same font.
            if (ddTextDecorationTypes.Linethrough == (td & ddTextDecorationTypes.Linethrough))
                style |= System.Drawing.FontStyle.Strikeout ;

            if (ddTextDecorationTypes.Underline == (td & ddTextDecorationTypes.Underline))
                style |= System.Drawing.FontStyle.Underline ;

            ddFontWeightTypes	weight =  FontWeight;
            // Bold and Bolder add Bold, while Lighter and Normal add nothing. Any other weight is
            // compared by numeric value, so 800 gives bold and 600 does not.
            switch (weight)
            {
                case ddFontWeightTypes.Bold:
                    style |= System.Drawing.FontStyle.Bold;
                break;

                case ddFontWeightTypes.Bolder:
                    style |= System.Drawing.FontStyle.Bold;
                break;

                case ddFontWeightTypes.Lighter:
                    // do nothing
                break;

                case ddFontWeightTypes.Normal:
                    // do nothing
                break;

                default:
                    if ((int)weight >= 700)
                        style |= System.Drawing.FontStyle.Bold;
                break;
            }

            byte	charset = 1;// default font character set

            // byte.Parse throws on an empty string, on text that is not a number and on values
            // above 255. The exception is swallowed, so the default of 1 is kept.
            try
            {
                charset = byte.Parse(this.DdCharset);
            }
            catch (Exception)
            {

            }

            // Cleared before the Font is built, so later reads reuse m_Font until a font-related
            // setter marks it stale again.
            m_bFontChanged = false;

            m_Font = new Font(family, size, style, System.Drawing.GraphicsUnit.Point, charset);
        }

        public bool InheritsBackColor
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    // As with the other Inherits properties, this reports only on this rule's own
                    // back colour slot.
                    return eCSSUnit.Null == m_pCSSDeclaration.m_pColor.m_vBackColor.Unit ||
                        eCSSUnit.Inherit == m_pCSSDeclaration.m_pColor.m_vBackColor.Unit;
                }
                if (null != m_ParentStyleSheetRule)
                    return true;

                return false;
            }
        }

        public System.Drawing.Color BackColor
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    // Own colour first, then the parent's colour, then Transparent when neither is
                    // available.
                    CSSValue cssValueColor = m_pCSSDeclaration.m_pColor.m_vBackColor;

                    bool bIsNull = false;
                    if (eCSSUnit.Null == cssValueColor.Unit)
                    {
                        bIsNull = true;
                    }
                    else if (eCSSUnit.Inherit == cssValueColor.Unit)
                    {
                        bIsNull = true;
                    }
                    if (!bIsNull)
                    {
                        return CssConverter.ParseColor(cssValueColor);
                    }
                    if (HasStyleReference())
                        return m_ParentStyleSheetRule.BackColor;
                    return System.Drawing.Color.Transparent;
                }

                if (HasStyleReference())
                {
                    return m_ParentStyleSheetRule.BackColor;
                }
                return System.Drawing.Color.Transparent;
            }
            set
            {
                if (m_pCSSDeclaration == null)
                    m_pCSSDeclaration = new CSSDeclaration();

                // Transparent is not stored. It clears the slot so the getter falls back to the
                // parent. Example: Normal sets Transparent and has no parent, so it reads back as
                // Transparent. Color equality also compares the named-colour state, so a
                // transparent colour built from ARGB values does not take this branch.
                if (System.Drawing.Color.Transparent == value)
                {
                    m_pCSSDeclaration.m_pColor.m_vBackColor.Unit = eCSSUnit.Null;
                }
                else
                {
                    // The stored value carries both the Color and its HTML text, which the CSS
                    // output can then use.
                    string colorString = System.Drawing.ColorTranslator.ToHtml(value);
                    m_pCSSDeclaration.AppendValue(eCSSProperty.Background_color, new CSSValue(eCSSUnit.Color_Hex, value, colorString));
                }
            }
        }

        public bool InheritsForeColor
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    return eCSSUnit.Null == m_pCSSDeclaration.m_pColor.m_vColor.Unit ||
                        eCSSUnit.Inherit == m_pCSSDeclaration.m_pColor.m_vColor.Unit;
                }
                if (null != m_ParentStyleSheetRule)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        ///   Sets or updates the 'Color' value of the declaration object.
        ///   </summary>
        ///   <value>
        ///   Set a System.Drawing.Color object to change 'Color' value or 'Inherit'.
        ///   </value>
        ///   <returns>
        ///   Returns a System.Drawing.Color object.
        ///   </returns>
        public Color ForeColor
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    // Same chain as BackColor, but the value is converted with
                    // CssConverter.ParseColorUnit instead of ParseColor.
                    CSSValue cssValueColor = m_pCSSDeclaration.m_pColor.m_vColor;

                    bool bIsNull = false;
                    if (eCSSUnit.Null == cssValueColor.Unit)
                        bIsNull = true;
                    else if (eCSSUnit.Inherit == cssValueColor.Unit)
                        bIsNull = true;

                    if (!bIsNull)
                        return CssConverter.ParseColorUnit(cssValueColor);

                    if (HasStyleReference())
                        return m_ParentStyleSheetRule.ForeColor;

                    return System.Drawing.Color.Transparent;
                }
                if (HasStyleReference())
                    return m_ParentStyleSheetRule.ForeColor;

                return System.Drawing.Color.Transparent;
            }
            set
            {
                if (m_pCSSDeclaration == null)
                    m_pCSSDeclaration = new CSSDeclaration();

                // Unlike BackColor, Transparent is written as a real value here rather than
                // clearing the slot.
                string colorString = System.Drawing.ColorTranslator.ToHtml(value);
                m_pCSSDeclaration.AppendValue(eCSSProperty.Color, new CSSValue(eCSSUnit.Color_Hex, value, colorString));
            }
        }

        /// <summary>
        ///    Internal use only
        ///    </summary>
        public bool InheritsTextAlign
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    var val = m_pCSSDeclaration.m_pText.m_vTextAlign;
                    return eCSSUnit.Null == val.Unit || eCSSUnit.Inherit == val.Unit;
                }
                if (m_ParentStyleSheetRule != null)
                    return true;
                return false;
            }
        }
        /// <summary>
        ///   Sets or updates the 'TextAlign' value of the declaration object.
        ///   </summary>
        ///   <value>
        ///   Set a ddTextAlignTypes value.
        ///   </value>
        ///   <returns>
        ///   Returns a ddTextAlignTypes object.
        ///   </returns>
        public ddTextAlignTypes TextAlign
        {
            get
            {
                // With no declaration at all, only the parent or the Inherit fallback can supply a
                // value.
                if (null == m_pCSSDeclaration)
                {
                    if (HasStyleReference())
                        return m_ParentStyleSheetRule.TextAlign;
                    return ddTextAlignTypes.Inherit;
                }

                CSSValue val = m_pCSSDeclaration.m_pText.m_vTextAlign;

                bool bIsNull = false;
                if (eCSSUnit.Inherit == val.Unit)
                    bIsNull = true;
                if (eCSSUnit.Null == val.Unit)
                    bIsNull = true;

                if (!bIsNull)
                    return CssConverter.TextAlignFromCss(val);

                if (HasStyleReference())
                    return m_ParentStyleSheetRule.TextAlign;

                return ddTextAlignTypes.Inherit;
            }
            set
            {
                if (null == m_pCSSDeclaration)
                    m_pCSSDeclaration = new CSSDeclaration();

                this.m_pCSSDeclaration.AppendValue(eCSSProperty.Text_align, CssConverter.TextAlignToCss(value));
            }
        }
        /// <summary>
        ///   Internal use only
        ///   </summary>
        public bool InheritsVerticalAlign
        {
            get
            {
                if (m_pCSSDeclaration != null)
                {
                    CSSValue val = m_pCSSDeclaration.m_pText.m_vVerticalAlign;
                    return eCSSUnit.Null == val.Unit || eCSSUnit.Inherit == val.Unit;
                }
                if (m_ParentStyleSheetRule != null)
                    return true;
                return false;
            }
        }

        public ddVerticalAlignTypes VerticalAlign
        {
            get
            {
                if (null == m_pCSSDeclaration && HasStyleReference())
                    return m_ParentStyleSheetRule.VerticalAlign;

                // This rule's own vertical alignment is read first. The parent is consulted only
                // when the slot is Null or Inherit.
                CSSValue val = m_pCSSDeclaration.m_pText.m_vVerticalAlign;

                bool bIsNull = false;
                if (eCSSUnit.Null == val.Unit)
                    bIsNull = true;

                if (eCSSUnit.Inherit == val.Unit)
                    bIsNull = true;

                if (!bIsNull)
                    return CssConverter.VerticalAlignFromCss(m_pCSSDeclaration.m_pText.m_vVerticalAlign);

                if (HasStyleReference())
                    return m_ParentStyleSheetRule.VerticalAlign;

                return ddVerticalAlignTypes.Inherit;
            }
            set
            {
                if (null == m_pCSSDeclaration)
                    m_pCSSDeclaration = new CSSDeclaration();

                this.m_pCSSDeclaration.AppendValue(eCSSProperty.Vertical_align, CssConverter.VerticalAlignToCss(value));
            }
        }

        public ddWhiteSpaceTypes WhiteSpace
        {
            get
            {
                if (null == m_pCSSDeclaration && HasStyleReference())
                    return m_ParentStyleSheetRule.WhiteSpace;

                CSSValue val = m_pCSSDeclaration.m_pText.m_vWhiteSpace;

                bool bIsNull = false;
                if (eCSSUnit.Null == val.Unit)
                    bIsNull = true;

                if (eCSSUnit.Inherit == val.Unit)
                    bIsNull = true;

                // Any value that is set, including enumerated and normal units, is converted here
                // by CssConverter.
                if (!bIsNull)
                    return CssConverter.WhiteSpaceFromCss(val);

                if (val.Unit == eCSSUnit.Enumerated)
                {
                    switch (val.GetIntValue())
                    {
                        case 2:		// nowrap					
                            return ddWhiteSpaceTypes.NoWrap;
                        case 1:		// pre
                            return ddWhiteSpaceTypes.Pre;
                    }
                }

                if (val.Unit == eCSSUnit.Normal)
                    return ddWhiteSpaceTypes.Normal;

                if (HasStyleReference())
                    return m_ParentStyleSheetRule.WhiteSpace;

                return ddWhiteSpaceTypes.Inherit;
            }
            set
            {
                if (m_pCSSDeclaration == null)
                    m_pCSSDeclaration = new CSSDeclaration();

                m_pCSSDeclaration.AppendValue(eCSSProperty.White_space, CssConverter.WhiteSpaceToCss(value));
            }
        }

        /// <summary>
        /// Get the actual contents of the style lement
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        public string CSSText
        {
            get
            {
                // Serializes the current declaration, including values written by the setters.
                if (m_pCSSDeclaration != null)
                    return m_pCSSDeclaration.ToString();
                return string.Empty;
            }
            set
            {
                // Marks the font stale because the new text may change font values. The
                // declaration's Reset is called before parsing, so properties missing from the new
                // text read as unset and fall back to the parent.
                m_bFontChanged = true;
                m_pCSSDeclaration.Reset();
                CssParser	parser = new CssParser();
                parser.ParseDeclarationBlock(value, m_pCSSDeclaration);
            }
        }

        /// <summary>
        /// Most getters use this to require a parent with a non-null declaration. FontSize and the
        /// Inherits properties only check that a parent exists.
        /// </summary>
        private bool HasStyleReference()
        {
            if (null != m_ParentStyleSheetRule)
            {
                if (null != m_ParentStyleSheetRule.Declaration)
                {
                    return true;
                }
            }
            return false;
        }

        #region IDisposable Members

        /// <summary>
        /// Releases only the cached Font. The declaration and the parent stay in place, and a later
        /// Font read builds a new font. StyleSheet.Dispose calls this for every rule it holds.
        /// </summary>
        public void Dispose()
        {
            if (null != m_Font)
            {
                m_Font.Dispose();
                m_Font = (null);
            }
        }

        #endregion
    }
}
