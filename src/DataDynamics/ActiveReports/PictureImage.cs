namespace DataDynamics.ActiveReports
{
	using System.IO;

	/// <summary>
	/// The image of a <see cref="Picture"/> with its stored form: one kind byte, an Int32 length and
	/// the payload (the layout of <see cref="ReportImage"/>).
	/// </summary>
	internal class PictureImage : ReportImage
	{
		internal PictureImage()
		{
		}

		internal PictureImage( System.Drawing.Image image ) : base( image )
		{
		}

		internal PictureImage( MemoryStream stm ) : base( stm )
		{
		}

		internal System.Drawing.Image Image
		{
			get { return Picture; }
			set { Picture = value; }
		}

		internal int width
		{
			get { return Width; }
		}

		internal int height
		{
			get { return Height; }
		}

		/// <summary>
		/// Horizontal pixels per inch; 96 (the screen's) for an image that gives none, as a bitmap
		/// made in memory does here.
		/// </summary>
		internal float width_unit
		{
			get { return HorizontalResolution > 0 ? HorizontalResolution : 96f; }
		}

		/// <summary>
		/// Vertical pixels per inch.
		/// </summary>
		internal float height_unit
		{
			get { return VerticalResolution > 0 ? VerticalResolution : 96f; }
		}

		internal void Write( BinaryWriter writer, bool writeMagic )
		{
			WriteData( writer, writeMagic );
		}

		/// <summary>
		/// Writes the layout form: the Int32 3 that marks a typed image, then the typed image.
		/// </summary>
		internal void Write( Stream stream )
		{
			BinaryWriter writer = new BinaryWriter( stream );
			writer.Write( 3 );
			WriteData( writer, false );
			writer.Flush();
		}

		internal void LoadFromStream( BinaryReader reader )
		{
			ReadData( reader );
		}

		internal static PictureImage FromStreamWithType( Stream stream )
		{
			return FromStreamWithType( new BinaryReader( stream ) );
		}

		internal static PictureImage FromStreamWithType( BinaryReader reader )
		{
			PictureImage image = new PictureImage();
			image.ReadData( reader );
			return image;
		}

		/// <summary>
		/// Reads the rest of the stream as the bytes of an image file (PNG, JPEG, metafile ...).
		/// </summary>
		internal static PictureImage FromStreamWithoutType( Stream stream, bool useEmbeddedColorManagement )
		{
			MemoryStream ms = new MemoryStream();
			stream.CopyTo( ms );
			ms.Position = 0;
			return new PictureImage( ms );
		}

		/// <summary>
		/// Reads a typed image that starts with the magic number; without it (when checkMagic is
		/// true), the bytes of an image file such as a database column holds.
		/// </summary>
		internal static PictureImage FromStreamWithTypeCheck( Stream stream, bool checkMagic )
		{
			long start = stream.Position;
			byte[] magic = new byte[4];
			if ( checkMagic && ( stream.Read( magic, 0, 4 ) != 4 || magic[0] != magicNumber[0] || magic[1] != magicNumber[1]
				|| magic[2] != magicNumber[2] || magic[3] != magicNumber[3] ) )
			{
				stream.Position = start;
				return FromStreamWithoutType( stream, false );
			}
			return FromStreamWithType( stream );
		}
	}
}
