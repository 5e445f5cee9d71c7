using System.Drawing;
using System.Drawing.Drawing2D;

namespace DataDynamics.ActiveReports.InternalC
{
	/// <summary>
	/// Holds a graphics surface with its resolution and a typographic string format.
	/// </summary>
	public class GraphicsCache
	{
		/// <summary>
		/// Holds the graphics surface, its resolution and a private copy of the typographic string
		/// format, so changes to it leave the shared instance untouched.
		/// </summary>
		public Graphics Graphics;
		public float DpiX, DpiY;
        public StringFormat StringFormat;
        public GraphicsCache(Graphics gRef)
		{
			Graphics = gRef;
			DpiX = gRef.DpiX;
			DpiY = gRef.DpiY;
			StringFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
		}
	}
}
