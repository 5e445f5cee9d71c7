/*
 * Wraps an embedded OLE object as a report control whose real work is done by a helper object,
 * created by reflection from a separately loaded interop assembly and driven only through
 * late-bound calls by name. Data enters through Value, DataValue, CreateEmbedded or CreateFrom,
 * each of which first makes a helper with CreateInternal and then asks it to store bytes or build
 * an object. Later the helper supplies the bytes, the content size and the drawing. The fields
 * _ocx, _progID and _canEdit are shared state, and a null _ocx means there is no helper, so
 * getters fall back to null or the control size. Layout fields are persisted both to XML and to a
 * flag-prefixed binary stream. Designer drawing and page rendering use the same size-mode layout
 * before handing the final rectangles to DrawOleObject.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Xml;
using DataDynamics.ActiveReports.Design;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// A report OleObject control for embedding binary data into an ActiveReport.
	/// </summary>
	[ToolboxItem(true), DefaultProperty("Name"), DefaultSize(1f,.5f)]
	public sealed class OleObject :ARControl, IPersistControl, IDesignableControl
	{
		/// <summary>
		/// Initializes a new OLE object, one inch wide and half an inch high.
		/// </summary>
		public OleObject()
		{
			Size = new SizeF(1f, 0.5f);
		}

		/// <summary>
		/// Set only from the helper's results in the Value and DataValue setters, CreateEmbedded
		/// and CreateFrom; CanEdit returns it when a helper exists, and CreateFrom throws when it
		/// is false.
		/// </summary>
		private bool						_canEdit;
		/// <summary>
		/// DrawOleObject draws nothing while this is true; CreateEmbedded and CreateFrom clear it.
		/// </summary>
		private bool						_ctrlError;
		private SizeModes					_sizemode;
		private string						_hyperLink = "";
		private Color						_backColor = Color.Transparent;
		/// <summary>
		/// Backs the Class property; ReleaseInternal and a failed ProgIDResult lookup in CreateFrom
		/// set it to null, which is why Class and CanEdit guard against null.
		/// </summary>
		private string						_progID = "";
		/// <summary>
		/// The late-bound helper instance, or null when it has not been created, could not be
		/// loaded or was released; every call on it goes through ComInvoker.
		/// </summary>
		private object						_ocx = null;
		private PictureAlignment			_imageAlignment;

		/// <summary>
		/// Bit set written at the start of the QuickSave payload; each set bit means the matching
		/// value follows, in declaration order, so QuickLoad knows which values to read and which
		/// to default.
		/// </summary>
		private enum QuickSaveFlags:uint
		{
			HasColor						= 0x001,
			HasHyperLink					= 0x002,
			HasAlignment					= 0x004,
			HasSizeMode						= 0x008,
			HasData							= 0x010
		}

		/// <summary>
		/// Calls public members on the helper by name through reflection, so this class needs no
		/// compile-time reference to the interop assembly. Any failure, including a null target, an
		/// ambiguous name or an exception thrown by the member itself, is swallowed and yields
		/// null, so callers cannot tell a missing member from one that returned null.
		/// </summary>
		private class ComInvoker
		{
			public static object InvokeMethod(object obj, string methodName, object [] parms)
			{
				object result = null;

				// Get the type information
				MethodInfo methodInfo = null;
				try
				{
					// GetMethod by name alone throws when overloads make the name ambiguous; that
					// case also ends in the empty catch.
					methodInfo = obj.GetType().GetMethod(methodName);
					if (methodInfo != null)
					{
						result = methodInfo.Invoke(obj , parms);
					}
				}
				catch(Exception)
				{
				}

				return result;
			}

			public static object GetPropertyValue(object obj, string propertyName)
			{
				object result = null;

				// Get the type information
				PropertyInfo propertyInfo = null;
				try
				{
					propertyInfo = obj.GetType().GetProperty(propertyName);
					if (propertyInfo != null)
					{
						result = propertyInfo.GetValue(obj, null);
					}
				}
				catch(Exception)
				{
				}

				return result;
			}
		}

		/// <summary>
		/// Gets or sets a value to indicate how the OLE object is sized.
		/// </summary>
		[DefaultValue(typeof(SizeModes), "Clip"), Category("Layout")]
		public SizeModes SizeMode
		{
			get	{ return _sizemode; }
			set	{ _sizemode = value; }
		}

		/// <summary>
		/// Gets or sets a hyperlink value associated with the OLE Object.
		/// </summary>
		[DefaultValue(""), Category("Data"), Localizable(true)]
		public string HyperLink
		{
			get { return _hyperLink; }
			// Null is stored as an empty string, which lets QuickSave read the Length of
			// _hyperLink without a null check.
			set { _hyperLink = (value == null) ? string.Empty : value; }
		}

		/// <summary>
		/// Gets or sets the class name of the OLE object.
		/// </summary>
		[DefaultValue(""), Category("Data")]
		public string Class
		{
			// Maps a null _progID, left by ReleaseInternal or CreateFrom, to an empty string.
			// Setting Class does not create a helper; CreateEmbedded, CanEdit and Edit do that
			// later.
			get { return (_progID==null ? "" : _progID); }
			set { _progID = value; }
		}

		/// <summary>
		/// Gets or sets the OLE object data in a byte[] array.
		/// </summary>
		[BrowsableAttribute(false), Category("Data"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object Value
		{
			get
			{
				// Returns whatever the helper's GetData returns, or null when there is no helper
				// or the call fails; WriteXml and QuickSave only use the result when it is a byte
				// array.
				if (_ocx == null) return null;

				object retValue = null;
				try
				{
					retValue = ComInvoker.InvokeMethod(_ocx, "GetData", new object[]{});
				}
				catch(Exception){}

				return retValue;
			}
			set	
			{
				// Assigning null releases the helper and clears the class name rather than storing
				// empty data.
				if (value==null)
				{
					ReleaseInternal();
					return;
				}
					
				// Creates the helper on first use; if the interop assembly cannot be loaded, _ocx
				// stays null and SetData has no target.
				if (_ocx == null) CreateInternal();
				
				try
				{
					// The first argument is a zero handle and the second is the value passed
					// through unchanged.
					ComInvoker.InvokeMethod(_ocx, "SetData", new object[]{ new IntPtr(0), value});
					_canEdit = true;
				}
				catch(Exception){
				}
			}
		}

		/// <summary>
		/// Gets or sets the OLE object data in a System.IO.Stream object.
		/// </summary>
		[BrowsableAttribute(false)]
		public System.IO.Stream DataValue
		{
			get
			{
				// Wraps the helper's GetData bytes in a new MemoryStream over the whole array; a
				// null result, a result that is not a byte array, or any other failure gives null.
				if (_ocx == null) return null;

				object retValue = null;
				try
				{
					retValue = ComInvoker.InvokeMethod(_ocx, "GetData", new object[]{});
					if (retValue==null) return null;
					return new System.IO.MemoryStream((retValue as byte[]), 0, (retValue as byte[]).Length);
				}
				catch(Exception){
					retValue = null;
				}

				return retValue as System.IO.Stream;
			}
			set	
			{
				if (value==null)
				{
					ReleaseInternal();
					return;
				}
				
				if (_ocx == null) CreateInternal();
				// Expects a seekable stream at its start: it reads Length bytes, then seeks back
				// by Length. For a 100-byte stream at position 0, the read ends at 100 and the
				// seek returns to 0, so the caller's stream is left where it was.
				byte[] b = new byte[value.Length];
				value.Read(b, 0, System.Convert.ToInt32(value.Length));
				value.Seek(-value.Length, System.IO.SeekOrigin.Current);
				Array v = Array.CreateInstance(typeof(byte), value.Length);
				b.CopyTo(v, 0);
				try
				{
					ComInvoker.InvokeMethod(_ocx, "SetData", new object[]{ new IntPtr(0), v});
					_canEdit = true;
				}
				catch(Exception){
				}
			}
		}

		/// <summary>
		/// Disposes the helper when it is IDisposable and clears both the helper and the class
		/// name, so CanEdit returns false until Class is set again.
		/// </summary>
		private void ReleaseInternal()
		{
			if (_ocx!=null && _ocx is IDisposable)
				((IDisposable)_ocx).Dispose();

			_ocx = null;
			_progID = null;
		}

		/// <summary>
		/// Gets or sets the transparent color for the control.  This property only works if the OLE object type has the ability to handle transparency.
		/// </summary>
		[DefaultValue(typeof(Color), "Transparent"), Category("Appearance")]
		public Color BackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				_backColor = value;
			}
		}
		#region IDesignableControl implementation
		/// <summary>
		/// Sets the display OLE Object to the given val.
		/// </summary>
		void IDesignableControl.SetDefaultBoundValue (object val)
		{
			// Binding a default value behaves exactly like assigning Value, including releasing
			// the helper for null.
			Value = val;
		}

		#endregion
		#region IPersistControl implementation

		/// <summary>
		/// Writes the common attributes, bounds and class, then only the layout values that differ
		/// from their defaults, and finally the object bytes as base64 element text. BackStyle 0
		/// marks a transparent background; 1 marks an opaque one and is followed by BackColor.
		/// </summary>
		bool IPersistControl.WriteXml (XmlElement controlNode)
		{
			XmlAttributeWriter.AddStringAttribute(controlNode, "Type", "AR.OleObject");
			WriteXmlAttributes(controlNode);

			XmlAttributeWriter.AddBounds(controlNode, location, size);
			XmlAttributeWriter.AddStringAttribute(controlNode, "Class", _progID);

			if (_backColor == Color.Transparent || _backColor == Color.Empty)
			{
				XmlAttributeWriter.AddIntAttribute(controlNode, "BackStyle", 0);
			}
			else
			{
				XmlAttributeWriter.AddIntAttribute(controlNode, "BackStyle", 1);
				XmlAttributeWriter.AddIntAttribute(controlNode, "BackColor", XmlAttributeWriter.ToOleColor(_backColor));
			}

			if (_sizemode != SizeModes.Clip)
				XmlAttributeWriter.AddIntAttribute(controlNode, "SizeMode", (int)_sizemode);
			if (_imageAlignment != PictureAlignment.TopLeft)
				XmlAttributeWriter.AddIntAttribute(controlNode, "PictureAlignment", (int)_imageAlignment);
			if (_hyperLink != null && _hyperLink.Length > 0)
				XmlAttributeWriter.AddStringAttribute(controlNode, "HyperLink", _hyperLink);

			// Reading Value asks the helper for its current bytes, so changes made by editing are
			// what gets saved; no text is written when there is no helper or the data is not a
			// byte array.
			byte[] data = Value as byte[];
			if (data != null)
			{
				char[] imageData = XmlAttributeWriter.Base64.Encode(data);
				controlNode.InnerText = new string(imageData);
			}

			return true;
		}

		/// <summary>
		/// Resets each persisted field to its default before reading its attribute, so a missing
		/// attribute never leaves an older value behind. When the control is sited, the whole load
		/// sits between change-service notifications, and both return paths raise the completion
		/// notice so the changing/changed pair stays balanced.
		/// </summary>
		bool IPersistControl.ReadXml (XmlNode controlNode)
		{
            System.ComponentModel.Design.IComponentChangeService changeNotifier = null;
            if (Site != null)
            {
                changeNotifier = Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            }
            if (changeNotifier != null)
            {
                // Notify the change service that a change is being made
                changeNotifier.OnComponentChanging(this, null);
            }
			// base common elements
			if (!base.ReadXmlAttributes(controlNode))
            {
                if (changeNotifier != null)
                {
                    // Notify the change service that the change was completed
                    changeNotifier.OnComponentChanged(this, null, null, null);
                }                
                return false;
            }
			// Resetting first keeps the class empty when the attribute is missing; a non-empty
			// class creates a fresh helper holding a new object of that class before any stored
			// bytes are applied.
			_progID = "";
			XmlAttributeReader.TryGetStringAttribute(controlNode, "Class", ref _progID);
			// Attempt to recreate the embedded OLE control for later manipulation
			if (_progID.Length > 0)
				CreateEmbedded();

			// determine background format
			_backColor = Color.Transparent;
			int iVal = 0;
			// BackColor is read first and then overridden: unless BackStyle is present and equal
			// to 1, the color ends up transparent, so a stored color without BackStyle 1 has no
			// effect.
			if (XmlAttributeReader.TryGetIntAttribute(controlNode, "BackColor", ref iVal))
				_backColor =  XmlAttributeWriter.FromOleColor(iVal);
			if (XmlAttributeReader.TryGetIntAttribute(controlNode, "BackStyle", ref iVal))
			{
				if (iVal != 1) // 1='Opaque'
					_backColor = Color.Transparent;
			}
			else
				_backColor = Color.Transparent;

			// determine sizing format
			_sizemode = SizeModes.Clip;
			// The stored integer is cast directly to the enum; WriteXml omits the attribute for
			// Clip, which is why Clip is the default here.
			if (XmlAttributeReader.TryGetIntAttribute(controlNode, "SizeMode", ref iVal))
				_sizemode = (SizeModes)iVal;

			// determine image alignment
			_imageAlignment = PictureAlignment.TopLeft;
			if (XmlAttributeReader.TryGetIntAttribute(controlNode, "PictureAlignment", ref iVal))
				_imageAlignment = (PictureAlignment)iVal;

			// hyperlink
			_hyperLink = "";
			XmlAttributeReader.TryGetStringAttribute(controlNode, "HyperLink", ref _hyperLink);

			// binary content
			string imageDataStr = controlNode.InnerText;
			// Non-empty element text is decoded from base64 and applied through Value, which
			// creates a helper if needed and passes the bytes to SetData; failures are ignored so
			// the rest of the load still succeeds.
			if (imageDataStr != null && imageDataStr.Length > 0)
			{
                byte[] imageData = XmlAttributeWriter.Base64.Decode(imageDataStr);
                try
                {
                    Value = imageData;
                }
                catch (Exception)
                {
                }
            }

            if (changeNotifier != null)
            {
                // Notify the change service that the change was completed
                changeNotifier.OnComponentChanged(this, null, null, null);
            }
			return true;
		}

		#endregion
		/// <summary>
		/// Creates an new OLE object for an poject of the type specified in the Class property.
		/// </summary>
		public void CreateEmbedded()
		{
			// Replaces any existing helper, then asks the new one to create an object of the
			// current class. _canEdit takes the result when it is a boolean and otherwise keeps
			// its previous value.
			CreateInternal();
			object retObj = null;
			try
			{
				retObj = ComInvoker.InvokeMethod(_ocx, "CreateNewObject", new object[] {new IntPtr(0), (string)_progID});
			}
			catch(Exception){}
			if (retObj is bool) _canEdit = (bool)retObj;			
			_ctrlError = false;
		}

		/// <summary>
		/// Loads the byte data and image and class properties from the specified file.
		/// </summary>
		/// <param name="fileName">The object from which to load the file.</param>
		public void CreateFrom(string fileName)
		{
			// Builds the object from a file through a fresh helper, then copies the class the
			// helper reports in ProgIDResult into _progID, or null when that is not a string.
			// _canEdit keeps its earlier value if CreateFromFile returns no boolean, and an
			// ArgumentException follows whenever _canEdit ends up false.
			CreateInternal();
			object retObj = null;
			try
			{
				retObj = ComInvoker.InvokeMethod(_ocx, "CreateFromFile", new object[] {new IntPtr(0), (string)fileName});
			}
			catch(Exception){}
			if (retObj is bool) _canEdit = (bool)retObj;
			try
			{
				retObj = ComInvoker.GetPropertyValue(_ocx, "ProgIDResult");
			}
			catch(Exception){}

			if (retObj is string) 
				_progID = (string)retObj;
			else
				_progID = null;

			_ctrlError = false;
			if (!_canEdit) throw new ArgumentException(Resources2.ReportStrings.GetLocalizedString("OleObjectException1", "OleObject.CreateFrom failed. Please make sure file exists and contains valid ole object"), Resources2.ReportStrings.GetLocalizedString("OleObjectException2", "fileName"));
		}




		/// <summary>
		/// Determines if the Edit method will be able to open the embedded OLE object for editing.
		/// </summary>
		[BrowsableAttribute(false)]
		public bool CanEdit
		{
			get
			{
				// Is there an object available?
				if (_progID==null || _progID.Length==0) return false;

				// See if one needs to be created
				if (_ocx == null) CreateEmbedded();

				if (_ocx == null) return false;
				else
					return _canEdit;
			}
		}

		/// <summary>
		/// Opens the embedded OLE object for editing using the application that created the original objec.
		/// </summary>
		/// <param name="parentWindow">The type of object that is embedded.  For example, an Excel Worksheet object or a Word Document Object.</param>
		public void Edit(IWin32Window parentWindow)
		{
			// Creates a helper and new object first when needed, then passes the window handle to
			// EditObject. When the interop assembly is unavailable, nothing happens; a null
			// parentWindow fails inside the try and is ignored.
			if (_ocx == null)
				CreateEmbedded();
			if (_ocx != null)
			{
				try
				{
					ComInvoker.InvokeMethod(_ocx, "EditObject", new object[]{parentWindow.Handle});
				}
				catch(Exception){}
			}
		}

		private void CreateInternal()
		{
			// Disposes a current helper that is IDisposable and clears it, then loads the interop
			// assembly into interopAssembly if it is not already loaded. It returns without a
			// helper when the assembly or the type cannot be found. Because interopAssembly stays
			// null after a failed load, the next call tries again.
			if (_ocx != null && _ocx is IDisposable) 
			{
				((IDisposable)_ocx).Dispose();
				_ocx = null;
			}

			try
			{
				if (interopAssembly == null)
				{
					interopAssembly = LoadInteropAssembly();
					if (interopAssembly == null)
						return;
				}
			}
			catch(Exception){return;}

			Type ocxType = interopAssembly.GetType("DataDynamics.ActiveReports.Interop.UOleObject");
			if (ocxType == null) 
				return;

			// Activator.CreateInstance needs a public parameterless constructor; an exception here
			// is not caught and reaches the caller.
			_ocx = Activator.CreateInstance(ocxType);
		}

		/// <summary>
		/// Gets the contents of the OLE object.  This property determines the native size of the OLE object.
		/// </summary>
		[BrowsableAttribute(false), Category("Layout")]
		public SizeF ContentSize
		{
			get
			{
				// Uses the helper's ContentWidth and ContentHeight only when both come back as
				// boxed floats; otherwise, or with no helper, it falls back to the control's own
				// size.
				if (_ocx == null) return base.Size;
				object width = null;
				object height = null;
				try
				{
					width = ComInvoker.GetPropertyValue(_ocx, "ContentWidth");
					height = ComInvoker.GetPropertyValue(_ocx, "ContentHeight");
				}
				catch(Exception){}

				if (width == null || height == null || !(width is float) || !(height is float))
					return Size;
				else
					return new SizeF((float)width, (float)height);
			}
		}

		/// <summary>
		/// Gets or sets the position of the OLE object when the SizeMode property is set to Clip mode.
		/// </summary>
		[DefaultValue(typeof(PictureAlignment), "TopLeft"), Category("Appearance")]
		public PictureAlignment PictureAlignment
		{
			get { return _imageAlignment; }
			set { _imageAlignment = value; }
		}
		#region IDesignableControl implementation
		/// <summary>
		/// Converts the control bounds to device pixels and clips to them, then paints an opaque
		/// background, lays the object out by SizeMode and draws it. At the end it restores the
		/// original clip and graphics state.
		/// </summary>
		void IDesignableControl.Draw(IARControlSite controlSite, DataDynamics.ActiveReports.InternalC.GraphicsCache cache, PointF offsetP)
		{
			Graphics gr = cache.Graphics;

			RectangleF rectangle = new RectangleF(location, size);
			rectangle.Offset(offsetP);
			controlSite.ToDeviceF(rectangle);
			Rectangle rect = controlSite.ToDevice(rectangle);

			System.Drawing.Drawing2D.GraphicsState state = gr.Save();
			Region clip = gr.Clip.Clone();
			gr.IntersectClip(rect);

			// paint background
			if (_backColor != Color.Empty && _backColor != Color.Transparent)
			{
				Brush brush = new SolidBrush(_backColor);
				gr.FillRectangle(brush, rect);
				brush.Dispose();
			}

			// determine images size in output
			switch (_sizemode)
			{
				case SizeModes.Stretch:
					DrawOleObject(gr, rect, rect);
					break;

				// Zoom fits the content inside the bounds, keeps its aspect ratio and centres it
				// on the other axis. Example: bounds 2 by 1 inch and content 4 by 1 give x = 2 and
				// y = 1, so the else branch scales the height to 2 / 4 * 1 = 0.5 inch and centres
				// that band vertically. The EPSILON test gives a zero extent instead of dividing
				// by a zero content size.
				case SizeModes.Zoom:
						SizeF imageSize = ContentSize;
						float x = imageSize.Width / size.Width;
						float y = imageSize.Height / size.Height;
						Rectangle zoomRect;
						const float EPSILON = 1E-10f;

						if (x < y)
						{
							float width = imageSize.Height > EPSILON ? size.Height / imageSize.Height * imageSize.Width : 0;
							SizeF deviceWidth = controlSite.ToDeviceF(new SizeF(width, 0));
							zoomRect = rect;
							zoomRect.X = (int)(rect.Left + (rect.Width - deviceWidth.Width) / 2);
							zoomRect.Width = (int)deviceWidth.Width;
						}
						else
						{
							float height = imageSize.Width > EPSILON ? size.Width / imageSize.Width * imageSize.Height : 0;
							SizeF deviceHeight = controlSite.ToDeviceF(new SizeF(0, height));
							zoomRect = rect;
							zoomRect.Y = (int)(rect.Top + (rect.Height - deviceHeight.Height) / 2);
							zoomRect.Height = (int)deviceHeight.Height;
						}

					DrawOleObject(gr, zoomRect, rect);
					break;
				// Clip draws the content at its native device size, anchored by PictureAlignment;
				// TopLeft needs no offset, and content larger than the bounds is cut by the clip
				// set above. Example: with bounds 100 pixels wide and content 60 wide, TopRight
				// shifts it 40 pixels right.
				case SizeModes.Clip:
					{
						Rectangle clipRect = rect;
						SizeF deviceSize = controlSite.ToDeviceF(ContentSize);
						clipRect.Width = (int)deviceSize.Width;
						clipRect.Height = (int)deviceSize.Height;
					
						switch(_imageAlignment) 
						{
							case PictureAlignment.TopRight: clipRect.Offset((int)(rect.Width - deviceSize.Width), 0); break;
							case PictureAlignment.Center: clipRect.Offset((int)(rect.Width - deviceSize.Width) / 2, (int)(rect.Height - deviceSize.Height) / 2); break;
							case PictureAlignment.BottomLeft: clipRect.Offset(0, (int)(rect.Height - deviceSize.Height)); break;
							case PictureAlignment.BottomRight: clipRect.Offset((int)(rect.Width - deviceSize.Width), (int)(rect.Height - deviceSize.Height)); break;
						}
					
						DrawOleObject(gr, clipRect, rect);
						break;
					}
			}

			// Restores the clip saved before IntersectClip and then the saved state, so later
			// controls drawn on the same Graphics see the original clip.
			gr.Clip = clip;
			gr.Restore(state);
			clip.Dispose();
		}

		/// <summary>
		/// Passes drawing to the helper's Draw method through a raw device context, with the target
		/// rectangle and the visible clip rectangle as separate arguments. When the target extends
		/// past the clip, the clip is also applied to the Graphics before the HDC is taken. Without
		/// a helper, it only writes a red warning, and only while the interop assembly is not
		/// loaded.
		/// </summary>
		private void DrawOleObject(Graphics graphics, Rectangle rectangle, Rectangle clipRect)
		{
			if (_ctrlError) 
				return;

			if (_ocx != null)
			{
				bool isClipRequired = false;
				Region clip = null;

				if (clipRect.Left > rectangle.Left || clipRect.Top > rectangle.Top || clipRect.Right < rectangle.Right || clipRect.Bottom < rectangle.Bottom)
				{
					isClipRequired = true;
					clip = graphics.Clip.Clone();
					graphics.IntersectClip(clipRect);
				}

				// The Graphics object must not be used while the HDC is held; ReleaseHdc always
				// follows because failures in Draw are caught.
				IntPtr dcHandle = graphics.GetHdc();

				// draw control
				try
				{
					ComInvoker.InvokeMethod(
						_ocx,
						"Draw",
						new object[] { dcHandle, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height,
										 clipRect.Left, clipRect.Top, clipRect.Width, clipRect.Height }
					);
				}
				catch(Exception){}

				graphics.ReleaseHdc(dcHandle);

				if (isClipRequired)
				{
					// restore clip area
					graphics.Clip = clip;

					// free memory
					clip.Dispose();
				}
			}
			else 
			{				
				Font font = SystemInformation.MenuFont;
				if (font != null && interopAssembly == null)
				{
					string message = Resources2.ReportStrings.GetLocalizedString("InteropNotLoaded", "Warning: the ActiveReports.Interop assembly was not found.  When using the OleObject control, ActiveReports.Interop.dll is required.");
					graphics.DrawString(message, font, Brushes.Red, rectangle);
				}
			}
		}
		void IDesignableControl.Render(DataDynamics.ActiveReports.InternalC.GraphicsCache cache, DataDynamics.ActiveReports.Document.Page page, System.Drawing.PointF pageOffset, float startPos, float endPos)
		{
			// Draws the object into a metafile sized to the control in screen pixels, then places
			// that metafile on the page at the control's location, with the hyperlink if there is
			// one. startPos and endPos only shape the control-info rectangle; the image always
			// uses the full control size.
			RectangleF rectangle = RectangleF.Empty;
			rectangle.X = location.X + pageOffset.X;
			rectangle.Y = location.Y + pageOffset.Y + startPos;
			rectangle.Width = size.Width;
			rectangle.Height = endPos - startPos;

			page.ControlInfoBegin(DataDynamics.ActiveReports.Document.ControlType.OleObject, this.Name, rectangle);

			// A screen Graphics supplies the DPI and a reference device context for the metafile
			// and is disposed once the metafile exists. Example: a 1 by 0.5 inch control at 96 DPI
			// gives a frame of 96 by 48 pixels.
			Graphics g = Graphics.FromHwnd(new IntPtr(0));
			float pixelPerInchX = g.DpiX;
			float pixelPerInchY = g.DpiY;

			float renderWidth = size.Width * pixelPerInchX;
			float renderHeight = size.Height * pixelPerInchY;

			IntPtr dc = g.GetHdc();
			Metafile meta = new Metafile(dc, new RectangleF(0, 0, renderWidth, renderHeight),
			                             MetafileFrameUnit.Pixel);
			g.ReleaseHdc(dc);
			g.Dispose();

			// The opaque background is filled on the page itself, outside the metafile.
			if(_backColor != System.Drawing.Color.Empty && _backColor != System.Drawing.Color.Transparent)
			{
				page.BackColor = _backColor;
				page.FillRect(this.Location.X + pageOffset.X, this.Location.Y + pageOffset.Y, size.Width, size.Height);
			}

			Graphics imageGraphics = Graphics.FromImage(meta);
			Rectangle controlRectangle = new Rectangle(0, 0, (int)renderWidth, (int)renderHeight);
			// clipRect keeps the full frame as the visible area while controlRectangle is adjusted
			// by SizeMode; Stretch has no case here, so it draws over the whole frame.
			Rectangle clipRect = controlRectangle;

			// determine images size in output
			switch (this._sizemode)
			{
				// Same zoom layout as Draw, but extents are converted to pixels by multiplying
				// inches by the DPI.
				case SizeModes.Zoom:
					SizeF imageSize = this.ContentSize;
					float x = imageSize.Width / size.Width;
					float y = imageSize.Height / size.Height;
					const float EPSILON = 1E-10f;

					if (x < y)
					{
						float width = imageSize.Height > EPSILON ? size.Height / imageSize.Height * imageSize.Width * pixelPerInchX: 0;
						controlRectangle.X = (int)(controlRectangle.Left + (controlRectangle.Width - width) / 2);
						controlRectangle.Width = (int)width;
					}
					else
					{
						float height = imageSize.Width > EPSILON ? size.Width / imageSize.Width * imageSize.Height * pixelPerInchY : 0;
						controlRectangle.Y = (int)(controlRectangle.Top + (controlRectangle.Height - height) / 2);
						controlRectangle.Height = (int)height;
					}
					break;

				// Native content size in pixels, anchored by PictureAlignment as in Draw.
				case SizeModes.Clip:
				{
					Rectangle rectClip = controlRectangle;
					SizeF contentSize = this.ContentSize;
					Size pixelSize = new Size((int)(contentSize.Width * pixelPerInchX), (int)(contentSize.Height * pixelPerInchY));
					rectClip.Width = pixelSize.Width;
					rectClip.Height = pixelSize.Height;
					
					switch(this._imageAlignment) 
					{
						case PictureAlignment.TopRight: rectClip.Offset(controlRectangle.Width - pixelSize.Width, 0); break;
						case PictureAlignment.Center: rectClip.Offset((controlRectangle.Width - pixelSize.Width) / 2, (controlRectangle.Height - pixelSize.Height) / 2); break;
						case PictureAlignment.BottomLeft: rectClip.Offset(0, controlRectangle.Height - pixelSize.Height); break;
						case PictureAlignment.BottomRight: rectClip.Offset(controlRectangle.Width - pixelSize.Width, controlRectangle.Height - pixelSize.Height); break;
					}
					controlRectangle = rectClip;
				}
					break;
			}

			DrawOleObject(imageGraphics, controlRectangle, clipRect);
			imageGraphics.Dispose();

			if(_hyperLink != null && _hyperLink.Length > 0)
				page.DrawImage(meta, pageOffset.X + location.X, pageOffset.Y + location.Y, size.Width, size.Height, _hyperLink);
			else
				page.DrawImage(meta, pageOffset.X + location.X, pageOffset.Y + location.Y, size.Width, size.Height);
		}

		#endregion
		/// <summary>
		/// Releases the resources used by the ActiveReports.OleObject.
		/// </summary>
		protected override void Dispose(bool bdisposing)
		{
			// When a designer host is reachable through the report root, a helper that is a
			// component is destroyed through the host and _ocx is left as it is. Otherwise the
			// helper is disposed if possible and cleared. Base disposal runs in every case.
			if (_ocx != null)
			{
				IDesignerHost host = null;
				IComponent component = reportRoot as IComponent;
				if (component != null && component.Site != null)
				{
					host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				}
			 
				if (host != null) // Destroy using the DesignerHost if possible.
				{
					if (_ocx is IComponent)
					{
						host.DestroyComponent((IComponent)_ocx);
					}
				}
				else // Otherwise, just dispose if possible
				{
					if (_ocx is IDisposable) 
						((IDisposable)_ocx).Dispose();
					_ocx = null;
				}
			}

			base.Dispose(bdisposing);
		}
		void IDesignableControl.QuickSave(System.IO.BinaryWriter binWriter)
		{
			// Writes the base binary data and a flag word, then only the values whose flags are
			// set, in flag order, which QuickLoad reads in the same order. The alignment is
			// written unless it is Center, the value QuickLoad assumes when the flag is absent.
			WriteBinary(binWriter);
			QuickSaveFlags flags = 0;
			if (_backColor != Color.Transparent) flags |= QuickSaveFlags.HasColor;

			if (_hyperLink.Length > 0) flags |= QuickSaveFlags.HasHyperLink;
			if (_imageAlignment != PictureAlignment.Center) flags |= QuickSaveFlags.HasAlignment;
			if (_sizemode != SizeModes.Clip) flags |= QuickSaveFlags.HasSizeMode;
			// HasData follows whether a helper exists, not whether it holds data; with a helper
			// but no byte data, a zero length is written, and QuickLoad turns that into Value =
			// null.
			if (_ocx != null) flags |= QuickSaveFlags.HasData;

			// Written as a 4-byte int and read back by QuickLoad as UInt32; the bits are the same.
			binWriter.Write((int)flags);
			if ((flags & QuickSaveFlags.HasColor) != 0)
				binWriter.Write(_backColor.ToArgb());
			if ((flags & QuickSaveFlags.HasHyperLink) != 0)
				binWriter.Write(_hyperLink);
			if ((flags & QuickSaveFlags.HasAlignment) != 0)
				binWriter.Write((int)_imageAlignment);
			if ((flags & QuickSaveFlags.HasSizeMode) != 0)
				binWriter.Write((int)_sizemode);
			if ((flags & QuickSaveFlags.HasData) != 0)
			{
				byte[] buffer = null;
				int len = 0;

				if (this.Value != null)
				{
					buffer = this.Value as byte[];
					if (buffer != null)
						len = buffer.Length;
				}

				binWriter.Write(len);
				if (len > 0)
					binWriter.Write(buffer, 0, len);
			}
		}

		void IDesignableControl.QuickLoad(System.IO.BinaryReader binReader)
		{
			// Mirrors QuickSave: each absent flag restores the default QuickSave assumed. When
			// present, the data block is a length followed by that many bytes and is applied
			// through Value, so a zero length or a missing data flag releases the helper and
			// clears the class name.
			ReadBinary(binReader);
			QuickSaveFlags flags = (QuickSaveFlags)binReader.ReadUInt32();
			if ((flags & QuickSaveFlags.HasColor) != 0)
				_backColor = Color.FromArgb(binReader.ReadInt32());
			else
				_backColor = Color.Transparent;

			if ((flags & QuickSaveFlags.HasHyperLink) != 0)
				_hyperLink = binReader.ReadString();
			else
				_hyperLink = "";

			if ((flags & QuickSaveFlags.HasAlignment) != 0)
				_imageAlignment = (PictureAlignment)binReader.ReadInt32();
			else
				_imageAlignment = PictureAlignment.Center;

			if ((flags & QuickSaveFlags.HasSizeMode) != 0)
				_sizemode = (SizeModes)binReader.ReadInt32();
			else
				_sizemode = SizeModes.Clip;

			if ((flags & QuickSaveFlags.HasData) != 0)
			{
				int len = binReader.ReadInt32();
				if (len == 0)
					Value = null;
				else
				{
					byte[] buffer = binReader.ReadBytes(len);
					Value = buffer;
				}
			}
			else
				Value = null;
		}
	}
}
