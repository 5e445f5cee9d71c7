/*
 * Report control that stores barcode settings, resizes itself to the barcode engine's measured
 * size, and paints the symbol with an optional caption line. Setters that change the encoded
 * result call UpdateAutoSize. UpdateAutoSize fills a fresh BarcodeEngine through GetBarcodeOptions
 * and writes the measured size back to Size. Settings are persisted two ways: QuickSave/QuickLoad
 * stream a fixed field order in binary, and WriteXml/ReadXml write only non-default attributes and
 * reset each field to its default before reading. Draw paints onto a Graphics in device pixels for
 * the designer, and Render emits onto a Page in report units; both cut a caption strip from the
 * control rectangle, run a fit check and then let the engine draw the bars.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.Serialization;
using System.Xml;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.Design;
using DataDynamics.ActiveReports.InternalC;
using Symbology;
using DataDynamics.ActiveReports.Options;

namespace DataDynamics.ActiveReports 
{
#region Documentation
	/// <summary>
	///  Barcode esta clase me permite crear un codigo de barras en el reporte
	///  Version 5
	/// </summary>
#endregion
	[ToolboxItem(true)]
	[DefaultSize(1.5f, 0.5f)]
	[DefaultProperty("Style")]
	public sealed class Barcode : DataDynamics.ActiveReports.ARControl, 
		DataDynamics.ActiveReports.Design.IPersistControl,
		DataDynamics.ActiveReports.IDesignableControl
	{
		#region Public Exceptions
		/// <summary>
		/// Exception for barcode provider to indicate data formatting errors.
		/// </summary>
		[Serializable]
		public class BarCodeDataException : ApplicationException
		{
			/// <summary>
			/// Initializes a new instance of the BarCodeDataException class.
			/// </summary>
			public BarCodeDataException()
			{
			}

			/// <summary>
			/// Initializes a new instance of the BarCodeDataException class with specified message.
			/// </summary>
			public BarCodeDataException(string message) : base(message)
			{
			}

			/// <summary>
			/// Initializes a new instance of the BarCodeDataException class with specified message and inner exception.
			/// </summary>
			public BarCodeDataException(string message, Exception innerException) : base(message, innerException)
			{
			}

			/// <summary>
			/// BarCodeDataException serialization data.
			/// </summary>
			protected BarCodeDataException(SerializationInfo info, StreamingContext context) : base(info, context)
			{
			}
		}
		#endregion

		#region Members
		private const string DefValue = "[Font: Name=" + DefFont + ", Size=8, Units=3, GdiCharSet=1, GdiVerticalFont=False]";
		private BarCodeCaptionPosition barCaptionPos;
		private System.Drawing.Color backColor;
		private System.Drawing.Color foreColor;
		private string text;
		/// <summary>
		/// Reentry guard for InternalSizeChanged; it is true only while that method is running
		/// UpdateAutoSize.
		/// </summary>
		private bool autoSizing;
		private bool autoSize;
		/// <summary>
		/// Per-symbology option objects. Each is copied into the engine by GetBarcodeOptions and
		/// saved as its own XML attribute.
		/// </summary>
		private DataDynamics.ActiveReports.Options.QRCodeOptions _qrcode;
		private DataDynamics.ActiveReports.Options.Code49Options _code49;
		private DataDynamics.ActiveReports.Options.PDF417Options _pdf417;
		private DataDynamics.ActiveReports.Options.Code128Options _code128;
		private bool isChecksumEnabled;
		private BarCodeStyle barCodeStyle;
		private BarCodeDirection barCodeDir;
		/// <summary>
		/// This value is multiplied by 0.012 in the fit checks and truncated to int for the engine.
		/// The setter keeps it within 0 to 100.
		/// </summary>
		private float barWidth;
		private StringAlignment barAlignment;
		private System.Drawing.Font font;
		/// <summary>
		/// Font object made by the constructor. WriteXml compares Font to it by reference, so only
		/// a different font object is written out.
		/// </summary>
		private System.Drawing.Font DefaultFont;
		#endregion

		/// <summary>
		/// A Code 39 barcode with empty text, no caption, checksum and auto size on, in the default
		/// size and the default caption font.
		/// </summary>
		public Barcode()
		{
			this.text = "";
			this.barAlignment = StringAlignment.Center;
			this.backColor = System.Drawing.Color.Transparent;
			this.foreColor = System.Drawing.Color.Black;
			this.barCodeStyle = BarCodeStyle.Ansi39;
			this.barCodeDir = BarCodeDirection.LeftToRight;
			this.barCaptionPos = BarCodeCaptionPosition.None;
			this.isChecksumEnabled = true;
			this.autoSize = true;
			// Font and DefaultFont start as the same object, which makes WriteXml skip the font
			// attribute for a new control.
			this.DefaultFont = new System.Drawing.Font(DefFont, 8f);
			this.font = this.DefaultFont;
			this._qrcode = new QRCodeOptions();
			this._pdf417 = new PDF417Options();
			this._code49 = new Code49Options();
			this._code128 = new Code128Options();
			// The size field is set directly, so construction does not run UpdateAutoSize.
			this.size = new SizeF(1.5f, 0.5f);
		}

		[Category("Behavior"),
		DefaultValue(typeof(BarCodeCaptionPosition), "None")]
		public BarCodeCaptionPosition CaptionPosition
		{
			get { return this.barCaptionPos; }
			set 
			{
				// Code49 never keeps a caption above the bars: a request for Above is stored as
				// Below. The Style setter reapplies this rule when the style changes.
				if (this.barCodeStyle == BarCodeStyle.Code49 && value == BarCodeCaptionPosition.Above)
					this.barCaptionPos = BarCodeCaptionPosition.Below;
				else			
					this.barCaptionPos = value; 
			}
		}

		[Category("Appearance"),
		DefaultValue(typeof(System.Drawing.Color), "Transparent")]
		public new System.Drawing.Color BackColor
		{
			get{ return this.backColor; }
			set{ this.backColor = value; }
		}

		[Category("Appearance"),
		DefaultValue(typeof(System.Drawing.Color), "Black")]
		public new System.Drawing.Color ForeColor
		{
			get{ return this.foreColor; }
			set{ this.foreColor = value; }
		}

		[DefaultValue(""),
		Category("Data"),
		Localizable(true)]
		public string Text
		{
			get{ return this.text; }
			set
			{ 
				// New text can change the symbol's length, so the control is resized when AutoSize
				// is on.
				this.text = value;
				UpdateAutoSize();
			}
		}
		#region Implement Size property
		/// <summary>
		/// Runs when the control's size changes and snaps it back to the measured barcode size. The
		/// flag stops a nested call if assigning Size inside UpdateAutoSize leads back here.
		/// </summary>
		internal override void InternalSizeChanged()
		{
			if(autoSizing)
				return;
			autoSizing = true;
			UpdateAutoSize();
			autoSizing = false;
		}
		#endregion
		[Category("Behavior"),
		DefaultValue(true)]
		public bool AutoSize 
		{
			get {return this.autoSize;}
			set 
			{
				this.autoSize = value;
				UpdateAutoSize();
			} 
		}

		/// <summary>
		/// Data-binding entry: null and DBNull become empty text, and anything else becomes its
		/// ToString. The field is set directly, so unlike the Text setter this does not resize the
		/// control.
		/// </summary>
		void DataDynamics.ActiveReports.IDesignableControl.SetDefaultBoundValue(object val)
		{
			if(val == null || val is DBNull) 
			{
				text = "";
			} 
			else 
			{
				text = val.ToString();
			}
		}

		[Category("Behavior"),
		DefaultValue(true)]
		public bool CheckSumEnabled
		{
			get{ return this.isChecksumEnabled; }
			set{ this.isChecksumEnabled = value; UpdateAutoSize(); }
		}

		[Category("Appearance"),
		DefaultValue(typeof(BarCodeStyle), "Ansi39")]
		public BarCodeStyle Style
		{
			get{ return this.barCodeStyle;}
			set
			{
				this.barCodeStyle = value;
				// The self-assignment reruns the CaptionPosition setter, so a stored Above turns
				// into Below when switching to Code49.
				CaptionPosition = CaptionPosition;
				UpdateAutoSize();
			}
		}

		[Category("Appearance"),
		DefaultValue(typeof(BarCodeDirection), "LeftToRight")]
		public BarCodeDirection Direction
		{
			get{ return this.barCodeDir;}
			set
			{
				this.barCodeDir = value;
				UpdateAutoSize();
			}
		}

		[Category("Layout"),
		DefaultValue(0f)]
		public float BarWidth
		{
			get{ return this.barWidth; }
			set
			{
				// Both ends are allowed: 0 and 100 pass, while -0.1 or 100.5 throw.
				if(value < 0 || value > 100) 
				{
					throw new System.ArgumentOutOfRangeException(Resources2.ReportStrings.GetString("BarWidth", "BarWidth"));
				}
				this.barWidth = value;
				UpdateAutoSize();
			}
		}

		[Category("Appearance"),
		DefaultValue(typeof(StringAlignment), "Center")]
		public StringAlignment Alignment
		{
			get{ return this.barAlignment; }
			set{ this.barAlignment = value; }
		}

		[Category("Appearance"),
		DefaultValue(DefFont + ", 8.0")]
		public System.Drawing.Font Font
		{
			get{ return this.font; }
			set{ this.font = value; }
		}

		#region File Format

		/// <summary>
		/// Binary layout: base control data, a zero flags word, then the barcode fields. QuickLoad
		/// reads the same fields in the same order and types, so any change here must be mirrored
		/// there.
		/// </summary>
		void IDesignableControl.QuickSave(BinaryWriter binWriter)
		{
			this.WriteBinary(binWriter);

			// Flags
			uint flags = 0;

			binWriter.Write( flags );
			binWriter.Write( (short) this.barAlignment );
			binWriter.Write( this.barWidth );
			binWriter.Write( (short) this.barCodeDir );
			binWriter.Write( (short) this.barCodeStyle );
			binWriter.Write( this.isChecksumEnabled );
			binWriter.Write( this.text );
			binWriter.Write( this.backColor.ToArgb() );
			binWriter.Write( this.foreColor.ToArgb() );
			binWriter.Write( (short) this.barCaptionPos );
		}

		/// <summary>
		/// Mirror of QuickSave; the flags word is read only to step past it.
		/// </summary>
		void IDesignableControl.QuickLoad(BinaryReader binReader)
		{
			this.ReadBinary(binReader);


			// Flags
			uint flags = binReader.ReadUInt32();

			this.barAlignment = (StringAlignment) binReader.ReadInt16();
			this.barWidth = binReader.ReadSingle();
			this.barCodeDir = (BarCodeDirection) binReader.ReadInt16();
			this.barCodeStyle = (BarCodeStyle) binReader.ReadInt16();
			this.isChecksumEnabled = binReader.ReadBoolean();
			this.text = binReader.ReadString();
			this.backColor = System.Drawing.Color.FromArgb( binReader.ReadInt32() );
			this.foreColor = System.Drawing.Color.FromArgb(binReader.ReadInt32());
			this.barCaptionPos = (BarCodeCaptionPosition) binReader.ReadInt16();
		}

		#endregion
		#region XML Serialization

		/// <summary>
		/// Writes only values that differ from the constructor defaults, so a default barcode
		/// yields just the type, base attributes and rectangle. ReadXml turns each missing
		/// attribute back into that default.
		/// </summary>
		bool IPersistControl.WriteXml(XmlElement controlNode)
		{
			XmlAttributeWriter.WriteString(controlNode, "Type", "AR.Barcode");

			this.WriteXmlAttributes(controlNode);

			XmlAttributeWriter.WriteRect(controlNode, this.location, this.size);

			if ( this.barAlignment != StringAlignment.Center ) 
				XmlAttributeWriter.WriteInt(controlNode, "Alignment", (int)this.barAlignment);

			// Empty is treated like Transparent, and neither is written.
			if ( this.backColor != System.Drawing.Color.Transparent && this.backColor != System.Drawing.Color.Empty) 
				XmlAttributeWriter.WriteColor(controlNode, "BackColor", this.BackColor);

			if ( this.barWidth != 0 ) 
				XmlAttributeWriter.WriteFloat(controlNode, "BarWidth", this.barWidth);

			if ( this.barCodeStyle != BarCodeStyle.Ansi39 ) 
				XmlAttributeWriter.WriteInt(controlNode, "BarStyle", (int)this.barCodeStyle);

			if ( this.foreColor != System.Drawing.Color.Black ) 
				XmlAttributeWriter.WriteColor(controlNode, "ForeColor", this.foreColor);

			if ( this.text.Length != 0 ) 
				XmlAttributeWriter.WriteString(controlNode, "Text", this.text );

			if ( this.barCaptionPos != BarCodeCaptionPosition.None ) 
				XmlAttributeWriter.WriteInt(controlNode, "CaptionPos", (int)this.barCaptionPos);

			if ( this.barCodeDir != BarCodeDirection.LeftToRight ) 
				XmlAttributeWriter.WriteInt(controlNode, "Direction", (int)this.barCodeDir);

			if ( !this.isChecksumEnabled ) 
				XmlAttributeWriter.WriteBool(controlNode, "Checksum", this.isChecksumEnabled);
			
			if(!autoSize)
				XmlAttributeWriter.WriteBool(controlNode, "AutoSize", autoSize);

			if ( font != DefaultFont ) 
				XmlAttributeWriter.WriteFont(controlNode, this.font);

			// An options object whose ToString is empty carries only default settings, so its
			// attribute is left out. ReadXml parses the same string back through the options'
			// string constructor.
			string qrcodestr = this._qrcode.ToString();
			if(qrcodestr != "" )
				XmlAttributeWriter.WriteString(controlNode, "QRCode", qrcodestr);
	
			qrcodestr = this._pdf417.ToString();
			if(qrcodestr != "" )
				XmlAttributeWriter.WriteString(controlNode, "PDF417", qrcodestr);

			qrcodestr = this._code49.ToString();
			if(qrcodestr != "" )
				XmlAttributeWriter.WriteString(controlNode, "CODE49", qrcodestr);

			this._code128.WriteXml(controlNode);

			return true;
		}

		/// <summary>
		/// When sited in a designer, the load is wrapped in component change notifications. Changed
		/// is sent even when the base attributes fail to load, so Changing and Changed stay paired.
		/// </summary>
		bool IPersistControl.ReadXml(XmlNode controlNode)
		{
			System.ComponentModel.Design.IComponentChangeService cs = null;

			if (((IComponent)this).Site != null)
				cs = ((IComponent)this).Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (cs != null)
				cs.OnComponentChanging(this, null);

			if ( !this.ReadXmlAttributes(controlNode) )
			{
				if (cs != null)
					cs.OnComponentChanged(this, null, null, null);
				return false;
			}

			int val = 0;

			// read Alignment
			this.barAlignment = StringAlignment.Center;
			// Each field is reset to its default before its attribute is read, so an absent
			// attribute means the default value, not the previous one.
			if (XmlAttributeReader.ReadInt(controlNode, "Alignment", ref val))
				this.barAlignment = (System.Drawing.StringAlignment)val;

			// read BackColor
			if (XmlAttributeReader.ReadInt(controlNode, "BackColor", ref val))
				this.backColor = XmlAttributeWriter.ConvertFromARGB(val);
			else
				this.backColor = System.Drawing.Color.Transparent;

			// read BarWidth
			this.barWidth = 0;
			XmlAttributeReader.ReadFloat(controlNode, "BarWidth", ref barWidth);

			// read Style
			this.barCodeStyle = BarCodeStyle.Ansi39;
			if (XmlAttributeReader.ReadInt(controlNode, "BarStyle", ref val))
				this.barCodeStyle = (BarCodeStyle)val;

			// read ForeColor
			this.foreColor = System.Drawing.Color.Black;
			if (XmlAttributeReader.ReadInt(controlNode, "ForeColor", ref val))
				this.foreColor = XmlAttributeWriter.ConvertFromARGB(val);

			// read Text
			this.text = "";
			XmlAttributeReader.ReadString(controlNode, "Text", ref this.text);

			// read CaptionPos
			this.barCaptionPos = BarCodeCaptionPosition.None;
			if (XmlAttributeReader.ReadInt(controlNode, "CaptionPos", ref val))
				this.barCaptionPos = (BarCodeCaptionPosition)val;

			// read Direction
			this.barCodeDir = BarCodeDirection.LeftToRight;
			if (XmlAttributeReader.ReadInt(controlNode, "Direction", ref val))
				this.barCodeDir = (BarCodeDirection)val;


			// Without a font attribute the shared DefaultFont object is restored, which keeps
			// WriteXml from writing a font next time.
			if (!XmlAttributeWriter.ReadFont(controlNode, ref font)) 
				font = DefaultFont;

			// real Checksum
			this.isChecksumEnabled = true;
			XmlAttributeReader.ReadBool(controlNode, "Checksum", ref this.isChecksumEnabled);

			// read autosize
			this.autoSize = true;
			XmlAttributeReader.ReadBool(controlNode, "AutoSize", ref this.autoSize);

			// str is reused across the three reads. Each options object is rebuilt, from the
			// attribute when present and with defaults otherwise.
			string str="";
			if(XmlAttributeReader.ReadString(controlNode, "QRCode", ref str ))
				this._qrcode = new QRCodeOptions(str);
			else
				this._qrcode = new QRCodeOptions();

			if(XmlAttributeReader.ReadString(controlNode, "PDF417", ref str ))
				this._pdf417 = new PDF417Options(str);
			else
				this._pdf417 = new PDF417Options();
			if(XmlAttributeReader.ReadString(controlNode, "CODE49", ref str ))
				this._code49 = new Code49Options(str);
			else
				this._code49 = new Code49Options();

			// Code128 options are read into the existing object rather than replaced.
			this._code128.ReadXml(controlNode);
			if (cs != null)
				cs.OnComponentChanged(this, null, null, null);
			return true;
		}

		#endregion
		#region Draw
		/// <summary>
		/// Designer painting: the control rectangle is offset and converted to device pixels, and
		/// the background is filled unless Transparent or Empty. The caption is drawn in a strip
		/// one Font.Height tall, and the remaining area goes to the engine.
		/// </summary>
		void IDesignableControl.Draw(DataDynamics.ActiveReports.Design.IARControlSite controlSite, GraphicsCache cache, System.Drawing.PointF offsetP)
		{
			System.Drawing.Graphics g = cache.Graphics;
			System.Drawing.RectangleF rect;
			rect = new System.Drawing.RectangleF(this.location, this.size);
			rect.Offset(offsetP);
			System.Drawing.Rectangle recto;
			recto = controlSite.ToDevice(rect);

			if( backColor != System.Drawing.Color.Transparent && backColor!=System.Drawing.Color.Empty)
			{
				System.Drawing.Brush b = new System.Drawing.SolidBrush(this.backColor);
				g.FillRectangle( b, recto );
			}
			int height = this.Font.Height;
			System.Drawing.StringFormat sf;
			sf = new System.Drawing.StringFormat();
			sf.Alignment = barAlignment;

			string fx = this.Text;
			// For EAN128FNC1, line breaks are removed only from the caption text; the engine still
			// receives the unmodified text.
			if(this.Style == BarCodeStyle.EAN128FNC1)
			{
				if(fx != null)
				{
					fx = fx.Replace("\r",string.Empty);
					fx = fx.Replace("\n",string.Empty);
				}
			}
			// Caption above: with a 50-pixel-tall area and a 14-pixel font height, the caption
			// takes the top 14 pixels and the bars move down into a 36-pixel area.
			if ( barCaptionPos == BarCodeCaptionPosition.Above )
			{
				System.Drawing.Rectangle recttop;
			System.Drawing.Brush fb;
				recttop=recto;
				recttop.Height=height;
				recto.Y+=height;
				recto.Height-=height;

				fb = new System.Drawing.SolidBrush(this.ForeColor);
				g.DrawString(
					fx,
					this.Font,
					fb,
					recttop,
					sf );
				fb.Dispose();
			}
			// Caption below: the strip is the bottom Font.Height pixels, and the bar area keeps
			// its top but loses that height.
			if ( barCaptionPos == BarCodeCaptionPosition.Below )
			{
				System.Drawing.Rectangle rectbottom;
				System.Drawing.Brush fb;
				rectbottom=recto;
				rectbottom.Y = recto.Bottom - (height);
				rectbottom.Height=height;
				recto.Height-=height;

				fb = new System.Drawing.SolidBrush(this.ForeColor);
				g.DrawString(
					fx,
					this.Font,
					fb,
					rectbottom,
					sf );
				fb.Dispose();
			}

			BarcodeEngine barEngine = new BarcodeEngine();
			GetBarcodeOptions(barEngine);
			// With empty text, only the background and caption are painted.
			if ( this.text != null && this.text.Length != 0 )
			{
				// The clip is narrowed to the bar area so the engine cannot paint over the
				// caption, and it is restored afterwards.
				GraphicsState gs = g.Save();
				g.IntersectClip(recto);
				barEngine.SetChecksum(this.isChecksumEnabled);
				try
				{
					bool fit_error = false;
					// Only styles whose numeric value is below 24 get the fit check; the rest go
					// straight to the engine.
					if((int)barCodeStyle < 24)
					{
						// For vertical directions, the rectangle's width and height are swapped so
						// CalcSize measures along the run of the bars.
						if(Direction == BarCodeDirection.TopToBottom || Direction == BarCodeDirection.BottomToTop)
						{
							RectangleF rct = System.Drawing.RectangleF.Empty;
							rct.X = rect.X;
							rct.Y = rect.Y;
							rct.Width = rect.Height;
							rct.Height = rect.Width;
							float actual_width_ = barEngine.CalcSize(rct,text);
							if(actual_width_*0.012f*this.barWidth > this.Height)
								fit_error = true;
							else if(actual_width_*0.012f*this.barWidth > this.size.Height)
								fit_error = true;
						}
						else
						{
							float actual_width_ = barEngine.CalcSize(rect,text);
							// The measured width times 0.012 times BarWidth must not exceed the
							// control width. For example, 200 times 0.012 times 1 is 2.4, which
							// fails on a control 2 units wide. With BarWidth 0 the product is 0,
							// so the check never fails.
							if(actual_width_*0.012f*this.barWidth > this.Width)
								fit_error = true;
							else if(actual_width_*0.012f*this.barWidth > this.size.Width)
								fit_error = true;
						}
					}
					// A failed fit fills the bar area black and shows white error text instead of
					// drawing bars.
					if ( fit_error )
					{
						g.FillRectangle( System.Drawing.Brushes.Black, recto );
						string ERROR_TEXT =
							Resources2.ReportStrings.GetString("ErrBarcodeFit", "Barcode doesn't fit area too small");
						g.DrawString( ERROR_TEXT, this.Font, System.Drawing.Brushes.White, recto );
					}
					else
						barEngine.Draw( g, recto, this.text );
				}
				catch(Exception ex)
				{
					// Engine errors are shown inside the control rather than thrown. Data errors
					// show their own message, and other errors show a generic invalid-data text.
					g.FillRectangle( System.Drawing.Brushes.LightGray, recto );
					string errorText;
					if(ex is BarcodeEngine.BarcodeDataError)
						errorText = ex.Message;
					else
						errorText = Resources2.ReportStrings.GetString("BarCodeErrorInvalidData", "Invalid barcode data");
					g.DrawString( errorText, this.Font, System.Drawing.Brushes.Black, recto );
				}
				g.Restore(gs);
			}
		}
		#endregion

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter("DataDynamics.ActiveReports.Options.Code49Converter")]
		public DataDynamics.ActiveReports.Options.Code49Options Code49
		{
			get{ return this._code49; }
			set{ this._code49 = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			[TypeConverter("DataDynamics.ActiveReports.Options.QRCodeConverter")]
		public DataDynamics.ActiveReports.Options.QRCodeOptions QRCode
		{
			get{ return this._qrcode; }
			set{ this._qrcode = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			[TypeConverter("DataDynamics.ActiveReports.Options.PDF417Converter")]
		public DataDynamics.ActiveReports.Options.PDF417Options PDF417
		{
			get{ return this._pdf417; }
			set{ this._pdf417 = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			[TypeConverter("DataDynamics.ActiveReports.Options.Code128Converter")]
		public Code128Options Code128
		{
			get{ return this._code128; }
			set{ this._code128 = value; }
		}

		/// <summary>
		/// Copies every setting into the given engine. Draw, Render and UpdateAutoSize all call
		/// this before measuring or drawing, so a new setting must be added here to take effect.
		/// The enum casts rely on BarCodeStyle and BarCodeDirection having the same numeric values
		/// as the engine's enums.
		/// </summary>
		private void GetBarcodeOptions(BarcodeEngine barEngine)
		{
			// Truncates toward zero: a BarWidth of 1.7 reaches the engine as 1.
			barEngine.BarWidth = (int)this.barWidth;
			barEngine.Direction = (BarcodeEngine.EngineDirection)this.barCodeDir;
			barEngine.ForeColor = this.foreColor;
			// A Transparent back color is not passed, so the engine's BackColor is left untouched.
			if(this.backColor != System.Drawing.Color.Transparent)
				barEngine.BackColor = this.backColor;
			barEngine.Style = (BarcodeEngine.EngineStyle) this.barCodeStyle;

			//PDF417
			barEngine.PDF417ColCount = this._pdf417.Column;
			barEngine.PDF417RowCount = this._pdf417.Row;
			barEngine.PDF417SecurityLevel = this._pdf417.ErrorLevel;
			barEngine.PDF417Type = (int)this._pdf417.Type;

			//QRCode
			barEngine.QRCModel = (int)this._qrcode.Model;
			barEngine.QRCMask = (int)this._qrcode.Mask;
			barEngine.QRCVersion = this._qrcode.Version;
			barEngine.QRCConnection = this._qrcode.Connection;
			barEngine.QRCConnectionNumber = this._qrcode.ConnectionNumber;
			barEngine.QRCErrorLevel = (int)this._qrcode.ErrorLevel;

			//Code49
			barEngine.Code49Group = this._code49.Group;
			barEngine.Code49Grouping = this._code49.Grouping;

			//CheckSum
			barEngine.SetChecksum(this.isChecksumEnabled);

			//Code128 new
			barEngine.Dpi = this._code128.Dpi;
			barEngine.ModuleSize = this._code128.ModuleSize;
			barEngine.BarAdjust = this._code128.BarAdjust;
		}

		private void UpdateAutoSize()
		{
			// Does nothing when AutoSize is off.
			if(!AutoSize)
				return;

			BarcodeEngine barEngine = new BarcodeEngine();
			GetBarcodeOptions(barEngine);

            SizeF sz = barEngine.GetAutoSize(text,Size);
			// The engine measures horizontal bars, so for vertical directions the result is
			// swapped: 2.0 by 0.5 becomes 0.5 by 2.0.
			if ( this.barCodeDir == BarCodeDirection.BottomToTop || 
				 this.barCodeDir == BarCodeDirection.TopToBottom)
			{
				float temp = sz.Width;
				sz.Width = sz.Height;
				sz.Height = temp;
			}
			// An Empty result leaves the size alone, and Size is assigned only when it actually
			// differs.
			if(sz != System.Drawing.SizeF.Empty)
			{
                if( sz.Width != Size.Width ||  sz.Height != Size.Height)
				{
					Size = sz;
				}
			}
		}

		// barcode font
		private const string DefFont = @"Courier New";
		
		/// <summary>
		/// Page output works like Draw but in report units. The caption strip height comes from the
		/// font's line spacing, text goes through the Page API, and errors are thrown instead of
		/// painted.
		/// </summary>
		void IDesignableControl.Render(GraphicsCache cache, Page page, PointF pageOffset, float startPos, float endPos)
		{
			try
			{
				RectangleF rect = new RectangleF(this.location, this.size);
				rect.Offset(pageOffset);
				page.ControlInfoBegin(ControlType.Barcode, Name, rect);

				if( BackColor != System.Drawing.Color.Transparent && BackColor != System.Drawing.Color.Empty)
				{
					page.BackColor = BackColor;
					// The background height spans endPos minus startPos rather than the control's
					// own height.
					page.FillRect(location.X+pageOffset.X, location.Y+pageOffset.Y,  Width, endPos - startPos);
				}

				BarcodeEngine barEngine = new BarcodeEngine();
				GetBarcodeOptions(barEngine);

				// The Font.Height property is incorrect for one of the fonts in VS.Net RTM.
				// Use the GetLineSpacingMethod instead.
				FontFamily fontFamily = Font.FontFamily;
				// Line spacing over em height gives the line height in ems; multiplying by points
				// over 72 gives inches. At 1.125 em and 9 points, that is 1.125 times 0.125, about
				// 0.14.
				float lineSpacing = fontFamily.GetLineSpacing(font.Style);
				// Converts from the lineSpacing afforded in design units to points.
				float LineSpacingInPoints = ((float)lineSpacing / fontFamily.GetEmHeight(font.Style) ) * (font.SizeInPoints / 72f); 

				System.Drawing.RectangleF rectBorder = System.Drawing.RectangleF.Empty;
				string fx = this.Text;
				if(this.Style == BarCodeStyle.EAN128FNC1)
				{
					if(fx != null)
					{
						fx = fx.Replace("\r",string.Empty);
						fx = fx.Replace("\n",string.Empty);
					}
				}
				// Above puts the strip on the rectangle's first line and starts the bars below it;
				// Below puts the strip on the last line.
				if ( barCaptionPos == BarCodeCaptionPosition.Above )
				{
					rectBorder = rect;
					rectBorder.Height = LineSpacingInPoints;
					rect.Y += LineSpacingInPoints;
					rect.Height -= LineSpacingInPoints;
				}
				if ( barCaptionPos == BarCodeCaptionPosition.Below )
				{
					rectBorder = rect;
					rectBorder.Y = rect.Bottom - LineSpacingInPoints;
					rectBorder.Height = LineSpacingInPoints;
					rect.Height -= LineSpacingInPoints;
				}
				if ( barCaptionPos != BarCodeCaptionPosition.None )
				{
					page.ForeColor = ForeColor;
					StringAlignment alignment = barAlignment;

					// Maps the string alignment onto the page's text alignment. Any value other
					// than Near or Far, including Center, centers the caption.
					switch(alignment)
					{
						case StringAlignment.Near:
							page.TextAlignment = TextAlignment.Left;
							break;
						case StringAlignment.Far:
							page.TextAlignment = TextAlignment.Right;
							break;
						default:
							page.TextAlignment = TextAlignment.Center;
							break;
					}
					page.Font = this.Font;
					SizeF sz = page.MeasureText(fx);
					bool fx_ = false;
					// The caption is clipped to its strip only when its measured width exceeds the
					// control width, and the clip is restored after drawing.
					if(sz.Width > Width)
					{
						page.SaveClip();
						page.IntersectClip(rectBorder);
						fx_ = true;
					}
					page.RightToLeft = false;
					page.DrawText(fx, rectBorder.Left, rectBorder.Top,rectBorder.Width,rectBorder.Height);
					if(fx_)
						page.RestoreClip();
				}

				// Empty text skips the bars entirely, while the caption and background still
				// render.
				if ( this.text != null && this.text.Length != 0 )
				{
					barEngine.SetChecksum(this.isChecksumEnabled);
					bool fit_error = false;
					// Same fit test as Draw, but against the bar rectangle left after the caption,
					// and applied to every style.
					if(Direction == BarCodeDirection.TopToBottom || Direction == BarCodeDirection.BottomToTop)
					{
						RectangleF rct = System.Drawing.RectangleF.Empty;
						rct.X = rect.X;
						rct.Y = rect.Y;
						rct.Width = rect.Height;
						rct.Height = rect.Width;
						float actual_width_ = barEngine.CalcSize(rct,text);
						if(actual_width_*0.012f*this.barWidth > rect.Height)
							fit_error = true;
						else if(actual_width_*0.012f*this.barWidth > rect.Height)
							fit_error = true;
					}
					else
					{
						float actual_width_ = barEngine.CalcSize(rect,text);
						if(actual_width_*0.012f*this.barWidth > rect.Width)
							fit_error = true;
						else if(actual_width_*0.012f*this.barWidth > rect.Width)
							fit_error = true;
					}
					if ( fit_error )
					{
						// The error box uses a fixed English message and an 8-point Arial font
						// rather than the control's font.
						const string ERROR_TEXT = "Area too small for barcode";
						page.BackColor = System.Drawing.Color.Black;
						page.FillRect(rect.Left, rect.Top, rect.Width, rect.Height);
						
						page.Font = new Font("Arial", 8);
						page.ForeColor = System.Drawing.Color.White;
						page.DrawText(ERROR_TEXT, rect.Left, rect.Top,rect.Width,rect.Height);
					}
					else
						barEngine.Draw( page, rect, this.text );
				}
			}
			catch(Exception ex)
			{
				// Engine data errors are rethrown as BarCodeDataException, carrying the engine
				// message and the original as inner exception. Other exceptions are rethrown.
				if(ex is BarcodeEngine.BarcodeDataError)
				{
					throw new BarCodeDataException(((BarcodeEngine.BarcodeDataError)(ex)).Message,ex);
				}
				else
					throw ex;
			}
		}
	}
}
