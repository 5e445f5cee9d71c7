namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Horizontal alignment of text. General draws as Left.
	/// </summary>
	public enum TextAlignment
	{
		Left,
		Right,
		Center,
		Justify,
		General
	}

	/// <summary>
	/// Vertical alignment of text in its bounds.
	/// </summary>
	public enum VerticalTextAlignment
	{
		Top,
		Middle,
		Bottom
	}

	/// <summary>
	/// Pen style names the check box draws with; a page pen style is a LineStyle.
	/// </summary>
	internal static class PenStyles
	{
		internal const LineStyle dsSolid = LineStyle.Solid;
	}
}
