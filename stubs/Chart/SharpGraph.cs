// Stand-in for the outside chart engine: the chart component ChartControl wraps. It holds the
// series, binds them to a data source, saves and loads them, and draws them as bars. Only the
// members ChartControl calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DataDynamics.ActiveReports.Chart
{
	/// <summary>
	/// A chart. A component rather than a control, so that it draws without a display.
	/// </summary>
	public class SharpGraph : Component
	{
		private static readonly Color[] palette =
		{
			Color.RoyalBlue, Color.OrangeRed, Color.ForestGreen, Color.Gold, Color.MediumOrchid, Color.DarkCyan
		};

		private object _dataSource;

		public event EventHandler SetDirtyFired;

		public object ParentHost { get; set; }
		public bool IsDesignMode { get; set; }
		public SeriesCollection Series { get; } = new SeriesCollection();
		public TitlesCollection Titles { get; } = new TitlesCollection();
		public LegendsCollection Legends { get; } = new LegendsCollection();
		public ChartAreasCollection ChartAreas { get; } = new ChartAreasCollection();
		public Graphics.Backdrop Backdrop { get; } = new Graphics.Backdrop();
		public Border Border { get; } = new Border();
		public GridLayout GridLayout { get; set; } = new GridLayout();
		public DeviceModes DeviceMode { get; set; }
		public ColorPalette ColorPalette { get; set; }
		public UIOptions UIOptions { get; set; }
		public bool AutoRefresh { get; set; }
		public Color BackColor { get; set; } = Color.White;
		public Color ForeColor { get; set; } = Color.Black;
		public Image BackgroundImage { get; set; }
		public Font Font { get; set; } = new Font( FontFamily.GenericSansSerif, 8f );
		public string Text { get; set; } = "";
		public RightToLeft RightToLeft { get; set; }
		public ImeMode ImeMode { get; set; }
		public Cursor Cursor { get; set; }

		/// <summary>
		/// The data the series are bound to. Setting it binds every series that names its columns.
		/// </summary>
		public object DataSource
		{
			get { return _dataSource; }
			set
			{
				_dataSource = value;
				if ( value == null )
				{
					return;
				}
				foreach ( Series s in Series )
				{
					if ( !string.IsNullOrEmpty( s.ValueMemberX ) || !string.IsNullOrEmpty( s.ValueMembersY ) )
					{
						s.Points.Clear();
						s.Points.DataBindXY( value, s.ValueMemberX, value, s.ValueMembersY );
					}
				}
			}
		}

		public void DoCommand( UICommand command )
		{
			DoCommand( command, null );
		}

		/// <summary>
		/// Clear empties the chart; CreateDefaultChart leaves one chart area and one series. The
		/// dialogs (OpenXml, SaveXml, Customize, Wizard) are not part of this engine.
		/// </summary>
		public void DoCommand( UICommand command, object parameters )
		{
			if ( command == UICommand.Clear || command == UICommand.CreateDefaultChart )
			{
				Series.Clear();
				Titles.Clear();
				ChartAreas.Clear();
			}
			if ( command == UICommand.CreateDefaultChart )
			{
				ChartAreas.Add( new ChartArea() );
				Series.Add( new Series { Name = "Series1" } );
			}
		}

		/// <summary>
		/// Tells the owner the chart must be drawn again.
		/// </summary>
		public void Invalidate()
		{
			if ( SetDirtyFired != null )
			{
				SetDirtyFired( this, EventArgs.Empty );
			}
		}

		#region Persistence
		/// <summary>
		/// Writes the chart as a child element "Chart" of the given element.
		/// </summary>
		public void WriteXml( XmlElement parent )
		{
			XmlDocument doc = parent.OwnerDocument;
			XmlElement chart = doc.CreateElement( "Chart" );
			parent.AppendChild( chart );
			chart.SetAttribute( "BackColor", Int( BackColor.ToArgb() ) );
			chart.SetAttribute( "ForeColor", Int( ForeColor.ToArgb() ) );
			chart.SetAttribute( "Backdrop", Int( Backdrop.Color.ToArgb() ) );
			chart.SetAttribute( "BorderColor", Int( Border.Line.Color.ToArgb() ) );
			chart.SetAttribute( "BorderWeight", Border.Line.Weight.ToString( CultureInfo.InvariantCulture ) );
			chart.SetAttribute( "DeviceMode", Int( (int)DeviceMode ) );
			chart.SetAttribute( "ChartAreas", Int( ChartAreas.Count ) );
			foreach ( Series s in Series )
			{
				XmlElement se = doc.CreateElement( "Series" );
				chart.AppendChild( se );
				se.SetAttribute( "Name", s.Name );
				if ( s.ValueMemberX != null )
				{
					se.SetAttribute( "ValueMemberX", s.ValueMemberX );
				}
				if ( s.ValueMembersY != null )
				{
					se.SetAttribute( "ValueMembersY", s.ValueMembersY );
				}
				foreach ( DataPoint p in s.Points )
				{
					XmlElement pe = doc.CreateElement( "Point" );
					se.AppendChild( pe );
					pe.SetAttribute( "X", Convert.ToString( p.XValue, CultureInfo.InvariantCulture ) );
					string[] y = new string[p.YValues.Length];
					for ( int i = 0; i < y.Length; i++ )
					{
						y[i] = p.YValues[i].ToString( "R", CultureInfo.InvariantCulture );
					}
					pe.SetAttribute( "Y", string.Join( ",", y ) );
				}
			}
		}

		/// <summary>
		/// Reads the chart from the child element "Chart" of the given element, when there is one.
		/// </summary>
		public void ReadXml( XmlElement parent )
		{
			XmlElement chart = parent == null ? null : parent["Chart"];
			if ( chart == null )
			{
				return;
			}
			BackColor = Color.FromArgb( Int( chart, "BackColor" ) );
			ForeColor = Color.FromArgb( Int( chart, "ForeColor" ) );
			Backdrop.Color = Color.FromArgb( Int( chart, "Backdrop" ) );
			Border.Line.Color = Color.FromArgb( Int( chart, "BorderColor" ) );
			Border.Line.Weight = float.Parse( chart.GetAttribute( "BorderWeight" ), CultureInfo.InvariantCulture );
			DeviceMode = (DeviceModes)Int( chart, "DeviceMode" );
			ChartAreas.Clear();
			for ( int i = Int( chart, "ChartAreas" ); i > 0; i-- )
			{
				ChartAreas.Add( new ChartArea() );
			}
			Series.Clear();
			foreach ( XmlElement se in chart.GetElementsByTagName( "Series" ) )
			{
				Series s = new Series { Name = se.GetAttribute( "Name" ) };
				Series.Add( s );
				foreach ( XmlElement pe in se.GetElementsByTagName( "Point" ) )
				{
					string[] y = pe.GetAttribute( "Y" ).Split( ',' );
					double[] values = new double[y.Length];
					for ( int i = 0; i < y.Length; i++ )
					{
						values[i] = double.Parse( y[i], CultureInfo.InvariantCulture );
					}
					s.Points.Add( pe.GetAttribute( "X" ), values );
				}
				// Set after the points, so that a rebinding owner replaces them with fresh data.
				if ( se.HasAttribute( "ValueMemberX" ) )
				{
					s.ValueMemberX = se.GetAttribute( "ValueMemberX" );
				}
				if ( se.HasAttribute( "ValueMembersY" ) )
				{
					s.ValueMembersY = se.GetAttribute( "ValueMembersY" );
				}
			}
		}

		/// <summary>
		/// Writes the chart to the designer's binary stream, as the text of its XML.
		/// </summary>
		public void QuickSave( BinaryWriter writer )
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild( doc.CreateElement( "SharpGraph" ) );
			WriteXml( doc.DocumentElement );
			writer.Write( doc.OuterXml );
		}

		public void QuickLoad( BinaryReader reader )
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml( reader.ReadString() );
			ReadXml( doc.DocumentElement );
		}

		private static string Int( int value )
		{
			return value.ToString( CultureInfo.InvariantCulture );
		}

		private static int Int( XmlElement element, string name )
		{
			return int.Parse( element.GetAttribute( name ), CultureInfo.InvariantCulture );
		}
		#endregion

		#region Drawing
		/// <summary>
		/// Draws the series into the rectangle: the first Y value of each point as a bar, the bars
		/// of one X value side by side, scaled so that the largest value fills the plot height,
		/// with the X values as labels under them.
		/// </summary>
		public void DrawContent( System.Drawing.Graphics g, Rectangle rect )
		{
			if ( Backdrop.Color.A != 0 )
			{
				using ( Brush b = new SolidBrush( Shade( Backdrop.Color ) ) )
				{
					g.FillRectangle( b, rect );
				}
			}
			int count = 0;
			double max = 0, min = 0;
			foreach ( Series s in Series )
			{
				count = Math.Max( count, s.Points.Count );
				foreach ( DataPoint p in s.Points )
				{
					double y = p.YValues.Length > 0 ? p.YValues[0] : 0;
					max = Math.Max( max, y );
					min = Math.Min( min, y );
				}
			}
			int labelHeight = (int)Math.Ceiling( Font.GetHeight( g ) );
			RectangleF plot = new RectangleF( rect.X + 4, rect.Y + 4, rect.Width - 8, rect.Height - 8 - labelHeight );
			using ( Pen axis = new Pen( Shade( ForeColor ) ) )
			using ( Brush text = new SolidBrush( Shade( ForeColor ) ) )
			{
				if ( count > 0 && plot.Width > 0 && plot.Height > 0 )
				{
					float scale = plot.Height / (float)( max - min == 0 ? 1 : max - min );
					float zero = plot.Bottom + (float)min * scale;
					float step = plot.Width / count;
					float barWidth = step * 0.8f / Series.Count;
					for ( int i = 0; i < Series.Count; i++ )
					{
						using ( Brush bar = new SolidBrush( Shade( palette[i % palette.Length] ) ) )
						{
							for ( int j = 0; j < Series[i].Points.Count; j++ )
							{
								DataPoint p = Series[i].Points[j];
								float h = (float)( p.YValues.Length > 0 ? p.YValues[0] : 0 ) * scale;
								float x = plot.X + j * step + step * 0.1f + i * barWidth;
								g.FillRectangle( bar, x, h >= 0 ? zero - h : zero, barWidth, Math.Abs( h ) );
							}
						}
					}
					StringFormat center = new StringFormat { Alignment = StringAlignment.Center };
					DataPointCollection labels = Series[0].Points;
					for ( int j = 0; j < labels.Count; j++ )
					{
						string label = Convert.ToString( labels[j].XValue, CultureInfo.CurrentCulture );
						g.DrawString( label, Font, text, new RectangleF( plot.X + j * step, plot.Bottom + 2, step, labelHeight ), center );
					}
					g.DrawLine( axis, plot.Left, zero, plot.Right, zero );
				}
				g.DrawLine( axis, plot.Left, plot.Top, plot.Left, plot.Bottom );
			}
			if ( Border.Line.Color.A != 0 && Border.Line.Weight > 0 )
			{
				using ( Pen pen = new Pen( Shade( Border.Line.Color ), Border.Line.Weight ) )
				{
					pen.DashStyle = Border.Line.Style;
					g.DrawRectangle( pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1 );
				}
			}
		}

		/// <summary>
		/// The colour to draw with: a grey of the same brightness in black-and-white mode.
		/// </summary>
		private Color Shade( Color c )
		{
			if ( DeviceMode != DeviceModes.BlackAndWhite )
			{
				return c;
			}
			int l = (int)( c.R * 0.3 + c.G * 0.59 + c.B * 0.11 );
			return Color.FromArgb( c.A, l, l, l );
		}
		#endregion
	}
}
