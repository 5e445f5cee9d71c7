using System;
using System.Drawing;

namespace DataDynamics.ActiveReports
{
	public sealed partial class Line
	{
		/// <summary>
		/// Derives the bounds (location and size) and the end order from the two points, the
		/// reverse of InternalLocationChanged.
		/// </summary>
		private void UpdateBounds()
		{
			_director = _startX <= _endX ? 0 : 1;
			_slant = _startY <= _endY ? 0 : 1;
			location = new PointF(Math.Min(_startX, _endX), Math.Min(_startY, _endY));
			size = new SizeF(Math.Abs(_endX - _startX), Math.Abs(_endY - _startY));
		}
	}
}
