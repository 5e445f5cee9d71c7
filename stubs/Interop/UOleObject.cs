// Stand-in for the OLE interop assembly: there is no COM here, so the object only keeps the
// embedded data it is given; it has no Draw, so the control shows only its own box. Only the
// members OleObject calls.
using System;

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
		/// Drops the data.
		/// </summary>
		public void Dispose()
		{
			data = null;
		}
	}
}
