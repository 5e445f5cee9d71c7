using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using RtfImport;

namespace TableRendering
{
	/// <summary>
	/// The formatted text behind a rich text box. The text holds '\n' at the end of each paragraph;
	/// every character has a CharFormat and every paragraph a ParaFormat. Font and colour numbers in
	/// the formats index the document's font and colour tables (colour 0 = auto). RTF is read through
	/// RtfParser, which fills the document as its content sink.
	/// </summary>
	internal partial class TextDocument : IRtfContentSink
	{
		internal enum IndentKind
		{
			StartIndent,
			RightIndent,
			HangingIndent
		}

		/// <summary>
		/// Search options; values, not bit flags (WholeWord is 3).
		/// </summary>
		internal enum SearchFlags
		{
			None = 0,
			MatchCase = 1,
			Reverse = 2,
			WholeWord = 3
		}

		/// <summary>
		/// A character that stands for the picture knq[pic].
		/// </summary>
		private class PictureFormat : CharFormat
		{
			internal int pic;
		}

		internal PictureList knq = new PictureList();
		private StringBuilder text = new StringBuilder();
		private ArrayList chars = new ArrayList();
		private ArrayList paras = new ArrayList();
		private ArrayList fonts = new ArrayList();
		private ArrayList colors = new ArrayList();
		private CharFormat current = new CharFormat();
		private int caret;
		private int pendingAt = -1;
		private int defaultTab = 720;
		private bool cellPending;
		private float width;
		private bool wordWrap = true;
		private bool allowOleInsert;

		internal TextDocument()
		{
			paras.Add(new ParaFormat());
		}

		#region Properties

		internal string Rtf
		{
			get
			{
				return WriteRtf();
			}
			set
			{
				RemoveAllText();
				if (value != null)
					new RtfParser().ParseString(value, this);
			}
		}

		internal string Text
		{
			get
			{
				return text.ToString();
			}
			set
			{
				RemoveAllText();
				if (value != null)
					InsertAt(0, value.Replace("\r", ""), current);
			}
		}

		/// <summary>Width in inches.</summary>
		internal float Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		internal bool WordWrap
		{
			get
			{
				return wordWrap;
			}
			set
			{
				wordWrap = value;
			}
		}

		internal bool AllowOleInsert
		{
			get
			{
				return allowOleInsert;
			}
			set
			{
				allowOleInsert = value;
			}
		}

		#endregion

		#region Loading

		/// <summary>
		/// Loads RTF, or plain text when the data does not start with '{'.
		/// </summary>
		internal void LoadRtfFile(string path)
		{
			using (FileStream s = File.OpenRead(path))
				LoadRtfFile(s);
		}

		internal void LoadRtfFile(Stream s)
		{
			MemoryStream ms = new MemoryStream();
			s.CopyTo(ms);
			byte[] data = ms.ToArray();
			int first = 0;
			while (first < data.Length && char.IsWhiteSpace((char)data[first]))
				first++;
			if (first < data.Length && data[first] == '{')
			{
				// The parser reads each byte as one char and decodes it through the font's code page.
				RemoveAllText();
				ms.Position = 0;
				new RtfParser().ParseStream(ms, this);
			}
			else
				Text = new StreamReader(new MemoryStream(data), true).ReadToEnd().Replace("\r\n", "\n");
		}

		internal void LoadHtmlFile(string path)
		{
			using (FileStream s = File.OpenRead(path))
				LoadHtmlFile(s, null);
		}

		/// <summary>
		/// Reads HTML in the given encoding, or UTF-8 when enc is null; a byte order mark wins.
		/// </summary>
		internal void LoadHtmlFile(Stream s, Encoding enc)
		{
			Html = new StreamReader(s, enc ?? Encoding.UTF8, true).ReadToEnd();
		}

		/// <summary>
		/// Clears text, formats, fonts, colours and pictures.
		/// </summary>
		internal void RemoveAllText()
		{
			text.Length = 0;
			chars.Clear();
			paras.Clear();
			paras.Add(new ParaFormat());
			fonts.Clear();
			colors.Clear();
			knq = new PictureList();
			current = new CharFormat();
			caret = 0;
			pendingAt = -1;
			defaultTab = 720;
			cellPending = false;
		}

		#endregion

		#region IRtfContentSink

		public void SyncCharFormat(CharFormat charFormat)
		{
			current = new CharFormat();
			charFormat.gxx(current);
		}

		public void SyncParaFormat(ParaFormat paragraphFormat)
		{
			paragraphFormat.gzk((ParaFormat)paras[paras.Count - 1]);
		}

		public void ExternalInsertChar(char ch)
		{
			text.Append(ch);
			chars.Add(current);
		}

		public void ExternalEndParagraph()
		{
			ExternalInsertChar('\n');
			ParaFormat pf = new ParaFormat();
			((ParaFormat)paras[paras.Count - 1]).gzk(pf);
			paras.Add(pf);
		}

		public void ExternalMergeFont(FontEntry fontEntry, out int destIndex)
		{
			// The parser looks its own font table up with this index, so it must be the source order.
			destIndex = fonts.Add(fontEntry);
		}

		public void ExternalMergeStyle(string styleName, int styleID, ParaFormat paraFormat, out int destIndex)
		{
			destIndex = styleID;
		}

		public void ExternalMergeColor(Color color, out int destIndex)
		{
			destIndex = colors.Add(color);
		}

		public void SetDefaultTabWidth(int val)
		{
			if (val > 0)
				defaultTab = val;
		}

		public void SetWidowCtrl(bool val)
		{
		}

		public void SetLeftMargin(int val)
		{
		}

		public void SetRightMargin(int val)
		{
		}

		public void SetPaperWidth(int val)
		{
		}

		public void SetPaperHeight(int val)
		{
		}

		// Tables are flattened: a row becomes one paragraph with its cells separated by tabs.
		public void ExternalTableStart()
		{
			EndRow();
		}

		public void ExternalTableStart(jq table)
		{
			EndRow();
		}

		public void ExternalInsertTableRow(jv row)
		{
			EndRow();
		}

		public void ExternalTableRowEnd()
		{
			EndRow();
		}

		public void ExternalInsertTableCell(TableCell cell)
		{
		}

		public void ExternalTableCellEnd()
		{
			ExternalInsertChar('\t');
			cellPending = true;
		}

		public void ExternalTableEnd()
		{
			EndRow();
		}

		private void EndRow()
		{
			if (!cellPending)
				return;
			cellPending = false;
			text.Length--;
			chars.RemoveAt(chars.Count - 1);
			ExternalEndParagraph();
		}

		/// <summary>
		/// Cell end with the cell's options; cells are flattened, so nothing is kept.
		/// </summary>
		internal void egm(TableCell cell, int cellIndex)
		{
		}

		/// <summary>
		/// Adds a picture at the end. The data is decoded here because the parser disposes it after
		/// the call; the size comes from picwgoal/pichgoal (twips) and the scale.
		/// </summary>
		public void InsertPicture(Image image, PictureInfo pictInfo)
		{
			byte[] data = pictInfo.eqq == null ? null : pictInfo.eqq.ToArray();
			Image img = null;
			try
			{
				if (data != null && data.Length > 0)
					img = Image.FromStream(new MemoryStream(data));
			}
			catch (Exception)
			{
				img = image;
			}
			if (img == null)
				return;
			float w = pictInfo.eqv > 0 ? pictInfo.eqv / 1440f : img.Width / img.HorizontalResolution;
			float h = pictInfo.equ > 0 ? pictInfo.equ / 1440f : img.Height / img.VerticalResolution;
			PictureFormat pf = new PictureFormat();
			current.gxx(pf);
			pf.pic = knq.Add(img, data, pictInfo.eqz, w * pictInfo.eqw / 100f, h * pictInfo.eqx / 100f);
			text.Append('\uFFFC');
			chars.Add(pf);
		}

		#endregion

		#region Text ranges and formats

		internal int GetTextLen()
		{
			return text.Length;
		}

		internal string GetTextRange(int start, int len)
		{
			start = Clamp(start);
			return text.ToString(start, Clamp(start + len) - start);
		}

		internal int CharFromPos(int pos)
		{
			return Clamp(pos);
		}

		internal void InsertCharAt(int pos, char ch)
		{
			pos = Clamp(pos);
			InsertAt(pos, ch.ToString(), FormatNear(pos));
		}

		internal void RemoveCharsAt(int pos, int count)
		{
			pos = Clamp(pos);
			count = Clamp(pos + count) - pos;
			int para = ParaAt(pos);
			for (int i = pos; i < pos + count; i++)
			{
				if (text[i] == '\n')
					paras.RemoveAt(para + 1);
			}
			text.Remove(pos, count);
			chars.RemoveRange(pos, count);
			pendingAt = -1;
			if (caret > pos)
				caret = Math.Max(pos, caret - count);
		}

		internal void SetSel(int pos)
		{
			caret = Clamp(pos);
		}

		/// <summary>
		/// Inserts at the caret in the format of the text before it, then moves the caret past it.
		/// </summary>
		internal void InsertText(string s)
		{
			InsertAt(caret, s, FormatNear(caret));
			caret += s.Length;
		}

		internal void SetCharFont(int pos, int len, string face)
		{
			int index = FontIndex(face);
			foreach (CharFormat cf in Edit(pos, len))
				cf.gxs = (short)index;
		}

		internal string GetCharFontName(int pos, int len)
		{
			object face = Common(pos, len, delegate(CharFormat cf) { return FaceOf(cf); });
			return face as string;
		}

		/// <summary>Offset in points, + = up.</summary>
		internal object GetCharOffset(int pos, int len)
		{
			return Common(pos, len, delegate(CharFormat cf) { return (float)-cf.gxp; });
		}

		internal void SetCharOffset(int pos, int len, float offset)
		{
			foreach (CharFormat cf in Edit(pos, len))
				cf.gxp = (int)-offset;
		}

		internal object GetCharColor(int pos, int len)
		{
			return Common(pos, len, delegate(CharFormat cf) { return ForeOf(cf); });
		}

		internal void SetCharColor(int pos, int len, Color color)
		{
			short index = (short)ColorIndex(color);
			foreach (CharFormat cf in Edit(pos, len))
				cf.gxi = index;
		}

		internal object GetBackColor(int pos, int len)
		{
			return Common(pos, len, delegate(CharFormat cf) { return BackOf(cf); });
		}

		internal void SetBackColor(int pos, int len, Color color)
		{
			short index = (short)ColorIndex(color);
			foreach (CharFormat cf in Edit(pos, len))
				cf.gxj = index;
		}

		internal object GetCharProtection(int pos, int len)
		{
			return Common(pos, len, delegate(CharFormat cf) { return cf.gxm; });
		}

		internal void SetCharProtection(int pos, int len, bool value)
		{
			foreach (CharFormat cf in Edit(pos, len))
				cf.gxm = value;
		}

		internal object GetSelectionFont(int pos, int len)
		{
			return Common(pos, len, delegate(CharFormat cf) { return FontOf(cf); });
		}

		internal void SetSelectionFont(int pos, int len, Font font)
		{
			int index = FontIndex(font.Name);
			foreach (CharFormat cf in Edit(pos, len))
			{
				cf.gxs = (short)index;
				cf.gxr = (short)Math.Round(font.SizeInPoints * 2);
				cf.gxf = font.Bold;
				cf.gxg = font.Italic;
				cf.gxn = font.Underline;
				cf.gxl = font.Strikeout;
			}
		}

		/// <summary>Indent of the paragraph at pos in points.</summary>
		internal float GetParaFormat(IndentKind kind, int pos)
		{
			ParaFormat pf = (ParaFormat)paras[ParaAt(Clamp(pos))];
			int twips = kind == IndentKind.StartIndent ? pf.gyr : kind == IndentKind.RightIndent ? pf.gys : pf.gyt;
			return twips / 20f;
		}

		internal void SetParagraphIndent(IndentKind kind, int start, int len, float value)
		{
			int twips = (int)Math.Round(value * 20);
			foreach (ParaFormat pf in ParasIn(start, len))
			{
				if (kind == IndentKind.StartIndent)
					pf.gyr = twips;
				else if (kind == IndentKind.RightIndent)
					pf.gys = twips;
				else
					pf.gyt = twips;
			}
		}

		/// <summary>
		/// align comes in HorizontalAlignment order (0 left, 1 right, 2 center, 3 justify).
		/// </summary>
		internal void ApplyParaAlignment(int start, int len, byte align)
		{
			byte value = align == 1 ? (byte)2 : align == 2 ? (byte)1 : align;
			foreach (ParaFormat pf in ParasIn(start, len))
				pf.gyu = value;
		}

		#endregion

		#region Fields and search

		/// <summary>
		/// Turns the "[!name]" just inserted before the caret into the field "[name]".
		/// </summary>
		internal void ApplyField()
		{
			int i = caret > 0 ? text.ToString(0, caret).LastIndexOf("[!", StringComparison.Ordinal) : -1;
			if (i < 0)
				return;
			RemoveCharsAt(i + 1, 1);
		}

		/// <summary>
		/// Replaces every "[fieldName]" with replaceText in the format of the field; returns the count.
		/// </summary>
		internal int FindReplace(string fieldName, string replaceText)
		{
			string field = fieldName.StartsWith("[") ? fieldName : "[" + fieldName + "]";
			int count = 0;
			int i = text.ToString().IndexOf(field, StringComparison.Ordinal);
			while (i >= 0)
			{
				CharFormat cf = (CharFormat)chars[i];
				RemoveCharsAt(i, field.Length);
				InsertAt(i, replaceText, cf);
				count++;
				i = text.ToString().IndexOf(field, i + replaceText.Length, StringComparison.Ordinal);
			}
			return count;
		}

		internal int Find(char[] characterSet)
		{
			return text.ToString().IndexOfAny(characterSet);
		}

		internal int Find(string str, int start)
		{
			return Find(str, start, SearchFlags.None);
		}

		internal int Find(string str, int start, SearchFlags flags)
		{
			string s = text.ToString();
			StringComparison cmp = flags == SearchFlags.MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			start = Clamp(start);
			int i = flags == SearchFlags.Reverse ? s.LastIndexOf(str, cmp) : s.IndexOf(str, start, cmp);
			if (i < start)
				return -1;
			while (flags == SearchFlags.WholeWord && i >= 0 && !IsWord(s, i, str.Length))
				i = s.IndexOf(str, i + 1, cmp);
			return i;
		}

		private static bool IsWord(string s, int i, int len)
		{
			return (i == 0 || !char.IsLetterOrDigit(s[i - 1])) && (i + len >= s.Length || !char.IsLetterOrDigit(s[i + len]));
		}

		internal object Clone()
		{
			TextDocument doc = new TextDocument();
			doc.Rtf = Rtf;
			doc.width = width;
			doc.wordWrap = wordWrap;
			doc.allowOleInsert = allowOleInsert;
			return doc;
		}

		#endregion

		#region Helpers

		private int Clamp(int pos)
		{
			return Math.Max(0, Math.Min(pos, text.Length));
		}

		private int ParaAt(int pos)
		{
			int n = 0;
			for (int i = 0; i < pos; i++)
			{
				if (text[i] == '\n')
					n++;
			}
			return n;
		}

		private ArrayList ParasIn(int start, int len)
		{
			start = Clamp(start);
			ArrayList list = new ArrayList();
			int last = ParaAt(Clamp(start + Math.Max(len - 1, 0)));
			for (int p = ParaAt(start); p <= last; p++)
				list.Add(paras[p]);
			return list;
		}

		/// <summary>
		/// The format set for pos by an edit of an empty range, else that of the character before
		/// pos, else after it, else the current one.
		/// </summary>
		private CharFormat FormatNear(int pos)
		{
			if (pos == pendingAt)
				return current;
			if (pos > 0 && pos <= chars.Count)
				return (CharFormat)chars[pos - 1];
			return chars.Count > 0 ? (CharFormat)chars[0] : current;
		}

		private void InsertAt(int pos, string s, CharFormat cf)
		{
			CharFormat plain = new CharFormat();
			cf.gxx(plain);
			int para = ParaAt(pos);
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\n')
				{
					ParaFormat pf = new ParaFormat();
					((ParaFormat)paras[para]).gzk(pf);
					paras.Insert(++para, pf);
				}
				chars.Insert(pos + i, plain);
			}
			text.Insert(pos, s);
			pendingAt = -1;
		}

		/// <summary>
		/// Gives each character in the range its own copy of its format to change. An empty range
		/// changes the format typed next.
		/// </summary>
		private ArrayList Edit(int pos, int len)
		{
			ArrayList list = new ArrayList();
			pos = Clamp(pos);
			int end = Clamp(pos + len);
			if (end == pos)
			{
				CharFormat next = new CharFormat();
				FormatNear(pos).gxx(next);
				current = next;
				pendingAt = pos;
				list.Add(next);
			}
			for (int i = pos; i < end; i++)
			{
				CharFormat old = (CharFormat)chars[i];
				CharFormat cf = old is PictureFormat ? new PictureFormat { pic = ((PictureFormat)old).pic } : new CharFormat();
				old.gxx(cf);
				chars[i] = cf;
				list.Add(cf);
			}
			return list;
		}

		private delegate object Getter(CharFormat cf);

		/// <summary>
		/// The value all characters in the range share, or null when they differ. An empty range
		/// reads the character before pos.
		/// </summary>
		private object Common(int pos, int len, Getter get)
		{
			pos = Clamp(pos);
			int end = Clamp(pos + len);
			if (end == pos)
				return get(FormatNear(pos));
			object value = get((CharFormat)chars[pos]);
			for (int i = pos + 1; i < end; i++)
			{
				if (!value.Equals(get((CharFormat)chars[i])))
					return null;
			}
			return value;
		}

		private int FontIndex(string face)
		{
			for (int i = 0; i < fonts.Count; i++)
			{
				if (string.Equals(((FontEntry)fonts[i]).gxa, face, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			if (fonts.Count == 0 && face != DefaultFace)
				fonts.Add(new FontEntry { gxa = DefaultFace });
			FontEntry fe = new FontEntry();
			fe.gxa = face;
			return fonts.Add(fe);
		}

		private int ColorIndex(Color color)
		{
			if (color.IsEmpty || color == Color.Transparent)
				return 0;
			if (colors.Count == 0)
				colors.Add(Color.Empty);
			for (int i = 1; i < colors.Count; i++)
			{
				if (((Color)colors[i]).ToArgb() == color.ToArgb())
					return i;
			}
			return colors.Add(color);
		}

		private const string DefaultFace = "Arial";

		private string FaceOf(CharFormat cf)
		{
			if (cf.gxs >= 0 && cf.gxs < fonts.Count && ((FontEntry)fonts[cf.gxs]).gxa != null)
				return ((FontEntry)fonts[cf.gxs]).gxa;
			return DefaultFace;
		}

		/// <summary>Text colour; auto is black.</summary>
		private Color ForeOf(CharFormat cf)
		{
			if (cf.gxi <= 0 || cf.gxi >= colors.Count)
				return Color.Black;
			return (Color)colors[cf.gxi];
		}

		/// <summary>Highlight colour; Empty when there is none.</summary>
		private Color BackOf(CharFormat cf)
		{
			if (cf.gxj <= 0 || cf.gxj >= colors.Count)
				return Color.Empty;
			return (Color)colors[cf.gxj];
		}

		#endregion
	}
}
