// Stand-in for the OLE interop assembly: there is no COM here, so the object only keeps the
// embedded data it is given and draws an empty frame. Only the members OleObject calls.
using System;
using System.Drawing;

namespace DataDynamics.ActiveReports.Interop
{
	/// <summary>
	/// An embedded OLE object without a server: holds its data bytes.
	/// </summary>
	public class UOleObject : IDisposable
	{
		private byte[] data;

		/// <summary>
		/// Gets the embedded data, or null when there is none.
		/// </summary>
		public byte[] GetData()
		{
			return data;
		}

		/// <summary>
		/// Keeps the embedded data (a byte array); the window handle is not used.
		/// </summary>
		public void SetData(IntPtr hwnd, object value)
		{
			data = value as byte[];
		}

		/// <summary>
		/// Draws a grey frame around the object's rectangle, clipped to the clip rectangle.
		/// </summary>
		public void Draw(IntPtr hdc, int x, int y, int width, int height, int clipX, int clipY, int clipWidth, int clipHeight)
		{
			using(Graphics g = Graphics.FromHdc(hdc))
			{
				g.SetClip(new Rectangle(clipX, clipY, clipWidth, clipHeight));
				g.DrawRectangle(Pens.Gray, x, y, width - 1, height - 1);
			}
		}

		/// <summary>
		/// Drops the data.
		/// </summary>
		public void Dispose()
		{
			data = null;
		}
	}
}
