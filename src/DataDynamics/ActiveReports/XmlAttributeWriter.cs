using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Globalization;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Writers for single attributes of saved layout files, the partners of XmlAttributeReader.
	/// Numbers are written with the invariant culture, booleans as "1"/"0", colours as OLE
	/// integers (0x00BBGGRR) except the ARGB pair, and bounds as twips (1440 per inch).
	/// Several callers name the same writer differently; each alias calls the one writer.
	/// </summary>
	internal class XmlAttributeWriter
	{
		/// <summary>
		/// Converts an OLE colour integer to a colour.
		/// </summary>
		public static Color ikx(int oleColor)
		{
			return ColorTranslator.FromOle(oleColor);
		}

		/// <summary>
		/// Converts a colour to an OLE colour integer.
		/// </summary>
		public static int iky(Color color)
		{
			return ColorTranslator.ToOle(color);
		}

		public static void ikz(XmlElement node, string name, bool val)
		{
			ila(node, name, val ? "1" : "0");
		}

		public static void ila(XmlElement node, string name, string val)
		{
			node.SetAttribute(name, val);
		}

		public static void ilb(XmlElement node, string name, int val)
		{
			ila(node, name, val.ToString(CultureInfo.InvariantCulture));
		}

		public static void WriteFloat(XmlElement node, string name, float val)
		{
			ila(node, name, val.ToString(CultureInfo.InvariantCulture));
		}

		public static void ild(XmlElement node, string name, object val)
		{
			ila(node, name, val.ToString());
		}

		/// <summary>
		/// Writes Left, Top, Width and Height in twips from a location and size in inches.
		/// </summary>
		public static void ilg(XmlElement node, PointF location, SizeF size)
		{
			WriteFloat(node, "Left", location.X * 1440f);
			WriteFloat(node, "Top", location.Y * 1440f);
			WriteFloat(node, "Width", size.Width * 1440f);
			WriteFloat(node, "Height", size.Height * 1440f);
		}

		/// <summary>
		/// Writes a colour as its ARGB integer; read back with ConvertFromARGB.
		/// </summary>
		public static void WriteColor(XmlElement node, string name, Color val)
		{
			ilb(node, name, val.ToArgb());
		}

		public static Color ConvertFromARGB(int argb)
		{
			return Color.FromArgb(argb);
		}

		/// <summary>
		/// Writes the font as Font (family name), FontSize (points) and FontStyle.
		/// </summary>
		public static void WriteFont(XmlElement node, Font font)
		{
			ila(node, "Font", font.Name);
			WriteFloat(node, "FontSize", font.SizeInPoints);
			ilb(node, "FontStyle", (int)font.Style);
		}

		/// <summary>
		/// Reads what WriteFont wrote; false and font untouched when there is no Font attribute.
		/// </summary>
		public static bool ReadFont(XmlNode node, ref Font font)
		{
			string name = null;
			if (!XmlAttributeReader.TryGetStringAttribute(node, "Font", ref name))
				return false;
			float size = 8f;
			int style = 0;
			XmlAttributeReader.TryGetFloatAttribute(node, "FontSize", ref size);
			XmlAttributeReader.TryGetIntAttribute(node, "FontStyle", ref style);
			font = new Font(name, size, (FontStyle)style, GraphicsUnit.Point);
			return true;
		}

		// Aliases used by the controls.
		public static void SetAttribute(XmlElement node, string name, string val) { ila(node, name, val); }
		public static void SetAttribute(XmlElement node, string name, int val) { ilb(node, name, val); }
		public static void SetAttribute(XmlElement node, string name, bool val) { ikz(node, name, val); }
		public static void Set(XmlElement node, string name, int val) { ilb(node, name, val); }
		public static void Set(XmlElement node, string name, bool val) { ikz(node, name, val); }
		public static void AddAttribute(XmlElement node, string name, string val) { ila(node, name, val); }
		public static void AddAttr(XmlElement node, string name, string val) { ila(node, name, val); }
		public static void AddIntAttr(XmlElement node, string name, int val) { ilb(node, name, val); }
		public static void AddBoolAttr(XmlElement node, string name, bool val) { ikz(node, name, val); }
		public static void AddStringAttribute(XmlElement node, string name, string val) { ila(node, name, val); }
		public static void AddIntAttribute(XmlElement node, string name, int val) { ilb(node, name, val); }
		public static void AddBoolAttribute(XmlElement node, string name, bool val) { ikz(node, name, val); }
		public static void AddAttribAstStr(XmlElement node, string name, string val) { ila(node, name, val); }
		public static void AddAttribAstInt(XmlElement node, string name, int val) { ilb(node, name, val); }
		public static void AddAttribAstBool(XmlElement node, string name, bool val) { ikz(node, name, val); }
		public static void AddAttribAstFloat(XmlElement node, string name, float val) { WriteFloat(node, name, val); }
		public static void WriteAttribute(XmlElement node, string name, string val) { ila(node, name, val); }
		public static void WriteAttribute(XmlElement node, string name, int val) { ilb(node, name, val); }
		public static void WriteAttribute(XmlElement node, string name, bool val) { ikz(node, name, val); }
		public static void WriteAttribute(XmlElement node, string name, float val) { WriteFloat(node, name, val); }
		public static void WriteAttributeString(XmlElement node, string name, string val) { ila(node, name, val); }
		public static void WriteAttributeBool(XmlElement node, string name, bool val) { ikz(node, name, val); }
		public static void WriteString(XmlElement node, string name, string val) { ila(node, name, val); }
		public static void WriteInt(XmlElement node, string name, int val) { ilb(node, name, val); }
		public static void WriteBool(XmlElement node, string name, bool val) { ikz(node, name, val); }
		public static void WriteStrAttribute(XmlElement node, string name, string val) { ila(node, name, val); }
		public static void WriteIntAttribute(XmlElement node, string name, int val) { ilb(node, name, val); }
		public static void SetStringAttribute(XmlElement node, string name, string val) { ila(node, name, val); }
		public static void SetIntAttribute(XmlElement node, string name, int val) { ilb(node, name, val); }
		public static void SetBoolAttribute(XmlElement node, string name, bool val) { ikz(node, name, val); }
		public static void SetBounds(XmlElement node, PointF location, SizeF size) { ilg(node, location, size); }
		public static void WriteBounds(XmlElement node, PointF location, SizeF size) { ilg(node, location, size); }
		public static void AddBounds(XmlElement node, PointF location, SizeF size) { ilg(node, location, size); }
		public static void AddAttribAstPointFSD(XmlElement node, PointF location, SizeF size) { ilg(node, location, size); }
		public static void WriteRectangle(XmlElement node, PointF location, SizeF size) { ilg(node, location, size); }
		public static void WriteRect(XmlElement node, PointF location, SizeF size) { ilg(node, location, size); }
		public static void WriteSize(XmlElement node, PointF location, SizeF size) { ilg(node, location, size); }
		public static void WriteLocationAndSize(XmlElement node, PointF location, SizeF size) { ilg(node, location, size); }
		public static void WriteXmlLocation(XmlElement node, PointF location, SizeF size) { ilg(node, location, size); }
		public static int intFromColor(Color color) { return iky(color); }
		public static int ColorToOle(Color color) { return iky(color); }
		public static int ColorToInt(Color color) { return iky(color); }
		public static int ToOleColor(Color color) { return iky(color); }
		public static int Convert(Color color) { return iky(color); }
		public static Color colorFromInt(int oleColor) { return ikx(oleColor); }
		public static Color OleToColor(int oleColor) { return ikx(oleColor); }
		public static Color IntToColor(int oleColor) { return ikx(oleColor); }
		public static Color FromOleColor(int oleColor) { return ikx(oleColor); }
		public static Color Convert(int oleColor) { return ikx(oleColor); }
		public static Color ParseColor(int oleColor) { return ikx(oleColor); }

		/// <summary>
		/// Binary data as upper-case hexadecimal text, two characters a byte.
		/// </summary>
		internal class Util
		{
			/// <summary>
			/// Reads count bytes (all that remain when count is -1) from the stream as hex characters.
			/// </summary>
			public static char[] Read(Stream stream, long count)
			{
				if (count < 0)
					count = stream.Length - stream.Position;
				char[] chars = new char[count * 2];
				for (long i = 0; i < count; i++)
				{
					int b = stream.ReadByte();
					if (b < 0)
					{
						Array.Resize(ref chars, (int)(i * 2));
						break;
					}
					chars[i * 2] = HexDigits[b >> 4];
					chars[i * 2 + 1] = HexDigits[b & 15];
				}
				return chars;
			}

			/// <summary>
			/// Decodes hex text into a stream positioned at its start.
			/// </summary>
			public static Stream ConvertToStream(string hex)
			{
				byte[] bytes = new byte[hex.Length / 2];
				for (int i = 0; i < bytes.Length; i++)
					bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				return new MemoryStream(bytes);
			}
		}

		/// <summary>
		/// Text as hex characters: each character's low byte gives two characters.
		/// </summary>
		internal class Helper
		{
			public static char[] GetCharArrayFromString(string text, long count)
			{
				if (count < 0 || count > text.Length)
					count = text.Length;
				byte[] bytes = new byte[count];
				for (int i = 0; i < count; i++)
					bytes[i] = (byte)text[i];
				return Util.Read(new MemoryStream(bytes), -1);
			}

			public static Stream GetStreamFromEncodingString(string hex)
			{
				return Util.ConvertToStream(hex);
			}
		}

		internal class Base64
		{
			public static char[] Encode(byte[] data)
			{
				return System.Convert.ToBase64String(data).ToCharArray();
			}

			public static byte[] Decode(string text)
			{
				return System.Convert.FromBase64String(text);
			}
		}

		private static readonly char[] HexDigits = "0123456789ABCDEF".ToCharArray();
	}
}
