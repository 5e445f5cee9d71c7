using System;
using System.Collections;
using System.Drawing;


namespace MivoVia
{
	internal class  CssRuleStyle : IStyleSheetRule
	{
		/// <summary>
		/// holds all of the values we got for this rule, indexed by
		/// eCSSProperty enum value
		/// </summary>
		private Hashtable meHashtable = new Hashtable(20);
		/// <summary>
		/// The rule to use if not overridden
		/// </summary>
		private IStyleSheetRule intStyleRule = null;
		/// <summary>
		/// The parent Style Sheet of this rule
		/// </summary>
		private StyleSheet meStyleSheet = null;
		/// <summary>
		/// The declaration object that is created when the formatted output has been
		/// requested or the CSS text has been assigned.
		/// </summary>
		private CSSDeclaration meCSSDeclaration = null;
		/// <summary>
		/// Flag indicating whether something has been modified that would imply
		/// that the font should be reinitialized (font info isn't stored apart
		/// from the real font itself).
		/// </summary>
		private bool mbModified = true;
		/// <summary>
		/// The font that the style defines (as best as it can anyway).
		/// </summary>
		Font mFont = null;
		/// <summary>
		/// A class name set while no style sheet is attached; AttachStyleSheet resolves it.
		/// </summary>
		private string pendingClassName = null;

		public CssRuleStyle()
		{
		}


		/// <summary>
		/// Initializes the rule after it has been inserted into the style sheet.
		/// </summary>
		/// <param name="parentStyleSheet"></param>
		public void AttachStyleSheet(StyleSheet parentStyleSheet)
		{
			meStyleSheet = parentStyleSheet;
			if (parentStyleSheet != null)
			{
				// Looks up the class name set before the sheet was attached, else the one the
				// current parent reports ("Normal" when there is no parent yet); the setter takes
				// an unknown name as "Normal".
				string name = pendingClassName ?? ClassName2;
				pendingClassName = null;
				ClassName2 = name;
			}
			mbModified = true;
		}
		/// <summary>
		/// Sets a css property that stores a color value.
		/// </summary>
		/// <param name="eProp"></param>
		/// <param name="oColor"></param>
		/// <param name="sColor"></param>
		private void setColorProp(eCSSProperty eProp, Color oColor, string sColor)
		{
			CssColorValue modData = new CssColorValue();
			modData.Tint = oColor;
			modData.Text = sColor;
			// Remove before Add because Hashtable.Add throws on a duplicate key; this turns a
			// repeat set into a replace.
			meHashtable.Remove(eProp);
			meHashtable.Add(eProp, modData);
		}
		/// <summary>
		/// Sets a css property that stores an int (a ddSOMEENUMTYPETypes enum).
		/// </summary>
		/// <param name="eProp"></param>
		/// <param name="iVal"></param>
		private void setIntProp(eCSSProperty eProp, int iVal)
		{
			CssColorValue modData = new CssColorValue();
			modData.Weight = iVal;
			meHashtable.Remove(eProp);
			meHashtable.Add(eProp, modData);
		}

		/// <summary>
		/// Sets a css property that stores a bool value.
		/// </summary>
		/// <param name="eProp"></param>
		/// <param name="bVal"></param>
		private void setBoolProp(eCSSProperty eProp, bool bVal)
		{
			CssColorValue modData = new CssColorValue();
			modData.IsImportant = bVal;
			meHashtable.Remove(eProp);
			meHashtable.Add(eProp, modData);
		}
		/// <summary>
		/// Sets a css property that stores a float value.
		/// </summary>
		/// <param name="eProp"></param>
		/// <param name="fVal"></param>
		private void setFloatProp(eCSSProperty eProp, float fVal)
		{
			CssColorValue modData = new CssColorValue();
			modData.Scale = fVal;
			meHashtable.Remove(eProp);
			meHashtable.Add(eProp, modData);
		}

		/// <summary>
		/// Sets a css property that stores a string value.
		/// </summary>
		/// <param name="eProp"></param>
		/// <param name="sVal"></param>
		private void setStringProp(eCSSProperty eProp, string sVal)
		{
			CssColorValue modData = new CssColorValue();
			modData.Text = sVal;
			meHashtable.Remove(eProp);
			meHashtable.Add(eProp, modData);
		}

		/// <summary>
		/// Returns the value of the property or whether the value is defined or not.
		/// </summary>
		/// <param name="eProp"></param>
		/// <param name="modData"></param>
		/// <returns></returns>
		private bool getValue(eCSSProperty eProp, ref CssColorValue modData)
		{
			// A Hashtable returns null for a missing key instead of throwing, so null here means
			// the property is not set on this rule.
			object oVal = meHashtable[eProp];
			if (oVal != null)
			{
				modData = (CssColorValue) (oVal);
				return true;
			}
			return false;
		}


		/// <summary>
		/// Returns the actual Font that represents this style.
		/// </summary>
		public Font DisplayFont 
		{
			get
			{
				// The font is rebuilt lazily; setters only raise mbModified, and the rebuild
				// happens on the next read.
				if (mbModified || mFont == null)
				{
					createFont();
				}
				return mFont;
			}
			set
			{
				if (mFont == null || mbModified)
				{
					createFont();
				}
				// The new font is applied against the current one, so that one is rebuilt first if
				// it is out of date.
				CssConverter.ApplyFontChanges(this, mFont, value);
			}
		}

		#region CSS Style Sheet Interface Related
		/// <summary>
		/// Returns the white space rule to implement.
		/// </summary>
		public ddWhiteSpaceTypes WhiteSpace2
		{
			get
			{
				// look internally for a value
				CssColorValue tempOut = new CssColorValue();
				if (getValue(eCSSProperty.White_space, ref tempOut))
				{
					return (ddWhiteSpaceTypes) tempOut.Weight;
				}
					// look at parent
				else if (intStyleRule != null)
				{
					// Unset values are taken from the parent rule, which may itself defer to its
					// own parent; Inherit is returned only at the top of the chain.
					return intStyleRule.WhiteSpace;

				}
				return ddWhiteSpaceTypes.Inherit;
			}
			set
			{
				setIntProp(eCSSProperty.White_space, (int) value);
				
			}
		}

		/// <summary>
		/// Returns the vertical aalign value.
		/// </summary>
		public ddVerticalAlignTypes VerticalAlign2
		{
			get
			{
				// look internally for a value
				CssColorValue tempOut = new CssColorValue();
				if (getValue(eCSSProperty.Vertical_align, ref tempOut))
				{
					return (ddVerticalAlignTypes) tempOut.Weight;
				}
					// look at parent
				else if (intStyleRule != null)
				{
					return intStyleRule.VerticalAlign;

				}
				return ddVerticalAlignTypes.Inherit;

			}
			set
			{
				setIntProp(eCSSProperty.Vertical_align, (int) value);

			}
		}

		/// <summary>
		/// Returns the Text Decoration for rule implementation.
		/// </summary>
		public ddTextDecorationTypes TextDecoration2
		{
			get
			{
				// look internally for a value
				CssColorValue tempOut = new CssColorValue();
				if (getValue(eCSSProperty.Text_decoration, ref tempOut))
				{
					return (ddTextDecorationTypes) tempOut.Weight;
				}
					// look at parent
				else if (intStyleRule != null)
				{
					return intStyleRule.TextDecoration;

				}
				return ddTextDecorationTypes.Inherit;
			}
			set
			{
				// Decoration changes underline and strikeout on the font, so the cached font must
				// be rebuilt.
				mbModified = true;
				setIntProp(eCSSProperty.Text_decoration, (int) value);
			}
		}

		/// <summary>
		/// Returns the Text Alignment for rule implementation.
		/// </summary>
		public ddTextAlignTypes TextAlign2
		{
			get
			{
				// look internally for a value
				CssColorValue tempOut = new CssColorValue();
				if (getValue(eCSSProperty.Text_align, ref tempOut))
				{
					return (ddTextAlignTypes) tempOut.Weight;
				}
					// look at parent
				else if (intStyleRule != null)
				{
					return intStyleRule.TextAlign;

				}
				return ddTextAlignTypes.Inherit;
			}
			set
			{
				setIntProp(eCSSProperty.Text_align, (int) value);

			}
		}


		/// <summary>
		/// Returns the fore color stored. If no color is defined,
		/// then it will return Color.Black.
		/// </summary>
		public Color ForeColor2
		{
			get
			{
				// look internally for a value
				CssColorValue tempOut = new CssColorValue();
				if (getValue(eCSSProperty.Color, ref tempOut))
				{
					return tempOut.Tint;
				}
					// look at parent
				else if (intStyleRule != null)
				{
					return intStyleRule.ForeColor;

				}
				return Color.Black;
			}
			set
			{
				// Empty and Transparent both mean "not set": the local value is dropped, so the
				// getter falls back to the parent and then to black.
				if (	Color.Empty == value ||
						Color.Transparent == value)
				{
					if (meHashtable != null)
					{
						meHashtable.Remove(eCSSProperty.Color);
					}
					if (meCSSDeclaration != null)
					{
						meCSSDeclaration.RemoveProperty((int) eCSSProperty.Color);
					}
				}
					// HotTrack is the only system color that is stored by name
				else
				{
					string sColor;
					// HotTrack keeps a name here; every other colour is stored as its HTML form
					// from ColorTranslator.
					if (value == SystemColors.HotTrack)
					{
						sColor = "Hottrack";

					}
					else
					{
						sColor = System.Drawing.ColorTranslator.ToHtml(value);
					}
					setColorProp(eCSSProperty.Color, value, sColor);
				}
			}
		}

		/// <summary>
		/// Returns the Font Weight Type Value
		/// </summary>
		public ddFontWeightTypes FontWeight2
		{
			get
			{
				// look internally for a value
				CssColorValue tempOut = new CssColorValue();
				if (getValue(eCSSProperty.Font_weight, ref tempOut))
				{
					return (ddFontWeightTypes) tempOut.Weight;
				}
					// look at parent
				else if (intStyleRule != null)
				{
					return intStyleRule.FontWeight;

				}
				return ddFontWeightTypes.Inherit;
			}
			set
			{
				mbModified = true;
				setIntProp(eCSSProperty.Font_weight, (int) value);
			}
		}

		/// <summary>
		/// Returns the  Font Style type.
		/// </summary>
		public ddFontStyleTypes FontStyle2
		{
			get
			{
				// look internally for a value
				CssColorValue tempOut = new CssColorValue();
				if (getValue(eCSSProperty.Font_style, ref tempOut))
				{
					return (ddFontStyleTypes) tempOut.Weight;
				}
					// look at parent
				else if (intStyleRule != null)
				{
					return intStyleRule.FontStyle;

				}
				return ddFontStyleTypes.Inherit;
			}
			set
			{
				mbModified = true;
				setIntProp(eCSSProperty.Font_style, (int) value);
			}
		}

		/// <summary>
		/// Returns the font size.
		/// </summary>
		public float FontSize2
		{
			get
			{
				// look internally for a value
				CssColorValue tempOut = new CssColorValue();
				if (getValue(eCSSProperty.Font_size, ref tempOut))
				{
					return tempOut.Scale;
				}
					// look at parent
				else if (intStyleRule != null)
				{
					return intStyleRule.FontSize;

				}
				// Default in points when neither this rule nor any parent sets a size.
				return 10f;
			}
			set
			{
				mbModified = true;
				setFloatProp(eCSSProperty.Font_size, value);
			}
		}

		/// <summary>
		/// The preferred font family for this rule.
		/// </summary>
		public string FontFamily2
		{
			get
			{
				// look internally for a value
				CssColorValue tempOut = new CssColorValue();
				if (getValue(eCSSProperty.Font_family, ref tempOut))
				{
					return tempOut.Text;
				}
					// look at parent
				else if (intStyleRule != null)
				{
					return intStyleRule.FontFamily;

				}
				return System.String.Empty;
			}
			set
			{
				mbModified = true;
				
				// gracefully just remove it if empty
				if (value == null || value == System.String.Empty)
				{
					meHashtable.Remove(eCSSProperty.Font_family);
					if (meCSSDeclaration != null)
					{
						meCSSDeclaration.RemoveProperty((int) eCSSProperty.Font_family);
					}
					return ;
				}
				setStringProp(eCSSProperty.Font_family, value);
			}
		}

		/// <summary>
		/// The DDO charset is that byte int value associated with the font
		/// that is used to get around the nasties that are involved in
		/// character mapping. 
		/// This is not a standard.
		/// </summary>
		public string DdCharset2
		{
			get
			{
				// look internally for a value
				CssColorValue tempOut = new CssColorValue();
				if (getValue(eCSSProperty.Ddo_char_set, ref tempOut))
				{
					return tempOut.Text;
				}
					// look at parent
				else if (intStyleRule != null)
				{
					return intStyleRule.DdCharset;

				}
				return System.String.Empty;
			}
			set
			{
				mbModified = true;
				
				// gracefully just remove it if empty
				if (value == null || value == System.String.Empty)
				{
					meHashtable.Remove(eCSSProperty.Ddo_char_set);
					if (meCSSDeclaration != null)
					{
						meCSSDeclaration.RemoveProperty((int) eCSSProperty.Ddo_char_set);
					}
					return ;
				}
				setStringProp(eCSSProperty.Ddo_char_set, value);
			}
		}

		/// <summary>
		/// The set of CSS attributes for this rule in a CSSDeclaration object.
		/// </summary>
		public CSSDeclaration Declaration
		{
			get
			{
				return meCSSDeclaration;
			}
		}

		/// <summary>
		/// The style name for this rule.
		/// </summary>
		public string ClassName2
		{
			get
			{
				if (intStyleRule != null)
				{
					return intStyleRule.ClassName;
				}
				// Without a parent the class name reports "Normal", so AttachStyleSheet on an
				// unparented rule looks up "Normal".
				return "Normal";
			}
			set
			{
				if (meStyleSheet == null)
				{
					pendingClassName = value;
					return;
				}
				if (String.Empty == value)
				{
					// An empty name and an unknown name both fall back to the "Normal" rule; a
					// name set before the sheet is attached waits for AttachStyleSheet.
					intStyleRule = meStyleSheet.GetRuleByClassName("Normal");
				}
				else
				{
					intStyleRule = meStyleSheet.GetRuleByClassName(value);
					// fallback?
					if (intStyleRule == null)
					{
						intStyleRule = meStyleSheet.GetRuleByClassName("Normal");
					}
				}

				mbModified = true;
			}
		}
		/// <summary>
		/// Returns the back color.
		/// </summary>
		public Color BackColor2
		{
			get
			{
				// look internally for a value
				CssColorValue tempOut = new CssColorValue();
				if (getValue(eCSSProperty.Background_color, ref tempOut))
				{
					return tempOut.Tint;
				}
					// look at parent
				else if (intStyleRule != null)
				{
					return intStyleRule.BackColor;

				}
				return Color.Transparent;
			}
			set
			{
				// Removing from Attributes makes inherit work.
				if (Color.Empty == value || Color.Transparent == value)
				{
					
					// The property is removed from the declaration too, otherwise the next CssText
					// read would still write the parsed background.
					if (meCSSDeclaration != null)
					{
						meCSSDeclaration.RemoveProperty((int) eCSSProperty.Background_color);
					}
					meHashtable.Remove(eCSSProperty.Background_color);
				}
				else
				{
					string sColor;
					if (value == SystemColors.HotTrack)
					{
						sColor = "Hottrack";

					}
					else
					{
						sColor = System.Drawing.ColorTranslator.ToHtml(value);
					}
					setColorProp(eCSSProperty.Background_color, value, sColor);
				}
			}
		}

		/// <summary>
		/// The Parent Rule of this rule which should be used to inherit from if the 
		/// style values haven't been assigned.
		/// </summary>
		public IStyleSheetRule ParentStyleSheetRule
		{
			get
			{
				return intStyleRule;
			}
			set
			{
				intStyleRule = value;
			}
		}

		/// <summary>
		/// The Style Attribute string that best describes this rule.
		/// </summary>
		public string CssText
		{
			get
			{
				// if there's no css declaration and nothing in the hash table, there isn't anything to do.
				if (meCSSDeclaration == null && (meHashtable == null || meHashtable.Count == 0))
				{
					return System.String.Empty;
				}
				// if there's nothing in the declaration, go through the hash table
				if (meCSSDeclaration == null)
				{
					// A rule built only through the typed setters has no declaration until the
					// first read; Reset gives a fresh object a known empty state before values are
					// appended.
					meCSSDeclaration = new CSSDeclaration();
					meCSSDeclaration.Reset();
				}
				// set everything in the hash table

								
				CssColorValue entry;
				// Every stored value is appended again on each read, so the declaration also keeps
				// whatever the last CssText assignment parsed.
				foreach (eCSSProperty eProp in meHashtable.Keys)
				{
					entry = (CssColorValue) meHashtable[eProp];
					switch (eProp)
					{
						case eCSSProperty.Color:
						case eCSSProperty.Background_color:
							// Colours carry both the parsed Color and the original text, so a
							// named value such as "Hottrack" is written back by name rather than
							// as a hex code.
							meCSSDeclaration.AppendValue(eProp, new CSSValue(eCSSUnit.Color_Hex, entry.Tint, entry.Text));
							break;
						case eCSSProperty.Font_family:
						case eCSSProperty.Ddo_char_set:
							meCSSDeclaration.AppendValue(eProp, new CSSValue(entry.Text, eCSSUnit.String));
							break;
						case eCSSProperty.Font_size:
							meCSSDeclaration.AppendValue(eProp, new CSSValue(entry.Scale, eCSSUnit.Point));
							break;
						case eCSSProperty.Font_style:
							meCSSDeclaration.AppendValue(eProp, CssConverter.FontStyleToCss( (ddFontStyleTypes) entry.Weight));
							break;
						case eCSSProperty.Font_weight:
							meCSSDeclaration.AppendValue(eProp, CssConverter.FontWeightToCss( (ddFontWeightTypes) entry.Weight));
							break;
						case eCSSProperty.Text_align:
							meCSSDeclaration.AppendValue(eProp, CssConverter.TextAlignToCss( (ddTextAlignTypes) entry.Weight));
							break;
						case eCSSProperty.Text_decoration:
							meCSSDeclaration.AppendValue(eProp, CssConverter.TextDecorationToCss( (ddTextDecorationTypes) entry.Weight));
							break;
						case eCSSProperty.Vertical_align:
							meCSSDeclaration.AppendValue(eProp, CssConverter.VerticalAlignToCss( (ddVerticalAlignTypes) entry.Weight));
							break;
						case eCSSProperty.White_space:
							meCSSDeclaration.AppendValue(eProp, CssConverter.WhiteSpaceToCss( (ddWhiteSpaceTypes) entry.Weight));
							break;
					}
				}
				return meCSSDeclaration.ToString();
			}
			set
			{
				// Assigning CSS text replaces the whole rule: the declaration and the hash table
				// are both cleared before parsing, so properties absent from the new text stop
				// being local and fall back to the parent.
				mbModified = true;
				
				if (meCSSDeclaration == null)
				{
					meCSSDeclaration = new CSSDeclaration();
				}
				meCSSDeclaration.Reset();
				meHashtable.Clear();
				CssParser parser = new CssParser();
				parser.ParseDeclarationBlock(value, meCSSDeclaration);
				ArrayList oAttr = meCSSDeclaration.propertyOrder;
				eCSSProperty eProp = eCSSProperty.Unknown;
				// Properties are visited in declaration order; a property named twice keeps the
				// value of its last occurrence, because each set call removes the old entry first.
				for (int i = 0; i < oAttr.Count; i++)
				{
					eProp = (eCSSProperty) oAttr[i];
					switch (eProp)
					{
						case eCSSProperty.Background_color:
							CSSValue oColor = meCSSDeclaration.GetValue(eProp);
							Color col = CssConverter.ParseColor(oColor);
							// A transparent background is stored with the text "Transparent"
							// instead of the parsed text, so reading CssText writes that word
							// back.
							this.setColorProp(eProp, col, col == Color.Transparent ? "Transparent" : oColor.GetStringValue() );
							break;
						case eCSSProperty.Color:
							CSSValue oForeColor = meCSSDeclaration.GetValue(eProp);
							this.setColorProp(eProp, CssConverter.ParseColorUnit(oForeColor), oForeColor.GetStringValue());
							break;
						case eCSSProperty.Font_family:
							this.setStringProp(eProp, CssConverter.FontFamilyFromCss(meCSSDeclaration.GetValue(eProp)));
							break;
						case eCSSProperty.Font_size:
							// Relative font sizes are resolved against the parent rule at parse
							// time, so a later parent change does not rescale a size already
							// parsed.
							this.setFloatProp(eProp, CssConverter.FontSizeFromCss(meCSSDeclaration.GetValue(eProp), intStyleRule));
							break;
						case eCSSProperty.Font_style:
							this.setIntProp(eProp, (int) CssConverter.FontStyleFromCss(meCSSDeclaration.GetValue(eProp)));
							break;
						case eCSSProperty.Font_weight:
							this.setIntProp(eProp, (int) CssConverter.FontWeightFromCss(meCSSDeclaration.GetValue(eProp)));
							break;
						case eCSSProperty.White_space:
							this.setIntProp(eProp, (int) CssConverter.WhiteSpaceFromCss(meCSSDeclaration.GetValue(eProp)));
							break;
						case eCSSProperty.Vertical_align:
							this.setIntProp(eProp, (int) CssConverter.VerticalAlignFromCss(meCSSDeclaration.GetValue(eProp)));
							break;
						case eCSSProperty.Text_align:
							this.setIntProp(eProp, (int) CssConverter.TextAlignFromCss(meCSSDeclaration.GetValue(eProp)));
							break;
						case eCSSProperty.Text_decoration:
							this.setIntProp(eProp, (int) CssConverter.TextDecorationFromCss(meCSSDeclaration.GetValue(eProp)));
							break;
						case eCSSProperty.Ddo_char_set:
							this.setStringProp(eProp, meCSSDeclaration.GetValue(eProp).GetStringValue());
							break;
					}
				}
				
			}
		}

		/// <summary>
		/// The style sheet which is the parent of this rule
		/// </summary>
		public StyleSheet ParentStyleSheet
		{
			get
			{
				return meStyleSheet;
			}
			set
			{
				meStyleSheet = value;
			}
		}
		#endregion

		#region IStyleSheetRule Members

		Font IStyleSheetRule.Font
		{
			get
			{
				return DisplayFont;
			}
			set
			{
				DisplayFont = value;
			}
		}

		string IStyleSheetRule.CSSText
		{
			get
			{
				return CssText;
			}
			set
			{
				CssText = value;
			}
		}

		ddWhiteSpaceTypes IStyleSheetRule.WhiteSpace
		{
			get
			{
				return WhiteSpace2;
			}
			set
			{
				WhiteSpace2 = value;
			}
		}

		ddVerticalAlignTypes IStyleSheetRule.VerticalAlign
		{
			get
			{
				return VerticalAlign2;
			}
			set
			{
				VerticalAlign2 = value;
			}
		}

		ddTextDecorationTypes IStyleSheetRule.TextDecoration
		{
			get
			{
				return TextDecoration2;
			}
			set
			{
				TextDecoration2 = value;
			}
		}

		ddTextAlignTypes IStyleSheetRule.TextAlign
		{
			get
			{
				return TextAlign2;
			}
			set
			{
				TextAlign2 = value;
			}
		}

		Color IStyleSheetRule.ForeColor
		{
			get
			{
				return ForeColor2;
			}
			set
			{
				ForeColor2 = value;
			}
		}

		ddFontWeightTypes IStyleSheetRule.FontWeight
		{
			get
			{
				return FontWeight2;
			}
			set
			{
				FontWeight2 = value;
			}
		}

		ddFontStyleTypes IStyleSheetRule.FontStyle
		{
			get
			{
				return FontStyle2;
			}
			set
			{
				FontStyle2 = value;
			}
		}

		float IStyleSheetRule.FontSize
		{
			get
			{
				return FontSize2;
			}
			set
			{
				FontSize2 = value;
			}
		}

		string IStyleSheetRule.FontFamily
		{
			get
			{
				return FontFamily2;
			}
			set
			{
				FontFamily2 = value;
			}
		}

		string IStyleSheetRule.DdCharset
		{
			get
			{
				return DdCharset2;
			}
			set
			{
				DdCharset2 = value;
			}
		}

		string IStyleSheetRule.ClassName
		{
			get
			{
				return ClassName2;
			}
			set
			{
				ClassName2 = value;
			}
		}

		Color IStyleSheetRule.BackColor
		{
			get
			{
				return BackColor2;
			}
			set
			{
				BackColor2 = value;
			}
		}

		#endregion

		/// <summary>
		/// Recreates the font to reflect the change of a value.
		/// </summary>
		void createFont()
		{
			string sFamily = this.FontFamily2;
			float fSize = 10f;
			// Starts as a FontStyle with no flags set (Regular); the flags below are added with
			// bitwise OR.
			System.Drawing.FontStyle oStyle = new System.Drawing.FontStyle();
			
			try
			{
				fSize =  FontSize2;
			}
			catch (Exception )
			{
				fSize = 10f;
			}
			ddFontStyleTypes fsType = this.FontStyle2;
			ddTextDecorationTypes tdType = this.TextDecoration2;
			
			if (ddFontStyleTypes.Italic == fsType)
			{
				oStyle = oStyle | (FontStyle.Italic);
			}
			// Decoration is tested bit by bit, so one value can give both strikeout and underline.
			if ((ddTextDecorationTypes.Linethrough & tdType) != 0)
			{
				oStyle = oStyle | (FontStyle.Strikeout);
			}
			if ((ddTextDecorationTypes.Underline & tdType) != 0)
			{
				
				oStyle = oStyle | (FontStyle.Underline);
			}


			ddFontWeightTypes fwType = this.FontWeight2;
			
			switch (fwType)
			{
				case ddFontWeightTypes.Bold:
				case ddFontWeightTypes.Bolder:
					oStyle = oStyle | (FontStyle.Bold);
					break;
				case ddFontWeightTypes.Lighter:
				case ddFontWeightTypes.Normal:
					break;
				default:
					// Numeric weights of 700 and above count as bold; for example 600 stays
					// regular and 800 is bold.
					if ((int) fwType >= 700 )
					{
						oStyle = oStyle | (FontStyle.Bold);
					}
					break;
			}
			// Character set used for the font when the rule sets none or the text does not parse
			// as a byte.
			byte nCharSet = 1;
			try
			{
				if (this.DdCharset2 != null && this.DdCharset2.Length != 0)
				{
					// byte.Parse throws on text that is not a number from 0 to 255; the empty
					// catch keeps the default.
					nCharSet = byte.Parse(this.DdCharset2);
				}
			}
			catch (Exception )
			{
			}
			// Cleared before the font is built, so a failed build still counts as current and is
			// not retried until another change.
			mbModified = false;
			// Only the first entry of a CSS family list is used, with quotes and spaces removed;
			// for example "'Times New Roman', serif" gives Times New Roman. An empty family leaves
			// an empty name.
			string[] sFonts = sFamily.Split(new char[] {','});
			if (sFonts.Length > 0)
			{
				sFamily = sFonts[0];
			}
			sFamily = sFamily.Trim(new char[] {'\'', '"',' '});
			try
			{
				mFont = new Font(sFamily, fSize, oStyle, GraphicsUnit.Point, nCharSet);
			}
			catch (Exception )
			{
				try
				{
					// If the font cannot be built with the requested family, Arial at the same
					// size and style is tried, without the character set; if that fails too,
					// DisplayFont returns null.
					mFont = new Font("Arial", fSize, oStyle, GraphicsUnit.Point);
					
				}
				catch (Exception )
				{
					mFont = null;
				}
			}
		}
	}
}
