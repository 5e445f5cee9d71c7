using System;
using System.Xml;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.IO;
using System.Drawing;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Design;
using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.InternalC;

namespace DataDynamics.ActiveReports
{
    #region Class Shape

    /// <summary>
    /// The Shape control allows you to embed graphical shapes into a report, like rectangles,
    /// rounded rectangles, and ellipses.
    /// </summary>
    [DefaultSize(1f, 0.5f)]
    [ToolboxItem(true)]
    [DefaultProperty("Style")]
    public sealed class Shape
        : ARControl, IPersistControl, IDesignableControl
    {
        /// <summary>
        /// Initializes a new rectangle shape, one inch wide and half an inch high.
        /// </summary>
        public Shape()
        {
            _backColor = Color.Transparent;
            _lineStyle = LineStyle.Solid;
            _lineColor = Color.Black;
            _lineWeight = 1f;
            _roundingRadius = 0.1f;
            Size = new SizeF(1f, 0.5f);
        }

        #region Enums

        /// <summary>
        /// Bit flags for the binary format. Each set bit means one value follows the flag word, and
        /// the values are written and read in the order the flags are tested.
        /// </summary>
        private enum ShapeFlags : uint
        {
            LineColorFlag = 0x0010U,
            LineStyleFlag = 0x0020U,
            LineWeightFlag = 0x0040U,
            BackColorFlag = 0x0080U,
            ShapeTypeFlag = 0x0100U,
            RoundingFlag = 0x0200U,
        }
        #endregion

        #region Fields/Properties

        /// <summary>
        /// Stored as a fraction from 0 to 1. The public property exposes it as a percentage, so 10
        /// in the property is 0.1 here. Both persistence paths treat 0.1 as the default.
        /// </summary>
        private float _roundingRadius;

        /// <summary>
        /// Gets or sets the rounding radius.
        /// </summary>
        /// <value>A <see cref="float"/> value that determines the rounding radius.</value>
        /// <remarks>
        /// This property is relevant only for rounded rectangles.
        /// The property value is specified in percentage of smaller control side.
        /// For instance 50 corresponds to half of a height of shape.
        /// </remarks>
        [Category("Layout")]
        public float RoundingRadius
        {
            get { return _roundingRadius * 100; }
            set
            {
                // The value is converted to a fraction before the range check. Setting 50 stores
                // 0.5, and anything outside 0 to 100 throws.
                float v = value / 100F;
                // An unchanged value returns before validation, so setting the same value again
                // never throws.
                if (_roundingRadius == v)
                    return;
                if (v > 1 || v < 0)
                    throw new ArgumentOutOfRangeException("RoundingRadius", value,
                        Resources2.ReportStrings.GetString("RoundingRadiusException", "The value provided is out of range for the control.  Valid range is 0 to 100")
                        );
                _roundingRadius = v;
            }
        }

        public override SizeF Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                base.Size = value;
            }
        }

        private Color _backColor;

        /// <summary>
        /// Gets or sets the back color.
        /// </summary>
        /// <value>
        /// A <see cref="Color"/> value that determines the control's back color. The default value is <see cref="Color.Transparent"/>.
        /// </value>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Transparent")]
        public Color BackColor
        {
            get { return _backColor; }
            set
            {
                _backColor = value;
            }
        }

        private LineStyle _lineStyle;

        /// <summary>
        /// Gets or sets the line style.
        /// </summary>
        /// <value>A <see cref="LineStyle"/> value that represents the shape drawing line style.</value>
        [Category("Appearance")]
        [DefaultValue(typeof(LineStyle), "Solid")]
        public LineStyle LineStyle
        {
            get { return _lineStyle; }
            set { _lineStyle = value; }
        }

        private Color _lineColor;

        /// <summary>
        /// Gets or sets the line color.
        /// </summary>
        /// <value>A <see cref="Color"/> value that represents the shape drawing line color.</value>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Black")]
        public Color LineColor
        {
            get { return _lineColor; }
            set { _lineColor = value; }
        }

        private float _lineWeight;

        /// <summary>
        /// Gets or sets the line weight.
        /// </summary>
        /// <value>A <see cref="float"/> value that represents the shape drawing line width in points.</value>
        [Category("Appearance")]
        [DefaultValue(1f)]
        public float LineWeight
        {
            get { return _lineWeight; }
            set { _lineWeight = value; }
        }

        private ShapeType _shape;

        /// <summary>
        /// Gets or sets the shape type.
        /// </summary>
        /// <value>A <see cref="ShapeType"/> value that determines the type of this shape.</value>
        [Category("Appearance")]
        [DefaultValue(typeof(ShapeType), "Rectangle")]
        public ShapeType Style
        {
            get { return _shape; }
            set { _shape = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string DataField
        {
            get { return base.DataField; }
            set { base.DataField = value; }
        }

        #endregion

        /// <summary>
        /// edgeWidth is the diameter of each corner arc in device pixels. At zero a plain rectangle
        /// is drawn, because an arc needs a size greater than zero.
        /// </summary>
        private void DrawRoundRect(Graphics theGraphics, Rectangle rc, int edgeWidth, Brush br, Pen pen)
        {
            if (edgeWidth == 0)
            {
                if (br != null) theGraphics.FillRectangle(br, rc);
                if (pen != null) theGraphics.DrawRectangle(pen, rc);
            }
            else
            {
                GraphicsPath path = new GraphicsPath();
                path.StartFigure();
                // The corners are added clockwise from top-right, each sweeping 90 degrees. The
                // path therefore joins the arcs with straight edges into one closed outline.
                path.AddArc(rc.Right - edgeWidth, rc.Top, edgeWidth, edgeWidth, 270, 90);
                path.AddArc(rc.Right - edgeWidth, rc.Bottom - edgeWidth, edgeWidth, edgeWidth, 360, 90);
                path.AddArc(rc.Left, rc.Bottom - edgeWidth, edgeWidth, edgeWidth, 90, 90);
                path.AddArc(rc.Left, rc.Top, edgeWidth, edgeWidth, 180, 90);
                path.CloseFigure();

                if (br != null) theGraphics.FillPath(br, path);
                if (pen != null) theGraphics.DrawPath(pen, path);
                path.Dispose();
            }
        }

        #region IDesignableControl Members

        /// <summary>
        /// Draws the specified to the GraphicsCache but does not advance the x axis.
        /// </summary>
        /// <param name="controlSite">A <see cref="IARControlSite"/> object that provides context for the section drawing.</param>
        /// <param name="cache">A <see cref="GraphicsCache"/> object used for drawing.</param>
        /// <param name="offsetP">A <see cref="PointF"/> that represents an X-Y offset to be applied 
        /// to the control before drawing.  (Generally, it is the location of the section in which the control is located.)</param>
        void IDesignableControl.Draw(IARControlSite controlSite, GraphicsCache cache, PointF offsetP)
        {
            Graphics gr = cache.Graphics;

            RectangleF rectClip = new RectangleF(location, size);
            rectClip.Offset(offsetP);
            Rectangle devSize = controlSite.ToDevice(rectClip);

            // LineWeight is divided by 144, then scaled by DPI. For example, LineWeight 1 at 96
            // dpi gives 0, which is raised to 1 pixel further down.
            int edgeWidth = (int) ((LineWeight/144)*cache.DpiY);
            // The radius is the rounding fraction of half the shorter side. For a 1 by 0.5 shape
            // with rounding 0.1, this gives 0.25 * 0.1 = 0.025.
            float radius = Math.Min(Height, Width)/2*_roundingRadius;
            // The radius is converted to device units and doubled to give the arc diameter. The
            // cast truncates before the doubling, so 0.025 * 96 = 2.4 becomes 2, then 4.
            int roundness = (int)(radius * cache.DpiY) * 2;
            // This test runs before edgeWidth is raised to 1, so it uses the unclamped width.
            if (roundness < edgeWidth / 2) roundness = edgeWidth / 2;
            // A pen at least 1 pixel wide keeps thin lines visible at low DPI.
            if (edgeWidth < 1) edgeWidth = 1;

            // Fill is skipped for a transparent back color. The fill is drawn before the outline,
            // so the outline stays on top.
            if (BackColor != Color.Transparent)
            {
                Brush brush = new SolidBrush(BackColor);

                switch (_shape)
                {
                        #region rect

                    case ShapeType.Rectangle:
                        gr.FillRectangle(brush, devSize);
                        break;

                        #endregion

                        #region rounded

                    case ShapeType.RoundRect:
                        DrawRoundRect(gr, devSize, roundness, brush, null);
                        break;

                        #endregion

                        #region ellipse

                    case ShapeType.Ellipse:
                        gr.FillEllipse(brush, devSize);
                        break;

                        #endregion
                }
                brush.Dispose();
            }

            if (LineStyle != LineStyle.Transparent)
            {
                // The rectangle shrinks by half the pen width so that the centered stroke stays
                // inside the control bounds.
                devSize.Inflate(-edgeWidth / 2, -edgeWidth / 2);

                Pen pen = new Pen(LineColor, edgeWidth);
                // This relies on each LineStyle value being one more than the matching DashStyle.
                // Transparent is excluded by the check above.
                pen.DashStyle = (DashStyle)LineStyle - 1;

                switch (_shape)
                {
                        #region rect

                    case ShapeType.Rectangle:
                        gr.DrawRectangle(pen, devSize);
                        break;

                        #endregion

                        #region rounded

                    case ShapeType.RoundRect:
                        DrawRoundRect(gr, devSize, roundness, null, pen);
                        break;

                        #endregion

                        #region ellipse

                    case ShapeType.Ellipse:
                        gr.DrawEllipse(pen, devSize);
                        break;

                        #endregion
                }
                pen.Dispose();

                // This grows the rectangle back by the other half of the pen width, so odd widths
                // are fully restored. devSize is not used afterwards.
                devSize.Inflate(edgeWidth - edgeWidth / 2, edgeWidth - edgeWidth / 2);
            }
            
            
        }

        /// <summary>
        /// Renders the control to the report.
        /// </summary>
        /// <param name="cache">A <see cref="DataDynamics.ActiveReports.InternalC.GraphicsCache"/> object used for rendering.</param>
        /// <param name="page">A <see cref="DataDynamics.ActiveReports.Document.Page"/> object to which the control is rendered.</param>
        /// <param name="pageOffset">A <see cref="PointF"/> value that contains an x-y offset to be applied 
        /// to the control before rendering.  (Generally, it is the location of the section in which the control is located.</param>
        /// <param name="startPos">The control's Y end position on the page.</param>
        /// <param name="endPos">The control's Y start position on the page.</param>
        /// <remarks>
        /// This method is for internal use by ActiveReports only.
        /// </remarks>
        void IDesignableControl.Render(GraphicsCache cache, Page page, PointF pageOffset, float startPos, float endPos)
        {
            RectangleF r = new RectangleF(location, size);
            r.Offset(pageOffset);
            // Opens the page entry for this control at its page-offset bounds before any drawing
            // calls. Every shape type is recorded as a BoxControl.
            page.ControlInfoBegin(ControlType.BoxControl, Name, r);
            switch (_shape)
            {
                case ShapeType.Rectangle:
                    page.BackColor = _backColor;
                    page.ForeColor = _lineColor;
                    page.PenStyle = this.LineStyle;
                    // The pen width is the line weight truncated to a whole number, so 0.5 becomes
                    // 0.
                    page.PenWidth = (short)_lineWeight;
                    RectangleF rectControl = RectangleF.Empty;
                    rectControl.Location = Location;
                    rectControl.Size = size;
                    rectControl.Offset(pageOffset);
                    // The line weight in page units is weight/144, the same scale the designer
                    // uses. Inflating by minus half of it keeps the stroke inside the control.
                    float h = _lineWeight / 144f;
                    float w = _lineWeight / 144f;
                    rectControl.Inflate(-h / 2, -w / 2);
                    page.DrawRect(rectControl);

                    break;

                case ShapeType.RoundRect:
                    page.BackColor = _backColor;
                    page.ForeColor = _lineColor;
                    page.PenStyle = this.LineStyle;
                    page.PenWidth = (short)_lineWeight;
                    // The same radius formula as the designer, in page units. The corner ellipse
                    // width and height are twice this value.
                    float ext = Math.Min(size.Width, size.Height) / 2f * _roundingRadius;
                    page.DrawRoundRect(Location.X + pageOffset.X, Location.Y + pageOffset.Y, size.Width, size.Height, ext * 2f, ext * 2f);
                    break;

                case ShapeType.Ellipse:
                    page.BackColor = _backColor;
                    page.ForeColor = _lineColor;
                    page.PenStyle = this.LineStyle;
                    page.PenWidth = (short)_lineWeight;
                    page.DrawEllipse(Location.X + pageOffset.X, Location.Y + pageOffset.Y, size.Width, size.Height);
                    break;
            }
        }

        #endregion

        bool IPersistControl.WriteXml(XmlElement controlNode)
        {
            XmlAttributeWriter.WriteString(controlNode, "Type", "AR.Shape");

            WriteXmlAttributes(controlNode);

            XmlAttributeWriter.WriteBounds(controlNode, location, size);

            // The XML format treats White as the default back color. This differs from the
            // property default, Transparent.
            if (_backColor != Color.White)
                XmlAttributeWriter.WriteInt(controlNode, "BackColor", XmlAttributeWriter.ColorToInt(_backColor));

            // BackStyle 1 marks an opaque fill. ReadXml treats a missing or different BackStyle as
            // Transparent, so both attributes are needed to round-trip a color.
            if (_backColor != Color.Transparent && _backColor != Color.Empty)
                XmlAttributeWriter.WriteInt(controlNode, "BackStyle", 1);

            if (_lineColor != Color.Black)
                XmlAttributeWriter.WriteInt(controlNode, "LineColor", XmlAttributeWriter.ColorToInt(_lineColor));

            if (_lineStyle != LineStyle.Solid)
                XmlAttributeWriter.WriteInt(controlNode, "LineStyle", (int)_lineStyle);

            if (_lineWeight != 1F)
                XmlAttributeWriter.WriteString(controlNode, "LineWeight", _lineWeight.ToString(System.Globalization.CultureInfo.InvariantCulture));

            if (_shape != ShapeType.Rectangle)
                XmlAttributeWriter.WriteInt(controlNode, "Shape", (int)_shape);

            // This compares the internal fraction against 0.1 but writes the percentage. For
            // example, 0.25 is written as 25.
            if (_roundingRadius != 0.1F)
                XmlAttributeWriter.WriteFloat(controlNode, "RoundingRadius", this.RoundingRadius);

            return true;
        }

        bool IPersistControl.ReadXml(XmlNode controlNode)
        {
            IComponentChangeService changeSvc = null;

            if (((IComponent)this).Site != null)
                changeSvc = ((IComponent)this).Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

            // The load is wrapped in changing/changed notifications so the designer records it as
            // one change. Both notifications are sent on the failure path as well.
            if (changeSvc != null)
                changeSvc.OnComponentChanging(this, null);

            if (!ReadXmlAttributes(controlNode))
            {
                if (changeSvc != null)
                    changeSvc.OnComponentChanged(this, null, null, null);
                return false;
            }
            int i = 0;

            // Each field is reset to its XML default before reading, so an attribute that is
            // absent never keeps the previous value.
            _backColor = Color.White;

            if (XmlAttributeReader.ReadInt(controlNode, "BackColor", ref i))
                _backColor = XmlAttributeWriter.IntToColor(i);

            if (XmlAttributeReader.ReadInt(controlNode, "BackStyle", ref i))
            {
                if (i != 1)
                    _backColor = Color.Transparent;
            }
            else
                _backColor = Color.Transparent;

            _lineColor = Color.Black;
            if (XmlAttributeReader.ReadInt(controlNode, "LineColor", ref i))
                _lineColor = XmlAttributeWriter.IntToColor(i);

            _lineStyle = LineStyle.Solid;
            if (XmlAttributeReader.ReadInt(controlNode, "LineStyle", ref i))
                _lineStyle = (LineStyle)i;

            _lineWeight = 1F;
            XmlAttributeReader.ReadFloat(controlNode, "LineWeight", ref _lineWeight);

            _shape = ShapeType.Rectangle;
            if (XmlAttributeReader.ReadInt(controlNode, "Shape", ref i))
                _shape = (ShapeType)i;

            // The fallback is 10 percent. Assigning through the property converts it to 0.1 and
            // validates the range, so an out-of-range value in the XML throws here.
            float radius = 10F;
            XmlAttributeReader.ReadFloat(controlNode, "RoundingRadius", ref radius);
            this.RoundingRadius = radius;

            if (changeSvc != null)
                changeSvc.OnComponentChanged(this, null, null, null);

            return true;
        }


        /// <summary>
        /// The base data comes first, then a flag word, then only the non-default values in flag
        /// order. QuickLoad must read them in the same order.
        /// </summary>
        void IDesignableControl.QuickSave(BinaryWriter binWriter)
        {
            WriteBinary(binWriter);

            uint prop = 0;

            if (_lineColor != Color.Black)
                prop |= (uint)ShapeFlags.LineColorFlag;

            if (_lineStyle != LineStyle.Solid)
                prop |= (uint)ShapeFlags.LineStyleFlag;

            if (_lineWeight != 1)
                prop |= (uint)ShapeFlags.LineWeightFlag;

            // The binary format treats Transparent as the default back color, unlike the XML
            // format, which uses White.
            if (_backColor != Color.Transparent)
                prop |= (uint)ShapeFlags.BackColorFlag;

            if (_shape != ShapeType.Rectangle)
                prop |= (uint)ShapeFlags.ShapeTypeFlag;

            if (_roundingRadius != 0.1f)
                prop |= (uint)ShapeFlags.RoundingFlag;

            binWriter.Write(prop);

            if ((prop & (uint)ShapeFlags.LineColorFlag) != 0)
                binWriter.Write(_lineColor.ToArgb());

            if ((prop & (uint)ShapeFlags.LineStyleFlag) != 0)
                binWriter.Write((int)_lineStyle);

            if ((prop & (uint)ShapeFlags.LineWeightFlag) != 0)
                binWriter.Write(_lineWeight);

            if ((prop & (uint)ShapeFlags.BackColorFlag) != 0)
                binWriter.Write(_backColor.ToArgb());

            if ((prop & (uint)ShapeFlags.ShapeTypeFlag) != 0)
                binWriter.Write((int)_shape);

            if ((prop & (uint)ShapeFlags.RoundingFlag) != 0)
                binWriter.Write(_roundingRadius);
        }

        void IDesignableControl.QuickLoad(BinaryReader binReader)
        {
            // The base data must be read first, to match the layout QuickSave writes.
            ReadBinary(binReader);

            uint prop = binReader.ReadUInt32();

            if ((prop & (uint)ShapeFlags.LineColorFlag) != 0)
                _lineColor = Color.FromArgb(binReader.ReadInt32());
            else _lineColor = Color.Black;

            if ((prop & (uint)ShapeFlags.LineStyleFlag) != 0)
                _lineStyle = (LineStyle)binReader.ReadInt32();
            else _lineStyle = LineStyle.Solid;

            if ((prop & (uint)ShapeFlags.LineWeightFlag) != 0)
                _lineWeight = binReader.ReadSingle();
            else _lineWeight = 1f;

            if ((prop & (uint)ShapeFlags.BackColorFlag) != 0)
                _backColor = Color.FromArgb(binReader.ReadInt32());
            else _backColor = Color.Transparent;

            if ((prop & (uint)ShapeFlags.ShapeTypeFlag) != 0)
                _shape = (ShapeType)binReader.ReadInt32();
            else _shape = ShapeType.Rectangle;

            // Assigned directly without the property's range check. Values not present in the
            // stream fall back to the same defaults QuickSave omits.
            if ((prop & (uint)ShapeFlags.RoundingFlag) != 0)
                _roundingRadius = binReader.ReadSingle();
            else _roundingRadius = 0.1f;
        }
    }
    #endregion
}
