/*
 * Converts between HTML and the document's text, per-character formats and paragraph formats. The
 * Html setter clears the text and feeds HTML through ReadHtml, which walks tags with tagPattern,
 * adds the text between them via AddHtmlText and ends paragraphs through EndHtmlParagraph, while a
 * stack of open inline tags saves and restores the current CharFormat. The getter builds HTML with
 * WriteHtml, one p element per paragraph with a font element per run of equal format.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace TableRendering
{
	/// <summary>
	/// A small HTML reader and writer for the tags a rich text box meets: p, h1-h6, div, li, br, b,
	/// strong, i, em, u, s, strike and font (face, size 1-7, color); a table row reads as a paragraph
	/// with its td or th cells separated by tabs. head, title, script and style are skipped.
	/// </summary>
	internal partial class TextDocument
	{
		/// <summary>
		/// A comment matches with an empty name, so it reaches no switch case and its text is
		/// dropped.
		/// </summary>
		private static readonly Regex tagPattern = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z0-9!]+)([^>]*)>", RegexOptions.Singleline);
		private static readonly Regex attrPattern = new Regex(@"([a-zA-Z-]+)\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)");
		/// <summary>
		/// Points for HTML font sizes 1 to 7.
		/// </summary>
		private static readonly float[] htmlSizes = { 8, 10, 12, 14, 18, 24, 36 };

		internal string Html
		{
			get
			{
				return WriteHtml();
			}
			set
			{
				RemoveAllText();
				if (value != null)
					ReadHtml(value);
			}
		}

		private void ReadHtml(string html)
		{
			Stack open = new Stack();
			// Name of the skipped element whose closing tag ends the skip; text and tags inside it
			// are ignored.
			string skip = null;
			int pos = 0;
			foreach (Match m in tagPattern.Matches(html))
			{
				if (skip == null)
					AddHtmlText(html.Substring(pos, m.Index - pos));
				pos = m.Index + m.Length;
				string name = m.Groups[2].Value.ToLowerInvariant();
				bool close = m.Groups[1].Length > 0;
				if (skip != null)
				{
					if (close && name == skip)
						skip = null;
					continue;
				}
				switch (name)
				{
					case "head":
					case "title":
					case "script":
					case "style":
						if (!close)
							skip = name;
						break;
					case "br":
						EndHtmlParagraph(true);
						break;
					case "td":
					case "th":
						if (close)
							ExternalTableCellEnd();
						break;
					case "tr":
						if (close)
							ExternalTableRowEnd();
						else
							EndHtmlParagraph(false);
						break;
					case "p":
					case "h1":
					case "h2":
					case "h3":
					case "h4":
					case "h5":
					case "h6":
					case "div":
					case "li":
						EndHtmlParagraph(false);
						// A closing block tag gives null here, so the paragraph that follows is
						// set back to left alignment.
						string align = close ? null : (Attribute(m, "align") ?? "").ToLowerInvariant();
						((ParaFormat)paras[paras.Count - 1]).gyu = (byte)(align == "center" ? 1 : align == "right" ? 2 : align == "justify" ? 3 : 0);
						break;
					case "b":
					case "strong":
					case "i":
					case "em":
					case "u":
					case "s":
					case "strike":
					case "font":
						if (close)
						{
							// Closes the innermost open tag of that name and the tags inside it.
							bool found = false;
							// A closing tag with no open tag of that name leaves the stack and
							// format unchanged.
							foreach (object[] entry in open)
								found |= (string)entry[0] == name;
							while (found)
							{
								object[] entry = (object[])open.Pop();
								current = (CharFormat)entry[1];
								found = (string)entry[0] != name;
							}
						}
						else
						{
							// Saves the format in force before this tag so that its closing tag
							// can restore it.
							open.Push(new object[] { name, current });
							CharFormat cf = new CharFormat();
							current.gxx(cf);
							ApplyTag(cf, name, m);
							current = cf;
						}
						break;
				}
			}
			if (skip == null)
				AddHtmlText(html.Substring(pos));
			EndHtmlParagraph(false);
		}

		private void ApplyTag(CharFormat cf, string name, Match m)
		{
			if (name == "b" || name == "strong")
				cf.gxf = true;
			else if (name == "i" || name == "em")
				cf.gxg = true;
			else if (name == "u")
				cf.gxn = true;
			else if (name == "s" || name == "strike")
				cf.gxl = true;
			else
			{
				string face = Attribute(m, "face");
				if (face != null)
					cf.gxs = (short)FontIndex(face.Split(',')[0].Trim());
				string size = Attribute(m, "size");
				int n;
				if (size != null && int.TryParse(size, out n))
				{
					// Relative sizes count from 3, so "+1" gives 4 (14 pt, gxr 28) and "-1" gives
					// 2 (10 pt); every result is clamped to 1..7.
					if (size.StartsWith("+") || size.StartsWith("-"))
						n += 3;
					cf.gxr = (short)(htmlSizes[Math.Max(1, Math.Min(7, n)) - 1] * 2);
				}
				string color = Attribute(m, "color");
				if (color != null)
				{
					try
					{
						// FromHtml throws on an unreadable colour; the tag then keeps the
						// inherited colour.
						cf.gxi = (short)ColorIndex(ColorTranslator.FromHtml(color));
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private static string Attribute(Match m, string name)
		{
			// Takes the first attribute of that name in any case, strips its quotes and decodes
			// entities; null when absent.
			foreach (Match a in attrPattern.Matches(m.Groups[3].Value))
			{
				if (string.Equals(a.Groups[1].Value, name, StringComparison.OrdinalIgnoreCase))
					return WebUtility.HtmlDecode(a.Groups[2].Value.Trim('"', '\''));
			}
			return null;
		}

		/// <summary>Adds text with runs of white space collapsed to one space.</summary>
		private void AddHtmlText(string s)
		{
			foreach (char ch in WebUtility.HtmlDecode(s))
			{
				if (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n')
				{
					// Drops white space at the start of the text and after a space, line end or
					// tab, so a run of it adds at most one space.
					if (text.Length > 0 && text[text.Length - 1] != ' ' && text[text.Length - 1] != '\n' && text[text.Length - 1] != '\t')
						ExternalInsertChar(' ');
				}
				else
					ExternalInsertChar(ch);
			}
		}

		/// <summary>Ends the paragraph when it holds text, or always when force is set.</summary>
		private void EndHtmlParagraph(bool force)
		{
			// A trailing space is removed from the text and from chars, which holds one format per
			// character, keeping the two the same length.
			if (text.Length > 0 && text[text.Length - 1] == ' ')
			{
				text.Length--;
				chars.RemoveAt(chars.Count - 1);
			}
			// Without force, an empty text or one already ending a paragraph gets no new
			// paragraph, so consecutive block tags add no blank paragraphs.
			if (force || (text.Length > 0 && text[text.Length - 1] != '\n'))
				ExternalEndParagraph();
		}

		private string WriteHtml()
		{
			StringBuilder sb = new StringBuilder("<html><body>");
			string s = text.ToString();
			int p = 0;
			for (int i = 0; i <= text.Length; p++)
			{
				int end = s.IndexOf('\n', i);
				if (end < 0)
				{
					end = text.Length;
					// An empty segment after the last paragraph mark, or of an empty text, writes
					// no paragraph.
					if (i == end)
						break;
				}
				ParaFormat pf = (ParaFormat)paras[p];
				sb.Append("<p").Append(pf.gyu == 1 ? " align=\"center\"" : pf.gyu == 2 ? " align=\"right\"" : pf.gyu == 3 ? " align=\"justify\"" : "").Append('>');
				// An empty paragraph is written as a br so it keeps its line.
				if (i == end)
					sb.Append("<br>");
				for (int j = i; j < end; )
				{
					CharFormat cf = (CharFormat)chars[j];
					int k = j + 1;
					while (k < end && Same(cf, (CharFormat)chars[k]))
						k++;
					// Same is false for pictures, so each picture character forms its own run and
					// is left out.
					if (!(cf is PictureFormat))
						WriteHtmlRun(sb, cf, s.Substring(j, k - j));
					j = k;
				}
				sb.Append("</p>\r\n");
				i = end + 1;
			}
			return sb.Append("</body></html>").ToString();
		}

		private void WriteHtmlRun(StringBuilder sb, CharFormat cf, string run)
		{
			int size = 1;
			// Picks the largest HTML size whose points do not exceed the font's: 12 pt gives 3, 11
			// pt gives 2, anything under 10 pt gives 1.
			while (size < 7 && htmlSizes[size] <= cf.gxr / 2f)
				size++;
			sb.Append("<font face=\"").Append(WebUtility.HtmlEncode(FaceOf(cf))).Append("\" size=\"").Append(size).Append('"');
			if (cf.gxi != 0)
				sb.Append(" color=\"").Append(ColorTranslator.ToHtml(ForeOf(cf))).Append('"');
			sb.Append('>');
			sb.Append(cf.gxf ? "<b>" : "").Append(cf.gxg ? "<i>" : "").Append(cf.gxn ? "<u>" : "").Append(cf.gxl ? "<s>" : "");
			sb.Append(WebUtility.HtmlEncode(run));
			// Closing tags come in reverse order so the elements nest.
			sb.Append(cf.gxl ? "</s>" : "").Append(cf.gxn ? "</u>" : "").Append(cf.gxg ? "</i>" : "").Append(cf.gxf ? "</b>" : "");
			sb.Append("</font>");
		}
	}
}
