using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using System.Globalization;
using System.Xml;
using System.IO;
using System.ComponentModel.Design.Serialization;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Class ARControl
	/// </summary>
	[ToolboxItem(false), 
	DesignerSerializer("DataDynamics.ActiveReports.Design.ControlCodeDomSerializer, ActiveReports.CodeDomSerializer, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design"), 
	Designer("DataDynamics.ActiveReports.Design.ReportControlDesigner, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner)), 
	TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)), ToolboxItemFilter("DataDynamics.ActiveReports.ARControl", ToolboxItemFilterType.Require)]
	public class ARControl : IDisposable, IComponent, DataDynamics.ActiveReports.Design.IPersistControl, IDesignableControl
	{
		/// <summary>
		/// Inches per point
		/// </summary>
		internal const float InchesPerPoint = 0.013888889f;

		/// <summary>
		/// Points per inch
		/// </summary>
		internal const float PointsPerInch = 72.0f;

		/// <summary>
		/// layout version of the file being loaded.
		/// if it is 0 then a legacy layout file is being loaded, this is a backward compatibility step
		/// </summary>
		internal static decimal LegacyLayoutVersion = 0;

		/// <summary>
		/// Last supported backward compatability version.
		/// If the file structure hasnt changed, this number should stay the same.
		/// </summary>
		private static decimal lastArVer = 3.1M;

		/// <summary>
		/// represents the true version of the current file.
		/// </summary>
		internal static decimal ActualLayoutVersion
		{
			get { return lastArVer; }
		}

		/// <summary>
		/// Location.
		/// </summary>			
		internal PointF location;

		/// <summary>
		/// Size.
		/// </summary>
		internal SizeF size;

		/// <summary>
		/// Horizontal offset caused by the left and right border lines.
		/// </summary>
		internal float horizontalBorderOffset;

		/// <summary>
		/// Vertical offset caused by the top and bottom border lines.
		/// </summary>
		internal float verticalBorderOffset;

		/// <summary>
		/// ControlCollection
		/// </summary>
		internal ControlCollection controls = null;

		/// <summary>
		/// The root component of the site does this control reside on.
		/// </summary>
		internal object reportRoot = null;

		/// <summary>
		/// Data Field.
		/// </summary>
		internal string dataField = null;

		/// <summary>
		/// Border mvar field
		/// </summary>
		private Border mvarBorder = null;

		/// <summary>
		/// Name variable for IComponent.
		/// </summary>
		internal string name = string.Empty;

		/// <summary>
		/// bool flag indicating whether the control should be rendered.
		/// </summary>
		internal bool visible = true;

		/// <summary>
		/// flag denoting if the control has been disposed
		/// </summary>
		private bool disposed = false;

		/// <summary>
		/// marker used in disposing events
		/// </summary>
		private EventHandler disposedHandlers;

		/// <summary>
		/// The parent backref for the Parent IConComponent property
		/// </summary>
		internal object parentObject = null;

		/// <summary>
		/// User defined
		/// </summary>
		private object mvarTag = null;

		private RectangleF _spanRect = new RectangleF();
		internal bool layoutLocked = false;

		/// <summary>
		/// standard constructor
		/// </summary>
		public ARControl()
		{
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="bdisposing"></param>
		protected virtual void Dispose(bool bdisposing)
		{
			// The Disposed handlers run only on the first call and only when bdisposing is true;
			// later calls just set the flag again.
			if (!this.disposed)
			{
				if(bdisposing && this.disposedHandlers != null)
					this.disposedHandlers(this, EventArgs.Empty);
			}
			this.disposed = true;
		}

		/// <summary>
		/// ISite interface.
		/// </summary>
		ISite IComponent.Site
		{
			get { return mvarSite; }

			set
			{
				mvarSite = value;
				// When sited in a designer, the root component is saved for the name checks in
				// Name.
				if (mvarSite != null)
				{
					IDesignerHost h = mvarSite.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (h != null)
						reportRoot = h.RootComponent;
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ISite Site
		{
			get { return mvarSite; }
			set { ((IComponent)this).Site = value; }
		}

		/// <summary>
		/// The site for the designer to supply
		/// this control with services.
		/// </summary>
		private ISite mvarSite;

		/// <summary>
		/// Disposed event.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler Disposed
		{
			add { disposedHandlers += value; }
			remove { disposedHandlers -= value; }
		}

		/// <summary>
		/// The reference to the object
		/// that contains this reportItem in it's collections.
		/// </summary>
		[Browsable(false)]
		public object Parent
		{
			get { return parentObject; }
		}

		/// <summary>
		/// returns a boolean flag indicating if the name is valid.
		/// </summary>
		/// <param name="name">string.</param>
		/// <returns></returns>
		static internal bool IsValidIdentifier(string name)
		{
				if (name == null) return false;
				return System.CodeDom.Compiler.CodeGenerator.IsValidLanguageIndependentIdentifier(name);
		}

		/// <summary>
		/// generate a name from prefix
		/// </summary>
		/// <param name="prefix">string.</param>
		/// <returns></returns>
		static internal string GenerateGuidName(string prefix)
		{
			if (prefix == null) prefix = string.Empty;
			// The "N" format is 32 hex digits with no dashes, so the result is a valid identifier
			// when prefix is one.
			return prefix + Guid.NewGuid().ToString("N");
		}

		/// <summary>
		/// returns a unique name with nameBase that is not in namesList
		/// </summary>
		/// <param name="nameBase">string.</param>
		/// <param name="namesList">ArrayList.</param>
		/// <returns></returns>
		static internal string CreateUniqueName(string nameBase, ArrayList namesList)
		{
			// A null base gives an empty string; a null list returns the base without a number.
			if (nameBase == null) return string.Empty;
			if (namesList == null) return nameBase;
			int startCount = 1;
			string retVal;
			do
			{
				// Numbering starts at 1 even when nameBase is free, so "Label" gives "Label1", or
				// "Label3" when Label1 and Label2 are taken.
				retVal = nameBase + startCount.ToString();
				startCount++;
			} while (namesList.Contains(retVal));
			return retVal;
		}

		/// <summary>
		/// trim the name so that it doesn't contain invalid characters
		/// </summary>
		/// <param name="name">string.</param>
		/// <returns></returns>
		static internal string SanitizeName(string name)
		{
			if (name == null) return string.Empty;
			// Only a first character that is neither a letter nor an underscore becomes "_"; then
			// every other character outside letters, digits and underscore does too. Example:
			// "9a-b" becomes "_a_b".
			name = System.Text.RegularExpressions.Regex.Replace(name, @"\A[^\p{L}a-zA-Z_]", "_");
			return System.Text.RegularExpressions.Regex.Replace(name, @"[^\p{L}a-zA-Z\d_]", "_");
		}

		/// <summary>
		/// Flag to determine whether the names of loaded controls need to be checked
		/// </summary>
		/// <value></value>
		internal static bool NeedsNameCheck
		{
			get
			{
				// True for any layout older than the last supported version, including legacy
				// files where the version is 0.
				return LegacyLayoutVersion < lastArVer;
			}
		}

		/// <summary>
		/// Name of the control
		/// </summary>
		/// <value></value>
		[Browsable(false), 
		Category("Design"), 
		ParenthesizePropertyName(true)]
		public string Name
		{
			get
			{
				string retVal = name;
				// A sited control takes its name from the site, and the getter copies it into the
				// field as a side effect.
				if(mvarSite != null)
					name = retVal = mvarSite.Name;
				return retVal;
			}
			set
			{
				if (name != value)
				{
					// The name check runs only without a site; the uniqueness check runs whenever
					// the root is an ActiveReport3. Either failure throws before anything changes.
					if (reportRoot != null && reportRoot is ActiveReport3 && mvarSite == null)
					{
						if (!(reportRoot as ActiveReport3).irNameValid(value))
							throw new ReportException("Invalid Control Name: " + value);
					}

					if (reportRoot != null && reportRoot is ActiveReport3)
					{
						if (!(reportRoot as ActiveReport3).irAssertUniqueName(this, value))
							throw new ReportException("Invalid Control Name: " + value + ".  Report component already exists with that name.");
					}
					name = value;
					// The site is renamed only when its name differs, which keeps the site and
					// this field in step without a pointless rename.
					if (mvarSite != null && mvarSite.Name != name)
						mvarSite.Name = name;
				}
			}
		}

		/// <summary>
		/// Visible property.
		/// </summary>
		/// <value></value>
		[DefaultValue(true), 
		Category("Behavior")]
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}


		/// <summary>
		/// Location of the control relative to its parent.
		/// </summary>
		/// <value></value>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), TypeConverter("DataDynamics.ActiveReports.Design.RectangleFTypeConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
		public RectangleF Bounds
		{
			get
			{
				return new RectangleF(location, size);
			}
			set
			{
				Location = value.Location;
				Size = value.Size;
			}
		}

		/// <summary>
		/// Location of control relative to its parent.
		/// </summary>
		/// <value></value>
		[Category("Layout"), 
		TypeConverter(typeof(DataDynamics.ActiveReports.Design.PointFConverter)), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual PointF Location
		{
			get
			{
				return location;
			}
			set
			{
				if (location != value)
				{
					location = value;
					NotifyLocationChanged();
				}
			}
		}

		/// <summary>
		/// Size property
		/// </summary>
		/// <value></value>
		[Category("Layout"), 
		TypeConverter(typeof(DataDynamics.ActiveReports.Design.SizeFConverter)), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual SizeF Size
		{
			get { return size; }
			set
			{
				SizeF s = value;

				// Negative sizes become zero. Infinity or NaN keeps the old value for that side
				// only, so one bad side doesn't block the other.
				if (s.Width < 0f)
					s.Width = 0f;

				if (s.Height < 0f)
					s.Height = 0f;

				if (double.IsInfinity((double)s.Width) || double.IsNaN((double)s.Width))
					s.Width = size.Width;

				if (double.IsInfinity((double)s.Height) || double.IsNaN((double)s.Height))
					s.Height = size.Height;


				// NotifySizeChanged fires only on a real change after the value is clamped.
				if (size != s)
				{
					size = s;
					NotifySizeChanged();
				}
			}
		}

		/// <summary>
		/// Left
		/// </summary>
		/// <value></value>
		[Category("Layout"), 
		Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float Left
		{
			get { return (float) location.X; }
		}

		/// <summary>
		/// Top.
		/// </summary>
		/// <value></value>
		[Category("Layout"), 
		Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float Top
		{
			get { return (float) location.Y; }
		}

		/// <summary>
		/// Width.
		/// </summary>
		/// <value></value>
		[Category("Layout"), 
		Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float Width
		{
			get { return (float) size.Width; }
		}

		/// <summary>
		/// Height.
		/// </summary>
		/// <value></value>
		[Category("Layout"), 
		Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float Height
		{
			get { return (float) size.Height; }
		}

		/// <summary>
		/// DataField
		/// </summary>
		/// <value></value>
		[Category("Data"), 
		DefaultValue(null), 
		TypeConverter("DataDynamics.ActiveReports.Design.ReportFieldNameConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
		public virtual string DataField
		{
			get { return dataField; }
			set { dataField = value; }
		}

		/// <summary>
		/// border used to render lines around this control.
		/// </summary>
		/// <value></value>
		[Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), 
		Category("Appearance")]
		public Border Border
		{
			get
			{
				if (mvarBorder == null)
				{
					mvarBorder = new Border();
				}
				return mvarBorder;
			}

		}

		/// <summary>
		/// control tag
		/// </summary>
		/// <value></value>
		[Category("Data"), 
		DefaultValue(null), 
		TypeConverter("System.ComponentModel.StringConverter")]
		public object Tag
		{
			get { return mvarTag; }
			set { mvarTag = value; }
		}
		internal RectangleF SpanRect
		{
			set { _spanRect = value; }
			get { return _spanRect; }
		}

		void IDesignableControl.CompensateForBorder()
		{
			// Each offset is 1 plus the extra width of both opposite border lines. Example: thin
			// solid left and thick right gives 1 + 0.25 + 0.5 = 1.75.
			horizontalBorderOffset = 1f + GetBorderLineOffset(Border.LeftStyle) + GetBorderLineOffset(Border.RightStyle);
			verticalBorderOffset = 1f + GetBorderLineOffset(Border.TopStyle) + GetBorderLineOffset(Border.BottomStyle);
		}

		/// <summary>
		/// the extra space taken by a border line of the given style.
		/// </summary>
		/// <param name="style">BorderLineStyle.</param>
		/// <returns></returns>
		private static float GetBorderLineOffset(BorderLineStyle style)
		{
			// Thin styles add 0.25, thick styles 0.5, extra thick solid 0.75; None and any other
			// value add nothing.
			switch (style)
			{
				case BorderLineStyle.Solid:
				case BorderLineStyle.Dash:
				case BorderLineStyle.Dot:
				case BorderLineStyle.DashDot:
				case BorderLineStyle.DashDotDot:
				case BorderLineStyle.Double:
					return 0.25f;
				case BorderLineStyle.ThickSolid:
				case BorderLineStyle.ThickDash:
				case BorderLineStyle.ThickDot:
				case BorderLineStyle.ThickDashDot:
				case BorderLineStyle.ThickDashDotDot:
				case BorderLineStyle.ThickDouble:
					return 0.5f;
				case BorderLineStyle.ExtraThickSolid:
					return 0.75f;
				default:
					return 0f;
			}
		}

		/// <summary>
		/// adapt the specified styles from a StyleSheet 
		/// </summary>
		/// <param name="styleSheet">StyleSheet.</param>
		internal void ApplyStyleSheet(MivoVia.StyleSheet styleSheet)
		{
			((IDesignableControl)(this)).SetStyleSheet(styleSheet);
		}

		void IDesignableControl.SetStyleSheet(MivoVia.StyleSheet styleSheet)
		{
		}

		void IDesignableControl.NewIdentity(int cookie)
		{
		}

		void IDesignableControl.DisposeIdentity(int cookie)
		{
		}

		/// <summary>
		/// gets the bounds of a control.
		/// </summary>
		/// <returns></returns>
		public RectangleF GetBounds()
		{
			return new RectangleF(location,size);
		}

		/// <summary>
		/// sets the bounds of a control.
		/// </summary>
		/// <param name="bounds">RecctangleF.</param>
		public void SetBounds(RectangleF bounds)
		{
			Location = bounds.Location;
			Size = bounds.Size;
		}


		/// <summary>
		/// does this control support flexible size
		/// </summary>
		/// <returns></returns>
		internal bool IsFlexSizeSupported()
		{
			return ((IDesignableControl)(this)).SupportsFlexSize();
		}

		bool IDesignableControl.SupportsFlexSize()
		{
			return false;
		}

		/// <summary>
		/// establish whether the control can be cut at specified position
		/// true(cut) if control needs more space.
		/// </summary>
		/// <param name="cache"></param>
		/// <param name="size">SizeF.</param>
		/// <returns></returns>
		internal bool FlexSizeWithBorder(DataDynamics.ActiveReports.InternalC.GraphicsCache cache, ref SizeF size)
		{
			((IDesignableControl)(this)).CompensateForBorder();
			return ((IDesignableControl)(this)).FlexSize(cache,ref size);
		}

		bool IDesignableControl.FlexSize(DataDynamics.ActiveReports.InternalC.GraphicsCache cache, ref SizeF size)
		{
			return false;
		}

		/// <summary>
		/// determine the cut position for the control.
		/// next render will happen at this position still inside the control.
		/// true means the control will be cut.
		/// </summary>
		/// <param name="pos">float.</param>
		/// <returns></returns>
		internal bool CalcCutWithBorder(ref float pos)
		{
			((IDesignableControl)(this)).CompensateForBorder();
			return ((IDesignableControl)(this)).CalcCut(ref pos);
		}

		bool IDesignableControl.CalcCut(ref float pos)
		{
			return false;
		}

		/// <summary>
		/// can the control be cut at this position
		/// </summary>
		/// <param name="pos">float.</param>
		/// <returns></returns>
		internal bool CanCutAt(float pos)
		{
			return ((IDesignableControl)(this)).CanCut(pos);
		}

		bool IDesignableControl.CanCut(float pos)
		{
			return false;
		}

		/// <summary>
		/// Draw this control to the provided graphics.
		/// </summary>
		public void Draw(DataDynamics.ActiveReports.Design.IARControlSite surface, DataDynamics.ActiveReports.InternalC.GraphicsCache cache, PointF offset)
		{
			((IDesignableControl)(this)).CompensateForBorder();
			((IDesignableControl)(this)).Draw(surface,cache,offset);
		}

		void IDesignableControl.Draw(DataDynamics.ActiveReports.Design.IARControlSite surface, DataDynamics.ActiveReports.InternalC.GraphicsCache cache, PointF offset)
		{
			((IDesignableControl)(this)).CompensateForBorder();
		}

		/// <summary>
		/// Render this control to a Page.
		/// The offset is the pageOffset (part of layout that has already been rendered)
		/// The startpos and endpos denote the vertical area on the page that must be populated.
		/// </summary>
		/// <param name="gRef">GraphicsCache.</param>
		/// <param name="page">Page.</param>
		/// <param name="pageOffset">PointF.</param>
		/// <param name="startPos">float.</param>
		/// <param name="endPos">float.</param>
		internal void RenderControl(DataDynamics.ActiveReports.InternalC.GraphicsCache gRef, DataDynamics.ActiveReports.Document.Page page, PointF pageOffset, float startPos, float endPos)
		{
			// only render the control if the control is set to 
			// visible.
			if(visible)
			{
				((IDesignableControl)(this)).CompensateForBorder();
				((IDesignableControl)(this)).Render(gRef, page, pageOffset, startPos, endPos);

				// apply the border if should...
				if(mvarBorder != null && !(this is SubReport) && !mvarBorder.IsEmpty())
				{
					// A clone is passed so later edits to this control's border don't change what
					// is on the page.
					page.DrawBorder(mvarBorder.Clone(), pageOffset.X + location.X, pageOffset.Y + location.Y, size.Width, size.Height);
				}

				// ControlInfoEnd is called only for visible controls, after the content and border
				// are drawn.
				page.ControlInfoEnd();
			}
			return;	
		}
		void IDesignableControl.Render(DataDynamics.ActiveReports.InternalC.GraphicsCache gRef, DataDynamics.ActiveReports.Document.Page page, PointF pageOffset, float startPos, float endPos)
		{
			((IDesignableControl)(this)).CompensateForBorder();
		}

		void IDesignableControl.QuickSave(BinaryWriter binWriter)
		{
			WriteBinary(binWriter);
		}

		/// <summary>
		/// save the layout of the control in a binary file.
		/// </summary>
		/// <param name="binWriter">BinarryWriter.</param>
		internal void WriteBinary(BinaryWriter binWriter)
		{
			binWriter.Write(location.X);
			binWriter.Write(location.Y);
			binWriter.Write(size.Width);
			binWriter.Write(size.Height);

			binWriter.Write(visible);
	
			// A null tag is written as an empty string, so after a binary round trip Tag is "" and
			// never null, and any non-string tag comes back as its ToString text.
			if (Tag == null)
				binWriter.Write(string.Empty);
			else
				binWriter.Write(Tag.ToString());
 
			// Bit 1 left, 2 right, 4 top, 8 bottom. Each set bit is followed by a style byte and
			// an ARGB Int32, in that order; ReadBinary reads them back in the same order, so both
			// must change together. Example: left and bottom set gives mask 9 and 10 more bytes.
			byte borderMask = 0;

			if (Border.LeftStyle != BorderLineStyle.None) borderMask = (byte)(borderMask | 1);
			if (Border.RightStyle != BorderLineStyle.None) borderMask = (byte)(borderMask | 2);
			if (Border.TopStyle != BorderLineStyle.None) borderMask = (byte)(borderMask | 4);
			if (Border.BottomStyle != BorderLineStyle.None) borderMask = (byte)(borderMask | 8);

			// A zero mask is a single byte with no side data after it.
			if (borderMask == 0)
			{
				binWriter.Write((byte)0);
				return;
			}

			binWriter.Write(borderMask);

			if ((borderMask & 1) !=0)
			{
				binWriter.Write((byte)Border.LeftStyle);
				binWriter.Write((Border.LeftColor).ToArgb());
			}
			if ((borderMask & 2)  !=0)
			{
				binWriter.Write((byte)Border.RightStyle);
				binWriter.Write((Border.RightColor).ToArgb());
			}
			if ((borderMask & 4) != 0)
			{
				binWriter.Write((byte)Border.TopStyle);
				binWriter.Write((Border.TopColor).ToArgb());
			}
			if ((borderMask & 8) != 0)
			{
				binWriter.Write((byte)Border.BottomStyle);
				binWriter.Write((Border.BottomColor).ToArgb());
			}
		}

		void IDesignableControl.QuickLoad(BinaryReader binReader)
		{
			ReadBinary(binReader);
		}

		/// <summary>
		/// load the state from a layout file.
		/// </summary>
		/// <param name="binReader">BinaryReader.</param>
		internal void ReadBinary(BinaryReader binReader)
		{
			// The fields are assigned directly, so no change notifications fire while loading;
			// Visible and Tag go through their plain setters.
			location.X = binReader.ReadSingle();
			location.Y = binReader.ReadSingle();
			size.Width = binReader.ReadSingle();
			size.Height = binReader.ReadSingle();
			Visible = binReader.ReadBoolean();
			Tag = binReader.ReadString();
 
			byte borderMask = 0;

			borderMask = binReader.ReadByte();
			// Every side is cleared first; only the sides whose bit is set are read back.
			Border.LeftStyle = BorderLineStyle.None;
			Border.RightStyle = BorderLineStyle.None;
			Border.TopStyle = BorderLineStyle.None;
			Border.BottomStyle = BorderLineStyle.None;
			if (borderMask == 0)
				return;
			if ((borderMask & 1) !=0)
			{
				// The style byte is cast with no range check, so an unknown value is kept as an
				// undefined enum member.
				Border.LeftStyle = (BorderLineStyle)(int)binReader.ReadByte();
				Border.LeftColor = Color.FromArgb(binReader.ReadInt32());
			}
			if ((borderMask & 2)  !=0)
			{
				Border.RightStyle = (BorderLineStyle)(int)binReader.ReadByte();
				Border.RightColor = Color.FromArgb(binReader.ReadInt32());
			}
			if ((borderMask & 4) != 0)
			{
				Border.TopStyle = (BorderLineStyle)(int)binReader.ReadByte();
				Border.TopColor = Color.FromArgb(binReader.ReadInt32());
			}
			if ((borderMask & 8) != 0)
			{
				Border.BottomStyle = (BorderLineStyle)(int)binReader.ReadByte();
				Border.BottomColor = Color.FromArgb(binReader.ReadInt32());
			}
		}

		void IDesignableControl.SetDefaultBoundValue(object val)
		{
		}

		void IDesignableControl.SetDistinctValue(object val)
		{
		}

		bool DataDynamics.ActiveReports.Design.IPersistControl.WriteXml(XmlElement controlNode)
		{
			return WriteXmlAttributes(controlNode);
		}

		/// <summary>
		/// save XML information about this control.
		/// </summary>
		/// <param name="controlNode">XmlElement.</param>
		/// <returns></returns>
		internal bool WriteXmlAttributes(XmlElement controlNode)
		{
			XmlAttributeWriter.SetAttribute(controlNode, "Name", Name);

			// Empty or null DataField, Visible true, null Tag and sides with no style are left
			// out; ReadXmlAttributes fills in the same defaults when they are missing.
			if (dataField != null && dataField.Length != 0)
			{
				XmlAttributeWriter.SetAttribute(controlNode, "DataField", dataField);
			}

			if (!visible)
			{
				XmlAttributeWriter.Set(controlNode, "Visible", visible);
			}

			if (mvarTag != null)
			{
				XmlAttributeWriter.SetAttribute(controlNode, "Tag", mvarTag.ToString());
			}

			if(mvarBorder != null)
			{
				// Nothing is written for a border never created, since mvarBorder is read here
				// instead of the Border getter, which would create one.
				if (mvarBorder.LeftStyle != BorderLineStyle.None)
				{
					XmlAttributeWriter.Set(controlNode, "BorderLeftStyle", (int)mvarBorder.LeftStyle);
					if(mvarBorder.LeftColor != Color.Black)
						XmlAttributeWriter.Set(controlNode, "BorderLeftColor",XmlAttributeWriter.intFromColor(mvarBorder.LeftColor));
				}
				if (mvarBorder.TopStyle != BorderLineStyle.None)
				{
					XmlAttributeWriter.Set(controlNode, "BorderTopStyle", (int)mvarBorder.TopStyle);
					if(mvarBorder.TopColor != Color.Black)
						XmlAttributeWriter.Set(controlNode, "BorderTopColor",XmlAttributeWriter.intFromColor(mvarBorder.TopColor));
				}
				if (mvarBorder.RightStyle != BorderLineStyle.None)
				{
					XmlAttributeWriter.Set(controlNode, "BorderRightStyle", (int)mvarBorder.RightStyle);
					if(mvarBorder.RightColor != Color.Black)
						XmlAttributeWriter.Set(controlNode, "BorderRightColor",XmlAttributeWriter.intFromColor(mvarBorder.RightColor));
				}
				if (mvarBorder.BottomStyle != BorderLineStyle.None)
				{
					XmlAttributeWriter.Set(controlNode, "BorderBottomStyle", (int)mvarBorder.BottomStyle);
					if(mvarBorder.BottomColor != Color.Black)
						XmlAttributeWriter.Set(controlNode, "BorderBottomColor",XmlAttributeWriter.intFromColor(mvarBorder.BottomColor));
				}
			}
			return true;
		}

		bool DataDynamics.ActiveReports.Design.IPersistControl.ReadXml(XmlNode controlNode)
		{
			return ReadXmlAttributes(controlNode);
		}

		/// <summary>
		/// load from XML.
		/// </summary>
		/// <param name="controlNode">XmlNode.</param>
		/// <returns></returns>
		internal bool ReadXmlAttributes(XmlNode controlNode)
		{
			XmlNode retVal;

			retVal = controlNode.Attributes.GetNamedItem("Name");

			if (retVal == null)
				return false;

			// Without a site the name is stored with no validation. With a site it goes through
			// the property descriptor, so the Name setter's checks and the site rename apply, and
			// only when the name really changes.
			if (mvarSite == null)
				name = retVal.Value;
			else
			{
				// use the property descriptor to set the name
				PropertyDescriptor nameProperty = TypeDescriptor.GetProperties(this)["Name"];
				if (nameProperty != null && name != null && name.CompareTo(retVal.Value) != 0)
					nameProperty.SetValue(this, retVal.Value);
			}

			retVal = controlNode.Attributes.GetNamedItem("DataField");
			if (retVal != null)
			{
				dataField = retVal.Value;
			}
			// Visible and Tag are reset first, so a node without these attributes leaves the
			// defaults (true and null) instead of values from an earlier load.
			visible = true;
			XmlAttributeReader.TryReadBoolean(controlNode, "Visible", ref visible);

			mvarTag = null;
			retVal = controlNode.Attributes.GetNamedItem("Tag");
			if (retVal != null)
			{
				mvarTag = retVal.Value;
			}

			// A node without Left is read as the line form; any of X1, Y1, X2 or Y2 missing makes
			// the whole read fail with false.
			retVal = controlNode.Attributes.GetNamedItem("Left");
			if (retVal == null)
			{
				float x1, y1, x2, y2;
				retVal = controlNode.Attributes.GetNamedItem("X1");
				if (retVal == null)
					return false;
				// Invariant culture keeps "1.5" parsing the same whatever the machine's decimal
				// separator; text that is not a number throws FormatException, which this method
				// does not catch.
				x1 = float.Parse(retVal.Value, CultureInfo.InvariantCulture);

				retVal = controlNode.Attributes.GetNamedItem("Y1");
				if (retVal == null)
					return false;
				y1 = float.Parse(retVal.Value, CultureInfo.InvariantCulture);

				retVal = controlNode.Attributes.GetNamedItem("X2");
				if (retVal == null)
					return false;
				x2 = float.Parse(retVal.Value, CultureInfo.InvariantCulture);

				retVal = controlNode.Attributes.GetNamedItem("Y2");
				if (retVal == null)
					return false;
				y2 = float.Parse(retVal.Value, CultureInfo.InvariantCulture);

				// The line form gives X1/Y1/X2/Y2 in twips (1440 per inch); X2 and Y2 are taken as
				// width and height, not end points. Example: X1=720, Y1=1440, X2=2880, Y2=360
				// gives location (0.5, 1.0) and size (2.0, 0.25) inches.
				location.X = x1 / 1440f;
				location.Y = y1 / 1440f;
				size.Width = x2 / 1440f;
				size.Height = y2 / 1440f;
			}
			else
			{
				// Both branches do the same thing: Left/Top/Width/Height in twips divided by 1440
				// to give inches, e.g. Left=1440 gives 1.0.
				if(LegacyLayoutVersion!=0)
				{
					location.X = float.Parse(retVal.Value, CultureInfo.InvariantCulture) / 1440f;
	
					retVal = controlNode.Attributes.GetNamedItem("Top");
					if (retVal == null)
						return false;
					location.Y = float.Parse(retVal.Value, CultureInfo.InvariantCulture) / 1440f;

					retVal = controlNode.Attributes.GetNamedItem("Width");
					if (retVal == null)
						return false;
					size.Width = float.Parse(retVal.Value, CultureInfo.InvariantCulture) / 1440f;
				
					retVal = controlNode.Attributes.GetNamedItem("Height");
					if (retVal == null)
						return false;
					size.Height = float.Parse(retVal.Value, CultureInfo.InvariantCulture) / 1440f;
				}
				else
				{

					location.X = float.Parse(retVal.Value, CultureInfo.InvariantCulture) / 1440f;

					retVal = controlNode.Attributes.GetNamedItem("Top");
					if (retVal == null)
						return false;
					location.Y = float.Parse(retVal.Value, CultureInfo.InvariantCulture) / 1440f;

					retVal = controlNode.Attributes.GetNamedItem("Width");
					if (retVal == null)
						return false;
					size.Width = float.Parse(retVal.Value, CultureInfo.InvariantCulture) / 1440f;
				
					retVal = controlNode.Attributes.GetNamedItem("Height");
					if (retVal == null)
						return false;
					size.Height = float.Parse(retVal.Value, CultureInfo.InvariantCulture) / 1440f;

				}

			}
			// here we check if border exists,
			// if not we reload the existing or a new one
			// but never both
			Border b = null;
			if(mvarBorder != null)
				b = mvarBorder;
			else
				b = new Border();

			int c = 0;
			retVal = controlNode.Attributes.GetNamedItem("BorderLeftStyle");
			if(retVal != null)
			{
				// int.Parse uses the current culture here, unlike the float parses above; a
				// non-numeric style throws.
				b.LeftStyle = (BorderLineStyle)int.Parse(retVal.Value);
				// The color is first reset to black because the writer leaves out black colors; an
				// absent color attribute means black.
				b.LeftColor = Color.Black;
				if(XmlAttributeReader.TryReadInt32(controlNode, "BorderLeftColor", ref c))
					b.LeftColor = XmlAttributeWriter.colorFromInt(c);
			}
			retVal = controlNode.Attributes.GetNamedItem("BorderTopStyle");
			if(retVal != null)
			{
				b.TopStyle = (BorderLineStyle)int.Parse(retVal.Value);
				b.TopColor = Color.Black;
				if(XmlAttributeReader.TryReadInt32(controlNode, "BorderTopColor", ref c))
					b.TopColor = XmlAttributeWriter.colorFromInt(c);
			}
			retVal = controlNode.Attributes.GetNamedItem("BorderRightStyle");
			if(retVal != null)
			{
				b.RightStyle = (BorderLineStyle)int.Parse(retVal.Value);
				b.RightColor = Color.Black;
				if(XmlAttributeReader.TryReadInt32(controlNode, "BorderRightColor", ref c))
					b.RightColor = XmlAttributeWriter.colorFromInt(c);
			}
			retVal = controlNode.Attributes.GetNamedItem("BorderBottomStyle");
			if(retVal != null)
			{
				b.BottomStyle = (BorderLineStyle)int.Parse(retVal.Value);
				b.BottomColor = Color.Black;
				if(XmlAttributeReader.TryReadInt32(controlNode, "BorderBottomColor", ref c))
					b.BottomColor = XmlAttributeWriter.colorFromInt(c);
			}

			mvarBorder = b;

			// With a site, the report root is refreshed and the report's style sheet is applied
			// after the attributes, so style sheet values override what was just read.
			if (mvarSite != null)
			{
				IDesignerHost h = mvarSite.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (h != null)
					reportRoot = h.RootComponent;

				if (reportRoot != null)
				{
					ActiveReport3 rpt = reportRoot as ActiveReport3;
					if(rpt != null)
					{
						((IDesignableControl)(this)).SetStyleSheet(((IStyleSheetProvider)rpt).StyleSheet);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// internal use only.  notifies the design environment that the location has changed for this control.
		/// </summary>
		internal void NotifyLocationChanged()
		{
			this.InternalLocationChanged();
		}

		/// <summary>
		/// internal use only.  notifies the design environment that the location has changed for this control.
		/// </summary>
		internal virtual void InternalLocationChanged()
		{
		}

		/// <summary>
		/// internal use only.  notifies the design environment that the size has changed for this control.
		/// </summary>
		internal void NotifySizeChanged()
		{
			this.InternalSizeChanged();
		}

		/// <summary>
		/// internal use only.  notifies the design environment that the size has changed for this control.
		/// </summary>
		internal virtual void InternalSizeChanged()
		{
		}

		/// <summary>
		/// Conversion.
		/// </summary>
		internal static TextAlignment ToTextAlignment(MivoVia.ddTextAlignTypes tAlign)
		{
			switch (tAlign)
			{
				case MivoVia.ddTextAlignTypes.Right:
					return TextAlignment.Right;
				case MivoVia.ddTextAlignTypes.Center:
					return TextAlignment.Center;

				case MivoVia.ddTextAlignTypes.Justify:
					return TextAlignment.Justify;
				default:
					break;
			}
			// Left, Inherit and any other CSS value map to Left.
			return TextAlignment.Left;
		}

		/// <summary>
		/// Conversion.
		/// </summary>
		/// <param name="tAlign">TextAlignment.</param>
		/// <returns></returns>
		internal static MivoVia.ddTextAlignTypes ToCssTextAlign(TextAlignment tAlign)
		{
			switch(tAlign)
			{
				case TextAlignment.Center:
					return MivoVia.ddTextAlignTypes.Center;
				case TextAlignment.Left:
					return MivoVia.ddTextAlignTypes.Left;
				case TextAlignment.Right:
					return MivoVia.ddTextAlignTypes.Right;
				case TextAlignment.Justify:
					return MivoVia.ddTextAlignTypes.Justify;
				default:
					// Values outside the four known alignments map to Inherit.
					return MivoVia.ddTextAlignTypes.Inherit;
			}
		}

		/// <summary>
		/// Conversion.
		/// </summary>
		internal static VerticalTextAlignment ToVerticalTextAlignment(MivoVia.ddVerticalAlignTypes vAlign)
		{
			switch (vAlign)
			{
				case MivoVia.ddVerticalAlignTypes.Middle:
					return VerticalTextAlignment.Middle;

				case MivoVia.ddVerticalAlignTypes.Bottom:
					return VerticalTextAlignment.Bottom;
				default:
					break;
			}
			return VerticalTextAlignment.Top;
		}

		/// <summary>
		/// Conversion.
		/// </summary>
		/// <param name="align">VerticalTextAlignment.</param>
		/// <returns></returns>
		internal static MivoVia.ddVerticalAlignTypes ToCssVerticalAlign(VerticalTextAlignment align)
		{
			switch(align)
			{
				case VerticalTextAlignment.Middle:
					return MivoVia.ddVerticalAlignTypes.Middle;
				case VerticalTextAlignment.Bottom:
					return MivoVia.ddVerticalAlignTypes.Bottom;
				default:
					return MivoVia.ddVerticalAlignTypes.Top;
			}
		}

		/// <summary>
		/// user callable method which brings the control in front of all
		/// other siblings in the z order.
		/// </summary>
		public void BringToFront()
		{
			if(controls == null)
				return;
			// The collection's end is the top of the z order, so moving there brings the control
			// to the front; MoveToFront does the reverse.
			controls.MoveToEnd(this);
		}

		/// <summary>
		/// user callable method which sends the control
		/// behind all other siblings.
		/// </summary>
		public void SendToBack()
		{
			if(controls == null)
				return;
			controls.MoveToFront(this);
		}

		/// <summary>
		/// Initializes the managed wrapper of the interop assembly.
		/// It must be called at the very start of a report rendering pass and match up at the end with
		/// a call to TerminateInterop
		/// </summary>
		internal static void InitializeInterop()
		{
			// All failures are swallowed: a missing assembly, type or Initialize method just
			// leaves rendering without the interop wrapper.
			try
			{
				// The loaded assembly and wrapper type are cached in statics, so later calls skip
				// the lookup. A failed load leaves interopAssembly null and is tried again on the
				// next call.
				if(interopAssembly == null)
				{
					interopAssembly = LoadInteropAssembly();
				}
				if(interopAssembly == null)
					return;
				if(managedWrapperType == null)
				{
					managedWrapperType = interopAssembly.GetType("ManagedWrapper");
					if(managedWrapperType == null)
						return;
				}
				if(managedWrapperType != null)
				{
					MethodInfo mInfo = managedWrapperType.GetMethod("Initialize");
					if(mInfo == null)
						return;
					mInfo.Invoke(null, null);
					return;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// cleans up resources around rendering.
		/// see InitializeInterop.
		/// </summary>
		internal static void TerminateInterop()
		{
			// Does nothing unless InitializeInterop got as far as finding the wrapper type, so an
			// unpaired call is harmless.
			if(managedWrapperType == null)
				return;
			try
			{
				MethodInfo mInfo = managedWrapperType.GetMethod("Terminate");
				if(mInfo != null)
				{
					mInfo.Invoke(null, null);
				}
			}
			catch
			{
			}

		}

		/// <summary>
		/// Gets a reference to the interop assembly that is currently loaded, or loads it.
		/// </summary>
		/// <returns></returns>
		internal static Assembly LoadInteropAssembly()
		{
			//first check to see if we've already loaded
			//the interop assembly...
			Assembly asm = null;
			try
			{
				Assembly[] allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
				string designAssemblyPath = null;
				string AARPath = null;
				int i;
				int len = allAssemblies.Length;
				for(i = 0; i < len; i++)
				{
					// The two paths are collected only from assemblies seen before
					// ActiveReports.Interop, because the loop stops at that match; they are used
					// only when it was not found at all.
					string simpleName = allAssemblies[i].GetName().Name;
					if(simpleName == "ActiveReports.Interop")
						break;
					if(designAssemblyPath == null && simpleName == "ActiveReports.Design3")
					{
						designAssemblyPath = allAssemblies[i].Location;
					}
					if(AARPath == null && simpleName == "ActiveReports3")
					{
						AARPath = allAssemblies[i].Location;
					}
				}
				// The loop breaks early only on finding ActiveReports.Interop, so i != len means
				// it is already loaded in this domain and is reused rather than loaded again.
				if(i != len)
				{
					asm = allAssemblies[i];
				}
				else
				{
					//try and load it...
					try
					{
						//well, first, try and do it normally...
						string targetAssemblyFriendlyName = "ActiveReports.Interop, Version=" + typeof(ActiveReport3).Assembly.GetName().Version + ", culture=neutral, PublicKeyToken=CC4967777C49A3FF";
						// The version is taken from the assembly holding ActiveReport3, so the
						// interop assembly must carry that same version to bind by full name.
						asm = Assembly.Load(targetAssemblyFriendlyName);
					}
					catch(Exception)
					{
						try
						{
							if(AARPath != null)
							{
								// Runs only when Assembly.Load by full name threw; looks beside
								// the ActiveReports3 assembly. If this LoadFrom throws, the catch
								// below moves on to the design assembly folder, and if that fails,
								// to a bare file name.
								string pt = Path.GetDirectoryName(AARPath) + System.IO.Path.DirectorySeparatorChar + "ActiveReports.Interop.Dll";
								asm = Assembly.LoadFrom(pt);
							}
						}
						catch(Exception)
						{
							if(designAssemblyPath != null)
							{
								try
								{
									string pt = Path.GetDirectoryName(designAssemblyPath) + System.IO.Path.DirectorySeparatorChar + "ActiveReports.Interop.Dll";
									asm = Assembly.LoadFrom(pt);
									return asm;
								}
								catch(Exception)
								{
									// A throw from this last LoadFrom is caught by the outer
									// catch, so the method then returns null instead of throwing.
									asm = Assembly.LoadFrom("ActiveReports.Interop.Dll");
									return asm;
								}
							}
							asm = Assembly.LoadFrom("ActiveReports.Interop.Dll");
							return asm;
						}
					}
				}
			}
			catch
			{
			}
			return asm;
		}

		#region interop knowledge
		internal static Type managedWrapperType = null;
		internal static Assembly interopAssembly = null;
		#endregion
	}
}
