// Stand-in for the outside chart engine: the small types ChartControl names (commands, modes,
// palette, layout, border, backdrop, collections). Only the members ChartControl calls.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DataDynamics.ActiveReports.Chart
{
	/// <summary>
	/// Commands for <see cref="SharpGraph.DoCommand(UICommand)"/>. The numbers 2, 3, 6, 7 and 8 equal
	/// those of ChartControl.UIAction, which is cast to this type.
	/// </summary>
	public enum UICommand
	{
		CreateDefaultChart = 1,
		OpenXml = 2,
		SaveXml = 3,
		Customize = 6,
		Wizard = 7,
		Clear = 8
	}

	/// <summary>
	/// How the chart is drawn: in colour or in greys.
	/// </summary>
	public enum DeviceModes
	{
		Normal,
		BlackAndWhite
	}

	/// <summary>
	/// The colours series are drawn in.
	/// </summary>
	public enum ColorPalette
	{
		Default
	}

	/// <summary>
	/// Converts <see cref="ColorPalette"/> values for the property grid.
	/// </summary>
	public class ColorPaletteTypeConverter : EnumConverter
	{
		public ColorPaletteTypeConverter() : base( typeof( ColorPalette ) )
		{
		}
	}

	/// <summary>
	/// Options for the chart's user interface.
	/// </summary>
	[Flags]
	public enum UIOptions
	{
		None = 0
	}

	/// <summary>
	/// Rows and columns of chart areas.
	/// </summary>
	public class GridLayout
	{
		public int Rows { get; set; } = 1;
		public int Columns { get; set; } = 1;

		/// <summary>
		/// Shows the layout's rows and columns in the property grid.
		/// </summary>
		public class Converter : ExpandableObjectConverter
		{
		}
	}

	/// <summary>
	/// The line drawn around the chart.
	/// </summary>
	public class Border
	{
		public Line Line { get; } = new Line();
		public Color ShadowColor { get; set; } = Color.Transparent;
		public int ShadowWeight { get; set; }
	}

	/// <summary>
	/// Colour, dash style and width of a line.
	/// </summary>
	public class Line
	{
		public Color Color { get; set; } = Color.Transparent;
		public DashStyle Style { get; set; } = DashStyle.Solid;
		public float Weight { get; set; } = 1f;
	}

	/// <summary>
	/// An area series are plotted in.
	/// </summary>
	public class ChartArea
	{
	}

	/// <summary>
	/// The chart areas of a chart.
	/// </summary>
	public class ChartAreasCollection : CollectionBase
	{
		public ChartArea this[int index]
		{
			get { return (ChartArea)List[index]; }
		}

		public int Add( ChartArea area )
		{
			return List.Add( area );
		}
	}

	/// <summary>
	/// The titles of a chart.
	/// </summary>
	public class TitlesCollection : CollectionBase
	{
	}

	/// <summary>
	/// The legends of a chart.
	/// </summary>
	public class LegendsCollection : CollectionBase
	{
	}
}

namespace DataDynamics.ActiveReports.Chart.Graphics
{
	/// <summary>
	/// The fill behind the chart.
	/// </summary>
	public class Backdrop
	{
		public Color Color { get; set; }

		public void CopyFrom( Backdrop backdrop )
		{
			Color = backdrop.Color;
		}
	}
}

namespace DataDynamics.ActiveReports.Chart.Styling
{
	/// <summary>
	/// Design-time editor named by ChartControl's backdrop and border properties.
	/// </summary>
	public class StyleEditor : System.Drawing.Design.UITypeEditor
	{
	}
}
