/*
 * Implements a report control that holds one image plus a background, a border, a hyperlink, a
 * title and a description, and moves that state along three paths. The IPersistControl methods
 * read and write layout XML, QuickSave and QuickLoad use a compact binary form driven by flags,
 * and data-bound values arrive through SetDefaultBoundValue. Draw paints the control on a design
 * surface in device pixels, while Render emits the same background, image and border onto a report
 * page, clipped between startPos and endPos. Every image path ends in currentImage, mostly through
 * the DDImage property, which also records the first replacement in _origDDImage and marks whether
 * Dispose may free the image.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing.Imaging;

using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.InternalC;
using DataDynamics.ActiveReports.Design;

using System.Xml;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Report control that displays an image.
	/// </summary>
	[DefaultSize( 1f, 1f )]
	[DefaultProperty( "Image" )]
	[ToolboxItem( true )]
	public sealed partial class Picture : ARControl, IPersistControl, IDesignableControl, IDisposable, ISupportInitialize
	{
		/// <summary>
		/// Background fill. Draw and Render treat both Transparent and Empty as no fill, and
		/// WriteXml omits Transparent.
		/// </summary>
		private System.Drawing.Color _back;
		private LineStyle _lineStyle;
		private System.Drawing.Color _lineColor;
		/// <summary>
		/// Border width. Draw converts it to pixels by dividing by 144 and multiplying by the
		/// vertical DPI, while Render divides it by 144 to get its page width.
		/// </summary>
		private float _lineWeight;
		private string _title;
		/// <summary>
		/// Backing store of the Description property, which XML and the binary form also save under
		/// that name.
		/// </summary>
		private string _goesto;
		private string _hyperLink;
		private SizeModes _sizeMode;
		private PictureAlignment _pictAlign;
		/// <summary>
		/// First replacement image, recorded by the DDImage setter or by ReadXml. When currentImage
		/// equals it, QuickSave writes only a shared-image flag with no bytes, and QuickLoad puts
		/// it back from this field.
		/// </summary>
		private PictureImage _origDDImage;
		/// <summary>
		/// The image that is drawn and saved. It may be null, in which case the DDImage getter
		/// creates an empty PictureImage on demand.
		/// </summary>
		internal PictureImage currentImage;
		/// <summary>
		/// Stream decoded from the XML inner text by ReadXml; it is kept after loading.
		/// </summary>
		private Stream _stream;
		/// <summary>
		/// When true, Dispose leaves currentImage alone. The DDImage setter sets it for every
		/// non-null image, and SetDefaultBoundValue clears it for images it builds from bound data.
		/// </summary>
		private bool _bDoNotDisposePic;
		/// <summary>
		/// Makes the body of Dispose run once; later calls only set it again.
		/// </summary>
		private bool _disposed;
		/// <summary>
		/// Set by BeginInit and cleared by EndInit.
		/// </summary>
		private bool _bInit;

		[Category( "Appearance" )]
		[DefaultValue( typeof( System.Drawing.Color ), "Transparent" )]
		public System.Drawing.Color BackColor
		{
			get{ return _back; }
			set{ _back = value; }
		}
		/// <summary>
		/// Gets or sets line style
		/// </summary>
		[DefaultValue( LineStyle.Transparent )]
		[Category( "Appearance" )]
		public LineStyle LineStyle
		{
			get{ return _lineStyle; }
			set{ _lineStyle = value; }
		}
		/// <summary>
		/// Gets or sets line color
		/// </summary>
		[Category( "Appearance" )]
		[DefaultValue( typeof( System.Drawing.Color ), "Transparent" )]
		public System.Drawing.Color LineColor
		{
			get{ return _lineColor; }
			set{ _lineColor = value; }
		}
		/// <summary>
		/// XML treats 1 as the default weight and omits it, while the binary form treats 0 as the
		/// default.
		/// </summary>
		[Category( "Appearance" )]
		public float LineWeight
		{
			get{ return _lineWeight; }
			set{ _lineWeight = value; }
		}
		[Category( "Data" )]
		[DefaultValue( "" )]
		[Localizable( true )]
		public string Title
		{
			get{ return _title; }
			set{ _title = value; }
		}
		[Localizable( true )]
		[Category( "Data" )]
		[DefaultValue( "" )]
		public string Description
		{
			get{ return _goesto; }
			set{ _goesto = value; }
		}
		[DefaultValue( "" )]
		[Category( "Data" )]
		[Localizable( true )]
		public string HyperLink
		{
			get { return _hyperLink; }
			set { _hyperLink = value; }
		}
		/// <summary>
		/// Clip draws the image at its own size, Zoom keeps the aspect ratio inside the control,
		/// and Stretch fills the control; see Draw and Render.
		/// </summary>
		[DefaultValue( typeof( SizeModes ), "Clip" )]
		[Category( "Layout" )]
		public SizeModes SizeMode
		{
			get{ return _sizeMode; }
			set{ _sizeMode = value; }
		}
		/// <summary>
		/// Only the Clip and Zoom size modes consult this; Stretch ignores it.
		/// </summary>
		[Category( "Appearance" )]
		[DefaultValue( typeof( PictureAlignment ), "Center" )]
	  	public PictureAlignment PictureAlignment
		{
			get{ return _pictAlign; }
			set{ _pictAlign = value; }
		}
		[Category( "Data" )]
		[Editor( typeof( ImageEditor ), typeof( UITypeEditor ) )]
		public Image Image
		{
			// Reads through DDImage, so a missing image never dereferences a null currentImage.
			get
            {
				return DDImage.Image;
			}
			set
            {
				// Wraps the bitmap in a new PictureImage, and the DDImage setter then marks it as
				// not to be disposed.
				DDImage = new PictureImage( value );
			}
		}
		
		/// <summary>
		/// Exposes the image as a stream in the PictureImage binary format, hidden from the
		/// property grid and from designer code generation.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Stream ImageData
		{
			// Serializes with PictureImage.Write into a new MemoryStream rewound to position 0 so
			// callers read it from the start; with no image it returns null instead of an empty
			// stream.
			get
			{
				if (DDImage.Image == null)
				{
					return null;
				}

				var ms = new MemoryStream();
				var br = new BinaryWriter( ms );
				DDImage.Write(br, false);
				br = null;
				ms.Position = 0;
				return ms;
			}
			set
			{
				// A null value empties the existing PictureImage but keeps the object, so DDImage
				// and later reads still find an instance.
				if (value == null)
				{
					if (currentImage != null)
                    {
						currentImage.Image = null;
					}

					return;
				}

				if (currentImage == null)
				{
					currentImage = new PictureImage();
				}

				// A stream that cannot be read is ignored, leaving whatever currentImage held.
				if (value.CanRead)
				{
					var reader = new BinaryReader(value);
					currentImage.LoadFromStream(reader);
					// Closing the BinaryReader also closes the caller's stream, so the value
					// cannot be reused after assignment.
					reader.Close();
				}
				
			}
		}

		internal PictureImage DDImage
		{
			get{ 
                // Creates an empty PictureImage when none exists, so this getter never returns
                // null.
                if ( currentImage == null )
                {
					currentImage = new PictureImage(  );
                }
                return currentImage; 
            }
			set{ 
				// Only the first replacement of an existing image is recorded as the original; if
				// currentImage is null or an original is already set, _origDDImage stays as it
				// was.
				if ( currentImage != null && _origDDImage == null )
                {
					_origDDImage = value;
                }
				currentImage = value;
			    // Any non-null image assigned here is kept from disposal by Dispose; assigning
			    // null leaves the flag unchanged.
			    if ( value != null )
                {
                    _bDoNotDisposePic = true;
                }
            }
		}
		public void ResetImage( )
		{
			// Drops the reference without disposing it; the next DDImage access creates an empty
			// PictureImage in its place.
			currentImage = null;
		}
	
		#region IPersistControl Members
		
		/// <summary>
		/// Writes the control as XML attributes, skipping each property that equals its default,
		/// and stores the image text as the element's inner text. ReadXml relies on the same
		/// defaults to rebuild omitted values.
		/// </summary>
		bool IPersistControl.WriteXml( XmlElement controlNode )
		{
			// Save the properties:
			// Note: in order to save more hard-drive space, we don't write any property
			// if it is equal to its default value.

			//Type attribute
			XmlAttributeWriter.WriteStrAttribute( controlNode, "Type", "AR.Image" ); //Do not localize

			// Common control attributes go first, then location and size, then the
			// picture-specific attributes below.
			WriteXmlAttributes( controlNode );
			XmlAttributeWriter.WriteLocationAndSize( controlNode, location, size );			//Location & Size

			// A visible background writes both BackColor and BackStyle 1. ReadXml treats BackStyle
			// 0 as transparent and falls back to white when BackColor is missing.
			if ( this._back != System.Drawing.Color.Transparent)
				XmlAttributeWriter.WriteIntAttribute( controlNode, "BackColor", XmlAttributeWriter.ColorToOle( this._back ) ); //Do not localize
			if ( this._back != System.Drawing.Color.Transparent )
				XmlAttributeWriter.WriteIntAttribute( controlNode, "BackStyle", 1); //Do not localize
			// The defaults here differ from QuickSave: XML omits Black line color and weight 1,
			// while the binary form omits Transparent line color and weight 0.
			if ( this._lineColor != System.Drawing.Color.Black)
				XmlAttributeWriter.WriteIntAttribute( controlNode, "LineColor", XmlAttributeWriter.ColorToOle( this._lineColor ) ); //Do not localize
			if ( this._lineStyle != LineStyle.Transparent )
				XmlAttributeWriter.WriteIntAttribute( controlNode, "LineStyle", (int)(this._lineStyle) ); //Do not localize
			// Written with the invariant culture so the decimal point reads back the same in every
			// locale.
			if ( this._lineWeight != 1f )
				XmlAttributeWriter.WriteStrAttribute( controlNode, "LineWeight", this._lineWeight.ToString( System.Globalization.CultureInfo.InvariantCulture ) ); //Do not localize
			if ( this._hyperLink != null )
				XmlAttributeWriter.WriteStrAttribute( controlNode, "HyperLink", this._hyperLink ); //Do not localize
			if ( this._sizeMode != SizeModes.Clip )
				XmlAttributeWriter.WriteIntAttribute( controlNode, "SizeMode", (int)this._sizeMode ); //Do not localize
			if ( this._pictAlign != PictureAlignment.Center )
				XmlAttributeWriter.WriteIntAttribute( controlNode, "PictureAlignment", (int)this._pictAlign ); //Do not localize
			if ( this._goesto != string.Empty )
				XmlAttributeWriter.WriteStrAttribute( controlNode, "Description", this._goesto ); //Do not localize
			if ( this._title != string.Empty )
				XmlAttributeWriter.WriteStrAttribute( controlNode, "Title", this._title ); //Do not localize

			// save the image to the following encoded text:
			if ( DDImage != null && DDImage.Image != null )
			{
				var ms = new MemoryStream();
				// PictureImage.Write(Stream) produces the text that ReadXml later decodes from
				// InnerText; the stream is rewound first so Util.Read starts at the first byte
				// written.
				currentImage.Write(ms);
				
				ms.Seek(0, System.IO.SeekOrigin.Begin);
				var buf = XmlAttributeWriter.Util.Read(ms, -1);
				// Replaces any existing inner text of the node with the image text.
				controlNode.InnerText = new string(buf);
				ms.Dispose();
				ms.Close();
			}

			return true;
		}

		/// <summary>
		/// Uses the standard dispose pattern; finalization is suppressed once the managed cleanup
		/// has run.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected override void Dispose(bool bdisposing)
		{
			// Repeated calls skip both the image disposal and the base disposal, because _disposed
			// is set at the end of the first call.
			if( !_disposed )
			{
				if (bdisposing)
				{
					// do not dispose the predefined picture 
					if ( currentImage != null && !_bDoNotDisposePic )
					{
						currentImage.Dispose();
					}
				}

                base.Dispose(bdisposing);

			}
			_disposed = true;
		}
		
		/// <summary>
		/// Reads the control from XML, wrapped in IComponentChangeService notifications when the
		/// control is sited so a designer can track the change. Each property is reset to its
		/// default before its attribute is read, so an omitted attribute restores the default.
		/// </summary>
		bool IPersistControl.ReadXml( XmlNode controlNode )
		{
			System.ComponentModel.Design.IComponentChangeService cs = null;
			if (Site != null) cs = Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (cs != null)
			{
				cs.OnComponentChanging(this, null);
			}

			if (!ReadXmlAttributes(controlNode))
			{
				if (cs != null)
				{
					// Changed is raised even on failure, so every OnComponentChanging call has a
					// matching OnComponentChanged.
					cs.OnComponentChanged(this, null, null, null);
				}
				return false;
			}

			int intTemp = 0;

			// When BackStyle is present, 0 means transparent; otherwise BackColor is used, or
			// white when BackColor is missing.
			if ( XmlAttributeReader.GetIntAttribute( controlNode, "BackStyle", ref intTemp ) ) // Do not localize
			{
				if ( intTemp == 0 )
					this._back = System.Drawing.Color.Transparent;
				else if ( XmlAttributeReader.GetIntAttribute( controlNode, "BackColor", ref intTemp ) ) // Do not localize
					this._back = XmlAttributeWriter.OleToColor( intTemp );
				else
					this._back= System.Drawing.Color.White;
			}
			else
			{
				// Without BackStyle, the control is transparent unless a BackColor attribute is
				// present.
				this._back = System.Drawing.Color.Transparent;
				if ( XmlAttributeReader.GetIntAttribute( controlNode, "BackColor", ref intTemp ) ) // Do not localize
					this._back = XmlAttributeWriter.OleToColor( intTemp );
			}

			this._lineColor = System.Drawing.Color.Black;
			if ( XmlAttributeReader.GetIntAttribute( controlNode, "LineColor", ref intTemp ) ) // Do not localize
				this._lineColor = XmlAttributeWriter.OleToColor( intTemp );
			this._lineStyle = LineStyle.Transparent;	
			if ( XmlAttributeReader.GetIntAttribute( controlNode, "LineStyle", ref intTemp ) ) // Do not localize
				this._lineStyle = (LineStyle)intTemp;
			// Each default is set before the reader runs, so the field holds that default unless
			// the reader assigns it.
			this._lineWeight = 1f;
			XmlAttributeReader.TryGetFloatAttribute( controlNode, "LineWeight", ref this._lineWeight ); // Do not localize
			this._goesto = string.Empty;			XmlAttributeReader.GetStrAttribute( controlNode, "Description", ref this._goesto ); // Do not localize
			this._title = string.Empty;				XmlAttributeReader.GetStrAttribute( controlNode, "Title", ref this._title ); // Do not localize
			// HyperLink defaults to null here but to an empty string in QuickLoad; Render treats
			// both as no link.
			this._hyperLink = null;					XmlAttributeReader.GetStrAttribute( controlNode, "HyperLink", ref this._hyperLink ); // Do not localize
			this._sizeMode = SizeModes.Clip;
			if ( XmlAttributeReader.GetIntAttribute( controlNode, "SizeMode", ref intTemp ) ) // Do not localize
				this._sizeMode = (SizeModes)intTemp;
			this._pictAlign = PictureAlignment.Center;
			if ( XmlAttributeReader.GetIntAttribute( controlNode, "PictureAlignment", ref intTemp ) ) // Do not localize
				this._pictAlign = (PictureAlignment)intTemp;
			
			// read the encoded graphic here:
			string str = null;
			str = controlNode.InnerText;
			// The inner text carries an 8-character header before the encoded image, and the
			// character at index 1 selects the format. For example, text whose second character is
			// '2' yields imageType 2, the metafile path.
			if ( str != null && str.Length >= 8 )
			{
				// Only the text after the header becomes the stream; the header stays in str for
				// the type and prefix checks.
				this._stream = XmlAttributeWriter.Util.ConvertToStream( str.Substring( 8 ) );
				BinaryReader rdr;
				rdr = new BinaryReader( _stream );
	
				// An empty payload leaves currentImage untouched.
				if ( _stream.Length != 0 )
				{
					// Subtracting '0' turns a digit character into 0 to 9, and any other character
					// gives another number. For example, text starting "0D0D0004" has 'D' at index
					// 1, giving 20, so only the last branch can match it.
					int imageType = (char)(str[1]) - '0';

					if ( imageType == 0  )
					{
						// Type 0 clears the image.
						currentImage = null;
					}
					else if ( imageType == 1 )
					{
						// Type 1 hands the remaining bytes to ImageFromPictureBytes and wraps
						// whatever that returns, including null.
						var reader = new BinaryReader(_stream);
						var bytes = reader.ReadBytes((int)(_stream.Length - _stream.Position));
						var img = Picture.ImageFromPictureBytes(bytes);
						var ddimg = new PictureImage(img);
						// As in the branches below, the loaded image becomes the original only
						// when the control had no image before.
						if (currentImage == null) this._origDDImage = ddimg;
						currentImage = ddimg;
					}
					else if (imageType == 2)
					{
						// Any failure in the metafile path is swallowed and leaves the previous
						// image in place.
						try
						{
							// Skips a 32-bit value that precedes the metafile body.
							rdr.ReadInt32();
							// new stream
							MemoryStream imgStream = new MemoryStream();
							int size = (int)(_stream.Length - _stream.Position);
							byte[] bytes = new byte[size];
							_stream.Read(bytes, 0, size);
							
							// write metafile header
							WriteMetafileHeader(imgStream,(int)(this.size.Width * 1440d), (int)(this.size.Height * 1440d));
							imgStream.Write(bytes, 0, size);
							imgStream.Seek(0,SeekOrigin.Begin);
							PictureImage img = new PictureImage( imgStream );
							if ( currentImage == null )
                            {
								this._origDDImage = img;
                            }
							this.currentImage = img;
						}
						catch(System.Exception)
						{
						}
					}
					else if ( imageType == 3 )
					{
						// Type 3 streams carry their own type information, read by
						// FromStreamWithType; on failure the previous image is kept.
						try
						{
							PictureImage img = PictureImage.FromStreamWithType( _stream );
							if ( currentImage == null )
                            {
								this._origDDImage = img;
                            }
							this.currentImage = img;
						}
						catch(System.Exception)
						{
						}
					}
					else if ( str.StartsWith( "0D0D0004" ) )
					{
						// Unlike the numbered types, a failure here clears the image.
						try
						{
							PictureImage img = PictureImage.FromStreamWithoutType( _stream, false );
							if ( currentImage == null )
                            {
								this._origDDImage = img;
                            }
							this.currentImage = img;
						}
						catch(System.Exception)
						{
							this.currentImage = null;
						}
					}
				}

				// we not only assign the stream to the object, but also to the image here.
				if ( currentImage != null )
				{
					// Reassigning through the Image setter wraps the bitmap in a new PictureImage
					// via DDImage, which marks it as not to be disposed.
					Image = currentImage.Image;
				}
			}
			if (cs != null)
			{
				cs.OnComponentChanged(this, null, null, null);
			}
			return true;
		}

		#endregion
		
		#region IDesignableControl Members

        /// <summary>
        /// Paints the control on the design surface in device pixels, clipping the image to the
        /// area inside the border and restoring the caller's clip afterwards. Any exception clears
        /// the image, so later paints skip the DrawImage calls.
        /// </summary>
        void IDesignableControl.Draw(IARControlSite controlSite, GraphicsCache cache, PointF offsetP)
        {
            try
            {
                //Image render order:
                //1. Picture background
                //2. Picture image
                //3. Picture border
                Graphics og = cache.Graphics;

                // ToDevice maps the offset layout rectangle to device pixels.
                RectangleF barRectF = new RectangleF(location, size);
                barRectF.Offset(offsetP);
                Rectangle rect = controlSite.ToDevice(barRectF);

                //first, draw picture background
                if (_back != Color.Empty && _back != Color.Transparent)
                {
                    SolidBrush backBrush = new SolidBrush(this.BackColor);
                    og.FillRectangle(backBrush, rect);
                }

                int pw = 0;
                if (_lineStyle != LineStyle.Transparent && _lineWeight > 0)
                {
                    // Converts the weight to pixels using the vertical DPI. For example, weight 1
                    // at 96 DPI gives 0.67, which truncates to 0 and is then raised to 1 so a thin
                    // border stays visible.
                    pw = (int)((LineWeight / 144f) * og.DpiY);
                    if (pw < 1 && _lineWeight != 0)
                        pw = 1;
                    Pen borderPen = new Pen(this.LineColor, pw);
                    // The dash style is the line style value minus one, so the two enums must keep
                    // that offset aligned.
                    borderPen.DashStyle = (DashStyle)((int)_lineStyle - 1);

                    // Draw a frame rectangle around the picture.
                    int pwHalf = pw / 2;
                    // A pen strokes centered on the rectangle edge, so the rectangle is first
                    // shrunk by half the pen width to keep the stroke inside the control.
                    rect.Inflate(-pwHalf, -pwHalf);
                    og.DrawRectangle(borderPen, rect);

                    // The rectangle then shrinks by the rest of the width, so the image area loses
                    // a full pen width per side. For example, pw 3 gives pwHalf 1, an inset of 1
                    // and then 2, for a total of 3.
                    rect.Inflate(pwHalf - pw, pwHalf - pw);
                }

                if (currentImage != null && rect.Width > 0 && rect.Height > 0)
                {
                    // A clone of the current clip is saved and restored after drawing, so the
                    // intersection does not carry over to later drawing.
                    Region rgnSave = og.Clip.Clone();
                    og.IntersectClip(rect);

                    //second, draw picture
                    int iPicDrawX, iPicDrawY;
                    switch (_sizeMode)
                    {
                        case SizeModes.Clip:
                            // The image size in pixels is its width divided by width_unit, times
                            // the DPI. For example, width 2 with width_unit 1 at 96 DPI gives 192
                            // pixels, drawn unscaled and trimmed by the clip.
                            int picWidth = (int)(currentImage.width / currentImage.width_unit * og.DpiX);
                            int picHeight = (int)(currentImage.height / currentImage.height_unit * og.DpiY);

                            switch (_pictAlign)
                            {
                                //* Right Top
                                case PictureAlignment.TopRight:
                                    iPicDrawY = rect.Top;
                                    iPicDrawX = rect.Right - picWidth;
                                    break;
                                //* Center Center
                                case PictureAlignment.Center:
                                    // When the image is larger than the rectangle, centering
                                    // places it left of or above the rectangle, and the clip trims
                                    // the overflow.
                                    iPicDrawX = rect.Left + (rect.Width - picWidth) / 2;
                                    iPicDrawY = rect.Top + (rect.Height - picHeight) / 2;
                                    break;
                                //* Left Bottom
                                case PictureAlignment.BottomLeft:
                                    iPicDrawX = rect.Left;
                                    iPicDrawY = rect.Bottom - picHeight;
                                    break;
                                //* Right Bottom
                                case PictureAlignment.BottomRight:
                                    iPicDrawX = rect.Right - picWidth;
                                    iPicDrawY = rect.Bottom - picHeight;
                                    break;
                                //* Left Top
                                case PictureAlignment.TopLeft:
                                default:
                                    iPicDrawX = rect.Left;
                                    iPicDrawY = rect.Top;
                                    break;
                            }

                            if (currentImage.Image != null)
                                og.DrawImage(currentImage.Image, iPicDrawX, iPicDrawY, picWidth, picHeight);
                            break;
                        case SizeModes.Zoom:
                            // Compares the scale each axis allows; when the width allows more, the
                            // height limits the image and its width is recomputed. For example, a
                            // 200 by 100 area with a 100 by 100 image gives width 100, centered at
                            // X plus 50.
                            if ((float)(rect.Width) / currentImage.width > (float)rect.Height / currentImage.height)
                            {
                                int imgNewWidth = (int)(((float)rect.Height / (float)currentImage.height) * currentImage.width);
                                Rectangle rectNew = rect;
                                switch (_pictAlign)
                                {
                                    case PictureAlignment.Center:
                                        rectNew.X += (rectNew.Width - imgNewWidth) / 2;
                                        break;
                                    // BottomRight and TopRight both align right, and the vertical
                                    // part has no effect because the image fills the height.
                                    case PictureAlignment.BottomRight:
                                    case PictureAlignment.TopRight:
                                        rectNew.X += (rectNew.Width - imgNewWidth);
                                        break;
                                    case PictureAlignment.TopLeft:
                                    default:
                                        break;
                                }
                                rectNew.Width = imgNewWidth;
                                if (currentImage.Image != null)
                                    og.DrawImage(currentImage.Image, rectNew);
                            }
                            else
                            {
                                // Otherwise the width limits the image and its height is
                                // recomputed; BottomLeft and BottomRight push it down, while
                                // TopRight stays at the top.
                                int imgNewHeight = (int)(((float)rect.Width / currentImage.width) * currentImage.height);
                                Rectangle rectNew = rect;
                                switch (_pictAlign)
                                {
                                    case PictureAlignment.Center:
                                        rectNew.Y += (rectNew.Height - imgNewHeight) / 2;
                                        break;
                                    case PictureAlignment.BottomLeft:
                                    case PictureAlignment.BottomRight:
                                        rectNew.Y += (rectNew.Height - imgNewHeight);
                                        break;
                                    case PictureAlignment.TopLeft:
                                    case PictureAlignment.TopRight:
                                    default:
                                        break;
                                }
                                rectNew.Height = imgNewHeight;
                                if (currentImage.Image != null)
                                    og.DrawImage(currentImage.Image, rectNew);
                            }

                            break;
                        // Stretch and any unknown mode fill the whole inner rectangle, ignoring
                        // the aspect ratio.
                        case SizeModes.Stretch:
                        default:
                            if (currentImage.Image != null)
                                og.DrawImage(currentImage.Image, rect);
                            break;
                    }

                    // restore original clip
                    og.Clip = rgnSave;
                    rgnSave.Dispose();
                }
            }
            catch( Exception )
            {
                // some file may fail to load
                currentImage.Image = null;
            }
        }

        /// <summary>
        /// Emits the control onto a page after ControlInfoBegin: the background, then the image
        /// inside the border inset, then the border. startPos and endPos bound the band that the
        /// image is clipped to.
        /// </summary>
        void IDesignableControl.Render(GraphicsCache cache, Page page, System.Drawing.PointF pageOffset, float startPos, float endPos)
        {
            RectangleF rectAll = new RectangleF( location, size );
            rectAll.Offset( pageOffset );

            page.ControlInfoBegin( DataDynamics.ActiveReports.Document.ControlType.Image, this.Name, rectAll );

            // Adjust for line width
            RectangleF barRectF = rectAll;
            // The background fills the full control rectangle, before the border inset is applied.
            if ( _back != Color.Transparent && _back != Color.Empty )
            {
                page.BackColor = _back;
                page.FillRect( barRectF.Left, barRectF.Top, barRectF.Width, barRectF.Height );
            }

            float lw = 0.0f;
            float lw2 = 0.0f;
            if ( _lineColor != Color.Transparent &&
                _lineColor != Color.Empty &&
                _lineWeight > 0 )
            {
                // Unlike Draw, the inset here depends on line color and weight, not line style. lw
                // insets the image area, and lw2, half of lw, later centers the border stroke; for
                // example, weight 2 gives 0.0139 and 0.0069.
                lw = _lineWeight / 144f;
                lw2 = ( _lineWeight / 144f ) / 2;
                barRectF.Inflate( -lw, -lw );
            }

            if ( currentImage != null && currentImage.Image != null )
            {
                System.Drawing.RectangleF rc = barRectF;
                rc.Offset( 0, startPos );
                // The clip band starts startPos below the inset top and spans endPos minus
                // startPos, less both insets. For example, startPos 1, endPos 3 and lw 0.1 give a
                // height of 1.8.
                rc.Height = endPos - lw - ( startPos + lw );
                bool bClip = false;
                // A clip is set when the band starts below the top or ends before the control's
                // height; otherwise the image is drawn unclipped, except in Clip mode below.
                if ( startPos > 0 )
                {
                    if ( endPos < this.Size.Height )
                    {
                        page.SaveClip();
                        page.IntersectClip( rc.X, rc.Y, rc.Width, rc.Height );
                        bClip = true;
                    }
                    else
                    {
                        page.SaveClip();
                        page.IntersectClip( rc.X, rc.Y, rc.Width, rc.Height );
                        bClip = true;
                    }
                }
                else if ( endPos < this.Size.Height )
                {
                    page.SaveClip();
                    page.IntersectClip( rc.X, rc.Y, rc.Width, rc.Height );
                    bClip = true;
                }

                switch ( _sizeMode )
                {
                    case SizeModes.Clip:
                    {
                        // Unlike Draw, the page receives this size without a DPI factor.
                        float picWidth = currentImage.width / currentImage.width_unit;
                        float picHeight = currentImage.height / currentImage.height_unit;

                        float x, y;

                        switch ( _pictAlign )
                        {
                            //* Right Top
                            case PictureAlignment.TopRight:
                                y = barRectF.Top;
                                x = barRectF.Right - picWidth;
                                break;
                            //* Center Center
                            case PictureAlignment.Center:
                                y = ( barRectF.Top + barRectF.Bottom - picHeight ) / 2;
                                x = ( barRectF.Left + barRectF.Right - picWidth ) / 2;
                                break;
                            //* Left Bottom
                            case PictureAlignment.BottomLeft:
                                x = barRectF.Left;
                                y = barRectF.Bottom - picHeight;
                                break;
                            //* Right Bottom
                            case PictureAlignment.BottomRight:
                                x = barRectF.Right - picWidth;
                                y = barRectF.Bottom - picHeight;
                                break;
                            //* Left Top
                            case PictureAlignment.TopLeft:
                            default:
                                x = barRectF.Left;
                                y = barRectF.Top;
                                break;
                        }
                        // Clip mode always clips, so an image larger than the control cannot spill
                        // past the band.
                        if ( ! bClip)
                        {
                            page.SaveClip();
                            page.IntersectClip( rc.X, rc.Y, rc.Width, rc.Height );
                            bClip = true;
                        }
                        // A non-empty hyperlink selects the DrawImage overload that also takes the
                        // link; the title and description are passed either way.
                        if (_hyperLink != null && _hyperLink.Length > 0)
                        {
                            page.DrawImage(currentImage.Image, x, y, picWidth, picHeight,
                                _hyperLink, this._title, this._goesto);
                        }
                        else
                        {
                            page.DrawImage( currentImage.Image, x, y, picWidth, picHeight, 
                                this._title, this._goesto );
                        }
                    }
                        break;
                    case SizeModes.Zoom:
                    {
                        // Makes the same aspect choice as Draw, but in floating point, so the new
                        // width or height is not rounded.
                        if ( barRectF.Width / currentImage.width > barRectF.Height / currentImage.height )
                        {
                            float imgNewWidth =
                                ( barRectF.Height / currentImage.height ) * currentImage.width;
                            RectangleF rectNew = barRectF;
                            switch ( _pictAlign )
                            {
                                case PictureAlignment.Center:
                                    rectNew.X += ( rectNew.Width - imgNewWidth ) /
                                        2;
                                    break;

                                case PictureAlignment.BottomRight:
                                case PictureAlignment.TopRight:
                                    rectNew.X += ( rectNew.Width - imgNewWidth );
                                    break;

                                case PictureAlignment.TopLeft:
                                default:
                                    break;
                            }
                            rectNew.Width = imgNewWidth;
                            if (_hyperLink != null && _hyperLink.Length > 0)
                            {
                                page.DrawImage(currentImage.Image, rectNew.X, rectNew.Y, rectNew.Width, rectNew.Height,
                                    _hyperLink, this._title, this._goesto);
                            }
                            else
                            {
                                page.DrawImage( currentImage.Image, rectNew.X, rectNew.Y, rectNew.Width, rectNew.Height,
                                    this._title, this._goesto );
                            }
                        }
                        else
                        {
                            float imgNewHeight = ( barRectF.Width / currentImage.width ) * currentImage.height;
                            RectangleF rectNew = barRectF;
                            switch ( _pictAlign )
                            {
                                case PictureAlignment.Center:
                                    rectNew.Y += ( rectNew.Height - imgNewHeight ) /
                                        2;
                                    break;

                                case PictureAlignment.BottomLeft:
                                case PictureAlignment.BottomRight:
                                    rectNew.Y += ( rectNew.Height - imgNewHeight );
                                    break;

                                case PictureAlignment.TopLeft:
                                case PictureAlignment.TopRight:
                                default:
                                    break;
                            }
                            rectNew.Height = imgNewHeight;
                            if (_hyperLink != null && _hyperLink.Length > 0)
                            {
                                page.DrawImage(currentImage.Image, rectNew.X, rectNew.Y, rectNew.Width, rectNew.Height,
                                    _hyperLink, this._title, this._goesto);
                            }
                            else
                            {
                                page.DrawImage( currentImage.Image, rectNew.X, rectNew.Y, rectNew.Width, rectNew.Height,
                                    this._title, this._goesto );
                            }
                        }
                    }
                        break;

                    case SizeModes.Stretch:
                    default:
                        if (_hyperLink != null && _hyperLink.Length > 0)
                        {
                            page.DrawImage(currentImage.Image, barRectF.X, barRectF.Y, barRectF.Width, barRectF.Height,
                                _hyperLink, this._title, this._goesto);
                        }
                        else
                        {
                            page.DrawImage( currentImage.Image, barRectF.X, barRectF.Y, barRectF.Width, barRectF.Height,
                                this._title, this._goesto );
                        }
                        break;
                }
                // Restores only a clip this method saved, keeping SaveClip and RestoreClip paired.
                if (bClip)
                {
                    page.RestoreClip();
                }
            }
            

            if ( _lineColor != Color.Transparent && _lineColor != Color.Empty && _lineWeight > 0 )
            {
                // The border uses the full rectangle without the inset, shrunk by half the width,
                // so the stroke is centered inside the control edge.
                barRectF = new RectangleF( location, size );
                barRectF.Offset( pageOffset );

                page.ForeColor = _lineColor;
                page.PenStyle = _lineStyle;
                // The pen width is the weight truncated to a short; for example, 1.5 becomes 1.
                page.PenWidth = (short)_lineWeight;
                barRectF.Inflate( -lw2, -lw2 );
                page.BackColor = Color.Transparent;

                page.DrawRect( barRectF.Left, barRectF.Top, barRectF.Width, barRectF.Height );
            }
        }
		/// <summary>
		/// Takes a bound data value: null or DBNull clears the image, a byte array is decoded, and
		/// an Image is wrapped, while other types leave the image unchanged. Images built here are
		/// marked so that Dispose frees them.
		/// </summary>
		void IDesignableControl.SetDefaultBoundValue( object val )
		{			
			// this is when we write the stuff back
			if ( val == null || val is System.DBNull )
			{
				this.DDImage = null;
				return;
			}
			
			// convert the bound bytes to an image
			if ( val is System.Array )
			{
				// The as-cast gives null for an array that is not byte[], which makes the
				// MemoryStream constructor throw and sends control to the fallback.
				System.Array byteArray = val as byte[];
				try
				{	
					// try to read the bytes as an image stream first
					MemoryStream memStream = new MemoryStream( (byte[])byteArray );
					// A type-checked stream load is tried first; an exception sends control to the
					// OLE picture path.
					DDImage = PictureImage.FromStreamWithTypeCheck( memStream, true);
					// Because the DDImage getter creates an instance on demand, this check passes
					// whenever the load returns, so the flag is cleared for every load that does
					// not throw.
					if ( DDImage != null ) this._bDoNotDisposePic = false;
				}
				catch(Exception e1)
				{
					// otherwise see whether it might be an OLE picture
					try
					{
						// Errors from this fallback are swallowed, leaving the previous image in
						// place.
						Image img = ImageFromPictureBytes( (byte[])byteArray );
						this.DDImage = new PictureImage( img );
						_bDoNotDisposePic = false;
					}
					catch( Exception e2 )
					{
						e2.ToString();
					}
					if ( Image == null )
						e1.ToString();
				}
			}
			// convert a Bitmap to an image
			else if ( val is System.Drawing.Image )
			{
				this.DDImage = new PictureImage( (System.Drawing.Image)val );
				_bDoNotDisposePic = false;
			}
		}
		
		/// <summary>
		/// Converts OLE picture bytes to an image through the interop assembly.
		/// </summary>
		/// <param name="val">The picture bytes.</param>
		/// <returns>The image, or null when it cannot be converted.</returns>
		internal static Image ImageFromPictureBytes(byte[] val)
		{
			// The interop assembly is loaded once and cached in interopAssembly; a failed or null
			// load returns null and is retried on the next call.
			try
			{
				if( interopAssembly == null )
				{
					interopAssembly = LoadInteropAssembly();
					if( interopAssembly == null )
                    {
						return null;
                    }
				}
			}
			catch (Exception)
			{
				return null;
			}

			// Looks up the static method by name with IgnoreCase. Exceptions it throws reach the
			// caller, and a result that is not an Image becomes null through the as-cast.
			Type pictStreamType = interopAssembly.GetType( "DataDynamics.ActiveReports.Interop.PictStream" );
			if ( pictStreamType == null )
				return null;
			return pictStreamType.InvokeMember(
				"ImageFromIPictureStream", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase,
				null, null, new object[] { val } ) as Image;
		}

        /// <summary>
        /// Writes the base data, then a flags word naming the optional values that follow, then
        /// only those values in bit order; QuickLoad must read them in the same order.
        /// </summary>
        void IDesignableControl.QuickSave(BinaryWriter binWriter)
        {
            WriteBinary( binWriter );

			UInt32 lFlag = 0;
			if ( _back != Color.Transparent) lFlag |= (UInt32)StreamFlags.HasBackColor;
			if (_hyperLink!=null && _hyperLink.Length != 0) lFlag |= (UInt32)StreamFlags.HasHyperLink;
			if (!string.IsNullOrEmpty(_title)) lFlag |= (UInt32)StreamFlags.HasTitle;
			if (!string.IsNullOrEmpty(_goesto)) lFlag |= (UInt32)StreamFlags.HasDescription;
			// Transparent line color and weight 0 are the binary defaults, omitted here and
			// restored by QuickLoad.
			if (_lineColor != Color.Transparent) lFlag |= (UInt32)StreamFlags.HasLineColor;
			if (_lineStyle != LineStyle.Transparent) lFlag |= (UInt32)StreamFlags.HasLineStyle;
			if (_lineWeight != 0) lFlag |= (UInt32)StreamFlags.HasLineWeight;
			if (_pictAlign != PictureAlignment.Center) lFlag |= (UInt32)StreamFlags.HasPictureAlignment;
			if (_sizeMode != SizeModes.Clip) lFlag |= (UInt32)StreamFlags.HasSizeMode;
			if (currentImage != null && currentImage.Image != null)
			{
				// An image equal to _origDDImage is saved as a flag alone, with no bytes; any
				// other image is embedded.
				if (currentImage.Equals(_origDDImage)) lFlag |= (UInt32)StreamFlags.HasSharedImage; else lFlag |= (UInt32)StreamFlags.HasEmbeddedImage;
			}
			binWriter.Write( lFlag );

			if ( ( lFlag & (UInt32)StreamFlags.HasBackColor ) > 0 )
				binWriter.Write(_back.ToArgb());
			if ( ( lFlag & (UInt32) StreamFlags.HasHyperLink ) > 0 )
				binWriter.Write(_hyperLink); 
			if ( ( lFlag & (UInt32)StreamFlags.HasTitle ) > 0 )
				binWriter.Write(_title);
			if ( ( lFlag & (UInt32)StreamFlags.HasDescription ) > 0 )
				binWriter.Write(_goesto);
			if ( ( lFlag & (UInt32)StreamFlags.HasLineColor ) > 0 )
				binWriter.Write(_lineColor.ToArgb());
			if ( ( lFlag & (UInt32)StreamFlags.HasLineStyle ) > 0 )
				binWriter.Write((int)_lineStyle);
			if ( ( lFlag & (UInt32)StreamFlags.HasLineWeight ) > 0 )
				binWriter.Write(_lineWeight);
			if ( ( lFlag & (UInt32)StreamFlags.HasPictureAlignment ) > 0 )
				binWriter.Write((int)_pictAlign);
			if ( ( lFlag & (UInt32)StreamFlags.HasSizeMode ) > 0 )
				binWriter.Write((int)_sizeMode);

			if ( ( lFlag & (UInt32)StreamFlags.HasEmbeddedImage ) > 0 )
			{
				if( currentImage != null && currentImage.Image != null )
				{
					// Uses the same Write(BinaryWriter, false) call as ImageData, and QuickLoad
					// reads it back with FromStreamWithType.
					currentImage.Write( binWriter, false );
				}
			}

		}
        /// <summary>
        /// Mirrors QuickSave: reads the base data and the flags word, then sets each property
        /// either from the stream or to its binary default, so no earlier property value survives a
        /// load.
        /// </summary>
        void IDesignableControl.QuickLoad(BinaryReader binReader)
        {
            ReadBinary( binReader );

            UInt32 lFlag = binReader.ReadUInt32();


			if ((lFlag & (UInt32)StreamFlags.HasBackColor) > 0)
				this._back = System.Drawing.Color.FromArgb(binReader.ReadInt32());
			else
				this._back = System.Drawing.Color.Transparent;
			// A missing hyperlink becomes an empty string rather than null.
			if ( ( lFlag & (UInt32)StreamFlags.HasHyperLink ) > 0 )
				this._hyperLink = binReader.ReadString();
			else
				this._hyperLink = "";
			if ( ( lFlag & (UInt32)StreamFlags.HasTitle ) > 0 )
				this._title = binReader.ReadString();
			else
				this._title = string.Empty;
			if ( ( lFlag & (UInt32)StreamFlags.HasDescription ) > 0 )
				this._goesto = binReader.ReadString();
			else
				this._goesto = string.Empty;
			if ( ( lFlag & (UInt32)StreamFlags.HasLineColor ) > 0 )
				this._lineColor = System.Drawing.Color.FromArgb( binReader.ReadInt32());
			else
				this._lineColor = System.Drawing.Color.Transparent;
			if ( ( lFlag & (UInt32)StreamFlags.HasLineStyle ) > 0 )
				this._lineStyle = (DataDynamics.ActiveReports.LineStyle) binReader.ReadInt32(); 
			else
				this._lineStyle = DataDynamics.ActiveReports.LineStyle.Transparent;
			if ( ( lFlag & (UInt32)StreamFlags.HasLineWeight ) > 0 )
				this._lineWeight = binReader.ReadSingle();
			else
				this._lineWeight = 0;
			if ( ( lFlag & (UInt32)StreamFlags.HasPictureAlignment ) > 0 )
				this._pictAlign = (PictureAlignment) binReader.ReadInt32(); 
			else
				this._pictAlign = PictureAlignment.Center;
			if ( ( lFlag & (UInt32)StreamFlags.HasSizeMode ) > 0 )
				this._sizeMode = (SizeModes) binReader.ReadInt32(); 
			else
				this._sizeMode = DataDynamics.ActiveReports.SizeModes.Clip;
			// A shared image restores _origDDImage, so the result depends on what that field
			// already holds in this instance; if it is null, the control ends up with no image.
			if ((lFlag & (UInt32)StreamFlags.HasSharedImage) > 0)
			    currentImage = _origDDImage;
			else if ( ( lFlag & (UInt32)StreamFlags.HasEmbeddedImage ) > 0 )
				currentImage = PictureImage.FromStreamWithType( binReader );
			else
				currentImage = null;

        }

		
		#endregion

		#region ISupportInitialize Members
		/// <summary>
		/// BeginInit and EndInit only set and clear _bInit.
		/// </summary>
		void System.ComponentModel.ISupportInitialize.BeginInit()
		{
			_bInit = true;
		}

		void System.ComponentModel.ISupportInitialize.EndInit()
		{
			if (_bInit)
			{
                _bInit = false;
			}
		}
		#endregion

		/// <summary>
		/// Each flag is a distinct bit of the word QuickSave writes, and changing a value would
		/// make binary data saved earlier read back wrongly.
		/// </summary>
		private enum StreamFlags : uint
		{
			HasBackColor		= 0x01,
			HasHyperLink		= 0x02,
			HasTitle			= 0x04,
			HasDescription		= 0x08,
			HasLineColor		= 0x10,
			HasLineStyle		= 0x20,
			HasLineWeight		= 0x40,
			HasPictureAlignment	= 0x80,
			HasSizeMode			= 0x100,
			/// <summary>
			/// The embedded and shared flags are exclusive: QuickSave sets at most one of them, and
			/// QuickLoad checks shared first.
			/// </summary>
			HasEmbeddedImage	= 0x200,
			HasSharedImage		= 0x400
		}
	}
}
