/*
 * Displays static text in a report and keeps its appearance (colors, font, wrapping, alignment and
 * inline style) in a CssRuleStyle rule, while text, hyperlink, angle, spacing and direction live
 * in fields. The designer calls Draw to paint the label on screen; Render lays the same text out
 * through TextLayout and sends the resulting lines to a Page. CanCut and CalcCut decide where a
 * page break may split the label, using the font line height from GetLineHeight. State is saved as
 * XML through WriteXml/ReadXml and in a compact binary form through QuickSave/QuickLoad, whose
 * flag bits and field order must match. BeginInit and EndInit bracket deserialization, deferring
 * the class name and an oversized character spacing until EndInit.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Xml;
using DataDynamics.ActiveReports.Design;
using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.InternalC;

using MivoVia;
namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// The label control is used to display static text in section reports.<br/>
	/// Unlike text boxes, labels cannot bind to a data source.
	/// </summary>
	[DefaultSize(1, 0.2f)]
	[DefaultProperty("Text")]
	[ToolboxItem(true)]
	public sealed class Label : ARControl, IPersistControl, IDesignableControl, ISupportInitialize
	{
		/// <summary>
		/// Initializes a new label, one inch wide and 0.2 inch high.
		/// </summary>
		public Label()
		{
			// The rule is created before any property is set, because the style-backed properties
			// below read and write it. _initialized starts true, so ClassName writes through to
			// the rule at once when no BeginInit/EndInit pair is in progress.
			_sheetRule = new CssRuleStyle();
			_multiLine = true;
			_initialized = true;
			Size = new SizeF(1f, 0.2f);
		}

		#region Fields
		/// <summary>
		/// False only between BeginInit and EndInit; while false, ClassName keeps the raw value and
		/// EndInit pushes it to the rule.
		/// </summary>
		private bool _initialized;
		private string _className;

		private float _characterSpacing;
		/// <summary>
		/// Holds a non-negative character spacing that was too large for the width when it was set;
		/// -1 means nothing is pending. EndInit retries it once.
		/// </summary>
		private float _characterSpacingOld = -1;
		private float _lineSpacing;
		/// <summary>
		/// Last value given through Value or SetDefaultBoundValue; Text is derived from it whenever
		/// it is set.
		/// </summary>
		private object _value;

		private string _text;
		private string _hyperLink;
		private bool _multiLine;
		/// <summary>
		/// Rotation in tenths of a degree: Render checks 900 and 2700 for vertical text, and the
		/// layout receives the value divided by 10, so 450 becomes 45.
		/// </summary>
		private int _angle;
		/// <summary>
		/// Backs Style, the resolved ClassName and the appearance properties below; those
		/// properties fall back to defaults if it is null.
		/// </summary>
		private CssRuleStyle _sheetRule;
		private bool _rightToLeft;
		#endregion
		#region Enums
        /// <summary>
        /// Bits written by QuickSave and read by QuickLoad to say which optional values follow in
        /// the stream, so the bit values are part of the stored format. Neither method sets
        /// Reserved.
        /// </summary>
        private enum LabelFlags : uint
        {
            HasText = 1, HasAngle = 2, HasClassName = 4, HasHyperLink = 8, Reserved = 16, HasStyle = 32, HasCharacterSpacing = 64, HasLineSpacing = 128
        }
		#endregion
		#region IDesignableControl Implementation
        void IDesignableControl.Draw(IARControlSite controlSite, GraphicsCache cache, PointF offsetP)
        {
            // Design-time painting in device coordinates; the rectangle starts in inches at the
            // label's location, shifted by the caller's offset.
            Graphics g = cache.Graphics;
            RectangleF rect = new RectangleF(
                location,
                size);
            rect.Offset(offsetP);
            controlSite.ToDeviceF(rect);
            Rectangle boundRect = controlSite.ToDevice(rect);

            // Transparent and Empty both mean no background, so nothing is filled.
            if (BackColor != Color.Transparent && BackColor != Color.Empty)
            {
                g.FillRectangle(new SolidBrush(BackColor), boundRect);
            }
            if (_text != null)
            {
                TextLayout textProcess = new TextLayout();
                textProcess.text = _text;
                textProcess.SetFormat(0, textProcess.text.Length, Font, ForeColor);
                textProcess.alignment = Alignment;
                textProcess.verticalAlignment = VerticalAlignment;
                textProcess.multiline = MultiLine;
                textProcess.angle = _angle / 10;
                textProcess.wordWrap = WordWrap;
                textProcess.rightToLeft = _rightToLeft;
                // Spacing is stored in points and TextLayout takes inches: 3.6 points becomes
                // 0.05.
                textProcess.charSpacing = CharacterSpacing / 72f;
                textProcess.lineSpace = _lineSpacing / 72f;
                // The text area shrinks by the border offsets, converted from points to inches,
                // before wrapping, so the wrap width matches the area the text is drawn in.
                rect.Inflate(-InchesPerPoint * horizontalBorderOffset, -InchesPerPoint * verticalBorderOffset);
                textProcess.WrapText(cache, rect.Width);

                string[] lines = textProcess.GetLines();
                if (lines == null)
                {
                    lines = new string[] { };
                }
                // A single justified line would be stretched across the whole width, so it is
                // drawn left-aligned; justifyLastLine is cleared so the last line of longer text
                // is not stretched either.
                if (lines.Length == 1 && Alignment == TextAlignment.Justify)
                {
                    textProcess.alignment = TextAlignment.Left;
                }
                textProcess.justifyLastLine = false;
                textProcess.DrawText(cache, rect);
            }
        }

        void IDesignableControl.Render(GraphicsCache cache, Page page,
            PointF pageOffset, float startPos, float endPos)
        {
            // absPos records where the control lands on the page for the page's control info;
            // startPos and endPos bound the slice of the label rendered in this call.
            RectangleF absPos = RectangleF.Empty;
            absPos.X = location.X + pageOffset.X;
            absPos.Y = location.Y + pageOffset.Y + startPos;
            absPos.Width = size.Width;
            // set the controls real height which might be larger than the size of render height
            absPos.Height = endPos - startPos;

            // saves renderred control info
            page.ControlInfoBegin(ControlType.Control, Name, absPos);

            if (BackColor != Color.Transparent && BackColor != Color.Empty)
            {
                // A zero-height label gets no background fill.
                if (size.Height != 0)
                {
                    page.BackColor = BackColor;
                    page.FillRect(
                        location.X + pageOffset.X,
                        location.Y + pageOffset.Y + startPos,
                        size.Width,
                        endPos - startPos);
                }
            }
            // A null text is replaced by an empty string in the field itself, so the layout and
            // the page always receive a string.
            if (_text == null)
            {
                _text = string.Empty;
            }
            // The page takes the angle negated, and it is reset to 0 on both exits below so later
            // controls are not rotated.
            page.TextAngle = -_angle;

            page.ForeColor = ForeColor;
            page.Font = Font;

            TextLayout textProcess = new TextLayout();
            textProcess.text = _text;
            textProcess.SetFormat(0, textProcess.text.Length, Font, ForeColor);

            textProcess.alignment = Alignment;
            textProcess.verticalAlignment = VerticalAlignment;
            textProcess.multiline = MultiLine;
            textProcess.angle = Angle / 10;
            textProcess.wordWrap = WordWrap;
            textProcess.rightToLeft = _rightToLeft;
            textProcess.charSpacing = _characterSpacing / 72f;
            textProcess.lineSpace = _lineSpacing / 72f;

            RectangleF rect = new RectangleF(
                pageOffset.X + location.X,
                pageOffset.Y + location.Y,
                size.Width,
                size.Height);
            // InchesPerPoint is 1/72. It turns the border offsets from points into inches, so the
            // text area shrinks inside the border on each side.
            rect.Inflate(-InchesPerPoint * horizontalBorderOffset, -InchesPerPoint * verticalBorderOffset);

            // At 90 or 270 degrees the text runs along the control's height, so the height is the
            // wrap width.
            if (Angle == 90 * 10 || Angle == 270 * 10)
            {
                textProcess.WrapText(cache, rect.Height);
            }
            else
            {
                textProcess.WrapText(cache, rect.Width);
            }
            // When layout yields no lines there is nothing to draw; the background is already
            // filled, so only the angle is reset.
            string[] lines = textProcess.GetLines();
            if (lines == null)
            {
                page.TextAngle = 0;
                return;
            }
            // The copy keeps the unjustified lines, since lines may be replaced by the justified
            // form below and DrawTextFallback receives both.
            string[] lines2 = (string[])lines.Clone();

            if (lines.Length == 1 && Alignment == TextAlignment.Justify)
            {
                // last line always needs come with left alignment.
                page.TextAlignment = TextAlignment.Left;
            }
            else
            {
                page.TextAlignment = Alignment;
            }
            if (page.TextAlignment == TextAlignment.Justify)
            {
                // Only this branch swaps in the justified lines; lines2 still carries the plain
                // ones.
                lines = textProcess.GetLinesForJustify(0);
            }

            page.VerticalTextAlignment = VerticalAlignment;
            page.RightToLeft = _rightToLeft;
            page.WordWrap = WordWrap;
            // The page's current spacing is saved so it can be restored after drawing; the page is
            // changed only when the values differ.
            float oldCharSpace = page.CharacterSpacing;
            float oldLineSpace = page.LineSpacing;

            // Points to inches, as in Draw.
            float charSpace = CharacterSpacing / 72f;
            float lineSpace = LineSpacing / 72f;

            if (oldCharSpace != charSpace)
            {
                page.CharacterSpacing = charSpace;
            }
            if (oldLineSpace != lineSpace)
            {
                page.LineSpacing = lineSpace;
            }

            // An empty hyperlink is treated like none and uses the overload without a link.
            if (_hyperLink != null && _hyperLink.Length > 0)
            {
                page.DrawTextFallback(lines, rect.Left, rect.Top, rect.Width, rect.Height, _hyperLink, lines2);
            }
            else
            {
                page.DrawTextFallback(lines, rect.Left, rect.Top, rect.Width, rect.Height, lines2);
            }

            // Restores the saved spacing so the next control starts from the page's earlier
            // values; TextAngle is reset too, while colors, font and alignment stay as set here.
            if (oldCharSpace != page.CharacterSpacing)
            {
                page.CharacterSpacing = oldCharSpace;
            }
            if (oldLineSpace != page.LineSpacing)
            {
                page.LineSpacing = oldLineSpace;
            }
            page.TextAngle = 0;
        }

        /// <summary>
        /// Tells whether a page break at pos, in inches from the label's top, falls on a line
        /// boundary so that no line is split.
        /// </summary>
        bool IDesignableControl.CanCut(float pos)
        {
            // A position past the label's height is always a valid cut.
            if (pos > Height)
            {
                return true;
            }
            float lineHt = GetLineHeight(this.Font);

            // The integer cast floors to whole lines, and InchesPerPoint is 1/72 so the border offset
            // in points becomes inches. Only a position on a line boundary, within 1e-05, counts
            // as a cut. For example, with a line height of 0.2 and no border, 0.4 gives line 2, so
            // the cut is allowed; 0.45 gives 0.4, so it is not.
            int line = (int)((pos - InchesPerPoint * verticalBorderOffset) / (lineHt));
            float availPos;
            if (line == 0)
            {
                availPos = 0;
            }
            else
            {
                availPos = line * lineHt + InchesPerPoint * verticalBorderOffset;
            }

            float diff = Math.Abs(availPos - pos);
            // The tolerance absorbs float rounding in the division and multiplication above.
            if (diff < 1e-05)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves pos up to the nearest line boundary at or above it with the same arithmetic as
        /// CanCut, and always reports success. With a line height of 0.2 and no border, 0.45
        /// becomes 0.4 and 0.15 becomes 0, the top of the label.
        /// </summary>
        bool IDesignableControl.CalcCut(ref float pos)
        {
            float lineHt = GetLineHeight(this.Font);

            int line = (int)((pos - InchesPerPoint * verticalBorderOffset) / (lineHt));
            if (line == 0)
            {
                pos = 0;
            }
            else
            {
                pos = line * lineHt + InchesPerPoint * verticalBorderOffset;
            }
            return true;
        }
		#endregion
		#region Class Specific Properties
		/// <summary>
		/// Gets or sets the spacing between characters.
		/// </summary>
		/// <value>
		/// Number of additional points between each character.
		/// </value>
		[
		DefaultValue(0.0f),
		Category("Appearance")
		]
		public float CharacterSpacing
		{
			get { return _characterSpacing; }
			set
			{
				// The upper limit is the control width in points (inches times 72); a 1-inch label
				// accepts 0 to 72.
				float sectionWidth = Bounds.Width * 72;;
				// In-range values are stored, too large non-negative values are parked in
				// _characterSpacingOld for EndInit, and negative values are dropped.
				if (value >= 0 && value <= sectionWidth)
					_characterSpacing = value;
				else if (value >= 0)
					_characterSpacingOld = value;
			}
		}

		/// <summary>
		/// Gets or sets the additional spacing between lines.
		/// </summary>
		/// <value>
		/// Number of additional points between lines. Negative values and values
		/// larger than the control's height are ignored.</value>
		[
		DefaultValue(0.0f),
		Category("Appearance"),
		]
		public float LineSpacing
		{
			get { return _lineSpacing; }
			set
			{
				// The limit is the control height in points; a 0.2-inch label accepts 0 to 14.4,
				// and any other value leaves the setting unchanged.
				float sectionHeight = Bounds.Height * 72;

				if (value >= 0 && value <= sectionHeight)
					_lineSpacing = value;
			}
		}
		#endregion
		#region Properties Hiding
		/// <summary>This property cannot be data bound.</summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false),
		Category("Data")
		]
		public object Value
		{
			get { return _value; }
			set
			{
				// Text is rebuilt from the value with ToString, and a null value clears Text.
				_value = value;
				if (value == null)
				{
					Text = null;
				}
				else
					Text = value.ToString();
			}
		}

        void IDesignableControl.SetDefaultBoundValue(object val)
        {
            _value = val;
            // DBNull counts as no value, so both Text and _value end up null.
            if (val == null || val is DBNull)
            {
                Text = null;
                _value = null;
            }
            else
            {
                Text = val.ToString();
            }
        }
        // for internal reduce the size of persistent version
        void IDesignableControl.QuickSave(BinaryWriter binWriter)
        {
            // Base-class data comes first and QuickLoad reads it first; then a flag word says
            // which optional values follow, in a fixed order QuickLoad must match: text, angle,
            // class name, inline style, hyperlink, character spacing, line spacing.
            WriteBinary(binWriter);
            uint flags = 0;
            if (!string.IsNullOrEmpty(_text))
                flags |= (uint)LabelFlags.HasText;
            if (_angle != 0)
                flags |= (uint)LabelFlags.HasAngle;
            if (!string.IsNullOrEmpty(_hyperLink))
                flags |= (uint)LabelFlags.HasHyperLink;
            string styleStr = _sheetRule.ClassName2;
            string inlineStyle = _sheetRule.CssText;
            // "Normal" counts as the default class and is not stored; QuickLoad restores it when
            // the flag is absent.
            if (styleStr != null && styleStr != "Normal" && styleStr.Length != 0)
            {
                flags |= (uint)LabelFlags.HasClassName;
            }
            if (inlineStyle.Length != 0)
            {
                flags |= (uint)LabelFlags.HasStyle;
            }
            // Zero spacing is the default and takes no room in the stream.
            if (CharacterSpacing != 0)
            {
                flags |= (uint)LabelFlags.HasCharacterSpacing;
            }
            if (LineSpacing != 0)
            {
                flags |= (uint)LabelFlags.HasLineSpacing;
            }
            binWriter.Write(flags);
            if ((flags & (uint)LabelFlags.HasText) != 0)
                binWriter.Write(_text);
            if ((flags & (uint)LabelFlags.HasAngle) != 0)
                binWriter.Write(_angle);
            if ((flags & (uint)LabelFlags.HasClassName) != 0)
            {
                binWriter.Write(styleStr);
            }
            if ((flags & (uint)LabelFlags.HasStyle) != 0)
            {
                binWriter.Write(inlineStyle);
            }
            if ((flags & (uint)LabelFlags.HasHyperLink) != 0)
                binWriter.Write(_hyperLink);
            if ((flags & (uint)LabelFlags.HasCharacterSpacing) != 0)
            {
                binWriter.Write(_characterSpacing);
            }
            if ((flags & (uint)LabelFlags.HasLineSpacing) != 0)
            {
                binWriter.Write(_lineSpacing);
            }
        }

        // for internal use to reduce the size of persistent version
        void IDesignableControl.QuickLoad(BinaryReader binReader)
        {
            ReadBinary(binReader);
            uint hasTextOnly = binReader.ReadUInt32();
            // A word of exactly HasText is the common plain-label case: only the text follows, and
            // every other value is reset to its default before returning.
            if (hasTextOnly == (uint)LabelFlags.HasText)
            {

                _text = binReader.ReadString();
                _angle = 0;
                string styleStr = _sheetRule.ClassName2;
                // ClassName is set only when it differs, skipping the setter's work.
                if (styleStr != "Normal")
                {
                    ClassName = "Normal";
                }
                this.Style = "";
                _hyperLink = null;
                _characterSpacing = 0;
                _lineSpacing = 0;
                return;
            }

            // Each absent flag resets its value to the default, so nothing carries over from the
            // label's earlier state.
            if ((hasTextOnly & (uint)LabelFlags.HasText) != 0)
            {
                _text = binReader.ReadString();
            }
            else
            {
                _text = null;
            }

            if ((hasTextOnly & (uint)LabelFlags.HasAngle) != 0)
            {
                _angle = binReader.ReadInt32();
            }
            else
            {
                _angle = 0;
            }
            if ((hasTextOnly & (uint)LabelFlags.HasClassName) != 0)
            {
                ClassName = binReader.ReadString();
            }
            else
            {
                ClassName = "Normal";
            }
            if ((hasTextOnly & (uint)LabelFlags.HasStyle) != 0)
            {
                string str = binReader.ReadString();
                // The rule's CSS text is replaced only when it differs.
                if (_sheetRule.CssText != str)
                {
                    _sheetRule.CssText = str;
                }
            }
            else
            {
                this.Style = "";
            }
            if ((hasTextOnly & (uint)LabelFlags.HasHyperLink) != 0)
            {
                _hyperLink = binReader.ReadString();
            }
            else
            {
                _hyperLink = null;
            }
            if ((hasTextOnly & (uint)LabelFlags.HasCharacterSpacing) != 0)
            {
                _characterSpacing = binReader.ReadSingle();
            }
            else
            {
                _characterSpacing = 0;
            }
            if ((hasTextOnly & (uint)LabelFlags.HasLineSpacing) != 0)
            {
                _lineSpacing = binReader.ReadSingle();
            }
            else
            {
                _lineSpacing = 0;
            }
        }
		#endregion
		#region Properties Overriding
		/// <summary>
		/// Gets or sets the text of this report item.<br/>
		/// If this property is set to null, the report item become empty.
		/// </summary>
		/// <value>
		/// A string to be displayed on the report item.
		/// </value>
		[
		Category("Data"),
		Localizable(true)
		]
		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

		/// <summary>
		/// Gets or sets the hyperlink of this report item.
		/// </summary>
		/// <value>
		/// A string is the URL address to the hyperlink;<br/>
		/// It should be empty or null when there is no hyperlink in a report item.
		/// </value>
		[
		Category("Data"),
		Localizable(true),
		]
		public string HyperLink
		{
			get { return _hyperLink; }
			set { _hyperLink = value; }
		}

		/// <summary>
		/// Get or sets the MultiLine property.
		/// </summary>
		[
		Category("Behavior"),
		DefaultValue(true)
		]
		public bool MultiLine
		{
			get { return _multiLine; }
			set { _multiLine = value; }
		}

		/// <summary>
		/// Gets or sets the angle of rotation for the control.
		/// </summary>
		[
		Category("Behavior"),
		DefaultValue(0)
		]
		public int Angle
		{
			get { return _angle; }
			set { _angle = value; }
		}

		/// <summary>
		/// Indicates the class name of the report item that can be referenced in a style sheet.
		/// </summary>
		[
		Category("Data"),
		Localizable(true),
		DefaultValue("Normal"),
 		TypeConverter("DataDynamics.ActiveReports.Design.ReportClassNameConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")
		]
		public string ClassName
		{
			get { return _className; }
			set {
				// Assigning the current value does nothing.
				if(_className == value) return;
				_className = value;
				ISite site= null; IComponent component= this as IComponent;
				if(component != null) site= component.Site;
			    if (_sheetRule != null)
			    {
				    if( _initialized || site != null || ( !_initialized && site == null))
				    {
					    // The rule is updated, and once initialized the field is reread from the
					    // rule, so it holds what the rule stored rather than necessarily the given
					    // string.
					    _sheetRule.ClassName2 = value;
					    if(_initialized)_className = _sheetRule.ClassName2;
				    }
			    }
			}
		}

        /// <summary>
        /// Indicates the inline style for the report item.
        /// </summary>
        [
        Category("Appearance"),
        Localizable(true)
        ]
        public string Style
        {
            get
            {
                // Reads and writes the rule's inline CSS text; with no rule the getter returns an
                // empty string and the setter does nothing.
                if (_sheetRule != null)
                {
                    return _sheetRule.CssText;
                }
                return string.Empty;
            }
            set
            {
                if (_sheetRule != null)
                {
                    _sheetRule.CssText = value;
                }
            }
        }

		[
		Category("Appearance"),
		DefaultValue(typeof(Color),"Black"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		]
		public Color ForeColor
		{
			get { return _sheetRule != null ? _sheetRule.ForeColor2 : Color.Black; }
			set {
                if (_sheetRule == null) return;
				_sheetRule.ForeColor2= value;
			}
		}

		[
 		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("Appearance"),
		DefaultValue(typeof(Color),"Transparent")
		]
		public Color BackColor
		{
            get { return _sheetRule != null ? _sheetRule.BackColor2 : Color.Transparent; }
            set {
                if (_sheetRule == null) return;
                _sheetRule.BackColor2 = value;
			}
		}

		[
 		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("Appearance"),
		]
		public System.Drawing.Font Font
		{
            get { return _sheetRule != null ? _sheetRule.DisplayFont : null; }
            set {
                if (_sheetRule == null) return;
                _sheetRule.DisplayFont = value;
			}
		}

		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("Behavior"),
		DefaultValue(true)
		]
		public bool WordWrap
		{
			// Only NoWrap means no wrapping; every other white-space value reads as true.
			get { return _sheetRule != null ? (_sheetRule.WhiteSpace2 == ddWhiteSpaceTypes.NoWrap ? false : true) : true; }
			set {
                if (_sheetRule != null)
                {
                    // Setting true stores Inherit and false stores NoWrap, so reading back gives
                    // the value that was written.
                    if (value)
                    {
                        _sheetRule.WhiteSpace2 = ddWhiteSpaceTypes.Inherit;
                    }
                    else
                    {
                        _sheetRule.WhiteSpace2 = ddWhiteSpaceTypes.NoWrap;
                    }
                }
            }
		}

		[DefaultValue(VerticalTextAlignment.Top),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("Appearance")]
		public VerticalTextAlignment VerticalAlignment
		{
			// Converts between the CSS vertical-align value and the report enum with the helper
			// methods, giving Top when there is no rule.
			get { return _sheetRule != null ? ToVerticalTextAlignment(_sheetRule.VerticalAlign2) : VerticalTextAlignment.Top; }
			set {
                if (_sheetRule == null) return;
                _sheetRule.VerticalAlign2 = ToCssVerticalAlign(value);
			}
		}

		[
		Category("Appearance"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(TextAlignment.Left),
        ]
		public TextAlignment Alignment
        {
            // Likewise for horizontal alignment, with Left when there is no rule.
            get { return _sheetRule != null ? ToTextAlignment(_sheetRule.TextAlign2) : TextAlignment.Left; }
            set {
                if (_sheetRule == null) return;
                _sheetRule.TextAlign2 = ToCssTextAlign(value);
			}
		}

		/// <summary>
		/// Indicates the direction of text that will render from right to left or left to right. 
		/// This information is passed to Asian/Arabic/Hebrew version of windows for rendering.
		/// </summary>
		[
		Category("Behavior"),
		DefaultValue(false)
		]
		public bool RightToLeft
		{
			get { return _rightToLeft; }
			set { _rightToLeft = value; }
		}
		#endregion
        void IDesignableControl.SetStyleSheet(StyleSheet sheet)
        {
            // Attaches the given sheet to the rule that backs the appearance properties.
            _sheetRule.AttachStyleSheet(sheet);
        }
        #region IPersistControl Interface
        bool IPersistControl.WriteXml(XmlElement controlNode)
		{
			// After the shared attributes, position and size, only values that differ from the
			// defaults are written; ReadXml supplies the defaults for anything missing.
			XmlAttributeWriter.AddAttribAstStr(controlNode,"Type","AR.Label");
			WriteXmlAttributes(controlNode);
			XmlAttributeWriter.AddAttribAstPointFSD(controlNode, location, size);

			if (_text != null)
			{
				XmlAttributeWriter.AddAttribAstStr(controlNode,"Caption",_text);
			}
            if (_hyperLink != null)
            {
                XmlAttributeWriter.AddAttribAstStr(controlNode, "HyperLink", _hyperLink);
            }
            if (_sheetRule.ClassName2 != "Normal")
            {
                XmlAttributeWriter.AddAttribAstStr(controlNode, "ClassName", _sheetRule.ClassName2);
            }
            string inlineStyle = _sheetRule.CssText;
            if (inlineStyle != null && inlineStyle.Length != 0)
            {
                XmlAttributeWriter.AddAttribAstStr(controlNode, "Style", inlineStyle);
            }
			// Multiline defaults to true, so only false is written.
			if (!_multiLine)
			{
				XmlAttributeWriter.AddAttribAstBool(controlNode,"Multiline",_multiLine);
			}

			if (_angle != 0)
			{
				XmlAttributeWriter.AddAttribAstInt(controlNode,"Angle",_angle);
			}
			if (_rightToLeft)
			{
				XmlAttributeWriter.AddAttribAstBool(controlNode,"RightToLeft",_rightToLeft);
			}
			if (_characterSpacing != 0)
			{
				XmlAttributeWriter.AddAttribAstFloat(controlNode,"CharacterSpacing",_characterSpacing);
			}
			if(_lineSpacing != 0)
			{
				XmlAttributeWriter.AddAttribAstFloat(controlNode,"LineSpacing",_lineSpacing);
			}
			return true;
		}

		bool IPersistControl.ReadXml(XmlNode controlNode)
		{
			// When the label is sited in a designer, the component change service is told before
			// and after loading, so the designer sees the load as one change.
			System.ComponentModel.Design.IComponentChangeService service = null;

			if (((IComponent)this).Site != null)
			{
				service = ((IServiceProvider)((IComponent)this).Site).GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
			}
			if (service != null)
			{
				service.OnComponentChanging(this, null);
			}


			if (!ReadXmlAttributes(controlNode))
			{
				// The changed notification is also sent on failure, pairing the earlier changing
				// notification.
				if (service != null)	// signal that the ondocument load changed the component 
				{
					service.OnComponentChanged(this,null,null,null);
				}
				return false;
			}

			// Each value is reset before its attribute is read, so an absent attribute yields the
			// default rather than the previous value.
			Text = null;

			XmlAttributeReader.GetNodeAttrStr(controlNode,"Caption", ref _text);

            _hyperLink = null;

            XmlAttributeReader.GetNodeAttrStr(controlNode, "HyperLink", ref _hyperLink);

            string className = null, style = null;
            XmlAttributeReader.GetNodeAttrStr(controlNode, "ClassName", ref className);
            XmlAttributeReader.GetNodeAttrStr(controlNode, "Style", ref style);

            // A missing ClassName passes null to the rule; the field then takes whatever the rule
            // resolved.
            _sheetRule.ClassName2 = className;
            this._className = _sheetRule.ClassName2;
            int colorMode = 0;
            BackColor = Color.Transparent;
            // BackStyle 1 means opaque: white unless a BackColor integer is also present. Any
            // other or missing BackStyle leaves the background transparent.
            if (XmlAttributeReader.GetNodeAttrInt(controlNode, "BackStyle", ref colorMode))
            {
                if (colorMode == 1) //VB Opaque
                {
                    BackColor = Color.White;
                    if (XmlAttributeReader.GetNodeAttrInt(controlNode, "BackColor", ref colorMode))
                    {
                        BackColor = XmlAttributeWriter.IntToColor(colorMode);
                    }
                }
            }

            this._multiLine = true;
            XmlAttributeReader.GetNodeAttrBool(controlNode, "Multiline", ref _multiLine);

            this._angle = 0;
            XmlAttributeReader.GetNodeAttrInt(controlNode, "Angle", ref _angle);

            this._rightToLeft = false;
            XmlAttributeReader.GetNodeAttrBool(controlNode, "RightToLeft", ref _rightToLeft);

            // The inline style is applied after the class name and back color; an absent style
            // leaves the rule's CSS text unchanged.
            if (style != null)
            {
                _sheetRule.CssText = style;
            }

            // These two are not reset before reading, so an absent attribute keeps the current
            // spacing; they are written to the fields directly, without the property range checks.
            XmlAttributeReader.GetNodeAttrFloat(controlNode, "CharacterSpacing", ref _characterSpacing);
            XmlAttributeReader.GetNodeAttrFloat(controlNode, "LineSpacing", ref _lineSpacing);

			if (service != null)	// signal that the ondocument load changed the component 
			{
				service.OnComponentChanged(this,null,null,null);
			}

			return true;
		}
		#endregion
		#region ISupportInitialize
		public void BeginInit()
		{
			// While false, ClassName stores the raw value without reading it back from the rule.
			_initialized = false;
		}

		public void EndInit()
		{

            // The class name collected during initialization is pushed to the rule, even when
            // EndInit runs without BeginInit.
            _sheetRule.ClassName2 = _className;
			if(!_initialized)
			{
				_initialized = true;

				// FromArgb with three components gives opaque black; a ForeColor equal to it is
				// cleared to Color.Empty.
				Color c = System.Drawing.Color.FromArgb(0, 0, 0);

				// to reserve the disigner's friend, we hide black for the designer.
				if(ForeColor == c)
				{
					ForeColor = Color.Empty;
				}

				// A character spacing deferred for being wider than the control is retried through
				// the setter; if it is still too large, the setter parks it again and the next
				// line clears it, so it is dropped.
				if (_characterSpacingOld != -1)
				{
					CharacterSpacing = _characterSpacingOld;
					_characterSpacingOld = -1;
				}

			}
		}
		#endregion

		#region Internal Helper

		/// <summary>
		/// Returns the line height in inches: the family's line spacing divided by its em height,
		/// times the font size in inches, plus the extra line spacing in points converted to
		/// inches. For example, a ratio of 1.15 at 12 points gives 0.19167 inch, and 6 extra points
		/// add 0.08333, about 0.275.
		/// </summary>
		private float GetLineHeight(Font f)
		{
			Font font = f;
			FontFamily fontFamily = font.FontFamily;
			int lineSpacing = fontFamily.GetLineSpacing(font.Style);
			float emSize = font.SizeInPoints;
			float lineHt = lineSpacing
				/ (float)fontFamily.GetEmHeight(font.Style)
				* (emSize / 72f)
				+ _lineSpacing / 72;

			return lineHt;
		}
		#endregion
	}
}
