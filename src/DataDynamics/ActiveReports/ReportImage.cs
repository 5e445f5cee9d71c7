/*
 * Wraps a System.Drawing image together with, when known, the encoded bytes it was decoded from,
 * so a report can store it in its own binary layout or through .NET serialization. Constructors
 * and the FromStream helpers keep those bytes in a MemoryStream, and writers copy them verbatim;
 * when there are none, the image is re-encoded at write time. Save and WriteData emit an optional
 * four-byte marker, a one-byte kind, a 32-bit length and the payload, and Load, ReadFrom, Read2
 * and ReadData parse that same layout back. The ISerializable path stores a single "Data" byte
 * entry instead. Dispose releases both the image and its stream.
 */
namespace DataDynamics.ActiveReports
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Design;
    using System.Runtime.Serialization;
    using System.ComponentModel;

	/// <summary>
	/// Image
	/// </summary>
    [Serializable]
    [TypeConverter(typeof(ImageConverter))]
    [DefaultProperty("Image")]
    [Editor("DataDynamics.ActiveReports.ImageEditor", typeof(UITypeEditor))]
    internal class ReportImage : IDisposable, ISerializable 
    {
        /// <summary>
        /// Marker written by Save and compared by ReadFrom when bCheckMagic is set; exactly four
        /// bytes are written and checked.
        /// </summary>
        protected static byte[] magicNumber = { 0x41, 0x52, 0x49, 0x4D };
        /// <summary>
        /// Source bytes of the image, or null when the image was supplied directly or replaced
        /// through Picture. GDI+ needs the stream an image was loaded from to stay open while the
        /// image is used, so it is kept until Dispose.
        /// </summary>
        private System.IO.MemoryStream imageData = null;
        private System.Drawing.Image image = null;
        private bool disposed = false;

        /// <summary>
        /// Used by Load and Read2, which fill both fields through ReadData.
        /// </summary>
        internal ReportImage()
        {
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportImage"/> class.
        /// </summary>
		/// <param name="image">The image.</param>
        internal ReportImage(System.Drawing.Image image)
        {
			if (image != null)
			{
				// Reading Width probes whether the image is still usable; if it throws, for
				// example because the image was already disposed, the wrapper stores null instead.
				try
				{
					int width = image.Width;
				}
				catch
				{
					image = null;
				}
			}
            this.image = image;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ReportImage(MemoryStream stm)
        {
            // The stream is kept as imageData and must stay open for as long as the decoded image
            // is in use.
            imageData = stm;
            image = System.Drawing.Image.FromStream(imageData);
        }

        /// <summary>
        /// The caller supplies both the bytes and the decoded image; nothing checks that they
        /// match.
        /// </summary>
        internal ReportImage(System.IO.MemoryStream stm, Bitmap bmp)
        {
            imageData = stm;
            image = bmp;
        }

        internal ReportImage(System.IO.MemoryStream stm, Metafile metafile)
        {
            imageData = stm;
            this.image = metafile;
        }

        internal ReportImage(SerializationInfo info, StreamingContext context)
        {
            // Entries are scanned by name, case-insensitively, instead of requesting "Data"
            // directly, so a missing entry leaves both fields null rather than throwing.
            SerializationInfoEnumerator e = info.GetEnumerator();
            if (e != null)
            {
                while (e.MoveNext())
                {
                    if (string.Compare(e.Name, "Data", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        // Any failure to cast or decode is swallowed, which leaves the image null.
                        try
                        {
                            byte[] b = (byte[])e.Value;
                            if (b != null)
                            {
                                imageData = new MemoryStream(b);
                                image = System.Drawing.Image.FromStream(imageData);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        void ISerializable.GetObjectData(SerializationInfo si, StreamingContext context)
        {
            try
            {
                // When there are no original bytes, the image is encoded as PNG. With no image,
                // no "Data" entry is written and deserializing yields a null image.
                byte[] bytes;
                // Original bytes take priority; ToArray copies the whole stream regardless of its
                // current Position.
                if (imageData != null)
                    bytes = imageData.ToArray();
                else
                {
                    MemoryStream tempStream = new MemoryStream();
                    image.Save(tempStream, ImageFormat.Png);
                    bytes = tempStream.ToArray();
                    tempStream.Close();
                }
                si.AddValue("Data", bytes, typeof(byte[]));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates a new <see cref="ReportImage"/> instance from a stream read.
        /// </summary>
        /// <param name="stm">Stream</param>
        /// <returns>new Image instance</returns>
        public static ReportImage FromStream(Stream stm)
        {
            // The buffer is sized by stm.Length, so the stream is expected to be seekable and
            // positioned at its start; the bytes are copied into a new MemoryStream owned by the
            // new instance.
            byte[] array = new byte[stm.Length];
            stm.Read(array, 0, (int)stm.Length);
            ReportImage image = new ReportImage(new MemoryStream(array));
            return image;
        }

        /// <summary>
        /// Creates a new <see cref="ReportImage"/> instance from a stream read with embedded color management setting
        /// </summary>
        /// <param name="stm">Stream</param>
        /// <param name="useEmbeddedColorManagement">Value of UseEmbeddedColorManagement property</param>
        /// <returns>new Image instance</returns>
        public static ReportImage FromStreamColorManaged(Stream stm, bool useEmbeddedColorManagement)
        {
           
            // Reads and copies the stream the same way as FromStream.
            byte[] array = new byte[stm.Length];
            stm.Read(array, 0, (int)stm.Length);
            ReportImage image = new ReportImage(new MemoryStream(array));
            return image;
        }

        /// <summary>
        /// System.Drawing.Image object
        /// </summary>
        [DefaultValue(null),Browsable(false)]
        public System.Drawing.Image Picture
        {
            get { return image; } 
            set
            {
                // Assigning a different image drops the old source bytes so later writes encode
                // the new image; assigning the same reference keeps them. The previous image is
                // not disposed here.
                if (value != image)
                    imageData = null;
                image = value;
            }
        }

        /// <summary>
        /// Height
        /// </summary>
        public int Height
        {
            get
            {
                // Each size and format property returns a neutral value when there is no image: 0,
                // Size.Empty, SizeF.Empty, PNG or DontCare.
                if (image == null)
                    return 0;
                return image.Height;
            }
        }

        /// <summary>
        /// Width
        /// </summary>
        public int Width
        {
            get
            {
                if (image == null)
                    return 0;
                return image.Width;
            }
        }

        /// <summary>
        /// Horizontal resolution
        /// </summary>
        public float HorizontalResolution
        {
            get
            {
                if (image == null)
                    return 0;
                return image.HorizontalResolution;
            }
        }

        /// <summary>
        /// Vertical resolution
        /// </summary>
        public float VerticalResolution
        {
            get
            {
                if (image == null)
                    return 0;
                return image.VerticalResolution;
            }
        }
        /// <summary>
        /// Size
        /// </summary>
        public Size Size
        {
            get
            {
                if (image == null)
                    return Size.Empty;
                return image.Size;
            }
        }

        /// <summary>
        /// Image format
        /// </summary>
        public ImageFormat RawFormat
        {
            get
            {
                if (image == null)
                    return ImageFormat.Png;
                return image.RawFormat;
            }
        }

        /// <summary>
        /// Pixel format
        /// </summary>
        public PixelFormat PixelFormat
        {
            get
            {
                if (image == null)
                    return PixelFormat .DontCare ;
                return image.PixelFormat;
            }
        }

        /// <summary>
        /// Physical dimension
        /// </summary>
        public SizeF PhysicalSize
        {
            get
            {
                if (image == null)
                    return SizeF.Empty;
                return image.PhysicalDimension;
            }
        }

        /// <summary>
        /// Returns the held stream itself, or null when the image has no source bytes.
        /// </summary>
        internal MemoryStream DataStream
        {
            get { return this.imageData; }
        }

        /// <summary>
        /// Save always writes the marker first.
        /// </summary>
        internal void Save(Stream stream)
        {
            // Use the BinaryWriter instead of calling the Write functions on the 
            // stream directly
            BinaryWriter writer = new BinaryWriter(stream);
            WriteData(writer, true);
        }

        /// <summary>
        /// The image must not be null. For example, writeMagic true and a 1,000-byte JPEG give 4
        /// marker bytes, 1 kind byte (0), a 4-byte little-endian length and the 1,000-byte payload:
        /// 1,009 bytes in all.
        /// </summary>
        internal void WriteData(BinaryWriter writer, bool writeMagic)
        {
            if (writeMagic)
                writer.Write(magicNumber, 0, 4);

            // The kind is chosen by the RawFormat GUID: EMF and WMF both go as metafiles, and
            // every other format, including in-memory bitmaps, takes the PNG branch.
            if (this.image.RawFormat.Guid.CompareTo(ImageFormat.Jpeg.Guid) == 0)
            {
                WriteJpeg(writer);
            }
            else if (this.image.RawFormat.Guid.CompareTo(ImageFormat.Emf.Guid) == 0
                || this.image.RawFormat.Guid.CompareTo(ImageFormat.Wmf.Guid) == 0)
            {
                WriteMetafile(writer);
            }
            else
            {
                WritePng(writer);
            }
        }

        private void WriteJpeg(BinaryWriter writer)
        {
            // 0 for jpeg
            writer.Write((byte)ImageKind.Jpeg);
            // With no source bytes, the image is re-encoded as JPEG; GetBuffer can return an array
            // longer than the data, so only Length bytes are written.
            if (null == this.imageData)
            {
                MemoryStream tempStream = new MemoryStream();
                this.image.Save(tempStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                // write size
                writer.Write((int)tempStream.Length);
                // write buffer
                writer.Write(tempStream.GetBuffer(), 0, (int)tempStream.Length);
                tempStream.Close();

            }
            else
            {
                int size = (int)this.imageData.Length;
                writer.Write(size);
                // Rewinding is needed because earlier reads or writes may have left the shared
                // stream at its end; the whole stream is copied.
                this.imageData.Position = 0;
                byte[] data = new byte[size];
                this.imageData.Read(data, 0, size);
                writer.Write(data, 0, size);
            }

        }

        private void WriteMetafile(BinaryWriter writer)
        {
            // 1 for enhanced metafiles
            writer.Write((byte)ImageKind.Metafile);

            // Note that there are two ways the enhanced metafiles can be loaded:
            // (1) Loading it from file (or stream) -- in this case, the enhanced metafile can be displayed in its original format, in other words, the original data, whether it is a WMF or EMF, can be displayed without lossing any information
            // (2) Converting it from system image in activereports -- we need to convert this system image into an metafile for the purpose of serialization into a byte stream 
            if (null == this.imageData)
            {
                // Converting it from System.Image

                MemoryStream tempStream = new MemoryStream();
                // With no source bytes, a new EMF+ dual metafile is recorded into tempStream,
                // using a device context from a temporary control as its reference.
                IntPtr hdc = IntPtr.Zero;

                Control dummy = new Control("Temp");

                if (dummy != null)
                {
                    Graphics g = dummy.CreateGraphics();
                    if (g != null)
                    {
                        hdc = g.GetHdc();
                        if (IntPtr.Zero != hdc)
                        {
                            Metafile tempMetafile = new Metafile(tempStream, hdc, EmfType.EmfPlusDual);

                            // The device context serves only as a reference while constructing the
                            // metafile, so it is released straight away.
                            g.ReleaseHdc(hdc);
                            if (null != tempMetafile)
                            {
                                g = Graphics.FromImage(tempMetafile);
                                if (g != null)
                                {
                                    // The image is drawn at the origin at its own size; disposing
                                    // the drawing Graphics and then the metafile completes the
                                    // recording before tempStream's length is read.
                                    g.DrawImageUnscaled(this.image, 0, 0);
                                    g.Dispose();
                                }

                                tempMetafile.Dispose();
                            }

                            g.Dispose();
                        }

                        // If no device context was obtained, tempStream is still empty and a
                        // length of 0 is written.
                        writer.Write((int)tempStream.Length);
                        // write buffer
                        writer.Write(tempStream.GetBuffer(), 0, (int)tempStream.Length);

                    }

                    dummy.Dispose();
                }

                tempStream.Close();

            }
            else
            {
                // Loading it as stream
                int size = (int)this.imageData.Length;
                writer.Write(size);
                this.imageData.Position = 0;
                byte[] data = new byte[size];
                this.imageData.Read(data, 0, size);
                writer.Write(data, 0, size);
            }

        }

        private void WritePng(BinaryWriter writer)
        {
            // 2 for other formats, including PNG
            writer.Write((byte)ImageKind.Png);
            if (null == this.imageData)
            {
                MemoryStream tempStream = new MemoryStream();
				// Same pattern as WriteJpeg, encoding to PNG and writing only Length bytes of the
				// buffer.
				this.image.Save(tempStream, System.Drawing.Imaging.ImageFormat.Png);
				int length = (int)tempStream.Length;
                // write size
                writer.Write(length);
                // write buffer
                writer.Write(tempStream.GetBuffer(), 0, length);
                tempStream.Close();
            }
            else
            {
                // Source bytes are written as they are, so a GIF or BMP loaded from a stream keeps
                // its own encoding under the PNG kind; ReadData decodes them with
                // Image.FromStream, which detects the format from the data.
                int size = (int)this.imageData.Length;
                writer.Write(size);
                this.imageData.Position = 0;
                byte[] data = new byte[size];
                this.imageData.Read(data, 0, size);
                writer.Write(data, 0, size);
            }
        }

        internal static ReportImage Load(System.IO.Stream stream, bool bCheckMagic)
        {
            // Fresh instance filled in place by ReadFrom.
            ReportImage image = new ReportImage();
            image.ReadFrom(stream, bCheckMagic);
            return image;
        }

        internal void ReadFrom(Stream stream, bool bCheckMagic)
        {
            if (bCheckMagic)
            {
                byte[] magic = null;
                if (bCheckMagic)
                {
                    magic = new byte[4];
                    // The four marker bytes are compared before any image data is read; a mismatch
                    // throws ApplicationException.
                    stream.Read(magic, 0, 4);
                    if (magic[0] != magicNumber[0] || magic[1] != magicNumber[1] || magic[2] != magicNumber[2] || magic[3] != magicNumber[3])
                        throw new System.ApplicationException("Magic number is incorrect");
                }
            }

            // Reading continues from the stream's current position, just after the marker when one
            // was checked.
            BinaryReader reader = new BinaryReader(stream);
            ReadData(reader);
        }

        /// <summary>
        /// Reads a record that has no marker, as written by WriteData with writeMagic false, from a
        /// reader the caller already owns.
        /// </summary>
        internal static ReportImage Read2(BinaryReader reader)
        {
            ReportImage image = new ReportImage();
            image.ReadData(reader);
            return image;
        }

        internal void ReadData(BinaryReader reader)
        {
            // Kind byte first, then a 32-bit length. An unknown kind consumes only these five
            // bytes, leaving the image null and the reader at the start of the payload.
            ImageKind imageType = (ImageKind)reader.ReadByte();
            int imageDataSize = reader.ReadInt32();
            byte[] buffer;
            switch (imageType)
            {
                case ImageKind.Jpeg:
                    buffer = reader.ReadBytes(imageDataSize);
                    // The new stream becomes imageData, so a later WriteData copies these bytes
                    // back unchanged instead of re-encoding them.
                    this.imageData = new MemoryStream(buffer);
                    if (null != this.imageData)
                        this.image = System.Drawing.Image.FromStream(this.imageData);
                    break;

                case ImageKind.Png:
                    buffer = reader.ReadBytes(imageDataSize);
                    this.imageData = new MemoryStream(buffer);
                    if (null != this.imageData)
                        this.image = System.Drawing.Image.FromStream(this.imageData);
                    break;

                case ImageKind.Metafile:
                    buffer = reader.ReadBytes(imageDataSize);
                    this.imageData = new MemoryStream(buffer);
                    if (null != this.imageData)
                    {
                        // Metafile payloads are rebuilt as a Metafile over the same stream, which
                        // WriteMetafile then copies back as it is.
                        this.image = new Metafile(this.imageData);
                    }
                    break;

                default:
                    break;
            }

        }

		/// <summary>
		/// These values are the kind byte in stored data, so changing them would misread anything
		/// saved earlier.
		/// </summary>
		private enum ImageKind : byte
        {
            Jpeg = 0,
            Metafile = 1,
            Png=2,
        }

        /// <summary>
        /// Dipose this 
        /// </summary>
        public void Dispose()
        {
            // SuppressFinalize tells the runtime that cleanup has already been done for this
            // instance.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose this
        /// </summary>
        /// <param name="disposing" />
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls do nothing; the image is disposed before its
            // source stream is closed.
            if (disposing && !disposed)
            {
                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }
                if (imageData != null)
                {
                    imageData.Close();
                    imageData = null;
                }
                disposed = true;
            }
        }

        public override string ToString()
        {
            // Returns "(None)" when there is no image.
            if (image != null)
                return image.ToString();
            return "(None)";
        }
    }
}
