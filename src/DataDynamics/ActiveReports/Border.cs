using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Line style of one side of a border.
	/// The numbers are stored in saved layouts (XML attributes and the binary quick-save format):
	/// keep every value as it is and add new styles only at the end.
	/// </summary>
	public enum BorderLineStyle
	{
		None = 0,
		Solid = 1,
		Dash = 2,
		Dot = 3,
		DashDot = 4,
		DashDotDot = 5,
		Double = 6,
		ThickSolid = 7,
		ThickDash = 8,
		ThickDot = 9,
		ThickDashDot = 10,
		ThickDashDotDot = 11,
		ThickDouble = 12,
		ExtraThickSolid = 13
	}

	/// <summary>
	/// The border of a control or table cell: a style and colour for each side and an optional
	/// drop shadow. Lines lie inside the bounds; the shadow falls 2 points outside the right and
	/// bottom edges.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Border
	{
		private BorderLineStyle _left, _top, _right, _bottom;
		private Color _leftColor = Color.Black, _topColor = Color.Black, _rightColor = Color.Black, _bottomColor = Color.Black;
		private bool _shadow;

		public BorderLineStyle LeftStyle
		{
			get { return _left; }
			set { _left = value; }
		}
		public BorderLineStyle TopStyle
		{
			get { return _top; }
			set { _top = value; }
		}
		public BorderLineStyle RightStyle
		{
			get { return _right; }
			set { _right = value; }
		}
		public BorderLineStyle BottomStyle
		{
			get { return _bottom; }
			set { _bottom = value; }
		}
		public Color LeftColor
		{
			get { return _leftColor; }
			set { _leftColor = value; }
		}
		public Color TopColor
		{
			get { return _topColor; }
			set { _topColor = value; }
		}
		public Color RightColor
		{
			get { return _rightColor; }
			set { _rightColor = value; }
		}
		public Color BottomColor
		{
			get { return _bottomColor; }
			set { _bottomColor = value; }
		}

		/// <summary>
		/// Sets all four sides to one style.
		/// </summary>
		public BorderLineStyle Style
		{
			set { _left = _top = _right = _bottom = value; }
		}

		/// <summary>
		/// Draws a 2 point grey shadow beyond the right and bottom edges.
		/// </summary>
		public bool Shadow
		{
			get { return _shadow; }
			set { _shadow = value; }
		}

		/// <summary>
		/// True when no side has a line and there is no shadow.
		/// </summary>
		public bool IsEmpty()
		{
			return _left == BorderLineStyle.None && _top == BorderLineStyle.None && _right == BorderLineStyle.None
				&& _bottom == BorderLineStyle.None && !_shadow;
		}

		public Border Clone()
		{
			return (Border)MemberwiseClone();
		}

		/// <summary>
		/// The space in points each side's line takes inside the bounds.
		/// </summary>
		[Browsable(false)]
		public DataDynamics.ActiveReports.Document.Margins Margins
		{
			get
			{
				DataDynamics.ActiveReports.Document.Margins m = new DataDynamics.ActiveReports.Document.Margins();
				m.Left = LineWidth(_left);
				m.Top = LineWidth(_top);
				m.Right = LineWidth(_right);
				m.Bottom = LineWidth(_bottom);
				return m;
			}
		}

		/// <summary>
		/// Returns r (in points) shrunk by the space the lines take on each side.
		/// </summary>
		public RectangleF Inflate(RectangleF r)
		{
			DataDynamics.ActiveReports.Document.Margins m = Margins;
			return new RectangleF(r.X + m.Left, r.Y + m.Top, r.Width - m.Left - m.Right, r.Height - m.Top - m.Bottom);
		}

		/// <summary>
		/// Draws the border onto a device Graphics; r is in inches and is scaled by the Graphics' resolution.
		/// </summary>
		public void Render(Graphics g, RectangleF r)
		{
			Render(g, new RectangleF(r.X * g.DpiX, r.Y * g.DpiY, r.Width * g.DpiX, r.Height * g.DpiY), g.DpiY);
		}

		/// <summary>
		/// Draws the border into the pixel rectangle px, at pxPerInch pixels to the inch.
		/// </summary>
		internal void Render(Graphics g, RectangleF px, float pxPerInch)
		{
			float pt = pxPerInch / 72f;
			if (_shadow)
			{
				using (SolidBrush b = new SolidBrush(Color.Gray))
				{
					g.FillRectangle(b, px.Right, px.Top + 2 * pt, 2 * pt, px.Height);
					g.FillRectangle(b, px.Left + 2 * pt, px.Bottom, px.Width, 2 * pt);
				}
			}
			DrawSide(g, _top, _topColor, pt, px.Left, px.Top, px.Right, px.Top, 0, 1);
			DrawSide(g, _bottom, _bottomColor, pt, px.Left, px.Bottom, px.Right, px.Bottom, 0, -1);
			DrawSide(g, _left, _leftColor, pt, px.Left, px.Top, px.Left, px.Bottom, 1, 0);
			DrawSide(g, _right, _rightColor, pt, px.Right, px.Top, px.Right, px.Bottom, -1, 0);
		}

		private static void DrawSide(Graphics g, BorderLineStyle style, Color color, float pt, float x1, float y1, float x2, float y2, int dx, int dy)
		{
			if (style == BorderLineStyle.None)
			{
				return;
			}
			float w = LineWidth(style) * pt;
			// The edge moves inward (dx, dy) by half the width: the line runs along the middle
			// of the band it takes inside the bounds.
			x1 += dx * w / 2;
			x2 += dx * w / 2;
			y1 += dy * w / 2;
			y2 += dy * w / 2;
			using (Pen pen = new Pen(color, w))
			{
				switch (style)
				{
					case BorderLineStyle.Dash:
					case BorderLineStyle.ThickDash:
						pen.DashStyle = DashStyle.Dash;
						break;
					case BorderLineStyle.Dot:
					case BorderLineStyle.ThickDot:
						pen.DashStyle = DashStyle.Dot;
						break;
					case BorderLineStyle.DashDot:
					case BorderLineStyle.ThickDashDot:
						pen.DashStyle = DashStyle.DashDot;
						break;
					case BorderLineStyle.DashDotDot:
					case BorderLineStyle.ThickDashDotDot:
						pen.DashStyle = DashStyle.DashDotDot;
						break;
					case BorderLineStyle.Double:
					case BorderLineStyle.ThickDouble:
						// Two lines, each a third of the band, at its outer and inner edge.
						pen.Width = w / 3;
						float o = w / 3;
						g.DrawLine(pen, x1 - dx * o, y1 - dy * o, x2 - dx * o, y2 - dy * o);
						g.DrawLine(pen, x1 + dx * o, y1 + dy * o, x2 + dx * o, y2 + dy * o);
						return;
				}
				g.DrawLine(pen, x1, y1, x2, y2);
			}
		}

		/// <summary>
		/// Width in points of the band a style takes.
		/// </summary>
		private static float LineWidth(BorderLineStyle style)
		{
			switch (style)
			{
				case BorderLineStyle.None:
					return 0f;
				case BorderLineStyle.Double:
					return 3f;
				case BorderLineStyle.ThickSolid:
				case BorderLineStyle.ThickDash:
				case BorderLineStyle.ThickDot:
				case BorderLineStyle.ThickDashDot:
				case BorderLineStyle.ThickDashDotDot:
					return 2f;
				case BorderLineStyle.ThickDouble:
				case BorderLineStyle.ExtraThickSolid:
					return 4f;
				default:
					return 1f;
			}
		}
	}
}
