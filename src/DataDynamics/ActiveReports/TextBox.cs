/*
 * Implements a report text control that keeps its own text, data-binding, summary and layout
 * settings in fields, and keeps its font, colors, alignment and wrapping in a CSS-style object.
 * Setting Value formats a bound value through OutputFormat and the chosen culture into Text.
 * FlexSize, Draw, CalcCut, CanCut and Render all wrap Text with a TextLayout inside the control
 * rectangle, inset by the border offsets. Binary QuickSave/QuickLoad and XML WriteXml/ReadXml
 * persist only non-default values, and the reading side restores a default for each value that is
 * absent. BeginInit/EndInit bracket loading, and EndInit applies the class name and any character
 * spacing that had to wait for it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.Design;
using DataDynamics.ActiveReports.InternalC;

using Region = System.Drawing.Region;
using MivoVia;
using ValueFormatting;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Represents a control which displays some text.
	/// </summary>
	[DefaultProperty("Text"), ToolboxItem(true), DefaultSize(1f, 0.2f)]
	public sealed class TextBox : ARControl, IPersistControl, ISupportInitialize, IDesignableControl
	{
		/// <summary>
		/// Initializes a new text box, one inch wide and 0.2 inch high.
		/// </summary>
		public TextBox()
		{
			// Every appearance property below reads and writes through _dynText and returns a
			// fallback when it is null, so the style object is created before anything else
			// touches the control.
			_dynText = new CssRuleStyle();
			Size = new SizeF(1f, 0.2f);
		}

		/// <summary>
		/// Bit flags for the first word of the QuickSave record, one bit for each optional value.
		/// Each set bit means that value follows in the stream, in the fixed order QuickSave writes
		/// them.
		/// </summary>
		private enum StoredFlags : uint
		{
			HasText=0x00000001,
			HasStyle=0x00000002,
			HasCountNullValues=0x00000004,
			HasClassName=0x00000010,
			HasDistinctField=0x00000020,
			HasHyperLink=0x00000040,
			NotMultiLine=0x00000080,
			HasOutputFormat=0x00000100,
			HasSummaryFunc=0x00000200,
			HasSummaryGroup=0x00000400,
			HasSummaryRunning=0x00000800,
			HasSummaryType=0x00001000,
			HasValue=0x00002000,
			HasCharacterSpacing=0x00004000,
			HasLineSpacing=0x00008000
		}

		/// <summary>
		/// True outside a BeginInit/EndInit pair. ClassName and EndInit check it to decide whether
		/// the class name is read back from the style and whether deferred values are applied.
		/// </summary>
		private bool _fInited = true;
		private string _className;
		private float _characterSpacing;
		/// <summary>
		/// -1 means no pending value. Any other value is a character spacing that was too wide for
		/// the bounds when it was set and is applied again in EndInit.
		/// </summary>
		private float _characterSpacingOnLoad = -1;
		private float _lineSpacing;
		private string _strText;
		private string _strHyperLink;
		private bool _nullsAsZeros;
        private string _strFormat;
        private bool _bMultiLine = true;
		private bool _bRtl = false;
        private bool _bCanGrow = true;
		private bool _bCanShrink = false;
        private SummaryType _sumType = SummaryType.None;
        private SummaryFunc _sumFunc = SummaryFunc.Sum;
        private SummaryRunning _sumRunning = SummaryRunning.None;
		private string _sumGroup = null;
		private string _distinctField = null;
		/// <summary>
		/// Cached layout used only by FlexSize. Draw and Render build a fresh TextLayout on each
		/// call.
		/// </summary>
		private TextLayout _textLayout;
		/// <summary>
		/// CSS-style holder behind Style, Font, ForeColor, BackColor, WordWrap, the alignments and
		/// ClassName.
		/// </summary>
		private CssRuleStyle _dynText;
		private object _boundValue;
        private string _strCurrCulture = null;
        /// <summary>
        /// Culture passed to Formatter when Value is formatted. CultureString replaces it.
        /// </summary>
        internal System.Globalization.CultureInfo	culture = System.Globalization.CultureInfo.CurrentCulture;

		[
		DefaultValue((float)0),
		Category("Appearance")
        ]
		public float CharacterSpacing
		{
			get{ return _characterSpacing;}
			// The spacing is in points and may not exceed the control width in points. For
			// example, a 1-inch-wide box accepts 0 to 72. A larger non-negative value is parked in
			// _characterSpacingOnLoad for EndInit, and a negative value is dropped.
			set
			{
				float max=this.Bounds.Width*72f;
				if( value>=0 && value <=max)
				{
					_characterSpacing = (float)value;
				}
				else if(value>=0)
				{
					_characterSpacingOnLoad=value;
				}
			}
		}
		[
		DefaultValue((float)0),
		Category("Appearance")
        ]
		public float LineSpacing
		{
			get{ return _lineSpacing;}
			// Line spacing is in points and is capped by the control height in points. For
			// example, a 0.2-inch box accepts up to 14.4. Values outside 0 to that cap are
			// ignored, with nothing deferred.
			set
			{
				float max = Bounds.Height * 72f;
				if( value>=0 && value <= max)
				{
					_lineSpacing = (float)value;
				}
			}
		}
        [DefaultValue(""), Category("Data"), Localizable(true)]
        public string Text
        {
            get { return _strText; }
            set { _strText = value; }
        }
        [Category("Data"), Localizable(true), DefaultValue("")]
        public string HyperLink
        {
            get { return _strHyperLink; }
            set { _strHyperLink = value; }
        }
		[
		DefaultValue(false),
		Category("Data")
        ]
		public bool CountNullValues
        {
			// Persisted as the HasCountNullValues bit in the binary form and as the
			// CountNullValues attribute in XML.
			get{ return _nullsAsZeros;}
			set{ _nullsAsZeros = value;}
		}

		[
		DefaultValue((string)null),
		Category("Appearance"),
		Editor("DataDynamics.ActiveReports.Design.OutputFormatTypeEditor, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.Drawing.Design.UITypeEditor)),
		Localizable(true)
		]
		public string OutputFormat
        {
            get { return _strFormat; }
            set { _strFormat = value; }
        }

		[Category("Behavior"), DefaultValue(true)]
        public bool MultiLine
        {
			get { return _bMultiLine; }
			set { _bMultiLine = value; }
        }

		[DefaultValue(false), Category("Behavior")]
		public bool RightToLeft
		{
			get{return _bRtl;}
			set{_bRtl = value;}
		}
		[Category("Behavior"), DefaultValue(true)]
        public bool CanGrow
        {
            get { return _bCanGrow; }
            set { _bCanGrow = value; }
        }

		[Category("Behavior"), DefaultValue(false)]
        public bool CanShrink
		{
			get{ return _bCanShrink;}
			set{ _bCanShrink = value;}
		}

		[DefaultValue(SummaryType.None), Category("Summary")]
        public SummaryType SummaryType
        {
			get { return _sumType; }
			set { _sumType = value; }
		}
				
		[DefaultValue(SummaryFunc.Sum), Category("Summary")]
		public SummaryFunc SummaryFunc
		{
			get { return _sumFunc; }
			set { _sumFunc = value; }
		}

		[DefaultValue(SummaryRunning.None), Category("Summary")]
		public SummaryRunning SummaryRunning
		{
			get { return _sumRunning; }
			set { _sumRunning = value; }
		}

		[
		DefaultValue((string)null), 
		Category("Summary"),
		Localizable(true),
		TypeConverter("DataDynamics.ActiveReports.Design.SummaryGroupConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")
		]
		public string SummaryGroup
        {
			get { return _sumGroup; }
			set { _sumGroup = value; }
		}

		[
		DefaultValue((string)null), 
		Category("Summary"),
		Localizable(true),
		TypeConverter("DataDynamics.ActiveReports.Design.ReportFieldNameConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")
		]
		public string DistinctField
		{
			get{return _distinctField;}
			set{_distinctField=value;}
		}

		[Localizable(true), Category("Appearance")]
		public string Style
		{
			get
			{				
				if(_dynText!=null)
				{
					return _dynText.CssText;
				}
				return string.Empty;
			}
			// Writes to the style only when the CSS text differs, so an unchanged value does not
			// pass through the style's parser again.
			set
			{
				if(_dynText!=null)
				{
					if( _dynText.CssText!=value )
					{
						_dynText.CssText=value;
					}
				}
			}
		}

		[
		Category("Appearance"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(typeof(Color),"Black")
		]
		public Color ForeColor
		{
			// Forwards to the style's ForeColor2. Without a style, reads return black and writes
			// are dropped.
			get{ return _dynText!=null?_dynText.ForeColor2:Color.Black;}
			set
			{
				if(_dynText==null)
				{
					return;
				}
				_dynText.ForeColor2=value;
			}
		}
		[
		Category("Appearance"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(typeof(Color),"Transparent")
		]
		public Color BackColor
		{
			get{ return _dynText!=null?_dynText.BackColor2:Color.Transparent;}
			set
			{
				if(_dynText==null)
				{
					return;
				}
				_dynText.BackColor2=value;
			}
		}
		[
		Category("Appearance"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Font Font
		{
			get{
				if (Name == "txtPF")
				{
					Console.WriteLine("");
				}

				if(_dynText==null)
				{
					return null;
				}
				return _dynText.DisplayFont;
			}
			set
			{
				if (Name == "txtPF")
				{
					Console.WriteLine("");
				}
				if(_dynText==null)
				{
					return;
				}
				_dynText.DisplayFont = value;
			}
		}

		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("Behavior"),
		DefaultValue(true)
		]
		public bool WordWrap
		{
			// The two-way mapping: true sets white-space to Inherit and false sets NoWrap. On
			// reading, anything but NoWrap counts as wrapping.
			get{return _dynText!=null?(_dynText.WhiteSpace2!=ddWhiteSpaceTypes.NoWrap):true;}
			set
			{
				if(_dynText!=null)
				{
					if(value)
					{
						_dynText.WhiteSpace2=ddWhiteSpaceTypes.Inherit;
					}
					else
					{
						_dynText.WhiteSpace2=ddWhiteSpaceTypes.NoWrap;
					}
				}
			}
		}

		[
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("Appearance"),
		DefaultValue(VerticalTextAlignment.Top)
		]
		public VerticalTextAlignment VerticalAlignment
		{
			// Converts between the CSS vertical-align value and VerticalTextAlignment through
			// ARControl helpers, falling back to Top when there is no style.
			get{ return _dynText!=null? ARControl.ToVerticalTextAlignment(_dynText.VerticalAlign2):VerticalTextAlignment.Top;}
			set
			{
				if(_dynText==null)
				{
					return;
				}
				_dynText.VerticalAlign2= ARControl.ToCssVerticalAlign(value);
			}
		}

		[
		Category("Appearance"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(TextAlignment.General)
		]
		public TextAlignment Alignment
		{
			get
			{
				return _dynText!=null? ARControl.ToTextAlignment(_dynText.TextAlign2):TextAlignment.General;
			}
			set
			{
				if(_dynText==null)
				{
					return;
				}
				_dynText.TextAlign2= ARControl.ToCssTextAlign(value);
			}
		}
		bool IDesignableControl.SupportsFlexSize()
		{
			return true;
		}
		/// <summary>
		/// Measures the text at the given width and adjusts size.Height, returning true only when
		/// the height was changed. If neither CanGrow nor CanShrink is set, the size is left as it
		/// is.
		/// </summary>
		bool IDesignableControl.FlexSize(GraphicsCache cache, ref SizeF size)
		{
			if(!_bCanGrow && !_bCanShrink)
			{
				return false;
			}

			SizeF sz = SizeF.Empty;
			

			// Empty or null text measures as zero height. With CanShrink this lets the control
			// collapse to 0.
			if(Text==null || Text.Length==0)
			{
				sz=new SizeF(0,0);
			}
			else 
			{
				if(this._textLayout==null)
				{
					this._textLayout=new TextLayout();
				}
				// Spacing is stored in points and TextLayout takes inches, hence the division by
				// 72. For example, 6 pt of line spacing becomes 0.0833 in.
				_textLayout.Internal=false;
				_textLayout.TextAttribute = this.Text;
				_textLayout.ApplyFont(0, _textLayout.TextAttribute.Length, this.Font, this.ForeColor);
				_textLayout.MultiLineAttribute = _bMultiLine;
				_textLayout.CharacterSpacingAttribute = this.CharacterSpacing / 72f;
				_textLayout.LineSpacingAttribute = this.LineSpacing / 72f;
				// InchesPerPoint is 1/72, which turns the border offset from points into inches. The
				// offset is subtracted on both sides before measuring and added back to the
				// result. For example, an offset of 3 takes 6/72 = 0.0833 in off the width.
				sz = _textLayout.GetOptimizeSize( cache , size.Width - InchesPerPoint * this.horizontalBorderOffset * 2f );
				sz.Width += InchesPerPoint * this.horizontalBorderOffset * 2f;
				sz.Height += InchesPerPoint * this.verticalBorderOffset * 2f;
			}

			// Growth case. For example, a given height of 0.2 with a measured height of 0.35 sets
			// size.Height to 0.35 and returns true.
			if( sz.Height > size.Height && _bCanGrow )			
			{				
				size.Height = sz.Height;
				return true;			
			}			
			// Shrink compares against the control's own stored height (this.size), not the ref
			// parameter. A measured height of 0 collapses the control completely.
			if( sz.Height <= this.size.Height && _bCanShrink )			
			{				
				if( sz.Height == 0 )					
					size.Height= 0;				
				else					
					size.Height = sz.Height;				
				return true;			
			}			
			return false;
		}

		[
		Category("Data"),
		Localizable(true),
		DefaultValue("Normal"),
		TypeConverter("DataDynamics.ActiveReports.Design.ReportClassNameConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")
		]
		public string ClassName
		{
			get
			{
				return _className;
			}
			set
			{
				if(_className==value)
				{
					return;
				}
				_className = value;
				ISite site = null;
				IComponent comp = this;
				if(comp != null)
				{
					site = comp.Site;
				}
				// Whenever a style object exists, the new class name is handed to it. During
				// normal use the effective name the style reports is then copied back, so
				// ClassName reflects what the style accepted.
				if(_dynText!=null && (_fInited || site != null || (!_fInited && site == null)))
				{
					_dynText.ClassName2 = value;
					if(_fInited)
					{
						_className = _dynText.ClassName2;
					}
				}
			}
		}

		[		
		Category("Data"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public object Value
        {
            get { return _boundValue; }
            // Stores the bound value and rebuilds Text from it. With no OutputFormat, Text is just
            // ToString(), or null for a null value.
            set
            {
                _boundValue = value;
                if (_boundValue == null)
                {
                    // With a format set, a null value is still sent through Formatter, so the
                    // format decides how a missing value is shown.
                    if (_strFormat == null || _strFormat.Length==0)
                    {
                        Text = null;
                    }
                    else
                    {
                        //formatting null values... if desired
                        this._boundValue = value as System.DBNull;
                        this.Text = Formatter.Format( this._boundValue, _strFormat, this.culture);
                    }
                    return;
                }
                if (_strFormat == null || _strFormat.Length == 0)
                {
                    Text = value.ToString();
                }
                else
                {
                    // Numeric-looking strings are formatted as doubles. For example, "12.5" with
                    // format "0.00" gives "12.50", while "abc" is shown unchanged. Any exception
                    // also falls back to the raw string.
                    if (_boundValue is string)
                    {
                        string strTxt = _boundValue as string;
                        try
                        {
                            double dTest;
                            // The string is parsed with the thread's current culture, but the
                            // result is formatted with this control's culture.
                            if (Double.TryParse(strTxt, NumberStyles.Float, CultureInfo.CurrentCulture, out dTest))
                            {
                                this.Text = Formatter.Format(dTest, this._strFormat, this.culture);
                            }
                            else
                            {
                                this.Text = strTxt;
                            }
                            return;
                        }
                        catch (Exception) 
                        {
                            this.Text = strTxt;
                        }
                    }
                    else
                    {
                        if (value is System.DBNull)
                        {
                            if (_strFormat == null || _strFormat.Length == 0)
                            {
                                Text = null;
                            }
                            else
                            {
                                //formatting null values... if desired
                                this._boundValue = value as System.DBNull;
                                this.Text = Formatter.Format(this._boundValue, _strFormat, this.culture);
                            }
                            return;
                        }
                        // Non-string, non-DBNull values go straight to Formatter with the
                        // control's format and culture.
                        this.Text = Formatter.Format(this._boundValue, _strFormat, this.culture);
                    }
                }
            }
        }

        void IDesignableControl.SetDefaultBoundValue(object val)
        {
            this.Value = val;
        }

        /// <summary>
        /// A value can be stored in binary only if its TypeCode is a primitive, DateTime, String or
        /// DBNull. Null, and any type whose code is Object, are rejected, and QuickSave then omits
        /// the value.
        /// </summary>
        private bool ReadWriteableType(object Value, out TypeCode typeCode)
        {
            typeCode = TypeCode.Empty;
            if (Value == null)
                return false;
            typeCode = Type.GetTypeCode(Value.GetType());
            switch (typeCode)
            { 
                case TypeCode.Empty:
                case TypeCode.Object:
                {
                    return false;
                }
                default:
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Writes the TypeCode as a short, then the value in its BinaryWriter encoding. DBNull
        /// writes only the code, and ReadValueType turns that back into DBNull.Value.
        /// </summary>
        private void WriteValueType(BinaryWriter writer, object val, TypeCode typeCode)
        {
            writer.Write((short)typeCode);
            switch (typeCode)
            {
                case TypeCode.Boolean:
                    writer.Write((bool)val);
                    break;
                case TypeCode.Byte:
                    writer.Write((byte)val);
                    break;
                case TypeCode.Char:
                    writer.Write((char)val);
                    break;
                case TypeCode.DateTime:
                {
                    // A date is stored as seven Int32 fields, year through millisecond. Only these
                    // parts survive the round trip, not ticks below a millisecond or the
                    // DateTimeKind.
                    DateTime time = (DateTime)val;
                    writer.Write(time.Year);
                    writer.Write(time.Month);
                    writer.Write(time.Day);
                    writer.Write(time.Hour);
                    writer.Write(time.Minute);
                    writer.Write(time.Second);
                    writer.Write(time.Millisecond);
                    break;
                }
                case TypeCode.Decimal:
                    writer.Write((decimal)val);
                    break;
                case TypeCode.Double:
                    writer.Write((double)val);
                    break;
                case TypeCode.Int16:
                    writer.Write((short)val);
                    break;
                case TypeCode.Int32:
                    writer.Write((int)val);
                    break;
                case TypeCode.Int64:
                    writer.Write((long)val);
                    break;
                case TypeCode.SByte:
                    writer.Write((sbyte)val);
                    break;
                case TypeCode.Single:
                    writer.Write((float)val);
                    break;
                case TypeCode.String:
                    writer.Write((string)val);
                    break;
                case TypeCode.UInt16:
                    writer.Write((ushort)val);
                    break;
                case TypeCode.UInt32:
                    writer.Write((uint)val);
                    break;
                case TypeCode.UInt64:
                    writer.Write((ulong)val);
                    break;
                case TypeCode.DBNull:
                case TypeCode.Object:
                default:
                   break;
            }
        }

        /// <summary>
        /// Mirror of WriteValueType: reads the short type code and then exactly the payload that
        /// was written for that code, so the two switches must stay in step.
        /// </summary>
        private object ReadValueType(BinaryReader reader)
        {
            TypeCode tCode = (TypeCode)reader.ReadInt16();
            switch (tCode)
            {
                case TypeCode.Boolean:
                {
                    return reader.ReadBoolean();
                }
                case TypeCode.Byte:
                {
                    return reader.ReadByte();
                }
                case TypeCode.Char:
                {
                    return reader.ReadChar();
                }
                case TypeCode.DateTime:
                {
                    int y=reader.ReadInt32();
                    int m = reader.ReadInt32();
                    int d = reader.ReadInt32();
                    int h = reader.ReadInt32();
                    int mi = reader.ReadInt32();
                    int s = reader.ReadInt32();
                    int mill = reader.ReadInt32();
                    return new DateTime(y, m, d, h, mi, s, mill);
                }
                // Nothing follows a DBNull code in the stream.
                case TypeCode.DBNull:
                {
                    return System.DBNull.Value;
                }
                case TypeCode.Decimal:
                {
                    return reader.ReadDecimal();
                }
                case TypeCode.Double:
                {
                    return reader.ReadDouble();
                }
                case TypeCode.Int16:
                {
                    return reader.ReadInt16();
                }
                case TypeCode.Int32:
                {
                    return reader.ReadInt32();
                }
                case TypeCode.Int64:
                {
                    return reader.ReadInt64();
                }
                case TypeCode.SByte:
                {
                    return reader.ReadSByte();
                }
                case TypeCode.Single:
                {
                    return reader.ReadSingle();
                }
                case TypeCode.String:
                {
                    return reader.ReadString();
                }
                case TypeCode.UInt16:
                {
                    return reader.ReadUInt16();
                }
                case TypeCode.UInt32:
                {
                    return reader.ReadUInt32();
                }
                case TypeCode.UInt64:
                {
                    return reader.ReadUInt64();
                }
                // Object and unknown codes consume no payload and yield null.
                case TypeCode.Object:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes the base control data, then a flags word, then only the optional values whose bit
        /// is set. QuickLoad reads them back in the same order, so adding a value means adding a
        /// bit and keeping both sequences aligned.
        /// </summary>
        void IDesignableControl.QuickSave(BinaryWriter binWriter)
		{
			WriteBinary(binWriter);

			uint pidSupp=0;
			if( _nullsAsZeros )
			{
				pidSupp |= (uint) StoredFlags.HasCountNullValues;
			}
			if(_strText!=null && _strText.Length>0)
			{
				pidSupp |= (uint) StoredFlags.HasText;
			}

            System.TypeCode tcVal=TypeCode.Empty;
            if( this._boundValue!=null && ReadWriteableType(this._boundValue,out tcVal) )
            {
            	pidSupp |= (uint) StoredFlags.HasValue;
            }

			// The style text is read directly from _dynText, so this method expects the style
			// object to exist.
			string strStyle = _dynText.CssText;
			if(strStyle.Length>0)
			{
				pidSupp |= (uint) StoredFlags.HasStyle;
			}
			string strClass = ClassName ;
			// The class name "Normal" is treated as the default and is not stored. QuickLoad
			// restores "Normal" when the bit is absent.
			if(strClass!=null && strClass!="Normal" && strClass.Length>0)
			{
				pidSupp |= (uint) StoredFlags.HasClassName;
			}
			
			if(_distinctField!=null && _distinctField.Length>0)
			{
				pidSupp |= (uint)StoredFlags.HasDistinctField;
			}

			if(_strHyperLink!=null && _strHyperLink.Length>0)
			{
				pidSupp |= (uint)StoredFlags.HasHyperLink;
			}
			if(!_bMultiLine)
			{
				pidSupp |= (uint)StoredFlags.NotMultiLine;
			}

			if(_strFormat!=null && _strFormat.Length>0)
			{
				pidSupp |= (uint)StoredFlags.HasOutputFormat;
			}

			if(_sumFunc != SummaryFunc.Sum)
				pidSupp |= (uint)StoredFlags.HasSummaryFunc;
			if(_sumGroup!=null && _sumGroup.Length>0)
			{
				pidSupp |= (uint)StoredFlags.HasSummaryGroup;
			}

			if(_sumRunning!=SummaryRunning.None)
			{
				pidSupp |= (uint)StoredFlags.HasSummaryRunning;
			}

			if(_sumType!=SummaryType.None)
			{
				pidSupp |= (uint)StoredFlags.HasSummaryType;
			}

			if(this._characterSpacing!=0)
			{
				pidSupp |= (uint)StoredFlags.HasCharacterSpacing;
			}
			if(this._lineSpacing!=0)
			{
				pidSupp |= (uint)StoredFlags.HasLineSpacing;
			}

			// For example, text plus a non-Sum summary function gives flags 0x1 | 0x200 = 0x201,
			// followed by the text string and then one byte for the function.
			binWriter.Write((uint)pidSupp);
			if((pidSupp & (uint)StoredFlags.HasText)!=0)
			{
				binWriter.Write((string)_strText);
			}
			if((pidSupp & (uint)StoredFlags.HasStyle)!=0)
			{
				binWriter.Write((string)strStyle);
			}
			if((pidSupp & (uint)StoredFlags.HasClassName)!=0)
			{
				binWriter.Write((string)strClass);
			}
			
			if((pidSupp & (uint)StoredFlags.HasDistinctField)!=0)
			{
				binWriter.Write((string)_distinctField);
			}
			if((pidSupp & (uint)StoredFlags.HasHyperLink)!=0)
			{
				binWriter.Write((string)_strHyperLink);
			}

			if((pidSupp & (uint)StoredFlags.NotMultiLine)!=0)
			{
				binWriter.Write((bool)_bMultiLine);
			}
			if((pidSupp & (uint)StoredFlags.HasOutputFormat)!=0)
			{
				binWriter.Write((string)_strFormat);
			}

			// 0x1E00 is the union of the four summary bits (0x200, 0x400, 0x800, 0x1000). The
			// block is entered if any of them is set, and within it the order is function, type,
			// running, group.
			if((pidSupp & 0x00001E00)!=0)
			{
				if((pidSupp & (uint)StoredFlags.HasSummaryFunc)!=0)
				{
					binWriter.Write((byte)_sumFunc);
				}
				if((pidSupp & (uint)StoredFlags.HasSummaryType)!=0)
				{
					binWriter.Write((byte)_sumType);
				}
				if((pidSupp & (uint)StoredFlags.HasSummaryRunning)!=0)
				{
					binWriter.Write((byte)_sumRunning);
				}
				if((pidSupp & (uint)StoredFlags.HasSummaryGroup)!=0)
				{
					binWriter.Write((string)_sumGroup);
				}
			}

			// tcVal was filled by ReadWriteableType when the HasValue bit was decided above.
			if((pidSupp & (uint)StoredFlags.HasValue)!=0)
			{
                this.WriteValueType(binWriter, this._boundValue, tcVal);
			}

			if((pidSupp & (uint)StoredFlags.HasCharacterSpacing)!=0)
			{
				binWriter.Write((float)_characterSpacing);
			}
			if((pidSupp & (uint)StoredFlags.HasLineSpacing)!=0)
			{
				binWriter.Write((float)_lineSpacing);
			}
		}

		/// <summary>
		/// Reads what QuickSave wrote in the same order. For each bit that is clear, the matching
		/// field is reset to its default instead of keeping its earlier value.
		/// </summary>
		void IDesignableControl.QuickLoad(BinaryReader binReader)
		{
			ReadBinary(binReader);

			uint pidSupp=binReader.ReadUInt32();
			if((pidSupp & (uint)StoredFlags.HasCountNullValues)!=0)
			{
				_nullsAsZeros=true;
			}
			else
			{
				_nullsAsZeros=false;
			}

			if((pidSupp & (uint)StoredFlags.HasText)!=0)
			{
				_strText=binReader.ReadString();
			}
			else
			{
				_strText=null;
			}

			if((pidSupp & (uint)StoredFlags.HasStyle)!=0)
			{
				// Goes through the Style and ClassName properties rather than the fields, so the
				// style object is updated as well.
				this.Style = binReader.ReadString();
			}
			else
			{
				this.Style = "";
			}
			if((pidSupp & (uint)StoredFlags.HasClassName)!=0)
			{
				ClassName = binReader.ReadString();				
			}
			else
			{
				ClassName="Normal";
			}

			if((pidSupp & (uint)StoredFlags.HasDistinctField)!=0)
			{
				_distinctField = binReader.ReadString();
			}
			else
			{
				// An absent distinct field loads as an empty string. The field's initial value and
				// ReadXml use null instead.
				_distinctField = "";
			}

			if((pidSupp & (uint)StoredFlags.HasHyperLink)!=0)
			{
				_strHyperLink = binReader.ReadString();
			}
			else
			{
				_strHyperLink = null;
			}

			if((pidSupp & (uint)StoredFlags.NotMultiLine)!=0)
			{
				_bMultiLine=binReader.ReadBoolean();
			}
			else
			{
				_bMultiLine=true;
			}

			if((pidSupp & (uint)StoredFlags.HasOutputFormat)!=0)
			{
				_strFormat = binReader.ReadString();
			}
			else
			{
				_strFormat = null;
			}

			// When no summary bit is set, all four summary settings return to their defaults
			// together.
			if((pidSupp & 0x00001E00)!=0)
			{
				if((pidSupp & (uint)StoredFlags.HasSummaryFunc)!=0)
				{
					_sumFunc = (SummaryFunc) binReader.ReadByte();
				}
				else
				{
					_sumFunc = SummaryFunc.Sum;
				}

				if((pidSupp & (uint)StoredFlags.HasSummaryType)!=0)
				{
					_sumType = (SummaryType) binReader.ReadByte();
				}
				else
				{
					_sumType = SummaryType.None;
				}

				if((pidSupp & (uint)StoredFlags.HasSummaryRunning)!=0)
				{
					_sumRunning = (SummaryRunning) binReader.ReadByte();
				}
				else
				{
					_sumRunning = SummaryRunning.None;
				}
				if((pidSupp & (uint)StoredFlags.HasSummaryGroup)!=0)
				{
					_sumGroup = binReader.ReadString();
				}
			}
			else
			{
				_sumType = SummaryType.None;
				_sumFunc = SummaryFunc.Sum;
				_sumRunning = SummaryRunning.None;
				_sumGroup = null;
			}

			if((pidSupp & (uint)StoredFlags.HasValue)!=0)
			{
                // The bound value is restored raw, without passing through the Value setter, so
                // Text is not rebuilt from it here.
                this._boundValue = this.ReadValueType(binReader);
			}
			else
			{
                this._boundValue = null;
			}

			if((pidSupp & (uint)StoredFlags.HasCharacterSpacing)!=0)
			{
				_characterSpacing = binReader.ReadSingle();
			}
			else
			{
				_characterSpacing = 0;
			}
			if((pidSupp & (uint)StoredFlags.HasLineSpacing)!=0)
			{
				_lineSpacing = binReader.ReadSingle();
			}
			else
			{
				_lineSpacing = 0;
			}
		}

		/// <summary>
		/// Attaches the sheet to the style object so that class names resolve against it.
		/// </summary>
		void IDesignableControl.SetStyleSheet(StyleSheet sheet)
		{
			this._dynText.AttachStyleSheet( sheet );
		}

		/// <summary>
		/// Paints the control on the design surface. It fills the background, then lays the text
		/// out in the rectangle shrunk by the border offsets and draws it.
		/// </summary>
		void IDesignableControl.Draw(IARControlSite controlSite, GraphicsCache cache, PointF offsetP)
		{
			Graphics g = cache.Graphics;
			RectangleF ctl = new RectangleF(location, size);
			ctl.Offset(offsetP);
			controlSite.ToDeviceF(ctl);
			Rectangle rc = controlSite.ToDevice(ctl);

			// A transparent or empty back color means no fill.
			if( BackColor != Color.Transparent && BackColor != Color.Empty )
				g.FillRectangle(new SolidBrush(BackColor), rc);

			if(_strText==null)
			{
				return;
			}
			TextLayout dynText = new TextLayout();

			dynText.TextAttribute = this._strText;
			dynText.ApplyFont(0, dynText.TextAttribute.Length, this.Font, this.ForeColor);
			
			dynText.TextAlign = this.Alignment;
			dynText.VerticalAlignment = this.VerticalAlignment;
			dynText.MultiLineAttribute = this.MultiLine;
			dynText.WrapAttribute = this.WordWrap;
			dynText.RTLAttribute = this._bRtl;
			dynText.CharacterSpacingAttribute = this.CharacterSpacing/72f;
			dynText.LineSpacingAttribute = this._lineSpacing/72f;
			// Border offsets are in points and InchesPerPoint turns them into inches. An offset of
			// 2 insets each side by 2/72 in.
			ctl.Inflate(-(InchesPerPoint * this.horizontalBorderOffset), -(InchesPerPoint * this.verticalBorderOffset));
			
			dynText.Wrap(cache, ctl.Width) ;
			string[] lines = dynText.GetLines();
			
            if (lines == null)
                lines = new string[0];
			// Justifying a single line would stretch it across the width, so a one-line result
			// falls back to General alignment.
			if(lines.Length==1 && dynText.TextAlign==TextAlignment.Justify)
			{
				dynText.TextAlign=TextAlignment.General;
			}
			
			dynText.Internal = false;

			dynText.Draw( cache , ctl );
		}

		/// <summary>
		/// returns true if a successful cut
		/// </summary>
		/// <param name="pos">vertical cut position</param>
		/// <returns></returns>
		bool IDesignableControl.CalcCut(ref float pos)
		{
			// Moves a proposed page-break position pos so it does not split a line of text,
			// returning false when no part of the text can stay above the cut.
			float vmargin = InchesPerPoint * this.verticalBorderOffset;
			if(VerticalAlignment==VerticalTextAlignment.Middle)
			{
				// Middle-aligned text is measured on a screen Graphics with GDI+. Pixels are
				// divided by the DPI to get inches, which are comparable to pos.
				Graphics g=Graphics.FromHwnd(IntPtr.Zero);
				float dpix=g.DpiX;
				float dpiy=g.DpiY;
				StringFormat strFormat = StringFormat.GenericDefault.Clone() as StringFormat;
				strFormat.LineAlignment = StringAlignment.Center;
				Region[] regs = new Region[0];
				if(Text!=null && Text.Length>0)
				{
					// Only one character range is set, so at most one region comes back and it
					// covers the whole text block.
					strFormat.SetMeasurableCharacterRanges(new CharacterRange[]{new CharacterRange(0,Text.Length-1)});
					regs = g.MeasureCharacterRanges(Text,Font,RectangleF.FromLTRB(0,0,Width*dpix, Height*dpiy),strFormat);
				}
				Region lastRegion = null;
				if(regs.Length>0)
				{
					// If the measured text reaches below the cut, the cut is refused. Otherwise
					// pos is accepted as it is.
					if(regs[0].GetBounds(g).Bottom/dpiy + vmargin > pos)
						return false;
					foreach(Region r in regs)
					{
						if(r.GetBounds(g).Bottom/dpiy + vmargin > pos)
						{
							// This pos is the region bottom turned into inches, like the
							// comparisons above.
							pos = lastRegion.GetBounds(g).Bottom/dpiy + vmargin;
							return true;
						}
						lastRegion = r;
					}	
				}
				return true;
			}
			
			// Other alignments snap pos down to a whole line. For example, with a margin of 0.04,
			// a line height of 0.2 and a pos of 0.5, (0.5 - 0.04) / 0.2 = 2.3 gives 2 lines, so
			// pos becomes 0.44. If less than one line fits, pos becomes 0.
			float fontHeight = CalcFontHeight(Font);
			int linesSize = (int)( ( pos - vmargin ) / fontHeight );
			if( linesSize == 0 )
				pos = 0;
			else
				pos = linesSize * fontHeight + vmargin;
			return true;
		}

		/// <summary>
		/// A cut past the control's height is always allowed. Otherwise the cut is allowed only if
		/// pos already lies on the same line boundary CalcCut would produce, within 0.00001 in.
		/// </summary>
		bool IDesignableControl.CanCut(float pos)
		{
			if(pos > Height) return true;

			float fontHeight = CalcFontHeight(Font);
			int lines = (int)((pos - InchesPerPoint * this.verticalBorderOffset) / fontHeight);
			float result;
			if(lines==0)
				result = 0;
			else
				result = lines * fontHeight + InchesPerPoint * this.verticalBorderOffset;

			// The tolerance absorbs float rounding between this computation and the one that
			// produced pos.
			float dif = Math.Abs(result-pos);
			if (dif < 0.00001)
				return true;
			return false;
		}

		/// <summary>
		/// Returns one line's height in inches: the family's line spacing divided by its em height,
		/// times the font size in inches, plus the control's LineSpacing converted from points. For
		/// example, a ratio of 1.15 at 12 pt gives 1.15 * 12 / 72 = 0.19 in before extra spacing.
		/// </summary>
		private float CalcFontHeight(System.Drawing.Font f)
		{
			System.Drawing.Font font = f;
			System.Drawing.FontFamily ff = font.FontFamily;			// Get the FontFamily
			int lineSpacing = ff.GetLineSpacing(font.Style);		// Get line spacing for this font and style
			float size = font.SizeInPoints;							// Get size for this font

			// Calculate line space and add to it the LineSpacing value
			float lSpace = ((float)lineSpacing)/((float)ff.GetEmHeight(font.Style))*(((float)size)/72f) + _lineSpacing / 72f;
			return lSpace;
		}

		/// <summary>
		/// Writes the part of the control between startPos and endPos (inches from its top) onto
		/// the page. This is the whole control, or the continuation after a cut when startPos is
		/// above zero.
		/// </summary>
		void IDesignableControl.Render(GraphicsCache cache, Page page, PointF pageOffset, float startPos, float endPos)
        {
			RectangleF rc = RectangleF.Empty;
			rc.X = location.X + pageOffset.X;
			rc.Y = location.Y + pageOffset.Y + startPos;
			rc.Width = size.Width;
			rc.Height = endPos - startPos;
			page.ControlInfoBegin(ControlType.TextBox, Name, rc);
			// A background is filled only for a visible color and a non-zero height.
			if( BackColor != Color.Transparent && BackColor != Color.Empty && size.Height != 0)
			{
				page.BackColor = BackColor;
				page.FillRect(rc);
			}

			// A null text becomes an empty string in the field itself, so later reads of Text also
			// see "".
			if(_strText==null)
			{
				_strText=string.Empty;
			}
			page.TextAngle = 0;
			page.ForeColor = ForeColor;
			page.Font = Font;
			
			TextLayout dynText = new TextLayout();
			dynText.TextAttribute = this._strText;
			dynText.ApplyFont(0, dynText.TextAttribute.Length, this.Font,this.ForeColor);
			
			dynText.TextAlign = this.Alignment;
			dynText.VerticalAlignment = this.VerticalAlignment;
			dynText.MultiLineAttribute = this.MultiLine;
			dynText.TopAttribute = 0;
			
			dynText.WrapAttribute = this.WordWrap;
			dynText.CharacterSpacingAttribute = CharacterSpacing / 72f;
			dynText.LineSpacingAttribute = LineSpacing / 72f;
			
			// Wrapping uses the full control rectangle, shrunk by the border offsets, even when
			// only a slice is rendered. This keeps line breaks the same on both sides of a cut.
			RectangleF r = new RectangleF(pageOffset.X + location.X, pageOffset.Y + location.Y, size.Width, size.Height);
			r.Inflate(-(InchesPerPoint * this.horizontalBorderOffset), -(InchesPerPoint * this.verticalBorderOffset));
			dynText.Wrap(cache, r.Width) ;
			string[] lines = dynText.GetLines();
			
            if (lines == null)
                lines = new string[0];
			string[] linesOrig = (string[])lines.Clone();
			
			// The page's alignment, not dynText's, is changed here. The single-line Justify
			// fallback matches Draw.
			if(lines.Length==1 && Alignment==TextAlignment.Justify)
			{
				page.TextAlignment = TextAlignment.General;
			}
			else
			{
				page.TextAlignment = Alignment;
			}
			// Continuation after a cut: skip the lines already rendered above startPos.
			if( startPos > 0 )
			{
				float lineHeight = CalcFontHeight( Font );
				// The total text height counts line spacing between lines only, so one trailing
				// spacing is removed.
				float numTotalLineHeight = lineHeight * lines.Length;
				if( numTotalLineHeight != 0 )
					numTotalLineHeight -= this.LineSpacing / 72f;
				float numStartLineHeight = 0;
				// Middle and Bottom alignment push the first line down by the free space (all of
				// it, or half). That offset is removed before counting the skipped lines.
				switch(VerticalAlignment)
				{
					case VerticalTextAlignment.Middle:
						numStartLineHeight = ( r.Height - numTotalLineHeight ) / 2f;
						break;
					case VerticalTextAlignment.Bottom:
						numStartLineHeight = r.Height - numTotalLineHeight;
						break;
					default:
						break;
				}

				// For example, with top alignment, a line height of 0.2 and a startPos of 0.45,
				// pos = 2, so drawing resumes at the third line.
				int pos = (int)((startPos - numStartLineHeight) / lineHeight);
				if( pos < 0 ) pos = 0;
				// Nothing is drawn when the cut is below the last line.
				if( pos >= lines.Length) return ;

				int size = lines.Length - pos;
				if(size>0)
				{
					
					string [] tmp = new string[size];
					linesOrig = new string [size];
					Array.Copy( lines , pos, linesOrig, 0, size );

					// For justified text the lines are requested again from dynText starting at
					// pos, rather than copied from the array above.
					if(page.TextAlignment==TextAlignment.Justify)
					{
						lines = dynText.GetLines(pos);
						if(lines==null)
						{
							lines=new string[0];
						}
						pos=0;
						size=lines.Length;
						tmp=new string[size];
					}

					Array.Copy(lines, pos, tmp, 0, size);
					// The text rectangle moves down to the cut and loses the height already
					// consumed.
					r.Offset(0, startPos );
					lines = tmp;
				}
				r.Height-= startPos - InchesPerPoint * this.verticalBorderOffset;
			}
			else
			{
				// Justified text takes its lines from GetLines(0) instead of the parameterless
				// result.
				if( page.TextAlignment == TextAlignment.Justify)
				{
					lines = dynText.GetLines(0);
				}
			}

			page.VerticalTextAlignment = VerticalAlignment;
			page.RightToLeft=_bRtl;
			page.WordWrap=WordWrap;
			// The page keeps spacing as shared state. It is switched to this control's values, in
			// inches, only for this draw and restored afterwards, so controls drawn later keep the
			// previous settings.
			float oldCharSpacing = page.CharacterSpacing;
			float oldLineSpacOnLoad = page.LineSpacing;
			float textCharSpacing = CharacterSpacing/72f;
			float textLineSpacOnLoad = LineSpacing/72f;
			if(oldCharSpacing!=textCharSpacing)
			{
				page.CharacterSpacing=textCharSpacing;
			}
			if(oldLineSpacOnLoad!=textLineSpacOnLoad)
			{
				page.LineSpacing=textLineSpacOnLoad;
			}

			// linesOrig holds the unjustified lines for the same range as lines. The hyperlink
			// overload is used only when a link is set.
			if (_strHyperLink != null && _strHyperLink.Length > 0)
				page.DrawTextFallback( lines,r.Left, r.Top, r.Width, r.Height, _strHyperLink, linesOrig );
			else
				page.DrawTextFallback( lines,r.Left ,r.Top , r.Width , r.Height, linesOrig );
			if(oldCharSpacing!=page.CharacterSpacing)
			{
				page.CharacterSpacing=oldCharSpacing;
			}
			if(oldLineSpacOnLoad!=page.LineSpacing)
			{
				page.LineSpacing=oldLineSpacOnLoad;
			}
		}

		/// <summary>
		/// Saves the control as an "AR.Field" element. Most settings are written only when they
		/// differ from their default, and ReadXml restores those defaults for missing attributes.
		/// </summary>
		bool IPersistControl.WriteXml(XmlElement controlNode)
		{
			if (Name == "txtPF")
			{
				Console.WriteLine("");
			}

			XmlAttributeWriter.WriteAttribute(controlNode,"Type","AR.Field");
			WriteXmlAttributes(controlNode);
			XmlAttributeWriter.WriteRectangle(controlNode,location,size);
			// Text is written whenever it is not null, even when it is an empty string.
			if(_strText!=null)
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"Text",_strText);
			}
			if(_strHyperLink!=null && _strHyperLink.Length>0)
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"HyperLink",_strHyperLink);
			}
			if(this._strFormat!=null)
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"OutputFormat",this._strFormat);
			}
			
			if(!_bMultiLine)
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"Multiline",_bMultiLine);
			}
			if(!_bCanGrow)
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"CanGrow",_bCanGrow);
			}
			if(_bCanShrink)
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"CanShrink",_bCanShrink);
			}
			if(_bRtl)
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"RightToLeft",_bRtl);
			}
			// The class name comes from the style object, and "Normal" is not written.
			if(_dynText.ClassName2!="Normal")
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"ClassName",_dynText.ClassName2);
			}
			string strStyle = _dynText.CssText;
			if(strStyle!=null && strStyle.Length>0)
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"Style",strStyle);
			}
			
			if(_sumType != SummaryType.None)
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"SummaryType",(int)this._sumType);
			}
			if(_sumFunc != SummaryFunc.Sum)
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"SummaryFunc",(int)this._sumFunc);
			}
			if(_sumRunning != SummaryRunning.None)
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"SummaryRunning",(int)this._sumRunning);
			}
			if(this._sumGroup!=null)
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"SummaryGroup",_sumGroup);
			}
			if(this._distinctField!=null)
			{
				XmlAttributeWriter.WriteAttribute(controlNode,"SummaryDistinct",_distinctField);
			}

			if(_nullsAsZeros)
			{
				XmlAttributeWriter.WriteAttribute( controlNode, "CountNullValues", _nullsAsZeros );
			}

			if(_characterSpacing!=0)
			{
				XmlAttributeWriter.WriteAttribute( controlNode, "CharacterSpacing", _characterSpacing );
			}
			if(_lineSpacing!=0 )
			{
				XmlAttributeWriter.WriteAttribute( controlNode, "LineSpacing", _lineSpacing );
			}
			return true;
		}

		/// <summary>
		/// Loads the control from XML inside component-change notifications when it is hosted by a
		/// designer. Each field is set to its default first, so a missing attribute yields the
		/// default, not the old value.
		/// </summary>
		bool IPersistControl.ReadXml(XmlNode controlNode)
		{
			System.ComponentModel.Design.IComponentChangeService icc = null;
			if( this.Site != null)
				icc = this.Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
			if( icc != null)
				icc.OnComponentChanging( this, null );
			// If the base attributes cannot be read, the change notification is still closed
			// before returning false.
			if(!ReadXmlAttributes(controlNode))
			{
				if(icc != null)
					icc.OnComponentChanged( this, null, null, null);
				return false;
			}
			// A reset value is kept when an attribute is absent, because the reader is given the
			// field by ref.
			_strText = null;
			XmlAttributeReader.ReadAttribute(controlNode,"Text", ref _strText);

			_strHyperLink = "";
			XmlAttributeReader.ReadAttribute(controlNode,"HyperLink", ref _strHyperLink);
			
			_strFormat=null;
			XmlAttributeReader.ReadAttribute(controlNode, "OutputFormat",ref _strFormat);
			
			_bMultiLine = true;
			XmlAttributeReader.ReadAttribute(controlNode,"Multiline",ref _bMultiLine);
			_bCanGrow = true;
			XmlAttributeReader.ReadAttribute(controlNode,"CanGrow",ref _bCanGrow);
			_bCanShrink=false;
			XmlAttributeReader.ReadAttribute(controlNode,"CanShrink",ref _bCanShrink);
			
			_bRtl=false;
			XmlAttributeReader.ReadAttribute(controlNode,"RightToLeft",ref _bRtl);

			// temp is shared by several reads. Each enum is assigned only when its own attribute
			// was found.
			int temp=0;
			_sumType=SummaryType.None;
			if(XmlAttributeReader.ReadAttribute(controlNode,"SummaryType",ref temp))
			{
				_sumType=(SummaryType)temp;
			}
			
			_sumFunc=SummaryFunc.Sum;
			if(XmlAttributeReader.ReadAttribute(controlNode,"SummaryFunc",ref temp))
			{
				_sumFunc=(SummaryFunc)temp;
			}

			_sumRunning = SummaryRunning.None;
			if (XmlAttributeReader.ReadAttribute(controlNode, "SummaryRunning", ref temp))
			{
				_sumRunning = (SummaryRunning)temp;
			}
			
			_sumGroup=null;
			XmlAttributeReader.ReadAttribute(controlNode,"SummaryGroup", ref _sumGroup);
			_distinctField=null;
			XmlAttributeReader.ReadAttribute(controlNode,"SummaryDistinct",ref _distinctField);


			string strClass=null;
			XmlAttributeReader.ReadAttribute(controlNode,"ClassName", ref strClass);
			string strStyle=null;
			XmlAttributeReader.ReadAttribute(controlNode,"Style",ref strStyle);

			// BackStyle 1 means an opaque background, white unless BackColor is given. Any other
			// value means transparent.
			bool bBackStyle = false;
			if(XmlAttributeReader.ReadAttribute( controlNode, "BackStyle", ref temp ) )
			{
				if(temp == 1)
				{
					this.BackColor = Color.White;
					if(XmlAttributeReader.ReadAttribute( controlNode, "BackColor", ref temp ))
					{
						this.BackColor = XmlAttributeWriter.ParseColor(temp);
					}
				}
				else
				{
					this.BackColor = Color.Transparent;
					bBackStyle = true;
				}
			}
			else
			{
				this.BackColor = Color.Transparent;
			}

			// The class name is applied before the inline style, so the inline style's settings
			// are applied after the class.
			_dynText.ClassName2 = strClass;
			_className = _dynText.ClassName2;
			if(strStyle!=null)
			{
				_dynText.CssText = strStyle;
			}
			// Transparency requested by BackStyle is applied again after the style text, so a
			// background color in the style does not replace it.
			if(bBackStyle)
			{
				this.BackColor = Color.Transparent;
			}

			_nullsAsZeros = false;
			XmlAttributeReader.ReadAttribute( controlNode, "CountNullValues", ref _nullsAsZeros );
			
			XmlAttributeReader.ReadAttribute( controlNode, "CharacterSpacing",	ref _characterSpacing );
			XmlAttributeReader.ReadAttribute( controlNode, "LineSpacing",		ref _lineSpacing );
			if(icc != null)
				icc.OnComponentChanged( this, null, null, null);
			
			return true;
		}

		/// <summary>
		/// specifies culture using as argument for ToString in IFormattable
		/// enabled for non locale-based formatting of data
		/// </summary>		
		[
        DefaultValue(null),
		TypeConverter("DataDynamics.ActiveReports.Design.CultureStringConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff"),
		Localizable(true),
		Category("Data")
        ]
		internal string CultureString
		{
			get{ return _strCurrCulture;}
			// A null or empty name restores the thread's current culture. A name that CultureInfo
			// rejects also falls back to the current culture, without raising an error.
			set
			{
				if(value!= _strCurrCulture)
				{
					_strCurrCulture=value;
                    if (_strCurrCulture == null || _strCurrCulture == string.Empty)
                    {
                        culture = System.Globalization.CultureInfo.CurrentCulture;
                        return;
                    }
                    try
                    {
                        this.culture = new System.Globalization.CultureInfo(this._strCurrCulture);
					}
					catch(Exception)
					{
						culture = System.Globalization.CultureInfo.CurrentCulture;
					}
				}
			}
		}

		/// <summary>
		/// Begins the initialization.
		/// </summary>
		public void BeginInit()
		{
			// Between BeginInit and EndInit, ClassName no longer reads the style's effective name
			// back into _className.
			_fInited=false;
		}
		/// <summary>
		/// Ends the initialization.
		/// </summary>
		public void EndInit()
		{
			// Pushes the stored class name to the style. This runs even if BeginInit was not
			// called.
			_dynText.ClassName2 = _className;

			if(!_fInited)
			{
				_fInited= true;
				// resolve default fore-color 
				Color cBlack=Color.FromArgb(0,0,0);
				// At the end of loading, a fore color of pure black (0,0,0) is replaced by
				// Color.Empty.
				if(ForeColor==cBlack)
				{
					ForeColor=Color.Empty;
				}

				// Applies a character spacing that was too wide when it was set during loading. It
				// goes through the setter again and is checked against the width the control has
				// now.
				if(this._characterSpacingOnLoad!=-1)
				{
					this.CharacterSpacing=this._characterSpacingOnLoad;
					this._characterSpacingOnLoad=-1;
				}
			}
		}
	}
}
