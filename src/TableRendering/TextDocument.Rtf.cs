/*
 * Turns the document's text, per-character formats, per-paragraph formats, font and colour tables
 * and pictures into one RTF string. WriteRtf writes the header and both tables, then walks the
 * text once. A character format is written only when it changes, each '\n' ends a paragraph with
 * \par and opens the next paragraph's format, and picture characters expand into \pict groups.
 * Number skips zero values so defaults stay implicit, and Escape keeps the output 7-bit.
 */
using System.Drawing;
using System.Text;

namespace TableRendering
{
	/// <summary>
	/// RTF writer: 7-bit text that RtfParser reads back to the same text and formats.
	/// </summary>
	internal partial class TextDocument
	{
		/// <summary>
		/// Indexed by gxc &amp; 7, so any value lands on one of the eight entries.
		/// </summary>
		private static readonly string[] families = { "fnil", "froman", "fswiss", "fmodern", "fscript", "fdecor", "ftech", "fbidi" };
		private static readonly string[] alignments = { "\\ql", "\\qc", "\\qr", "\\qj" };
		/// <summary>
		/// Used for kind &amp; 7 values 0 to 3; value 4 is written as a bar tab (\tb) instead.
		/// </summary>
		private static readonly string[] tabKinds = { "", "\\tqc", "\\tqr", "\\tqdec" };
		private static readonly string[] leaders = { "", "\\tldot", "\\tlhyph", "\\tlul", "\\tlth", "\\tleq" };

		private string WriteRtf()
		{
			StringBuilder sb = new StringBuilder("{\\rtf1\\ansi\\deff0\\deftab");
			sb.Append(defaultTab).Append("{\\fonttbl");
			// With no fonts, a default \f0 is written so the \f0 in character formats still
			// resolves.
			if (fonts.Count == 0)
				sb.Append("{\\f0\\fnil\\fcharset0 ").Append(DefaultFace).Append(";}");
			for (int i = 0; i < fonts.Count; i++)
			{
				FontEntry fe = (FontEntry)fonts[i];
				sb.Append("{\\f").Append(i).Append('\\').Append(families[fe.gxc & 7]).Append("\\fcharset").Append(fe.gxe).Append(' ');
				sb.Append(fe.gxa ?? DefaultFace).Append(";}");
			}
			sb.Append('}');
			// Colour 0 is auto, written as the empty entry before the first ';', so a table with
			// only that entry is left out.
			if (colors.Count > 1)
			{
				sb.Append("{\\colortbl;");
				for (int i = 1; i < colors.Count; i++)
				{
					Color c = (Color)colors[i];
					sb.Append("\\red").Append(c.R).Append("\\green").Append(c.G).Append("\\blue").Append(c.B).Append(';');
				}
				sb.Append('}');
			}
			sb.Append("\r\n");
			int p = 0;
			// paras always holds at least one entry, and p advances once per '\n', so paras needs
			// one more entry than the text has newlines.
			WritePara(sb, (ParaFormat)paras[0]);
			CharFormat last = null;
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				CharFormat cf = (CharFormat)chars[i];
				// Runs of characters that Same treats as equal write the format once.
				if (last == null || !Same(last, cf))
				{
					WriteChar(sb, cf);
					last = cf;
				}
				if (ch == '\n')
				{
					sb.Append("\\par\r\n");
					WritePara(sb, (ParaFormat)paras[++p]);
				}
				else if (cf is PictureFormat)
					WritePicture(sb, knq[((PictureFormat)cf).pic]);
				else if (ch == '\t')
					sb.Append("\\tab ");
				else
					Escape(sb, ch.ToString());
			}
			return sb.Append('}').ToString();
		}

		private static void WritePara(StringBuilder sb, ParaFormat pf)
		{
			// ApplyParaAlignment stores 1 for centre and 2 for right, which matches this array's
			// order.
			sb.Append("\\pard").Append(alignments[pf.gyu & 3]);
			Number(sb, "\\li", pf.gyr);
			Number(sb, "\\ri", pf.gys);
			Number(sb, "\\fi", pf.gyt);
			Number(sb, "\\sb", pf.gyq);
			Number(sb, "\\sa", pf.gyv);
			if (pf.gyz.gxz != 0)
				sb.Append("\\sl").Append(pf.gyz.gxz).Append("\\slmult").Append(pf.gyz.gya ? 1 : 0);
			if (pf.gzf)
				sb.Append("\\rtlpar");
			for (int i = 0; pf.gzh != null && i < pf.gzh.Count; i++)
			{
				int kind = (byte)pf.gzi[i];
				// Example: kind 0x0A has low bits 2, giving \tqr, and (0x0A >> 3) % 6 = 1, giving
				// \tldot; then \tx and the position follow.
				sb.Append((kind & 7) < 4 ? tabKinds[kind & 7] : "").Append(leaders[(kind >> 3) % 6]);
				sb.Append((kind & 7) == 4 ? "\\tb" : "\\tx").Append((short)pf.gzh[i]);
			}
			sb.Append(' ');
		}

		private static void Number(StringBuilder sb, string word, int value)
		{
			if (value != 0)
				sb.Append(word).Append(value);
		}

		private static void WriteChar(StringBuilder sb, CharFormat cf)
		{
			sb.Append("\\plain\\f").Append(cf.gxs).Append("\\fs").Append(cf.gxr);
			if (cf.gxf)
				sb.Append("\\b");
			if (cf.gxg)
				sb.Append("\\i");
			if (cf.gxn)
				sb.Append("\\ul");
			if (cf.gxl)
				sb.Append("\\strike");
			if (cf.gxk)
				sb.Append("\\caps");
			if (cf.gxh)
				sb.Append("\\v");
			if (cf.gxm)
				sb.Append("\\protect");
			Number(sb, "\\cf", cf.gxi);
			Number(sb, "\\highlight", cf.gxj);
			// gxp is in points, + = down; \up and \dn are in half-points.
			if (cf.gxp < 0)
				sb.Append("\\up").Append(-cf.gxp * 2);
			else
				Number(sb, "\\dn", cf.gxp * 2);
			sb.Append(' ');
		}

		private static void WritePicture(StringBuilder sb, PictureList.Entry e)
		{
			string kind = e.kind == PictureInfo.hy.JPEGMETAFILE ? "\\jpegblip" : e.kind == PictureInfo.hy.ENHANCEDMETAFILE ? "\\emfblip" : e.kind == PictureInfo.hy.WMETAFILE ? "\\wmetafile8" : "\\pngblip";
			byte[] data = e.data;
			// Images that are not already PNG, JPEG, EMF or WMF are re-encoded to PNG from the
			// decoded image.
			if (kind == "\\pngblip" && e.kind != PictureInfo.hy.PNGMETAFILE)
			{
				System.IO.MemoryStream ms = new System.IO.MemoryStream();
				e.img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				data = ms.ToArray();
			}
			// w and h are in inches; multiplying by 1440 gives twips, so 1.5 becomes 2160.
			sb.Append("{\\pict").Append(kind).Append("\\picwgoal").Append((int)(e.w * 1440)).Append("\\pichgoal").Append((int)(e.h * 1440)).Append("\r\n");
			for (int i = 0; i < data.Length; i++)
				sb.Append(data[i].ToString("x2"));
			sb.Append('}');
		}

		/// <summary>Escapes RTF specials; characters above 126 and controls become \uN?.</summary>
		private static void Escape(StringBuilder sb, string s)
		{
			foreach (char ch in s)
			{
				if (ch == '\\' || ch == '{' || ch == '}')
					sb.Append('\\').Append(ch);
				else if (ch < 32 || ch > 126)
					sb.Append("\\u").Append((short)ch).Append('?');
				else
					sb.Append(ch);
			}
		}
	}
}
