using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using System.IO;
using DataDynamics.ActiveReports.Design;
using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.InternalC;
using System.Globalization;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	///   Represents an element on a report that displays different line styles.
	/// </summary>
	[DefaultProperty("Name")]
    [DefaultSize(1.0f, 0)]
	[ToolboxItem(true)]
    [Designer("DataDynamics.ActiveReports.Design.ReportLineDesigner, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	public sealed partial class Line : ARControl, IPersistControl, IDesignableControl
	{
		private const float MAX_Line_WEIGHT = 10000;
		private const float MIN_Line_WEIGHT = -10000;

		/// <summary>
		///   Initializes a new instance of the <see cref="Line">Line</see> class.
		/// </summary>
		public Line()
		{
			_director				= 0;
			_slant					= 0;
			_lineStyle				= DataDynamics.ActiveReports.LineStyle.Solid;
			_lineColor				= Color.Black;
			_lineWeight				= 1;
			_anchorB				= false;
			// The default line is horizontal, one unit long and zero high.
			Size					= new SizeF(1, 0);
		}

		#region Fields (10)

		private int _director = 0;
		private float _endX;
		private float _endY;
		private LineStyle _lineStyle = LineStyle.Solid;
		private Color _lineColor = Color.Black;
		private float _lineWeight = 1;
		private bool _anchorB = false;
		private int _slant = 0;
		private float _startX;
		private float _startY;

		#endregion Fields

		#region Properties (11)

        /// <summary>
        ///   Gets or sets the size of the object.
        /// </summary>
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override SizeF Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }

        /// <summary>
        /// The X or left coordinates of the location of this control.
        /// This property does not apply to this type of control.
        /// </summary>
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override PointF Location
        {
            get { return base.Location; }
            set { base.Location = value; }
        }
        
        /// <summary>
        /// The field to which this control is bound.
        /// This property does not apply to this type of control.
        /// </summary>
        [BrowsableAttribute(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string DataField
        {
            get { return base.DataField; }
            set { base.DataField = value; }
        }

		/// <summary>
		/// Gets or sets whether the control will be anchored at the bottom
		/// </summary>
        [CategoryAttribute("Appearance")]
		[DefaultValue(false)]
		public bool AnchorBottom
		{
			get
			{
				return _anchorB;
			}
			set
			{
				_anchorB = value;
			}
		}

		/// <summary>
		///   Gets or sets a value indicating the width of the line.
		/// </summary>
		/// <value>A Float of the width of the line.</value>
		[CategoryAttribute("Appearance")]
		public float LineWeight
		{
			get
			{
				return _lineWeight;
			}
			set
			{
				// The limits are inclusive, and negative weights inside them are accepted.
				if (value > MAX_Line_WEIGHT || value < MIN_Line_WEIGHT)
					throw new Exception(
						string.Format(
							Resources2.ReportStrings.GetLocalizedString("LineWeightException", "'{0}' is not a valid value for '{1}'. '{1}' must be less than or equal to {2} and greater than or equal to {3}."),
							value, "LineWeight", MAX_Line_WEIGHT, MIN_Line_WEIGHT));
				if (_lineWeight != value)
				{
					_lineWeight = value;
				}
			}
		}

		/// <summary>
		///   Gets or sets a value indicating styles that can be used to draw
		///   the line.
		/// </summary>
		/// <value>Constants defined in the LineStyle enumeration.</value>
        [CategoryAttribute("Appearance")]
		[DefaultValue(typeof(LineStyle), "Solid")]
		public LineStyle LineStyle
		{
			get
			{
				return _lineStyle;
			}
			set
			{
				_lineStyle = value;
			}
		}

		/// <summary>
		///   Gets or sets a value indicating the color of the line.
		/// </summary>
		/// <value>A System.Drawing.Color constant.</value>
		[CategoryAttribute("Appearance")]
		[DefaultValue(typeof(Color), "Black")]
		public Color LineColor
		{
			get
			{
				return _lineColor;
			}
			set
			{
				_lineColor = value;
			}
		}

		/// <summary>
		///   Gets or sets a value indicating the left-most position of the
		///   line.
		/// </summary>
		/// <value>A Float value.</value>
        [CategoryAttribute("Layout")]
		public float X1
		{
			get
			{
				return _startX;
			}
			set
			{
				// Negative coordinates are clamped to 0, and the bounds are recomputed from the
				// points.
				if (value < 0)
				{
					value = 0;
				}
				_startX = value;
				UpdateBounds();
			}
		}

		/// <summary>
		///   Gets or sets a value indicating the top-most position of the
		///   line.
		/// </summary>
		/// <value>A Float value.</value>
        [CategoryAttribute("Layout")]
		public float Y1
		{
			get
			{
				return _startY;
			}
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				_startY = value;
				UpdateBounds();
			}
		}

		/// <summary>
		///   Gets or sets a value indicating the right-most position of the
		///   line.
		/// </summary>
		/// <value>A Float value.</value>
        [CategoryAttribute("Layout")]
		public float X2
		{
			get
			{
				return _endX;
			}
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				_endX = value;
				UpdateBounds();
			}
		}

		/// <summary>
		///   Gets or sets a value indicating the bottom position of the line.
		/// </summary>
		/// <value>A Float value.</value>
        [CategoryAttribute("Layout")]
		public float Y2
		{
			get
			{
				return _endY;
			}
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				_endY = value;
				UpdateBounds();
			}
		}

		#endregion Properties

		#region Methods (8)

		// Internal Methods (2)

		internal override void InternalLocationChanged()
		{
			// Negative positions are clamped to 0 before the points are derived, matching the
			// clamping in the X1..Y2 setters.
			if(location.X<0)
				location.X=0;
			if(location.Y<0)
				location.Y=0;

			// A zero _director puts the start point at the left edge; any other value swaps the
			// ends. _slant does the same for top and bottom. For example, location (1, 2), size
			// (3, 0) and both zero give start (1, 2) and end (4, 2).
			if(_director ==0)
			{
				_startX=location.X;
				_endX=location.X+size.Width;
			}
			else
			{
				_endX=location.X;
				_startX=location.X+size.Width;
			}
			if(_slant==0)
			{
				_startY=location.Y;
				_endY=location.Y+size.Height;
			}
			else
			{
				_endY=location.Y;
				_startY=location.Y+size.Height;
			}
		}

		internal override void InternalSizeChanged()
		{
			// A size change moves the end points, so they are rebuilt through the location path.
			NotifyLocationChanged();
		}

		// IDesignableControl Members (4)

		void IDesignableControl.Draw(IARControlSite controlSite, GraphicsCache cache, PointF offsetP)
		{
			// The rectangle carries two points, not a size: Width and Height hold the end point's
			// X and Y, and DrawLine reads them back that way.
			RectangleF rectLine = new RectangleF(this._startX + offsetP.X, this._startY + offsetP.Y, this._endX + offsetP.X, this._endY + offsetP.Y);
			rectLine = controlSite.ToDeviceF(rectLine);
			// Pen width is the weight times DpiY / 144, so weight 1 on a 96 dpi device draws about
			// 0.67 pixels wide.
			Pen pen = new Pen(_lineColor, this._lineWeight * cache.DpiY / 144f);
			if (_lineStyle != LineStyle.Transparent)
			{
				// Assumes each LineStyle value is one above its matching DashStyle value; Transparent has
				// no DashStyle and is handled by the guard above.
				pen.DashStyle = (DashStyle)this._lineStyle - 1;
				cache.Graphics.DrawLine(pen, rectLine.X, rectLine.Y, rectLine.Width, rectLine.Height);
			}
			pen.Dispose();
		}

		void IDesignableControl.Render(GraphicsCache cache, Page page, PointF pageOffset, float startPos, float endPos)
		{
			RectangleF r = RectangleF.Empty;
			r.X = pageOffset.X + _startX;
			r.Y = pageOffset.Y + _startY;
			// As in Draw, Width and Height hold the end point's coordinates rather than a size.
			r.Width = pageOffset.X + _endX;
			r.Height = pageOffset.Y + _endY;
            page.ControlInfoBegin(ControlType.Line, Name, r);

			if (_lineStyle != LineStyle.Transparent)
			{
				page.ForeColor = _lineColor;
                page.PenStyle = this.LineStyle;
				// Truncated to short, so a weight of 1.9 becomes a pen width of 1.
				page.PenWidth = (short)(this._lineWeight);
				page.DrawLine(pageOffset.X + _startX, pageOffset.Y + _startY, pageOffset.X + _endX, pageOffset.Y + _endY);
			}
		}

		#region IPersistControl Members

		bool IPersistControl.WriteXml(System.Xml.XmlElement controlNode)
		{
			XmlAttributeWriter.AddAttr(controlNode, "Type", "AR.Line");

			WriteXmlAttributes(controlNode);
			
			// Coordinates are written multiplied by 1440, so 0.5 is stored as "720".
			float x1 = _startX*1440;
			float y1 = _startY*1440;
			float x2=_endX*1440;
			float y2=_endY*1440;

			XmlAttributeWriter.AddAttr(controlNode, "X1", x1.ToString(CultureInfo.InvariantCulture));
			XmlAttributeWriter.AddAttr(controlNode, "Y1", y1.ToString(CultureInfo.InvariantCulture));
			XmlAttributeWriter.AddAttr(controlNode, "X2", x2.ToString(CultureInfo.InvariantCulture));
			XmlAttributeWriter.AddAttr(controlNode, "Y2", y2.ToString(CultureInfo.InvariantCulture));

			// Default values are left out of the XML, so ReadXml must reset each one before
			// reading.
			if (_lineColor != Color.Black)
				XmlAttributeWriter.AddIntAttr(controlNode, "LineColor", XmlAttributeWriter.ColorToInt(_lineColor));

			if (_lineStyle != LineStyle.Solid)
				XmlAttributeWriter.AddIntAttr(controlNode, "LineStyle", (int)_lineStyle);

			if (_lineWeight != 1)
				XmlAttributeWriter.AddAttr(controlNode, "LineWeight", _lineWeight.ToString(CultureInfo.InvariantCulture));

			if (_anchorB)
				XmlAttributeWriter.AddBoolAttr(controlNode, "ANCHORB", _anchorB);

			return true;
		}

		bool IPersistControl.ReadXml(System.Xml.XmlNode controlNode)
		{
            IComponentChangeService changeSvc = null;
            if (this.Site != null)
                changeSvc = Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            // Every OnComponentChanging must be paired with OnComponentChanged, including the
            // failure path below, so the designer's change notification is always closed.
            if (changeSvc != null)
                changeSvc.OnComponentChanging(this, null);

			if (!ReadXmlAttributes(controlNode))
			{
                if (changeSvc != null)
                    changeSvc.OnComponentChanged(this, null, null, null);
                return false;
			}

			// The points are rebuilt from what ReadXmlAttributes put into location and size.
			// UpdateBounds then derives the bounds from the points.
			_startX=location.X;
			_startY=location.Y;
			_endX = size.Width;
			_endY = size.Height;
			UpdateBounds();

			int i = 0;

			#region read linecolor

			// An absent attribute means the default, because WriteXml omits defaults.
			LineColor = Color.Black;
			if(XmlAttributeReader.TryGetIntAttribute(controlNode,"LineColor",ref i))
				LineColor = XmlAttributeWriter.IntToColor(i);

			#endregion

			#region read lineStyle

			_lineStyle = LineStyle.Solid;
            if(XmlAttributeReader.TryGetIntAttribute(controlNode,"LineStyle",ref i))
                _lineStyle = (LineStyle)i; 

			#endregion

			#region read line LineWeight

			this._lineWeight = 1;
			XmlAttributeReader.TryGetFloatAttribute(controlNode, "LineWeight", ref this._lineWeight);
			#endregion

			#region read anchor	
			_anchorB = false;
			XmlAttributeReader.TryGetBoolAttribute(controlNode,"ANCHORB",ref _anchorB);

			#endregion


            if (changeSvc != null)
                changeSvc.OnComponentChanged(this, null, null, null);

			return true;
		}

		#endregion


		#region IDesignableControl Members

		/// <summary>
		/// Field order here must match QuickLoad exactly: X1, X2, Y1, Y2, visible, Tag, flags, then
		/// only the flagged values, in colour, style, weight order.
		/// </summary>
		void IDesignableControl.QuickSave(BinaryWriter writer)
		{
			writer.Write(_startX);
			writer.Write(_endX);
			writer.Write(_startY);
			writer.Write(_endY);
			writer.Write(visible);
			if (Tag == null)
			{
				// A null Tag is written as an empty string, so after QuickLoad the Tag is ""
				// rather than null.
				writer.Write("");
			}
			else
			{
				writer.Write(Tag.ToString());
			}

            uint flags = 0;
			if (_lineColor != Color.Black) flags |= (uint)Fl.lineColor;
			if (_lineStyle != LineStyle.Solid) flags |= (uint)Fl.lineStyle;
			if (_lineWeight != 1) flags |= (uint)Fl.lineWeight;
			writer.Write(flags);

			if ((flags & (uint)Fl.lineColor) != 0)
				writer.Write(_lineColor.ToArgb());
			if ((flags & (uint)Fl.lineStyle) != 0)
                writer.Write((int)_lineStyle);
			if ((flags & (uint)Fl.lineWeight) != 0)
				writer.Write(_lineWeight);
		}

        /// <summary>
        /// These bit values are stored in QuickSave data, so changing them breaks loading of saved
        /// data.
        /// </summary>
        private enum Fl : uint
        {
            lineColor = 0x0010,
            lineStyle = 0x0020,
            lineWeight= 0x0040
        }

		/// <summary>
		/// Values missing from the flags fall back to the same defaults WriteXml omits: black,
		/// Solid and weight 1.
		/// </summary>
		void IDesignableControl.QuickLoad(BinaryReader reader)
		{
			_startX = reader.ReadSingle();
			_endX = reader.ReadSingle();
			_startY = reader.ReadSingle();
			_endY = reader.ReadSingle();
			UpdateBounds();
			visible = reader.ReadBoolean();
			Tag = reader.ReadString();

            uint flags = reader.ReadUInt32();

            const uint NONE = 0;
            this._lineColor = (flags & (uint)Fl.lineColor) != NONE ? Color.FromArgb(reader.ReadInt32()) : Color.Black;
            this._lineStyle = (flags & (uint)Fl.lineStyle) != NONE ? (LineStyle)reader.ReadInt32() : LineStyle.Solid;
			this._lineWeight =(flags & (uint)Fl.lineWeight) != NONE ? reader.ReadSingle() : 1;
		}

		#endregion

		#endregion
	}
}
