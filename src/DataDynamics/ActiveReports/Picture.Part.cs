namespace DataDynamics.ActiveReports
{
	using System.Drawing;
	using System.IO;

	public sealed partial class Picture
	{
		/// <summary>
		/// Starts with the values ReadXml assumes when an attribute is missing, so that a picture
		/// saved and loaded again keeps them.
		/// </summary>
		public Picture()
		{
			_back = Color.Transparent;
			_lineColor = Color.Black;
			_lineWeight = 1f;
			_pictAlign = PictureAlignment.Center;
			_title = string.Empty;
			_goesto = string.Empty;
		}

		/// <summary>
		/// Writes the 22-byte header of a placeable metafile: key, handle, bounding box in twips,
		/// 1440 twips per inch, a reserved double word and the XOR of the ten words before it.
		/// </summary>
		private static void WriteMetafileHeader( Stream stream, int width, int height )
		{
			ushort[] words = { 0xCDD7, 0x9AC6, 0, 0, 0, (ushort)width, (ushort)height, 1440, 0, 0 };
			ushort checksum = 0;
			BinaryWriter writer = new BinaryWriter( stream );
			foreach ( ushort word in words )
			{
				writer.Write( word );
				checksum ^= word;
			}
			writer.Write( checksum );
			writer.Flush();
		}
	}
}
