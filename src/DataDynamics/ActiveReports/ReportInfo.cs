/*
 * A report control that shows text built from a format string holding placeholder tokens for page
 * number, page count and the report's run date and time. The displayed text starts as a copy of
 * the format string; DoDateTime, axw and axv then replace tokens in that copy in place, and
 * ResetText restores the placeholders for the next pass. Appearance properties all read and write
 * a CssRuleStyle object, so colors, font, alignment and wrapping travel inside its CSS text. The
 * control persists itself as a compact binary record (QuickSave/QuickLoad) or as XML attributes
 * (WriteXml/ReadXml). FlexSize, CalcCut, CanCut and Render let the page engine size the box, place
 * page breaks on line boundaries and draw only the lines below a break.
 */
using System;
using System.Drawing;
using System.Xml;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design.Serialization;
using System.IO;
using DataDynamics.ActiveReports.Design;
using DataDynamics.ActiveReports.InternalC;
using DataDynamics.ActiveReports.Document;
using MivoVia;
namespace DataDynamics.ActiveReports{
	[ToolboxItem(true),
	DefaultProperty("Text"),
	DefaultSize(1.0F, 0.2F)]
	public sealed class ReportInfo : ARControl, IPersistControl, IDesignableControl,ISupportInitialize{
		/// <summary>
		/// Initializes a new report info box, one inch wide and 0.2 inch high.
		/// </summary>
		public ReportInfo()
		{
			// Created before anything else so that getters such as Font and ForeColor return the
			// style's values rather than their fallbacks.
			_StyleElement = new CssRuleStyle();
			Size = new SizeF(1f, 0.2f);
		}
		#region InfoData
		/// <summary>
		/// The two date tokens omit the closing brace because a format may follow the name, as in
		/// {RunDateTime:HH}; the page tokens must match exactly.
		/// </summary>
		private const string dateInfo="{Date";
		private const string pageNumberInfo="{PageNumber}";
		private const string pageCountInfo="{PageCount}";
		private const string dateTimeInfo="{RunDateTime";
		/// <summary>
		/// False only between BeginInit and EndInit; the ClassName setter checks it to decide
		/// whether the style is updated at once.
		/// </summary>
		private bool AutoInit=true;
		private string _ClassName;
		/// <summary>
		/// Working copy of formatString whose tokens are replaced in place; once replaced they are
		/// gone until FormatString is set again or ResetText runs.
		/// </summary>
		private string text;
		private string formatString;
		private bool multiLn=true;
		private bool rtl=false;
		private bool _canGrow=true;
		private bool _canShrink=false;
		private CssRuleStyle _StyleElement;
		private SummaryType summaryType;
		private SummaryFunc summaryFunc;
		private string summaryGroup;
		private SummaryRunning summaryRunning;
		internal bool isLayoutDirty;
		private TextLayout tp;
		private DateTime _Date;
		#endregion
		#region  ARControl flexsize stuff
		[Category("Data"), 
		BrowsableAttribute(false), 
		DefaultValueAttribute("ReportInfo")] 
		public string Text{
			get { return text; }
		}
		[
		TypeConverterAttribute("DataDynamics.ActiveReports.Design.ReportFormatStringConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")
		,Category("Appearance"), 
		DefaultValueAttribute("")]
		public string FormatString{
			get { return formatString; }
			// Also resets the working text, so every token in the new format is pending again.
			set {
				formatString = value;
				text = value;
			}
		}
		[Category("Behavior"), 
		DefaultValueAttribute(true)]
		public bool MultiLine{
			get{ return multiLn; }
			set{
				multiLn = value; 
			}
		}
		[Category("Behavior"), 
		DefaultValueAttribute(false)]
		public bool RightToLeft{
			get{ return rtl; }
			set {
				rtl = value;
			}
		}
		[Category("Behavior"),
		DefaultValueAttribute(true)]
		public bool CanGrow{
			get{return _canGrow;}
			set{_canGrow = value;}
		}
		[Category("Behavior"),
		DefaultValueAttribute(false)]
		public bool CanShrink{
			get{return _canShrink;}
			set{_canShrink=value;}
		}
		internal SummaryType SummaryType{
			get {return summaryType;}
			set {
				summaryType = value;
			}
		}
		internal SummaryFunc SummaryFunc {
			get {return summaryFunc;}
			set{ summaryFunc = value;}
		}
		[Category("Summary"),
		DefaultValue( SummaryRunning.None )]
		public SummaryRunning SummaryRunning {
			get {return summaryRunning;}
			set { summaryRunning = value;}
		}
		[
		TypeConverterAttribute("DataDynamics.ActiveReports.Design.SummaryGroupConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff"),
		Category("Summary"), 
		DefaultValue( null )]
		public string SummaryGroup {
			get {return summaryGroup;}
			set{ summaryGroup = value;}
		}
		
		#region FlexSize
		bool IDesignableControl.SupportsFlexSize(){
			return true;
		}
		/// <summary>
		/// Returns true only when it changed the ref size. Growth applies when the measured height
		/// exceeds the control's stored height; otherwise, with CanShrink, the measured height is
		/// taken even if equal. Example: stored height 0.2, measured 0.35 and CanGrow set gives
		/// 0.35 and true.
		/// </summary>
		bool IDesignableControl.FlexSize(GraphicsCache cache, ref SizeF size){
			// With neither flag the box keeps its designed size and nothing is measured.
			if(!_canGrow && !_canShrink) return false;
			SizeF newsize;
			// Empty text measures as zero, so a shrinkable box collapses to zero height.
			if(Text==null||Text.Length==0)
				newsize= new SizeF(0F,0F);
			else{
				if(tp==null) 
					tp=new TextLayout();
				tp.Text=Text;
				tp.Font(0,tp.Text.Length,Font,ForeColor);
				tp.IsMultiline=multiLn;
				// InchesPerPoint is 1/72, the same factor applied to point sizes below. The border
				// offset is taken off each side before measuring and added back afterwards. For
				// example, an offset of 2 adds 2 * 2 / 72 = 0.0556 to the width.
				newsize=tp.GetPreferredSize(cache,size.Width-InchesPerPoint*horizontalBorderOffset*2f);
				newsize.Width+=InchesPerPoint*horizontalBorderOffset*2f;
				newsize.Height+=InchesPerPoint*verticalBorderOffset*2f;
			}
			// this.size is the control's stored size, while size is the caller's ref value being
			// adjusted.
			if(newsize.Height>this.size.Height && _canGrow){
				size.Height = newsize.Height;
				return true;
			}
			if(newsize.Height<=this.size.Height && _canShrink){
				if(newsize.Height==0)
					size.Height=0.0f;
				else size.Height = newsize.Height;
				return true;
			}
			return false;
		}
		#endregion FlexSize
		#endregion
		#region Properties
		[
		TypeConverterAttribute("DataDynamics.ActiveReports.Design.ReportClassNameConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")
		,DefaultValueAttribute("Normal")
		,Category("Data")]
		public  string ClassName {
			get { return _ClassName; }
			// The guard below reduces to AutoInit or no site: while initializing inside a designer
			// site only the name is stored, and EndInit pushes it to the style later.
			set {
				if (_ClassName==value) return;
				_ClassName= value;
				ISite site=null;
				IComponent item= this;
				if (item!=null)  
					site = item.Site;
				if (this._StyleElement != null)
				{
					// When AutoInit holds, the name is read back from the style so the field
					// matches whatever the style kept.
					if(AutoInit ||((site==null) && !AutoInit) || ((site !=null) && AutoInit))    
					{
						_StyleElement.ClassName2=value;
						if (AutoInit)
							_ClassName=_StyleElement.ClassName2;
					}
				}
			}
		}
		/// <summary>
		/// Rebuilds the text from the format string, resolves run date tokens, then puts val's
		/// string in place of the page number token; a null val or format leaves text as it was.
		/// </summary>
		void IDesignableControl.SetDefaultBoundValue(object val){
			if(val==null)return;
			if(formatString==null)return;
				text=formatString;
			DoDateTime();
			text=text.Replace(pageNumberInfo,val.ToString());
		}
		#region Serialization
		/// <summary>
		/// Accepts only primitive, string, DateTime and DBNull values; null gives false with
		/// TypeCode.Empty.
		/// </summary>
		private bool TryGetTypeCode(object Value, out TypeCode typeCode)
		{
			typeCode=TypeCode.Empty;
			if(Value == null) return false;
			typeCode=Type.GetTypeCode(Value.GetType());
			switch(typeCode)
			{
				case TypeCode.DBNull:
				case TypeCode.Boolean:
				case TypeCode.Byte:
				case TypeCode.Char:
				case TypeCode.DateTime:
				case TypeCode.Decimal:
				case TypeCode.Double:
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
				case TypeCode.SByte:
				case TypeCode.Single:
				case TypeCode.String:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64:
					return true;
				case TypeCode.Empty:
				case TypeCode.Object:
				default:
					return false;
			}
		}
		/// <summary>
		/// Writes the type code as an Int16 and then the value, so ReadValue can pick the matching
		/// read. DBNull, Empty and Object write only the code.
		/// </summary>
		private void WriteValue(BinaryWriter writer, object val, TypeCode typeCode)
		{
			writer.Write((short) typeCode);
			switch(typeCode)
			{
				case TypeCode.Boolean:{writer.Write((bool)val);return;}
				case TypeCode.Byte:{writer.Write((byte)val);return;}
				case TypeCode.Char:{writer.Write((char)val);return;}
				// Stored as seven Int32 parts, so ticks below a millisecond and the DateTime kind
				// are not kept.
				case TypeCode.DateTime:
				{
					DateTime dt=(DateTime)val;
					writer.Write(dt.Year);
					writer.Write(dt.Month);
					writer.Write(dt.Day);
					writer.Write(dt.Hour);
					writer.Write(dt.Minute);
					writer.Write(dt.Second);
					writer.Write(dt.Millisecond);
					return;
				}
				case TypeCode.Decimal:{writer.Write((decimal)val);return;}
				case TypeCode.Double:{writer.Write((double)val);return;}
				case TypeCode.Int16:{writer.Write((short)val);return;}
				case TypeCode.Int32:{writer.Write((int)val);return;}
				case TypeCode.Int64:{writer.Write((long)val);return;}
				case TypeCode.SByte:{writer.Write((sbyte)val);return;}
				case TypeCode.Single:{writer.Write((float)val);return;}
				case TypeCode.String:{writer.Write((string)val);return;}
				case TypeCode.UInt16:{writer.Write((ushort)val);return;}
				case TypeCode.UInt32:{writer.Write((uint)val);return;}
				case TypeCode.UInt64:{writer.Write((ulong)val);return;}
				case TypeCode.DBNull:return;
				case TypeCode.Empty:return;
				case TypeCode.Object:return;
			}
		}
		/// <summary>
		/// Must read exactly what WriteValue wrote; Empty, Object and unknown codes come back as
		/// null, DBNull as DBNull.Value.
		/// </summary>
		private object ReadValue(BinaryReader reader)
		{
			TypeCode typeCode=(TypeCode)reader.ReadInt16();
			switch(typeCode)
			{
				case TypeCode.Boolean:{return reader.ReadBoolean();}
				case TypeCode.Byte:{return reader.ReadByte();}
				case TypeCode.Char:{return reader.ReadChar();}
				case TypeCode.DateTime:
					int yr=reader.ReadInt32();
					int month=reader.ReadInt32();
					int day=reader.ReadInt32();
					int hour=reader.ReadInt32();
					int minute=reader.ReadInt32();
					int sec=reader.ReadInt32();
					int msec=reader.ReadInt32();		
					return new DateTime(yr,month,day,hour,minute,sec,msec);
				case TypeCode.DBNull:return DBNull.Value;
				case TypeCode.Decimal:{return reader.ReadDecimal();}
				case TypeCode.Double:{return reader.ReadDouble();}
				case TypeCode.Int16:{return reader.ReadInt16();}
				case TypeCode.Int32:{return reader.ReadInt32();}
				case TypeCode.Int64:{return reader.ReadInt64();}
				case TypeCode.SByte:{return reader.ReadSByte();}
				case TypeCode.Single:{return reader.ReadSingle();}
				case TypeCode.String:{return reader.ReadString();}
				case TypeCode.UInt16:{return reader.ReadUInt16();}
				case TypeCode.UInt32:{return reader.ReadUInt32();}
				case TypeCode.UInt64:{return reader.ReadUInt64();}
			}
			return null;
		}
		/// <summary>
		/// One bit per optional field of the binary record; a clear bit means the field was left at
		/// its default and nothing follows for it.
		/// </summary>
		private enum ControlFlags : uint{
			HasText=1u,
			HasStyle=2u,
			HasClassName=16u,
			NotMultiLine=128u,
			HasFormatString=256u,
			HasSummaryFunc=512u,
			HasSummaryGroup=1024u,
			HasSummaryRunning=2048u,
			HasSummaryType=4096u,
			HasExtra=8192u
		}
		/// <summary>
		/// Record layout: the base control data, a uint flag word, then present fields in fixed
		/// order: text, style, class name, multiline, format string, then summary function, type
		/// and running as bytes and the summary group. QuickLoad reads in the same order, so both
		/// must change together.
		/// </summary>
		void IDesignableControl.QuickSave(BinaryWriter binWriter){
			WriteBinary(binWriter);
			uint flag=0;
			if(text!=null&&text.Length>0)
				flag|=(uint) ControlFlags.HasText;
			string style=_StyleElement.CssText;
			if(style.Length>0)
				flag|=(uint) ControlFlags.HasStyle;
			string className ;
			className = ClassName;
			if(className!=null && className!="Normal" && className.Length>0)
				flag |= (uint) ControlFlags.HasClassName;
			// The flag alone carries the information; the bool written is always false here.
			if(!multiLn)
				flag |= (uint) ControlFlags.NotMultiLine;
			if(formatString!=null&&formatString.Length>0)
				flag |= (uint) ControlFlags.HasFormatString;
			// Sum is treated as the default function, so a byte is written only for other
			// functions.
			if(summaryFunc!=SummaryFunc.Sum)
				flag |= (uint) ControlFlags.HasSummaryFunc;
			if((summaryGroup!=null) && summaryGroup.Length>0)
				flag |= (uint) ControlFlags.HasSummaryGroup;
			if(summaryRunning!=SummaryRunning.None)
				flag |= (uint) ControlFlags.HasSummaryRunning;
			if(summaryType!=SummaryType.None)
				flag |= (uint) ControlFlags.HasSummaryType;
			binWriter.Write((uint)flag);	
			if((flag & (uint) ControlFlags.HasText)!=0)
				binWriter.Write(text);
			if((flag & (uint) ControlFlags.HasStyle)!=0)
				binWriter.Write(style);
			if((flag & (uint) ControlFlags.HasClassName)!=0)
				binWriter.Write(className);
			if((flag & (uint) ControlFlags.NotMultiLine)!=0)
				binWriter.Write(multiLn);
			if((flag & (uint) ControlFlags.HasFormatString)!=0)
				binWriter.Write(formatString);
			// The summary block is entered only when at least one summary bit is set.
			if((flag & (uint)(ControlFlags.HasSummaryFunc | ControlFlags.HasSummaryType | ControlFlags.HasSummaryRunning | ControlFlags.HasSummaryGroup))!=0)
			{
				if((flag & (uint) ControlFlags.HasSummaryFunc)!=0)
					binWriter.Write((byte) summaryFunc);
				if((flag & (uint) ControlFlags.HasSummaryType)!=0)
					binWriter.Write((byte) summaryType);
				if((flag & (uint) ControlFlags.HasSummaryRunning)!=0)
					binWriter.Write((byte)  summaryRunning);
				if((flag & (uint) ControlFlags.HasSummaryGroup)!=0)
					binWriter.Write(summaryGroup);
			}
		}
		/// <summary>
		/// Each field missing from the record is reset to its default, so loading into an existing
		/// instance does not keep earlier values.
		/// </summary>
		void IDesignableControl.QuickLoad(BinaryReader binReader){
			ReadBinary(binReader);
			uint flag=binReader.ReadUInt32();
			if((flag & (uint) ControlFlags.HasText)!=0)
    		{
				text=binReader.ReadString();
			}
			else text=null;
			if((flag & (uint) ControlFlags.HasStyle)!=0)
				Style=binReader.ReadString();
			else
				Style="";
			if((flag & (uint) ControlFlags.HasClassName)!=0)
				ClassName=binReader.ReadString();
			else
				ClassName="Normal";
			if((flag & (uint) ControlFlags.NotMultiLine)!=0)
				multiLn=binReader.ReadBoolean();
			else
				multiLn=true;
			if((flag & (uint) ControlFlags.HasFormatString)!=0)
				formatString=binReader.ReadString();
			else
				formatString=null;
			if((flag & (uint) (ControlFlags.HasSummaryFunc | ControlFlags.HasSummaryType | ControlFlags.HasSummaryRunning | ControlFlags.HasSummaryGroup))!=0)
			{
				if((flag & (uint) ControlFlags.HasSummaryFunc)!=0)
					summaryFunc=(SummaryFunc) binReader.ReadByte();
				else
					summaryFunc=SummaryFunc.Sum;
				if((flag & (uint) ControlFlags.HasSummaryType)!=0)
					summaryType=(SummaryType) binReader.ReadByte();
				else
					summaryType=SummaryType.None;
				if((flag & (uint) ControlFlags.HasSummaryRunning)!=0)
					summaryRunning=(SummaryRunning) binReader.ReadByte();
				else
					summaryRunning=SummaryRunning.None;
				if((flag & (uint) ControlFlags.HasSummaryGroup)!=0)
					summaryGroup=binReader.ReadString();
			}
			else
			{
				summaryType=SummaryType.None;
				summaryFunc=SummaryFunc.Sum;
				summaryRunning=SummaryRunning.None;
				summaryGroup=null;
			}
		}
		#endregion
		/// <summary>
		/// The CSS text of the style object; the setter skips the assignment when the text is
		/// unchanged.
		/// </summary>
		[Category("Appearance"), 
		LocalizableAttribute(true)]
		public string Style {
			get {
				if(_StyleElement!=null) 
					return _StyleElement.CssText;
				return string.Empty;
			}
			set{
				if (_StyleElement!=null ) 
				{
					if (_StyleElement.CssText!=value) 
						_StyleElement.CssText = value;
				}
			}
		}
		/// <summary>
		/// Hidden from designer serialization because the value lives in the style object, which is
		/// saved through Style.
		/// </summary>
		[Category("Appearance"), 
		DefaultValue(typeof(System.Drawing.Color), "Black"),
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Color ForeColor {
			get {
				if(_StyleElement!=null)
					return _StyleElement.ForeColor2;
				return System.Drawing.Color.Black;
			}
			set{
				if (_StyleElement==null) return;
				_StyleElement.ForeColor2 = value;
			}
		}
		[DefaultValue(typeof(System.Drawing.Color), "Transparent"), 
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
		Category("Appearance")]
		public System.Drawing.Color BackColor{
			get{
				if (_StyleElement!=null )
					return _StyleElement.BackColor2;
				return System.Drawing.Color.Transparent;
			}
			set{
				if (_StyleElement==null) return;
				_StyleElement.BackColor2 = value;
			}
		}
		[Category("Appearance"),   
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public Font Font{
			get {
				if(Name == "txtPF")
				{
					System.Console.WriteLine( "" );
				}
				if(_StyleElement!=null)
					return _StyleElement.DisplayFont;
				return null;
			}
			set{
				if(Name == "txtPF")
				{
					System.Console.WriteLine( "" );
				}	
				if (_StyleElement==null) return;
				_StyleElement.DisplayFont=value; 
			}
		}
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), 
		Category("Behavior"), 
		DefaultValue(true)]
		public bool WordWrap{
			// Any white-space setting other than NoWrap reads as wrapping.
			get{
				if(_StyleElement!=null)
				{
					ddWhiteSpaceTypes ws=_StyleElement.WhiteSpace2;
					if(ws==ddWhiteSpaceTypes.NoWrap)return false;
					return true;
				}
				return true;
			}
			set{
				if(_StyleElement!=null)
				{
					// Turning wrapping on sets Inherit, not an explicit wrap value, so the
					// effective behavior follows the inherited setting.
					if(value)
						_StyleElement.WhiteSpace2=ddWhiteSpaceTypes.Inherit;
					else
						_StyleElement.WhiteSpace2=ddWhiteSpaceTypes.NoWrap;
				}
			}
		}
		[DefaultValue(VerticalTextAlignment.Top), 
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
		Category("Appearance")]
		public VerticalTextAlignment VerticalAlignment{
			get{
				if(_StyleElement!=null)
					return ARControl.ToVerticalTextAlignment(_StyleElement.VerticalAlign2);
				return VerticalTextAlignment.Top;
			}
			set{
				if (_StyleElement==null) return;
				_StyleElement.VerticalAlign2 = ARControl.ToCssVerticalAlign(value);
			}
		}
		[DefaultValue(TextAlignment.Left),
		Category("Appearance"), 
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public TextAlignment Alignment {
			get {
				if(_StyleElement!=null)
					return ARControl.ToTextAlignment(_StyleElement.TextAlign2);
				return TextAlignment.Left;
			}
			set{
				if (_StyleElement==null) return;
				_StyleElement.TextAlign2 = ARControl.ToCssTextAlign(value);
			}
		}
		#endregion
		#region Design Time
		/// <summary>
		/// Gives the style object the sheet in which its class name is looked up.
		/// </summary>
		void IDesignableControl.SetStyleSheet(StyleSheet sheet){
			this._StyleElement.AttachStyleSheet(sheet);
		}

		#endregion
		#region Paint
		/// <summary>
		/// Design-time drawing: the rectangle is offset, converted to device units, filled unless
		/// the back color is transparent or empty, and the text is laid out inside the border
		/// insets.
		/// </summary>
		void IDesignableControl.Draw(IARControlSite controlSite, GraphicsCache cache, PointF offsetP){
			System.Drawing.Graphics gr=cache.Graphics;

			RectangleF rectArea= new RectangleF(location, size);
			rectArea.Offset(offsetP);

			controlSite.ToDeviceF(rectArea);

			Rectangle newRect = controlSite.ToDevice(rectArea);
			if(BackColor!=Color.Transparent && BackColor!=Color.Empty){
				gr.FillRectangle(new SolidBrush(BackColor), newRect);
			}

			// With no text the control's Name is stored into text and drawn in its place.
			if(text==null) text=Name;
			if(text!=null){
				TextLayout tp=new TextLayout();
				tp.Text=text;
				tp.Font(0,tp.Text.Length,Font,ForeColor);
				tp.LeftToRight=Alignment;
				tp.TopDown=VerticalAlignment;
				tp.IsMultiline=MultiLine;
				tp.WrapAttribute=WordWrap;
				tp.IsRTL=rtl;
				// Inflate with negative values takes the border offset off each side, so the width
				// shrinks by twice the horizontal offset.
				rectArea.Inflate(-(InchesPerPoint * horizontalBorderOffset),-(InchesPerPoint * verticalBorderOffset));
				tp.Prepare(cache,rectArea.Width);
				string[] strs=tp.GetLines();
				if(strs==null) strs=new string[0];
				// A lone line is drawn left aligned instead of justified.
				if(strs.Length==1 && tp.LeftToRight==TextAlignment.Justify) tp.LeftToRight=TextAlignment.Left;
				tp.WantBox=false;
				tp.Paint(cache, rectArea);
			}
		}
		#endregion Paint
		#region CalcCut
		#region IPageSection Members

		/// <summary>
		/// Moves pos back to a line boundary so a page break does not cut through text. Otherwise
		/// pos becomes a whole number of line advances plus the top pad, or 0 when not even one
		/// line fits.
		/// </summary>
		bool IDesignableControl.CalcCut(ref float pos) {
			float pad=InchesPerPoint * verticalBorderOffset;
			// Middle-aligned text is measured with GDI+ at screen DPI, since its lines do not
			// start at the top pad.
			if(VerticalAlignment==VerticalTextAlignment.Middle)
			{
				Graphics gr = Graphics.FromHwnd(IntPtr.Zero);
				float mx=gr.DpiX;
				float my=gr.DpiY;
				StringFormat sFormat= StringFormat.GenericDefault.Clone() as StringFormat;
				sFormat.LineAlignment=StringAlignment.Center;
				Region[] regions = new Region[0];
				if ((Text!=null) &&(Text.Length>0))
				{						
					// Only one character range is set, so regions holds at most one element.
					sFormat.SetMeasurableCharacterRanges(new CharacterRange[]{new CharacterRange(0, Text.Length-1)});
					// Width and Height are in inches; multiplying by DPI gives pixels, and
					// dividing the region bottom by DpiY converts back.
					regions =  gr.MeasureCharacterRanges(Text, this.Font, RectangleF.FromLTRB(0,0,(float)((double)(Width) * mx),(float)((double)(Height) * my)), sFormat);
				}
				Region prevRegion = null;
				if (regions.Length>0)
				{
					// False means the text's bottom plus pad lies below pos, so no cut at pos is
					// allowed.
					if (regions[0].GetBounds(gr).Bottom/my + pad > pos) 
						return false;
					foreach (Region region in regions)
					{
						if (region.GetBounds(gr).Bottom/my + pad > pos)
						{
							pos = prevRegion.GetBounds(gr).Bottom/my + pad;
							return true;
						}
						prevRegion = region;
					}
				}					
				return true;
			}
			Font font=Font;
			FontFamily ff=font.FontFamily;
			int ls=ff.GetLineSpacing(font.Style);
			float fontSize=font.SizeInPoints;
			// Line advance in inches: line spacing over em height times point size over 72.
			// Example: spacing 2300 over em 2000 at 12 pt gives 1.15 * 0.1667 = 0.1917.
			float lineAdv=((float)ls / (float)ff.GetEmHeight(font.Style)) * (fontSize/72f);
			// Example: pos 0.5, pad 0 and advance 0.1917 give q = 2, so pos becomes 0.383.
			int q = (int)((pos-pad) / lineAdv);
			if(q==0) pos=0f; else pos=(float) q*lineAdv + pad;
			return true;
		}

		/// <summary>
		/// True when pos lies past the control or already sits on a line boundary by CalcCut's
		/// rule, so a pos CalcCut produced always passes.
		/// </summary>
		bool IDesignableControl.CanCut(float pos) {
			if(pos > Height) return true;
			Font font=Font;
			FontFamily ff=font.FontFamily;
			int ls=ff.GetLineSpacing(font.Style);
			float fontSize=font.SizeInPoints;
			float lineAdv=((float)ls / (float)ff.GetEmHeight(font.Style)) * (fontSize/72f);
			int q = (int)((pos-(InchesPerPoint * verticalBorderOffset)) / lineAdv);
			float newpos;
			if(q==0) newpos=0f; else newpos=(float) q*lineAdv + (InchesPerPoint * verticalBorderOffset);
			float chk=Math.Abs(newpos-pos);
			// Tolerance absorbs float rounding between the two computations.
			if(chk < 0.00001f) return true;
			return false;
		}
		#endregion
		#endregion
		
		#region PageSection
		/// <summary>
		/// Draws the slice of the control between startPos and endPos on the page, skipping whole
		/// lines that belong above startPos.
		/// </summary>
		void IDesignableControl.Render(GraphicsCache cache, Document.Page page, PointF pageOffset, float startPos, float endPos){
			RectangleF rect = RectangleF.Empty;
			rect.X = location.X + pageOffset.X;
			rect.Y = location.Y + pageOffset.Y + startPos;
			rect.Width = size.Width;
			rect.Height = endPos - startPos;
			page.ControlInfoBegin(DataDynamics.ActiveReports.Document.ControlType.ReportInfo,Name,rect);
			// A box shrunk to zero height draws no background.
			if(BackColor!=Color.Transparent && BackColor!=Color.Empty && size.Height!=0f){
				page.BackColor=BackColor;
				page.FillRect(location.X + pageOffset.X, location.Y +
					pageOffset.Y + startPos, size.Width, endPos - startPos);
			}
            // Run date tokens are resolved on each render; if they were already replaced this
            // changes nothing.
            DoDateTime();
            // Null or empty text becomes one space so DrawText always gets a line.
            if (text == null) text = " ";
			if(text!=null && text.Length==0)
				text=" ";
			if(text!=null && text.Length>0 ) {
				page.TextAngle=0;
				page.ForeColor=ForeColor;
				page.Font=Font;
				TextLayout tp=new TextLayout();
				tp.Text=text;
				tp.Font(0,tp.Text.Length,Font,ForeColor);
				tp.LeftToRight=Alignment;
				tp.TopDown=VerticalAlignment;
				tp.IsMultiline=MultiLine;
				// Pad is zeroed because the border insets are applied to the bounds below.
				tp.Pad=0f;
				tp.WrapAttribute=WordWrap;
				
				RectangleF newbounds=new RectangleF(pageOffset.X + location.X, pageOffset.Y + location.Y, size.Width, size.Height);
				newbounds.Inflate(-(InchesPerPoint * horizontalBorderOffset),-(InchesPerPoint * verticalBorderOffset));
				tp.Prepare(cache,newbounds.Width);
				string[] strs=tp.GetLines();
				if(strs==null) strs=new string[0];
				if(startPos>0) {
					Font font=Font;
					FontFamily ff=font.FontFamily;
					int ls=ff.GetLineSpacing(font.Style);
					float fontSize=font.SizeInPoints;
					float lineAdv=((float)ls / (float)ff.GetEmHeight(font.Style)) * (fontSize/72f);
					// Example: advance 0.2 and startPos 0.45 give startStr 2, so the first two
					// lines are dropped and the bounds move down by 0.4.
					int startStr=(int)(startPos / lineAdv);
					// When every line was already drawn above the break, nothing more is drawn.
					if(startStr>=strs.Length) return;
					int newlen=strs.Length-startStr;
					if(newlen>0) {
						string[] newstrs=new string[newlen];
						Array.Copy(strs,startStr,newstrs,0,newlen);
						newbounds.Offset(0, ((float)startStr * lineAdv));
						strs=newstrs;
					}
					// The height shrinks by the part of the box above the break, less the top pad.
					newbounds.Height-=startPos-InchesPerPoint*verticalBorderOffset;
				}

				// A single-line justified slice is drawn left aligned, as in design-time drawing.
				if(strs.Length==1 && Alignment==TextAlignment.Justify) page.TextAlignment=TextAlignment.Left;
				else page.TextAlignment=Alignment;
				page.VerticalTextAlignment=VerticalAlignment;
				page.RightToLeft=rtl;
				page.DrawText(strs, newbounds.Left, newbounds.Top, newbounds.Width, newbounds.Height );			
			}
		}
		#endregion
		#region Global Doc Variables
		[DefaultValue(typeof(DateTime)),
		Category("Data")]
		internal DateTime Date
		{
			get{return _Date;}
			set{_Date=value;}
		}
		/// <summary>
		/// Puts value's string in place of the page number token after resolving run date tokens;
		/// needs a format string and existing text.
		/// </summary>
		internal void axw(object value)
		{
			if(value==null) return;
			if(formatString==null) return;
			if(text==null) return;
            DoDateTime();
			text=text.Replace(pageNumberInfo,value.ToString());
		}
		/// <summary>
		/// Page count counterpart of axw; it resolves date tokens even when text is null and does
		/// not require a format string.
		/// </summary>
		internal void axv(object value)
		{
			if(value==null) return;
			DoDateTime();
			if (text!=null) 
				text=text.Replace(pageCountInfo,value.ToString());
		}
		/// <summary>
		/// Checks the format string rather than text, so the answer stays true after the token has
		/// been replaced.
		/// </summary>
		internal bool ContainsPageNumberToken()
		{
			if(formatString==null) return false;
			int index=formatString.IndexOf(pageNumberInfo);
			if(index!=-1) return true;
			return false;
		}
		/// <summary>
		/// True whenever a summary type other than None is set.
		/// </summary>
		internal bool NewPageGroupSummaryBugFixed()
		{
			return summaryType != SummaryType.None;
		}
		internal bool NewPageGroupSumTotalBugFixed()
		{
			return ContainsPageCountToken();
		}
		internal bool ContainsPageCountToken()
		{
			if(formatString==null) return false;
			int index=formatString.IndexOf(pageCountInfo);
			if(index!=-1) return true;
			return false;
		}
		/// <summary>
		/// Replaces every {RunDateTime...} token in text with the root report's RunDateTime
		/// formatted by the part after the optional colon. Each pass takes the first token up to
		/// the next brace, formats, replaces all copies of that exact token, and repeats until none
		/// remain. Returns false when there is no token, the brace is missing, the root is not an
		/// ActiveReport3 or formatting throws; true once all were replaced.
		/// </summary>
		private bool DoDateTime()
		{
			string original=null;
			string replace=null;
			string str ;
			while(true){
			try
			{
				if(text==null) return false;
				str=this.text;
				int startIndex=str.IndexOf(dateTimeInfo);
				if (startIndex==-1) return false;        			
				int endBraceIndex=-1;
				string dtString=null;                
				if(startIndex==-1)return false;
				str.Substring(startIndex);
				if(startIndex==-1)return false;
				endBraceIndex=str.IndexOf("}",startIndex);
				if(startIndex==-1 || endBraceIndex==-1)
					return false;
			    dtString=  str.Substring(startIndex,endBraceIndex-startIndex+1);
				if(dtString==null) return false;
				original=dtString; //"{RunDateTime:dddd, mm dd, yyyy hh:mm:ss}"
				// With no colon the format becomes empty, and DateTime.ToString with an empty
				// format uses the general pattern.
				dtString=dtString.Substring(dateTimeInfo.Length);//":dddd, mm dd, yyyy hh:mm:ss}"
				dtString=dtString.Replace("}","").Trim(); //":dddd, mm dd, yyyy hh:mm:ss"
				if(dtString.StartsWith(":"))
					dtString=dtString.Substring(1);  //"dddd, mm dd, yyyy hh:mm:ss"
				replace=dtString;
			    
			}catch(Exception){
					return false;
				}
				// Parsed tokens stay in text unchanged when the root is not an ActiveReport3.
				if(!(reportRoot is ActiveReport3))
					return false;
				try
				{
					string dt=null;
					if(text.IndexOf(dateTimeInfo)!=-1 && reportRoot!=null)
					{
						ActiveReport3 rpt=null;
						rpt=reportRoot as ActiveReport3;
						if(rpt!=null)
						{
							dt=rpt.RunDateTime.ToString(replace);
							text=text.Replace(original,dt);
						}
					}
				}catch(Exception){
					return false;
				}
				if(text.IndexOf(dateTimeInfo)==-1)
				   break;
			}
			return true;
		}

		/// <summary>
		/// Restores the placeholders so the next page can substitute its own values.
		/// </summary>
		internal void ResetText()
		{
			text=formatString;
		}
		#endregion

		/// <summary>
		/// Marks the start of designer initialization; see the ClassName setter for its effect.
		/// </summary>
		public void BeginInit()
		{
			AutoInit=false;
		}

		/// <summary>
		/// Always pushes the stored class name to the style. After a BeginInit it also replaces a
		/// ForeColor equal to Color.FromArgb(0,0,0) with Color.Empty.
		/// </summary>
		public void EndInit()
		{
			_StyleElement.ClassName2=_ClassName;
			if(!AutoInit)
			{
				AutoInit=true;
				Color transC=Color.FromArgb(0,0,0);
				if(ForeColor==transC)
					ForeColor=Color.Empty;
			}
		}

		#region IPersist
		/// <summary>
		/// Writes only values that differ from the defaults ReadXml resets to, so a missing
		/// attribute reads back as its default.
		/// </summary>
		bool IPersistControl.WriteXml(XmlElement controlNode)
		{
			if(Name == "txtPF")
			{
				System.Console.WriteLine( "" );
			}		
			XmlAttributeWriter.SetStringAttribute(controlNode,"Type","AR.ReportInfo");
			WriteXmlAttributes(controlNode);
			XmlAttributeWriter.SetBounds(controlNode, location, size);		
			
			if(formatString!=null)
				XmlAttributeWriter.SetStringAttribute(controlNode,"FormatString",formatString);
			if(!multiLn)
				XmlAttributeWriter.SetBoolAttribute(controlNode,"Multiline",multiLn);
			if(!_canGrow)
				XmlAttributeWriter.SetBoolAttribute(controlNode,"CanGrow",_canGrow);
			if(_canShrink)
				XmlAttributeWriter.SetBoolAttribute(controlNode,"CanShrink",_canShrink);
			if(rtl)
				XmlAttributeWriter.SetBoolAttribute(controlNode,"RightToLeft",rtl);
			
			// The class name is taken from the style object, not from the field.
			if(_StyleElement.ClassName2!="Normal")
				XmlAttributeWriter.SetStringAttribute(controlNode,"ClassName",_StyleElement.ClassName2);
			
			string styleText=_StyleElement.CssText;
			if(styleText!=null && styleText.Length>0)
				XmlAttributeWriter.SetStringAttribute(controlNode,"Style",styleText);
			
			if(summaryRunning!=SummaryRunning.None)
				XmlAttributeWriter.SetIntAttribute(controlNode,"SummaryRunning", (int)summaryRunning);
			if(summaryGroup!=null)
				XmlAttributeWriter.SetStringAttribute(controlNode,"SummaryGroup",summaryGroup);
			return true;
		}

		/// <summary>
		/// Wrapped in component change notifications so a designer records the load as one change;
		/// a failed base read still raises the changed event before returning false.
		/// </summary>
		bool IPersistControl.ReadXml(XmlNode controlNode)
		{
			IComponentChangeService changeService = null;
			if(base.Site!=null)
				changeService=base.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if(changeService!=null)
				changeService.OnComponentChanging(this, null);
			if(!ReadXmlAttributes(controlNode))
			{
				if(changeService!=null)
					changeService.OnComponentChanged(this,null,null,null);
				return false;
			}
			// Each field is reset before its attribute is tried, so absent attributes leave
			// defaults.
			text=null;
			formatString=null;			
			XmlAttributeReader.TryGetStringAttribute(controlNode,"FormatString",ref formatString);

			multiLn=true;
			XmlAttributeReader.TryGetBoolAttribute(controlNode,"Multiline",ref multiLn);		
			
			_canGrow=true;
			XmlAttributeReader.TryGetBoolAttribute(controlNode,"CanGrow",ref _canGrow);	

			_canShrink=false;
			XmlAttributeReader.TryGetBoolAttribute(controlNode,"CanShrink",ref _canShrink);
			
			rtl=false;
			XmlAttributeReader.TryGetBoolAttribute(controlNode,"RightToLeft",ref rtl);

			int index=0;
			summaryRunning =  SummaryRunning.None;
			if (XmlAttributeReader.TryGetIntAttribute(controlNode,"SummaryRunning", ref index)){
				summaryRunning = (SummaryRunning) index;
			}
			summaryGroup=null;
			XmlAttributeReader.TryGetStringAttribute(controlNode,"SummaryGroup",ref summaryGroup);

			string className=null;
			XmlAttributeReader.TryGetStringAttribute(controlNode,"ClassName",ref className);
			string styleText=null;
			XmlAttributeReader.TryGetStringAttribute(controlNode,"Style",ref styleText);
			bool backTrans=false;
			int backStyle=0;
			// BackStyle 1 means opaque, using BackColor when given and white otherwise; any other
			// value or no BackStyle gives transparent.
			if(XmlAttributeReader.TryGetIntAttribute(controlNode,"BackStyle",ref backStyle)) {
				if(backStyle==1) {
					BackColor=Color.White;
					int c=0;
					if(XmlAttributeReader.TryGetIntAttribute(controlNode,"BackColor",ref c)) 
						BackColor=XmlAttributeWriter.IntToColor(c);
				}
				else { BackColor=Color.Transparent; backTrans=true; }
			}
			else
				BackColor=Color.Transparent;

			// The class name and CSS text are applied after the back color, so a background in the
			// style text can override it.
			_StyleElement.ClassName2=className;
			_ClassName=_StyleElement.ClassName2;  
			if (styleText!=null)
				_StyleElement.CssText = styleText;
			// Reapplies transparency so an explicit transparent BackStyle wins over the style
			// text.
			if(backTrans) BackColor = Color.Transparent;
			// The working text starts as a fresh copy of the format, with every token still
			// pending.
			if(formatString!=null)
				text=formatString;
			
			if(changeService!=null)
				changeService.OnComponentChanged(this,null,null,null);
			return true;
		}	

		#endregion	
	}
}
