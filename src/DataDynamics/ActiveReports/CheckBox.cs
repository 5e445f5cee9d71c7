/*
 * A report check box control that keeps its caption, checked state and box alignment in fields,
 * and routes colors, font, wrapping and CSS text through a CssRuleStyle element. Draw paints it on
 * a design surface in device pixels, and Render emits the same layout as page drawing commands.
 * Both use CalcRectForCheck to split the control into a box square and a caption area.
 * WriteXml/ReadXml and QuickSave/QuickLoad are matched pairs that store mostly non-default values.
 * BeginInit and EndInit bracket initialization, and EndInit pushes the stored class name into the
 * style element.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Xml;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Design;
using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.InternalC;

using MivoVia;
namespace DataDynamics.ActiveReports
{
	[ToolboxItem(true), DefaultProperty("Text")]
	[DefaultSize(1.0f, 0.2f)]
	public sealed class CheckBox : ARControl, DataDynamics.ActiveReports.Design.IPersistControl,
		IDesignableControl, ISupportInitialize
	{
		/// <summary>
		/// Initializes a new check box, one inch wide and 0.2 inch high.
		/// </summary>
		public CheckBox()
		{
			// The style element must exist before any color, font or style property is used. While
			// it is null, those setters drop their value and the getters return fixed defaults.
			m_elem = new CssRuleStyle();
			Size = new SizeF(1f, 0.2f);
		}

		/// <summary>
		/// Side of the check box square, in the same units as the control's location and size.
		/// SIZE/9 also scales the border offsets used to place the box and caption.
		/// </summary>
		private const float SIZE = 0.125f;

		/// <summary>
		/// BeginInit clears this and EndInit sets it back. While it is true, the ClassName setter
		/// reads the class name back from the style element.
		/// </summary>
		private bool _designMode = true;
		[NonSerialized]
		private string								className;
		private ContentAlignment					checkAlign = ContentAlignment.MiddleLeft;
		private string								caption = null;
		private bool								checkedState = false;
		[NonSerialized]
		private CssRuleStyle						m_elem = null;

		#region private enums
		/// <summary>
		/// Bits of the mask that QuickSave writes and QuickLoad reads. The values are part of the
		/// stored binary, so changing them breaks loading of existing saved data.
		/// </summary>
		private enum QuickSaveFlags : uint
		{
			ForeColorSet	= 0x00000010,
			BackColorSet	= 0x00000080,
			CheckedSet		= 0x00000200,
		};
		#endregion

		[Localizable(true), Category("Data")]
		public string Text
		{
			get { return caption; }
			set { caption = value; }
		}

		[Category("Behavior"), DefaultValue(false)]
		public bool Checked
		{
			get { return checkedState; }
			set { checkedState = value; }
		}

		/// <summary>
		/// Values that are not bool go through Convert.ToBoolean. The string "True" or a nonzero
		/// number sets Checked, and null gives false. Anything that throws, such as "yes", leaves
		/// Checked unchanged.
		/// </summary>
		void IDesignableControl.SetDefaultBoundValue( object val )
		{
			if( val is bool )
				Checked = (bool)val;
			else
			{
				try
				{
					Checked = System.Convert.ToBoolean( val );
				}
				catch( Exception )
				{}
			}
		}
		[Localizable(true), Category("Data"),
		TypeConverter("DataDynamics.ActiveReports.Design.ReportClassNameConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff"),
		DefaultValue("Normal")
		]
		public string ClassName
		{
			get
			{
				return className;
			}
			set
			{
				// An equal value returns early, so the style element is not touched again.
				if (className == value)
					return;

				className = value;
				ISite site = null;
				IComponent comp = this as IComponent;
				if (comp != null)
					site = comp.Site;

				if (m_elem != null)
				{
					if (_designMode || site != null || (!_designMode && site == null))
					{
						// Reading ClassName2 back makes the field hold whatever the style element
						// reports, rather than the raw value passed in.
						m_elem.ClassName2 = value;
						if (_designMode)
							className = m_elem.ClassName2;
					}
				}
			}
		}

		[Category("Appearance"), Localizable(true)]
		public string Style
		{
			get
			{
				// With no style element, the style reads as empty and writes are dropped.
				if (m_elem != null)
					return m_elem.CssText;
				return string.Empty;
			}
			set
			{
				if (m_elem != null)
					m_elem.CssText = value;
			}
		}

		[Category("Appearance"),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
		DefaultValue(typeof(Color), "Black")
		]
		public new Color ForeColor
		{
			get
			{
				if (m_elem != null)
					return m_elem.ForeColor2;
				return Color.Black;
			}
			set
			{
				if (m_elem == null)
					return;
				m_elem.ForeColor2 = value;
			}
		}

		[Category("Appearance"),
		DefaultValue(typeof(Color), "Transparent"),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		public new Color BackColor
		{
			get
			{
				if (m_elem != null)
					return m_elem.BackColor2;
				return Color.Transparent;
			}
			set
			{
				if (m_elem == null)
					return;
				m_elem.BackColor2 = value;
			}
		}

		[Category("Appearance"),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		public new Font Font
		{
			get
			{
				if (m_elem != null)
					return m_elem.DisplayFont;
				return null;
			}
			set
			{
				if (m_elem == null)
					return;
				m_elem.DisplayFont = value;
			}
		}

		[
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
		Category("Behavior"),
		DefaultValue(true)
		]
		public bool WordWrap
		{
			get
			{
				if (m_elem != null)
				{
					MivoVia.ddWhiteSpaceTypes ws = m_elem.WhiteSpace2;

					// Only NoWrap counts as not wrapping. Any other white-space value, including
					// Inherit, reads as true.
					if (ws == MivoVia.ddWhiteSpaceTypes.NoWrap)
						return false;
					return true;
				}
				return true;
			}
			set
			{
				if (m_elem != null)
				{
					// True stores Inherit, which the getter reads back as true.
					if (value)
						m_elem.WhiteSpace2 = MivoVia.ddWhiteSpaceTypes.Inherit;
					else
						m_elem.WhiteSpace2 = MivoVia.ddWhiteSpaceTypes.NoWrap;

				}

			}
		}
		[Category("Behavior"),
		DefaultValue(typeof(ContentAlignment), "MiddleLeft")
		]
		public ContentAlignment CheckAlignment
		{
			get
			{
				return checkAlign;
			}
			set
			{
				checkAlign = value;
			}
		}

		void IDesignableControl.SetStyleSheet(MivoVia.StyleSheet sheet)
		{
			m_elem.AttachStyleSheet(sheet);
		}

		/// <summary>
		/// Works in device pixels. The bounds are shifted by offsetP and mapped through
		/// controlSite, then the background, box, check mark and caption are painted in that order.
		/// </summary>
		void IDesignableControl.Draw( IARControlSite controlSite, GraphicsCache cache, PointF offsetP )
		{
			Graphics grfx = cache.Graphics;

			RectangleF bounds = new RectangleF( this.location, this.size );
			bounds.Offset( offsetP );

			Rectangle br = controlSite.ToDevice( bounds );
			if (BackColor != Color.Transparent && BackColor != Color.Empty)
				grfx.FillRectangle( new SolidBrush( BackColor ), br );

			// Caption area
			TextLayout txtArea = null;
			if( caption != null )
			{
				txtArea = new TextLayout();
				txtArea.text = caption;
				txtArea.EnsureCharAttributes( 0, txtArea.text.Length, this.Font, ForeColor );

				// The caption alignment follows the check alignment. This switch takes the
				// horizontal part of the nine ContentAlignment values, and the next takes the
				// vertical part; for example, BottomRight gives Right and Bottom.
				switch( checkAlign )
				{
					case ContentAlignment.BottomLeft:
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.TopLeft:
						txtArea.alignment = TextAlignment.Left;
						break;
					case ContentAlignment.BottomRight:
					case ContentAlignment.MiddleRight:
					case ContentAlignment.TopRight:
						txtArea.alignment = TextAlignment.Right;
						break;
					case ContentAlignment.BottomCenter:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.TopCenter:
						txtArea.alignment = TextAlignment.Center;
						break;
				}
				switch( checkAlign )
				{
					case ContentAlignment.BottomLeft:
					case ContentAlignment.BottomRight:
					case ContentAlignment.BottomCenter:
						txtArea.lineAlignment = VerticalTextAlignment.Bottom;
						break;
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.MiddleRight:
					case ContentAlignment.MiddleCenter:
						txtArea.lineAlignment = VerticalTextAlignment.Middle;
						break;
					case ContentAlignment.TopLeft:
					case ContentAlignment.TopRight:
					case ContentAlignment.TopCenter:
						txtArea.lineAlignment = VerticalTextAlignment.Top;
						break;
				}

				// Wrapping starts on here and is replaced by the WordWrap property just before the
				// caption is rendered.
				txtArea.m_bEllipsis = true;
				txtArea.m_bWordWrap = true;
			}

			RectangleF contentRect = RectangleF.Empty;
			RectangleF blankRect = RectangleF.Empty;
			// The box is 0.125 square, with 0.025 between it and the caption. The caption area is
			// then shrunk on every side by SIZE/9 times each border offset.
			CalcRectForCheck( bounds, checkAlign, new SizeF(SIZE, SIZE), 0.025f,
				ref contentRect, ref blankRect );
			blankRect.Inflate( -SIZE/9 * horizontalBorderOffset, -SIZE/9 * verticalBorderOffset );

			contentRect = controlSite.ToDeviceF( contentRect );
			// The box is drawn only when its device rectangle fits within the control's device
			// bounds in both width and height.
			if( contentRect.Width <= br.Width && contentRect.Height <= br.Height )
			{
				Pen pen = new Pen( ForeColor, 1.0f );
				grfx.DrawRectangle( pen, contentRect.Left, contentRect.Top, contentRect.Width, contentRect.Height );
				if( checkedState )
				{
					// Inflate(-2,-2) moves the mark two pixels inside the frame, and the three
					// passes shift it up one pixel each to thicken it. For a 12 px box at (0,0),
					// the inner rect is (2,2,8,8), so pass j=0 draws from (3,8) to (5,10) and on
					// to (9,6).
					contentRect.Inflate(-2,-2);
					for (int j = 0; j < 3; j++ )
					{
						Point pt1 = new Point( (int)(1+contentRect.Left +contentRect.Width/3 - 2), 
							3+(int)((contentRect.Bottom - 4) - 1 - j));
						Point pt2 = new Point( (int)(1+contentRect.Left +contentRect.Width/3),
							3+(int)((contentRect.Bottom - 3) - j) );
						Point pt3 = new Point( pt2.X + (int)contentRect.Width/2, 
							pt2.Y - (int)contentRect.Width/2 );

						grfx.DrawLine( pen, pt1, pt2 );
						grfx.DrawLine( pen, pt2, pt3 ); 
					}
				}
				pen.Dispose();
			}
			if( caption != null )
			{
				txtArea.m_bWordWrap = WordWrap;
				txtArea.RenderNormal( cache, blankRect );
			}
		}

		/// <summary>
		/// Mirrors Draw but works in report units on a Page. It opens the control's info block,
		/// fills the background, and emits the box, check mark and caption as page commands.
		/// </summary>
		void IDesignableControl.Render( GraphicsCache cache, Page page, PointF pageOffset,
			float startPos, float endPos )
		{
			RectangleF cr = new RectangleF(this.location.X + pageOffset.X,
				this.location.Y + pageOffset.Y, size.Width, size.Height);
			page.ControlInfoBegin( ControlType.CheckControl, Name, cr );

			if (BackColor != Color.Transparent && BackColor != Color.Empty)
			{
				page.BackColor = BackColor;
				// The fill height is endPos - startPos, not the control's own height.
				page.FillRect( this.location.X + pageOffset.X, 
					this.location.Y + pageOffset.Y, this.size.Width, endPos-startPos );
			}

			// Caption area
			TextLayout txtArea = new TextLayout();
			if( caption != null )
			{
				txtArea.text = caption;
				txtArea.EnsureCharAttributes( 0, txtArea.text.Length, this.Font, ForeColor );

				switch( checkAlign )
				{
					case ContentAlignment.BottomLeft:
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.TopLeft:
						txtArea.alignment = TextAlignment.Left;
						break;
					case ContentAlignment.BottomRight:
					case ContentAlignment.MiddleRight:
					case ContentAlignment.TopRight:
						txtArea.alignment = TextAlignment.Right;
						break;
					case ContentAlignment.BottomCenter:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.TopCenter:
						txtArea.alignment = TextAlignment.Center;
						break;
				}
				switch( checkAlign )
				{
					case ContentAlignment.BottomLeft:
					case ContentAlignment.BottomRight:
					case ContentAlignment.BottomCenter:
						txtArea.lineAlignment = VerticalTextAlignment.Bottom;
						break;
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.MiddleRight:
					case ContentAlignment.MiddleCenter:
						txtArea.lineAlignment = VerticalTextAlignment.Middle;
						break;
					case ContentAlignment.TopLeft:
					case ContentAlignment.TopRight:
					case ContentAlignment.TopCenter:
						txtArea.lineAlignment = VerticalTextAlignment.Top;
						break;
				}

				txtArea.m_bEllipsis = true;
				txtArea.m_bWordWrap = true;
			}

			RectangleF contentRect = RectangleF.Empty;
			RectangleF blankRect = RectangleF.Empty;
			CalcRectForCheck( cr, checkAlign, new SizeF(SIZE, SIZE), 0.025f,
				ref contentRect, ref blankRect );
			blankRect.Inflate( -SIZE/9 * horizontalBorderOffset, -SIZE/9 * verticalBorderOffset );

			// A control narrower or shorter than the box keeps its background fill but gets no
			// box, mark or caption.
			if( cr.Width < SIZE || cr.Height < SIZE )
				return;

			page.PenStyle = PenStyles.dsSolid;
			page.ForeColor = ForeColor;
			page.PenWidth = 1;
			page.BackColor = Color.Transparent;
			page.DrawRect( contentRect.Left, contentRect.Top, contentRect.Width, contentRect.Height );
			if( checkedState )
			{
				page.PenStyle = PenStyles.dsSolid;
				page.PenWidth = 2;
				// The mark is scaled from the box width. For the 0.125 box, l = 0.0625, l2 ≈
				// 0.0417 and l3 = 0.025, so the stroke runs from (Left+0.025, Bottom-0.0625) to
				// (Left+0.0417, Bottom-0.025) and up to (Right-0.025, Top+0.025).
				float l = contentRect.Width/2;
				float l2 = contentRect.Width/3;
				float l3 = contentRect.Width/5;

				PointF pt1 = new PointF( contentRect.Left + l3, contentRect.Bottom - l );
				PointF pt2 = new PointF( contentRect.Left + l2, contentRect.Bottom - l3 );
				PointF pt3 = new PointF( contentRect.Right - l3, contentRect.Top + l3 );
				page.DrawLine( pt1.X, pt1.Y, pt2.X, pt2.Y );
				page.DrawLine( pt2.X, pt2.Y, pt3.X, pt3.Y ); 
			}
			txtArea.m_bWordWrap = WordWrap;
			// The layout is measured against the caption area's width, and no text is emitted when
			// GetContent returns null.
			txtArea.EnsureMetrics( cache, blankRect.Width );
			string[] ss = txtArea.GetContent();
			if( ss != null )
			{
				page.TextAlignment = txtArea.alignment;
				page.VerticalTextAlignment = txtArea.lineAlignment;
				page.Font = Font;
				page.DrawText( ss, blankRect.Left, blankRect.Top, blankRect.Width, blankRect.Height );
			}
		}

		/// <summary>
		/// Splits outRect into the box square (contentRect) and the caption area (blankRect). The
		/// caption area starts as all of outRect and loses the box side plus spacing along each
		/// axis the box is pushed to. Example: outRect (0,0,1,0.2), MiddleLeft, size 0.125 and
		/// spacing 0.025 give contentRect Y = 0.0375 and X = SIZE/9 times horizontalBorderOffset.
		/// blankRect becomes (0.15, 0, 0.85, 0.2).
		/// </summary>
		private void CalcRectForCheck( RectangleF outRect, ContentAlignment align, SizeF contentSize,
			float spacing, ref RectangleF contentRect, ref RectangleF blankRect )
		{
			contentRect.Width = contentSize.Width;
			contentRect.Height = contentSize.Height;

			blankRect = outRect;

			// Vertical placement: the top and bottom cases take the box height plus spacing from
			// the caption area. The middle case centres the box and leaves the caption its full
			// height.
			switch( align )
			{
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomRight:
				case ContentAlignment.BottomCenter:
				{
					blankRect.Height = outRect.Height - contentSize.Height - spacing;
					contentRect.Y = blankRect.Bottom + spacing;
					contentRect.Offset(0, -SIZE / 9 * verticalBorderOffset);
					break;
				}
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.MiddleCenter:
				{
					contentRect.Y = outRect.Y + (outRect.Height-contentSize.Height)/2;
					break;
				}
				case ContentAlignment.TopLeft:
				case ContentAlignment.TopRight:
				case ContentAlignment.TopCenter:
				{
					// The caption starts below the box, so for a height of 0.2 it spans Y+0.15 to
					// Y+0.2.
					blankRect.Y = outRect.Y + contentSize.Height + spacing;
					blankRect.Height = outRect.Height - contentSize.Height - spacing;
					contentRect.Y = outRect.Y;
					contentRect.Offset(0, SIZE / 9 * verticalBorderOffset);
					break;
				}
			}
			// Horizontal placement: the center cases leave the caption at full width around the
			// centred box. The right cases narrow the caption but keep its left edge at outRect.X.
			switch( align )
			{
				case ContentAlignment.BottomLeft:
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.TopLeft:
				{
					contentRect.X = outRect.X;
					contentRect.Offset( SIZE / 9 * horizontalBorderOffset, 0 );
					blankRect.X = outRect.X + contentSize.Width + spacing;
					blankRect.Width = outRect.Width - contentSize.Width - spacing;
					break;
				}
				case ContentAlignment.BottomCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.TopCenter:
				{
					contentRect.X = outRect.X + (outRect.Width-contentSize.Width)/2;
					break;
				}
				case ContentAlignment.BottomRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.TopRight:
				{
					contentRect.X = outRect.Right - contentSize.Width;
					blankRect.Width = outRect.Width - contentSize.Width - spacing;
					contentRect.Offset( -SIZE / 9 * horizontalBorderOffset, 0 );
					break;
				}
			}
		}

		/// <summary>
		/// Writes only non-default values, and ReadXml resets each one when it is absent. Value
		/// appears only when checked, ClassName only when it is not "Normal", and ContentAlign only
		/// when it is not MiddleLeft, stored as the enum's integer.
		/// </summary>
		bool IPersistControl.WriteXml( XmlElement controlNode )
		{
			XmlAttributeWriter.SetAttribute( controlNode, "Type", "AR.CheckBox" );

			this.WriteXmlAttributes( controlNode );
			XmlAttributeWriter.WriteXmlLocation( controlNode, this.location, this.size );

			if( this.caption != null )
				XmlAttributeWriter.SetAttribute( controlNode, "Caption", this.caption );

			if( this.checkedState )
				XmlAttributeWriter.SetAttribute( controlNode, "Value", true );

			if( this.m_elem.ClassName2 != "Normal" )
				XmlAttributeWriter.SetAttribute( controlNode, "ClassName", this.m_elem.ClassName2 );

			String s = this.m_elem.CssText;
			if (s != null && s.Length > 0)
				XmlAttributeWriter.SetAttribute(controlNode, "Style", s);

			// BackStyle records only that a non-transparent background exists; the color itself is
			// not written here.
			if (this.BackColor != Color.Transparent && BackColor != Color.Empty)
				XmlAttributeWriter.SetAttribute(controlNode, "BackStyle", 1);

			if (this.checkAlign != ContentAlignment.MiddleLeft)
				XmlAttributeWriter.SetAttribute(controlNode, "ContentAlign", (int)this.checkAlign);

			return true;
		}

		/// <summary>
		/// Every exit after OnComponentChanging, including the one for failed attributes, raises
		/// OnComponentChanged, so a change service always sees a matched pair.
		/// </summary>
		bool IPersistControl.ReadXml( XmlNode controlNode )
		{
			IComponentChangeService ccs = null;
			if (this.Site != null)
				ccs = this.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (ccs != null)
				ccs.OnComponentChanging(this, null);

			if (!this.ReadXmlAttributes(controlNode))
			{
				if (ccs != null)
					ccs.OnComponentChanged(this, null, null, null);
				return false;
			}

			// Each field is reset to its default before reading, so an attribute missing from the
			// XML restores the default instead of keeping the old value.
			this.caption = null;
			XmlAttributeReader.GetAttribute(controlNode, "Caption", ref this.caption);

			this.checkedState = false;
			XmlAttributeReader.GetAttribute(controlNode, "Value", ref this.checkedState);

			String cssClass = null;
			XmlAttributeReader.GetAttribute(controlNode, "ClassName", ref cssClass);
			String styles = null;
			XmlAttributeReader.GetAttribute(controlNode, "Style", ref styles);

			// The class name is applied before the CSS text, and the field copies back what the
			// style element reports.
			this.m_elem.ClassName2 = cssClass;
			this.className = this.m_elem.ClassName2;

			this.m_elem.CssText = styles;

			int i = 0;
			// A missing BackStyle, or any value other than 1, forces a transparent background.
			if (!XmlAttributeReader.GetAttribute(controlNode, "BackStyle", ref i) || i != 1)
				this.BackColor = Color.Transparent;

			this.checkAlign = ContentAlignment.MiddleLeft;
			// i may still hold the BackStyle value here, but it is used only when ContentAlign was
			// actually read.
			if (XmlAttributeReader.GetAttribute(controlNode, "ContentAlign", ref i))
			{
				this.checkAlign = (ContentAlignment) i;
			}

			if (ccs != null)
				ccs.OnComponentChanged(this, null, null, null);

			return true;
		}

		/// <summary>
		/// After the base fields comes a uint mask, then the BackColor ARGB if its bit is set, then
		/// the ForeColor ARGB if its bit is set. QuickLoad reads them in exactly this order.
		/// Checked is carried by its bit alone. Example: checked, with a white background and black
		/// text, gives mask 0x280 followed by one int.
		/// </summary>
		void IDesignableControl.QuickSave( BinaryWriter binWriter )
		{
			this.WriteBinary( binWriter );

			UInt32 mask = 0;

			if( this.checkedState != false ) mask |= (uint)QuickSaveFlags.CheckedSet;

			if (this.BackColor != Color.Transparent && BackColor != Color.Empty)
				mask |= (uint)QuickSaveFlags.BackColorSet;
			// ForeColor is compared with Color.Black, the value QuickLoad restores when this bit
			// is clear.
			if( this.ForeColor != Color.Black ) mask |= (uint)QuickSaveFlags.ForeColorSet;

			binWriter.Write(mask);

			// serialize field content according to the mask
			if ((mask & ((uint)QuickSaveFlags.BackColorSet)) != 0)
				binWriter.Write((int)this.BackColor.ToArgb());

			if ((mask & ((uint)QuickSaveFlags.ForeColorSet)) != 0)
				binWriter.Write((int)this.ForeColor.ToArgb());
		}

		/// <summary>
		/// Every property is assigned whether or not its bit is set, so loading always overwrites
		/// Checked, BackColor and ForeColor.
		/// </summary>
		void IDesignableControl.QuickLoad( BinaryReader binReader )
		{
			this.ReadBinary( binReader );

			UInt32 mask = binReader.ReadUInt32();

			if( (mask & (uint)QuickSaveFlags.CheckedSet) != 0 )
				Checked = true;
			else
				Checked = false;

			if ((mask & ((uint)QuickSaveFlags.BackColorSet)) != 0)
				BackColor = Color.FromArgb(binReader.ReadInt32());
			else
				BackColor = Color.Transparent;

			if( (mask & (uint)QuickSaveFlags.ForeColorSet) != 0 )
				ForeColor = Color.FromArgb(binReader.ReadInt32());
			else
				ForeColor = Color.Black;
		}

		#region ISupportInitialize

		/// <summary>
		/// Clears _designMode, so the ClassName setter stops reading the class name back until
		/// EndInit.
		/// </summary>
		public void BeginInit()
		{
			_designMode = false;
		}

		public void EndInit()
		{
			// Pushes the class name set during initialization into the style element, then
			// restores design mode if BeginInit had cleared it.
			m_elem.ClassName2 = className;
			if (!_designMode)
			{
				_designMode = true;
				// Only an unnamed color equal to ARGB 0,0,0 is replaced by Color.Empty. The named
				// Color.Black does not match, because Color equality also compares names.
				Color c = Color.FromArgb(0, 0, 0);
				if (ForeColor == c)
					ForeColor = Color.Empty;
			}
		}

		#endregion

	}
}
