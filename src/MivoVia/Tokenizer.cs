using System;
using System.Globalization;
using System.Text;

namespace MivoVia
{
	/// <summary>
	/// One token of the scanner. The parser keeps one and may hand it out again after UngetToken.
	/// </summary>
	internal class Token
	{
		/// <summary>
		/// The kind of token.
		/// </summary>
		public CssParseState cqp;
		/// <summary>
		/// The character of a Symbol, or the quote character of a String.
		/// </summary>
		public char cqq;
		/// <summary>
		/// The text: identifier, function name (without "("), ID (without "#"), string body, URL,
		/// at-keyword, whitespace run, or the unit of a dimension ("" for a plain number).
		/// </summary>
		public string cqr = string.Empty;
		/// <summary>
		/// The number; a Percent holds a fraction (50% is 0.5).
		/// </summary>
		public float cqs;
		/// <summary>
		/// True when the number had no fraction part, so cqu holds it.
		/// </summary>
		public bool cqt;
		public int cqu;

		/// <summary>
		/// A dimension: a number with a unit, or a bare zero.
		/// </summary>
		public bool cqv()
		{
			return cqp == CssParseState.Unit || (cqp == CssParseState.Number && cqs == 0f);
		}

		public bool cqw(char c)
		{
			return cqp == CssParseState.Symbol && cqq == c;
		}
	}

	/// <summary>
	/// Scans one declaration block into tokens.
	/// </summary>
	internal class Tokenizer
	{
		private string text = string.Empty;
		private int pos;
		/// <summary>
		/// Set while a font family name is read: a word that starts with digits ("3of9 Barcode")
		/// is then an identifier.
		/// </summary>
		public bool cpe;

		public void cpg(string s)
		{
			text = s ?? string.Empty;
			pos = 0;
		}

		private int Peek(int n)
		{
			return pos + n < text.Length ? text[pos + n] : -1;
		}

		private static bool IsNameStart(int c)
		{
			return c >= 0 && (char.IsLetter((char)c) || c == '_' || c >= 128);
		}

		private static bool IsNameChar(int c)
		{
			return IsNameStart(c) || (c >= '0' && c <= '9') || c == '-';
		}

		private static bool IsDigit(int c)
		{
			return c >= '0' && c <= '9';
		}

		private string ReadName()
		{
			int start = pos;
			while (IsNameChar(Peek(0)))
			{
				pos++;
			}
			return text.Substring(start, pos - start);
		}

		private bool StartsNumber(int n)
		{
			int c = Peek(n);
			return IsDigit(c) || (c == '.' && IsDigit(Peek(n + 1)));
		}

		/// <summary>
		/// Reads the next token; false at the end of the text.
		/// </summary>
		public bool cph(ref int err, ref Token tok)
		{
			if (tok == null)
			{
				tok = new Token();
			}
			tok.cqr = string.Empty;
			while (pos < text.Length && text[pos] == '/' && Peek(1) == '*')
			{
				int end = text.IndexOf("*/", pos + 2, StringComparison.Ordinal);
				pos = end < 0 ? text.Length : end + 2;
			}
			if (pos >= text.Length)
			{
				return false;
			}
			char c = text[pos];
			if (char.IsWhiteSpace(c))
			{
				int start = pos;
				while (pos < text.Length && char.IsWhiteSpace(text[pos]))
				{
					pos++;
				}
				tok.cqp = CssParseState.Whitespace;
				tok.cqr = text.Substring(start, pos - start);
				return true;
			}
			if (string.CompareOrdinal(text, pos, "<!--", 0, 4) == 0 || string.CompareOrdinal(text, pos, "-->", 0, 3) == 0)
			{
				pos += c == '<' ? 4 : 3;
				tok.cqp = CssParseState.HtmlComment;
				return true;
			}
			if (c == '"' || c == '\'')
			{
				ReadString(tok);
				return true;
			}
			if (cpe && IsDigit(c))
			{
				int start = pos;
				string word = ReadName();
				if (word.TrimStart('0', '1', '2', '3', '4', '5', '6', '7', '8', '9').Length > 0)
				{
					tok.cqp = CssParseState.Identifier;
					tok.cqr = word;
					return true;
				}
				pos = start;
			}
			if (StartsNumber(0) || ((c == '+' || c == '-') && StartsNumber(1)))
			{
				ReadNumber(tok);
				return true;
			}
			if (IsNameStart(c) || (c == '-' && IsNameStart(Peek(1))))
			{
				pos++;
				tok.cqr = c + ReadName();
				tok.cqp = Peek(0) == '(' ? CssParseState.Function : CssParseState.Identifier;
				return true;
			}
			if ((c == '#' && IsNameChar(Peek(1))) || (c == '@' && IsNameStart(Peek(1))))
			{
				pos++;
				tok.cqr = ReadName();
				tok.cqp = c == '#' ? CssParseState.ID : CssParseState.AtKeyword;
				return true;
			}
			pos++;
			tok.cqp = CssParseState.Symbol;
			tok.cqq = c;
			return true;
		}

		/// <summary>
		/// Reads the next token inside url(...): a quoted string, or the text up to ')' or
		/// whitespace as a URL token; the ')' is left unread.
		/// </summary>
		public bool cpi(ref int err, ref Token tok)
		{
			if (tok == null)
			{
				tok = new Token();
			}
			while (pos < text.Length && char.IsWhiteSpace(text[pos]))
			{
				pos++;
			}
			if (pos >= text.Length)
			{
				return false;
			}
			if (text[pos] == '"' || text[pos] == '\'')
			{
				ReadString(tok);
				return true;
			}
			int start = pos;
			while (pos < text.Length && text[pos] != ')' && !char.IsWhiteSpace(text[pos]))
			{
				pos++;
			}
			tok.cqp = CssParseState.URL;
			tok.cqr = text.Substring(start, pos - start);
			return true;
		}

		private void ReadString(Token tok)
		{
			char quote = text[pos++];
			StringBuilder sb = new StringBuilder();
			while (pos < text.Length && text[pos] != quote)
			{
				if (text[pos] == '\\' && pos + 1 < text.Length)
				{
					pos++;
				}
				sb.Append(text[pos++]);
			}
			pos++;
			tok.cqp = CssParseState.String;
			tok.cqq = quote;
			tok.cqr = sb.ToString();
		}

		/// <summary>
		/// A number, then '%' (Percent, kept as a fraction), a unit name (Unit) or nothing (Number).
		/// </summary>
		private void ReadNumber(Token tok)
		{
			int start = pos;
			if (text[pos] == '+' || text[pos] == '-')
			{
				pos++;
			}
			while (IsDigit(Peek(0)))
			{
				pos++;
			}
			tok.cqt = true;
			if (Peek(0) == '.' && IsDigit(Peek(1)))
			{
				tok.cqt = false;
				pos++;
				while (IsDigit(Peek(0)))
				{
					pos++;
				}
			}
			string number = text.Substring(start, pos - start);
			tok.cqs = float.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
			if (tok.cqt)
			{
				tok.cqt = int.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out tok.cqu);
			}
			if (Peek(0) == '%')
			{
				pos++;
				tok.cqp = CssParseState.Percent;
				tok.cqs /= 100f;
			}
			else if (IsNameStart(Peek(0)))
			{
				tok.cqp = CssParseState.Unit;
				tok.cqr = ReadName();
			}
			else
			{
				tok.cqp = CssParseState.Number;
			}
		}
	}
}
