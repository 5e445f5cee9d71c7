/*
 * Turns CSS declaration text into entries of a CSSDeclaration. ParseDeclarationBlock hands the
 * string to the tokenizer, and ParseDeclarations loops over ParseDeclaration. ParseDeclaration
 * reads a name and ':', then dispatches through ParseProperty to a shorthand parser or to
 * ParseSingleValueProperty; results are stored by AppendValue, and unknown properties are kept as
 * raw text. Every read goes through GetToken or GetURLToken, which share the cached token field
 * and a one-token pushback flag, so a routine that rejects a token pushes it back for the next
 * reading to try. Most values are read by ParseVariant, whose bit mask lists the token kinds a
 * property accepts; shorthands add ParseChoice for parts in any order or ParseBoxProperties for
 * one to four box sides, and a failed declaration is skipped up to its ';' so the rest still
 * parse.
 */
using System;
using System.Text;
using System.Collections;
using System.Globalization;
using System.Drawing;

namespace MivoVia
{
	/// <summary>
	/// Holds the scanner, the current token and the pushback flag as instance state, so one
	/// instance works through one input string at a time and every parsing method reads from that
	/// shared position.
	/// </summary>
	internal class CssParser 
	{
		// PRIVATE CONSTANTS

		private const int SelectorMaskNamespace = 1;
		private const int SelectorMaskElement = 2;
		private const int SelectorMaskId = 4;
		private const int SelectorMaskClass = 8;
		private const int SelectorMaskAttribute = 16;
		private const int SelectorMaskPseudoClass = 32;
		private const int SelectorMaskPseudoElement = 64;

		/// <summary>
		/// Same value as the literal 60001 that the display check in ParseSingleValueProperty
		/// writes into nErrorCode when it refuses a keyword.
		/// </summary>
		private const int InternalParseError = 60001;

		/// <summary>
		/// Single-bit flags tested by ParseVariant to decide which token kinds a property accepts;
		/// the literal masks passed in ParseSingleValueProperty are ORs of these bits.
		/// </summary>
		private const int VariantKeyword = 1;
		private const int VariantLength = 2;
		private const int VariantPercent = 4;
		private const int VariantColor = 8;
		private const int VariantUrl = 16;
		private const int VariantNumber = 32;
		private const int VariantInteger = 64;
		private const int VariantAngle = 128;
		private const int VariantFrequency = 256;
		private const int VariantTime = 512;
		private const int VariantString = 1024;
		private const int VariantCounter = 2048;
		private const int VariantAttr = 4096;
		private const int VariantIdentifier = 8192;
		/// <summary>
		/// The four generic keyword bits sit above the token-kind bits; ParseVariant tests 983041,
		/// the OR of these four with VariantKeyword, before looking any identifier up.
		/// </summary>
		private const int VariantAuto = 65536;
		private const int VariantInherit = 131072;
		private const int VariantNone = 262144;
		private const int VariantNormal = 524288;
		/// <summary>
		/// Combined masks are ORs of the bits above, named by their initials: for example
		/// VariantAHLP = 196614 = Auto 65536 + Inherit 131072 + Length 2 + Percent 4, the mask used
		/// for top, left, right, bottom and margins.
		/// </summary>
		private const int VariantAL = 65538;
		private const int VariantLP = 6;
		private const int VariantAH = 196608;
		private const int VariantAHLP = 196614;
		private const int VariantAHI = 196672;
		private const int VariantAHK = 196609;
		private const int VariantAHUK = 196625;
		private const int VariantAHL = 196610;
		private const int VariantAHKL = 196611;
		private const int VariantHK = 131073;
		private const int VariantHKF = 131329;
		private const int VariantHKL = 131075;
		private const int VariantHKLP = 131079;
		private const int VariantHL = 131074;
		private const int VariantHI = 131136;
		private const int VariantHLP = 131078;
		private const int VariantHLPN = 131110;
		private const int VariantHLPO = 393222;
		private const int VariantHTP = 131588;
		private const int VariantHMK = 655361;
		private const int VariantHMKI = 655425;
		private const int VariantHC = 131080;
		private const int VariantHCK = 131081;
		private const int VariantHUO = 393232;
		private const int VariantAHUO = 458768;
		private const int VariantHPN = 131108;
		private const int VariantHOK = 393217;
		private const int VariantHN = 131104;
		private const int VariantHON = 393248;
		private const int VariantHOS = 394240;
		/// <summary>
		/// 7185 = Attr 4096 + Counter 2048 + String 1024 + Url 16 + Keyword 1.
		/// </summary>
		private const int VariantContent = 7185;

		// PRIVATE DATA MEMBERS
		private Tokenizer tokenizer = new Tokenizer();		 // our scanner
		/// <summary>
		/// GetToken and GetURLToken both overwrite this; UngetToken only sets a flag, so the value
		/// must not be replaced between a pushback and the read that replays it.
		/// </summary>
		private Token token;         // cached from the scanner
		/// <summary>
		/// Only one token can be pushed back; calling UngetToken twice without a read in between
		/// still replays just the current token once.
		/// </summary>
		private bool havePushBack;          // one-token lookahead 
		/// <summary>
		/// In ParseVariant this lets a bare number count as a pixel length and lets any token be
		/// offered to ParseColor; ParseSingleValueProperty refuses plain numbers for font-size
		/// while it is on.
		/// </summary>
		private bool quirksMode;          // need to parse htmlStyle attributes

		/// <summary>
		/// Per-side IDs in top, right, bottom, left order, the order in which ParseBoxProperties
		/// spreads one to four values and ParseBorder expands to every side.
		/// </summary>
		private static eCSSProperty[] borderStyleIDs = { eCSSProperty.Border_top_style, eCSSProperty.Border_right_style, eCSSProperty.Border_bottom_style, eCSSProperty.Border_left_style };
		private static eCSSProperty[] borderWidthIDs = { eCSSProperty.Border_top_width, eCSSProperty.Border_right_width, eCSSProperty.Border_bottom_width, eCSSProperty.Border_left_width };
		private static eCSSProperty[] borderColorIDs = { eCSSProperty.Border_top_color, eCSSProperty.Border_right_color, eCSSProperty.Border_bottom_color, eCSSProperty.Border_left_color };
		/// <summary>
		/// Width, style, color order for one side; ParseBorderSide and ParseBorder apply their
		/// defaults by slot (bit 1 width, 2 style, 4 color), so the order must stay.
		/// </summary>
		private static eCSSProperty[] borderTopIDs = { eCSSProperty.Border_top_width, eCSSProperty.Border_top_style, eCSSProperty.Border_top_color };
		private static eCSSProperty[] borderRightIDs = { eCSSProperty.Border_right_width, eCSSProperty.Border_right_style, eCSSProperty.Border_right_color };
		private static eCSSProperty[] borderBottomIDs = { eCSSProperty.Border_bottom_width, eCSSProperty.Border_bottom_style, eCSSProperty.Border_bottom_color };
		private static eCSSProperty[] borderLeftIDs = { eCSSProperty.Border_left_width, eCSSProperty.Border_left_style, eCSSProperty.Border_left_color };
		/// <summary>
		/// Corner order topLeft, topRight, bottomRight, bottomLeft: with two values
		/// ParseBoxProperties gives topLeft and bottomRight the first, topRight and bottomLeft the
		/// second.
		/// </summary>
		private static eCSSProperty[] borderRadiusIDs = { eCSSProperty.border_radius_topLeft, eCSSProperty.border_radius_topRight, eCSSProperty.border_radius_bottomRight, eCSSProperty.border_radius_bottomLeft };
		private static eCSSProperty[] outlineRadiusIDs = { eCSSProperty.outline_radius_topLeft, eCSSProperty.outline_radius_topRight, eCSSProperty.outline_radius_bottomRight, eCSSProperty.outline_radius_bottomLeft };
		/// <summary>
		/// Keyword, value pairs ended by -1: center 1, top 2, bottom 4, left 8, right 16;
		/// ParseBackground tests these flag values when turning keywords into positions.
		/// </summary>
		private static int[] backgroundPositionKeywords = { (int)CssTokenKind.Center, 1, (int)CssTokenKind.Top, 2, (int)CssTokenKind.Bottom, 4, (int)CssTokenKind.Left, 8, (int)CssTokenKind.Right, 16, -1 };

		/// <summary>
		/// Runs CssPropertyHelper.cod and CssDefaults.bfj on every construction, before any parsing
		/// method can run, and starts with quirks mode off and nothing pushed back.
		/// </summary>
		public CssParser()
		{
			quirksMode = havePushBack = false;
			CssPropertyHelper.cod();
			CssDefaults.bfj();
		}

		/// <summary>
		/// Puts the next token into token, replaying a pushed-back one first. With bSkipWS the loop
		/// keeps reading while the token is whitespace, including a replayed whitespace token.
		/// False means tokenizer.cph reported failure or end of input, with nErrorCode as it set
		/// it.
		/// </summary>
		private bool GetToken(ref int nErrorCode, bool bSkipWS)
		{
			do 
			{
				if (havePushBack || tokenizer.cph(ref nErrorCode, ref token)) 
				{
					// Clearing the flag after one replay is what limits pushback to a single
					// token.
					havePushBack = false;
				} 
				else 
				{
					return false;			// error or EOF
				}
			} while ((CssParseState.Whitespace == token.cqp) && (bSkipWS));

			return true;
		}

		/// <summary>
		/// Only marks the cached token for replay and restores nothing, so it must come before any
		/// other read replaces token.
		/// </summary>
		private void UngetToken()
		{
			havePushBack = true;
		}

		/// <summary>
		/// Returns the identifier's cqr text, or an empty string at end of input or when the next
		/// token is not an identifier; in that second case the token is pushed back so the caller
		/// can try another reading.
		/// </summary>
		private string GetIdentifier(ref int nErrorCode)
		{
			if (!GetToken(ref nErrorCode, true)) 
			{
				return "";
			}
			if (CssParseState.Identifier != token.cqp) 
			{
				UngetToken();
				return "";
			}
			return token.cqr;
		}

        /// <summary>
        /// Discards tokens up to and including aStopSymbol, recursing for each opening '{', '[' or
        /// '(' so nested groups are eaten whole. Example: with stop ')', the input a(b)c) is
        /// consumed through the second ')', because the recursive call takes the inner pair. End of
        /// input ends the scan without error.
        /// </summary>
        private void SkipUntil(ref int nErrorCode, char aStopSymbol)
        {
            while (GetToken(ref nErrorCode, true))
            {
                if (CssParseState.Symbol == token.cqp)
                {
                    char ch = token.cqq;
                    if (ch == aStopSymbol)
                    {			  // matched closing symbol, return
                        break;
                    }
                    if ('{' == ch)
                    {
                        SkipUntil(ref nErrorCode, '}');
                    }
                    else if ('[' == ch)
                    {
                        SkipUntil(ref nErrorCode, ']');
                    }
                    else if ('(' == ch)
                    {
                        SkipUntil(ref nErrorCode, ')');
                    }
                }
            }
        }

        /// <summary>
        /// Recovery after a bad declaration: discards tokens through the next ';' at the current
        /// nesting level, skipping nested groups. With bCheckForBraces a '}' also stops the scan
        /// but is pushed back so ParseDeclarations can match it. False only when input runs out
        /// first.
        /// </summary>
        private bool SkipDeclaration(ref int nErrorCode, bool bCheckForBraces)
        {
            while (true)
            {
                if (!GetToken(ref nErrorCode, true))
                {
                    return false;
                }
                if (CssParseState.Symbol == token.cqp)
                {
                    char ch = token.cqq;
                    if (';' == ch)
                    {
                        break;
                    }
                    if ((bCheckForBraces) && ('}' == ch))
                    {
                        UngetToken();
                        break;
                    }
                    if ('{' == ch)
                    {
                        SkipUntil(ref nErrorCode, '}');
                    }
                    else if ('(' == ch)
                    {
                        SkipUntil(ref nErrorCode, ')');
                    }
                    else if ('[' == ch)
                    {
                        SkipUntil(ref nErrorCode, ']');
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Consumes the next token only if token.cqw matches aSymbol, otherwise pushes it back, so
        /// a failed check leaves the position unchanged. bSkipWS false is used where nothing may
        /// come between, such as the '(' right after a function name.
        /// </summary>
        private bool ExpectSymbol(ref int nErrorCode, char aSymbol, bool bSkipWS)
        {
            if (!GetToken(ref nErrorCode, bSkipWS))
            {
                return false;
            }
            if (token.cqw(aSymbol))
            {
                return true;
            }
            UngetToken();
            return false;
        }

        /// <summary>
        /// Tests whether the value just read ends the property: end of input counts, and so does a
        /// following ';', '!' or '}', which is pushed back for ParseDeclaration. Any other token is
        /// pushed back and gives false, which is how a second or stray value is refused.
        /// </summary>
        private bool CheckEndProperty(ref int nErrorCode, bool bSkipWS)
        {
            if (!GetToken(ref nErrorCode, bSkipWS))
            {
                return true;							// EOF is okay
            }
            if (CssParseState.Symbol == token.cqp)
            {
                if (((';' == token.cqq) || ('!' == token.cqq)) || ('}' == token.cqq))
                {
                    UngetToken();
                    return true;
                }
            }
            UngetToken();
            return false;
        }

        /// <summary>
        /// Maps a unit string to an eCSSUnit and to its family bit (2 length, 0x80 angle, 0x100
        /// frequency, 0x200 time, the values of VariantLength, VariantAngle, VariantFrequency and
        /// VariantTime), then stores aNumber only if that bit is in aVariantMask. Example: 90 with
        /// deg under Elevation's mask 131201 (Inherit|Angle|Keyword) becomes 90 Degree, while 5
        /// with px under the same mask returns false.
        /// </summary>
        private bool TranslateDimension(ref CSSValue aValue, int aVariantMask, float aNumber, string sUnit)
        {
            eCSSUnit cssu = eCSSUnit.Null;
            int n = 0;
            if (0 != sUnit.Length)
            {
                // An unlisted unit, or a negative kind from bfl, falls to the default case and
                // rejects the value.
                CssTokenKind eKey = CssDefaults.bfl(sUnit);
                switch (eKey)
                {
                    case CssTokenKind.Em:
                        cssu = eCSSUnit.EM;
                        n = 2;
                        break;

                    case CssTokenKind.Ex:
                        cssu = eCSSUnit.XHeight;
                        n = 2;
                        break;

                    case CssTokenKind.Ch:
                        cssu = eCSSUnit.Char;
                        n = 2;
                        break;

                    case CssTokenKind.In:
                        cssu = eCSSUnit.Inch;
                        n = 2;
                        break;

                    case CssTokenKind.Cm:
                        cssu = eCSSUnit.Centimeter;
                        n = 2;
                        break;

                    case CssTokenKind.Mm:
                        cssu = eCSSUnit.Millimeter;
                        n = 2;
                        break;

                    case CssTokenKind.Pc:
                        cssu = eCSSUnit.Pica;
                        n = 2;
                        break;

                    case CssTokenKind.Pt:
                        cssu = eCSSUnit.Point;
                        n = 2;
                        break;

                    case CssTokenKind.Px:
                        cssu = eCSSUnit.Pixel;
                        n = 2;
                        break;

                    case CssTokenKind.Deg:
                        cssu = eCSSUnit.Degree;
                        n = 0x80;
                        break;

                    case CssTokenKind.Grad:
                        cssu = eCSSUnit.Grad;
                        n = 0x80;
                        break;

                    case CssTokenKind.Rad:
                        cssu = eCSSUnit.Radian;
                        n = 0x80;
                        break;

                    case CssTokenKind.Hz:
                        cssu = eCSSUnit.Hertz;
                        n = 0x100;
                        break;

                    case CssTokenKind.Khz:
                        cssu = eCSSUnit.Kilohertz;
                        n = 0x100;
                        break;

                    case CssTokenKind.Ms:
                        cssu = eCSSUnit.Milliseconds;
                        n = 0x200;
                        break;

                    case CssTokenKind.S:
                        cssu = eCSSUnit.Seconds;
                        n = 0x200;
                        break;

                    default:
                        // unit not recognized
                        return false;
                }
            }
            else
            {
                // With no unit, the first family the mask allows is taken in the order length,
                // angle, frequency, time, and a unitless length is read as points: 12 under a
                // length mask becomes 12 Point. If none of these bits is set, n stays 0 and the
                // test below fails.
                if (0 != (2 & aVariantMask))
                {
                    cssu = eCSSUnit.Point;
                    n = 2;
                }
                else if (0 != (0x80 & aVariantMask))
                {
                    cssu = eCSSUnit.Degree;
                    n = 0x80;
                }
                else if (0 != (0x100 & aVariantMask))
                {
                    cssu = eCSSUnit.Hertz;
                    n = 0x100;
                }
                else if (0 != (0x200 & aVariantMask))
                {
                    cssu = eCSSUnit.Seconds;
                    n = 0x200;
                }
            }

            // n is the family bit chosen above; this rejects units from a family the property does
            // not accept.
            if (0 != (n & aVariantMask))
            {
                aValue.SetFloatValue(aNumber, cssu);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same replay and whitespace loop as GetToken but reads through tokenizer.cpi; ParseURL
        /// uses it for the single token inside url( ). A token pushed back by an earlier GetToken
        /// is replayed as is, without passing through cpi.
        /// </summary>
        private bool GetURLToken(ref int nErrorCode, bool bSkipWS)
        {
            do
            {
                if (havePushBack || tokenizer.cpi(ref nErrorCode, ref token))
                {
                    havePushBack = false;
                }
                else
                {
                    return false;
                }
            } while (bSkipWS && (CssParseState.Whitespace == token.cqp));

            return true;
        }

        /// <summary>
        /// Called after a url function token has been read. Requires '(' with no whitespace before
        /// it, then one String or URL token, then ')' with whitespace allowed, and stores the token
        /// text with unit URL. Any mismatch returns false.
        /// </summary>
        private bool ParseURL(ref int nErrorCode, ref CSSValue aValue)
        {

            if (ExpectSymbol(ref nErrorCode, '(', false))
            {
                if (!GetURLToken(ref nErrorCode, true))
                {
                    return false;
                }
                if ((CssParseState.String == token.cqp) || (CssParseState.URL == token.cqp))
                {
                    string str = token.cqr;
                    if (ExpectSymbol(ref nErrorCode, ')', true))
                    {
                        aValue.SetStringValue(str, eCSSUnit.URL);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads one rgb() channel followed by aStop. A Number is used as is and a Percent token's
        /// cqs is multiplied by 255, so cqs 0.1 gives 25.5. The result is clamped to 0..255 and
        /// truncated by the int cast: 300 gives 255, -5 gives 0, 25.5 gives 25. A token of another
        /// kind is pushed back; a missing stop symbol returns false and leaves aComponent
        /// unchanged.
        /// </summary>
        private bool ParseColorComponent(ref int nErrorCode, ref int aComponent, char aStop)
        {
            if (!GetToken(ref nErrorCode, true))
            {
                return false;
            }
            float num;
            switch (token.cqp)
            {
                case CssParseState.Number:
                    num = token.cqs;
                    break;

                case CssParseState.Percent:
                    num = token.cqs * 255f;
                    break;

                default:
                    UngetToken();
                    return false;
            }

            if (ExpectSymbol(ref nErrorCode, aStop, true))
            {
                if (num < 0f)
                {
                    num = 0f;
                }
                if (num > 255f)
                {
                    num = 255f;
                }
                aComponent = (int)num;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries the next token as a colour in three forms: an ID token as a # hex colour, an
        /// identifier as a named or system colour, or an rgb(...) function. Each success stores
        /// both the Color and a text form, with a unit telling which form matched. Other tokens are
        /// pushed back and false is returned, so ParseVariant callers see no input used up.
        /// </summary>
        private bool ParseColor(ref int nErrorCode, ref CSSValue aValue)
        {
            if (!GetToken(ref nErrorCode, true))
            {
                return false;
            }
            // Starting value only; each success path assigns it before storing.
            Color empty = Color.Transparent;

            switch (token.cqp)
            {
                case CssParseState.ID:			  // try #RGB color
                    // The flag is set when ColorTranslator.FromHtml throws, so false afterwards
                    // means the text parsed; '#' is put in front both for parsing and for the
                    // stored text.
                    bool bValid = false;
                    try
                    {
                        empty = ColorTranslator.FromHtml("#" + token.cqr);
                    }
                    catch (Exception)
                    {
                        bValid = true;
                    }

                    if (!bValid)
                    {
                        aValue.SetColorValue(eCSSUnit.Color_Hex, empty, "#" + token.cqr);
                        return true;
                    }

                    break;
                // A name goes through FromHtml first; on failure it is looked up as a keyword and,
                // through table cmi, as a KnownColor.
                case CssParseState.Identifier:		// try color name
                    bool bValid2 = false;
                    try
                    {
                        empty = ColorTranslator.FromHtml(token.cqr);
                    }
                    catch (Exception)
                    {
                        bValid2 = true;
                    }

                    if (!bValid2)
                    {
                        aValue.SetColorValue(eCSSUnit.Color_Name, empty, token.cqr);
                        return true;
                    }

                    // maybe it's one of the CSS-2 style system colors

                    CssTokenKind eKey = CssDefaults.bfl(token.cqr);
                    // bfl gives a negative kind for words it does not know, so only known keywords
                    // reach the table lookup.
                    if (-1 < (int)eKey)
                    {
                        // Only a positive index means the name was found. The colour is then read
                        // from that value slot.
                        long l = FindKeywordIndex(eKey, CssPropertyHelper.cmi);
                        if (0L < l)
                        {
                            // The table's value slot is cast to KnownColor, and the identifier
                            // text as written is kept as the stored text.
                            aValue.SetColorValue(eCSSUnit.Color_System, Color.FromKnownColor((KnownColor)CssPropertyHelper.cmi[l]), token.cqr);
                            return true;
                        }
                    }
                    break;

                case CssParseState.Function:		// try rgb(r,g,b) color
                    // The function name test ignores case; '(' must follow with no whitespace, and
                    // the channels must be separated by ',' and closed by ')'. Example:
                    // rgb(300,0,10) stores Color 255,0,10 with text rgb(255,0,10), built from the
                    // clamped numbers rather than the source text.
                    if (string.Compare(token.cqr, "rgb", true, CultureInfo.InvariantCulture) == 0)
                    {
                        int aComponent = 0;
                        int num3 = 0;
                        int num4 = 0;
                        if (((ExpectSymbol(ref nErrorCode, '(', false) && ParseColorComponent(ref nErrorCode, ref aComponent, ',')) && ParseColorComponent(ref nErrorCode, ref num3, ',')) && ParseColorComponent(ref nErrorCode, ref num4, ')'))
                        {
                            empty = Color.FromArgb(aComponent, num3, num4);
                            aValue.SetColorValue(eCSSUnit.Color_RGBFunc, empty, "rgb(" + aComponent.ToString() + "," + num3.ToString() + "," + num4.ToString() + ")");
                            return true;
                        }
                        // Once the name has matched, a failure inside the parentheses returns here
                        // rather than going through the pushback at the end.
                        return false;
                    }
                    break;
            }
            // Reached for ID or identifier tokens that are not colours and for other functions or
            // token kinds.
            UngetToken();
            return false;
        }

        private bool ParseAttr(ref int nErrorCode, ref CSSValue aValue)
        {
            return false;
        }

        /// <summary>
        /// Searches a table of keyword, value pairs ended by a negative entry in a keyword slot. i
        /// is advanced twice per pair, once inside the comparison and once by the for step, so a
        /// match returns the index of the value slot. Example with backgroundPositionKeywords and
        /// Top: table[0] is Center, i becomes 1 then 2; table[2] is Top, i becomes 3 and 3 is
        /// returned, where the value 2 sits. A hit is always an odd index of at least 1; -1 means
        /// not found.
        /// </summary>
        internal static int FindKeywordIndex(CssTokenKind aKeyword, int[] aKeywordTable)
        {
            for (int i = 0; 0 <= aKeywordTable[i]; i++)
            {
                if ((int)aKeyword == aKeywordTable[i++])
                {
                    return i;
                }
            }
            return -1;										// not found
        }

        /// <summary>
        /// Reads one token and accepts it under the first reading the mask enables, in this order:
        /// generic and table keywords, dimensions, percent, number, integer, quirks pixels, url(),
        /// colour, string, identifier, counter and attr functions. Earlier readings win, so with
        /// both Number and Integer bits set an integer token is stored as a Number. On success
        /// aValue holds the result; when nothing matches, the token is pushed back at the end.
        /// </summary>
        private bool ParseVariant(ref int nErrorCode, ref CSSValue aValue, int aVariantMask, int[] aKeywordTable)
        {
            if (!GetToken(ref nErrorCode, true))
            {
                return false;
            }
            // 983041 is Keyword|Auto|Inherit|None|Normal. An identifier that matches none of the
            // enabled keywords falls through, so a colour name can still be taken by the colour or
            // identifier readings below.
            if (0 != (aVariantMask & 983041) && (CssParseState.Identifier == token.cqp))
            {
                CssTokenKind eKey = CssDefaults.bfl(token.cqr);
                if (-1 < (int)eKey)
                {
                    // Generic keywords are checked before the table, so inherit under a mask with
                    // the Inherit bit never reaches aKeywordTable.
                    if ((0 != (aVariantMask & 65536))
                        && (CssTokenKind.Auto == eKey))
                    {
                        aValue.SetAutoValue();
                        return true;
                    }
                    if ((0 != (aVariantMask & 131072))
                        && (CssTokenKind.Inherit == eKey))
                    {
                        aValue.SetInheritValue();
                        return true;
                    }
                    if ((0 != (aVariantMask & 262144))
                        && (CssTokenKind.None == eKey))
                    {
                        aValue.SetNoneValue();
                        return true;
                    }
                    if ((0 != (aVariantMask & 524288))
                        && (CssTokenKind.Normal == eKey))
                    {
                        aValue.SetNormalValue();
                        return true;
                    }
                    if (0 != (aVariantMask & 1))
                    {
                        // FindKeywordIndex returns the value slot, so the stored Enumerated int is
                        // the table's value for the keyword, not its CssTokenKind.
                        int i = FindKeywordIndex(eKey, aKeywordTable);
                        if (0 < i)
                        {
                            aValue.SetIntValue(aKeywordTable[i], eCSSUnit.Enumerated);
                            return true;
                        }
                    }
                }
            }
            // 898 is Length|Angle|Frequency|Time; TranslateDimension picks the unit and checks its
            // family, and its result is returned directly.
            if ((0 != (aVariantMask & 898)) && (token.cqv()))
            {
                return TranslateDimension(ref aValue, aVariantMask, token.cqs, token.cqr);
            }
            if ((0 != (aVariantMask & 4)) && (CssParseState.Percent == token.cqp))
            {
                aValue.SetPercentValue(token.cqs);
                return true;
            }
            if ((0 != (aVariantMask & 0x20)) && (CssParseState.Number == token.cqp))
            {
                aValue.SetFloatValue(token.cqs, eCSSUnit.Number);
                return true;
            }
            // Only reached when the Number bit is off, since the test above takes the same token;
            // cqt must be true and cqu is the stored integer.
            if (((0 != (aVariantMask & 0x40)) && (CssParseState.Number == token.cqp)) && (token.cqt == true))
            {
                aValue.SetIntValue(token.cqu, eCSSUnit.Integer);
                return true;
            }
            // Quirks form: a bare number under a length mask is stored as pixels.
            if ((quirksMode && (0 != (aVariantMask & 2))) && (CssParseState.Number == token.cqp))
            {
                aValue.SetFloatValue(token.cqs, eCSSUnit.Pixel);
                return true;
            }
            if (0 != (aVariantMask & 0x10))		// normal image
            {
                // The name is compared to url case-sensitively, while the rgb test below ignores
                // case; ParseURL's result is returned whichever way it goes.
                if ((CssParseState.Function == token.cqp) && (token.cqr == "url"))
                {
                    if (ParseURL(ref nErrorCode, ref aValue))
                    {
                        return true;
                    }
                    return false;
                }
            }
            if (0 != (aVariantMask & 8)) 
            {
                // The token is pushed back so ParseColor can read it itself; in quirks mode any
                // token kind is offered to ParseColor.
                if (quirksMode || CssParseState.ID == token.cqp || CssParseState.Identifier == token.cqp || (CssParseState.Function == token.cqp && string.Compare(token.cqr, "rgb", true, CultureInfo.InvariantCulture) == 0)) 
                {
                    UngetToken();
                    if (ParseColor(ref nErrorCode, ref aValue)) 
                    {
                        return true;
                    }
                    return false;
                }
            }
            if (0 != (aVariantMask & 0x400))
            {
                // A string is stored with cqq on both sides of cqr, and a number under the String
                // bit is stored as invariant-culture text, so 1.5 becomes "1.5" in any locale.
                if (CssParseState.String == token.cqp)
                {
                    StringBuilder builder = new StringBuilder(20);
                    builder.Append(token.cqq);
                    builder.Append(token.cqr);
                    builder.Append(token.cqq);
                    aValue.SetStringValue(builder.ToString(), eCSSUnit.String);
                    return true;
                }
                if (CssParseState.Number == token.cqp)
                {
                    aValue.SetStringValue(token.cqs.ToString(CultureInfo.InvariantCulture), eCSSUnit.String);
                    return true;
                }
            }
            // Identifier fallback, used by masks such as Page's 73728 (Auto|Identifier) to keep
            // any name as a string.
            if ((0 != (aVariantMask & 0x2000)) && (CssParseState.Identifier == token.cqp))
            {
                aValue.SetStringValue(token.cqr, eCSSUnit.String);
                return true;
            }
            if ((0 != (aVariantMask & 0x800)) && (CssParseState.Function == token.cqp))
            {
                if ((token.cqr == "counter") || (token.cqr == "counters"))
                {
                    return false;
                }
            }
            if (((0 != (aVariantMask & 0x1000)) && (CssParseState.Function == token.cqp)) && ((token.cqr == "attr") && ParseAttr(ref nErrorCode, ref aValue)))
            {
                return true;
            }
            // Nothing matched: the token goes back for the caller to try elsewhere.
            UngetToken();
            return false;
        }

        /// <summary>
        /// Builds a comma-joined family list. Each entry is a run of identifiers joined by single
        /// spaces, a string kept with cqq on both sides, or an at-keyword written with '@'. Commas
        /// are consumed and re-emitted as a bare ','. Example: Times   New Roman , serif gives
        /// "Times New Roman,serif". inherit is special only as the first entry; any other token
        /// ends the list and is pushed back, and an empty list returns false.
        /// </summary>
        private bool ParseFamily(ref int nErrorCode, ref CSSValue aValue)
        {
            StringBuilder builder = new StringBuilder(20);
            bool flag = true;
            while (true)
            {
                // grab a font name, while retaining any spaces between words.

                tokenizer.cpe = true;
                if (!GetToken(ref nErrorCode, true))
                {
                    tokenizer.cpe = false;
                    break;
                }
                tokenizer.cpe = false;
                if (CssParseState.Identifier == token.cqp)
                {
                    if (flag)
                    {
                        if (token.cqr == "inherit")
                        {
                            aValue.SetInheritValue();
                            return true;
                        }
                    }
                    else
                    {
                        // construct comma-delimited string.
                        builder.Append(',');
                    }
                    builder.Append(token.cqr);
                    // Reads without skipping whitespace so word breaks are seen: after whitespace
                    // the next token is peeked; if it is an identifier, it is pushed back, one
                    // space is appended and the loop re-reads it. Whitespace followed by anything
                    // else ends the name and is dropped.
                    while (true)
                    {
                        if ((!GetToken(ref nErrorCode, false)))
                        {
                            break;
                        }
                        if (CssParseState.Identifier == token.cqp)
                        {   // build list of font names
                            builder.Append(token.cqr);
                            continue;
                        }
                        if (CssParseState.Whitespace != token.cqp)
                        {
                            UngetToken();
                            break;
                        }
                        if (!GetToken(ref nErrorCode, true))
                        {
                            break;
                        }
                        if (CssParseState.Identifier != token.cqp)
                        {
                            UngetToken();
                            break;
                        }
                        UngetToken();
                        builder.Append(' ');
                    }

                    flag = false;
                }
                else if (CssParseState.String == token.cqp)
                {
                    if (!flag)
                    {
                        builder.Append(',');
                    }
                    builder.Append(token.cqq);
                    builder.Append(token.cqr);
                    builder.Append(token.cqq);
                    flag = false;
                }
                else
                {
                    // A ',' only moves on to the next entry; since flag is already false that
                    // entry adds its own ',' prefix, so repeated commas add nothing extra.
                    if (CssParseState.Symbol == token.cqp)
                    {
                        char ch = token.cqq;
                        if (',' == ch)
                        {
                            continue;
                        }
                        UngetToken();
                        break;
                    }
                    if (CssParseState.AtKeyword != token.cqp)
                    {
                        UngetToken();
                        break;
                    }
                    if (!flag)
                    {
                        builder.Append(',');
                    }
                    builder.Append('@');
                    builder.Append(token.cqr);
                    flag = false;
                }
            }

            if (0 == builder.Length)
            {
                return false;
            }
            aValue.SetStringValue(builder.ToString(), eCSSUnit.String);
            return true;
        }

        /// <summary>
        /// Accepts one identifier that is a keyword present in aKeywordTable and stores the table's
        /// value as Enumerated. GetIdentifier has already pushed back a non-identifier; an
        /// identifier missing from the table is pushed back here.
        /// </summary>
        private bool ParseEnum(ref int nErrorCode, ref CSSValue aValue, int[] aKeywordTable)
        {
            string str = this.GetIdentifier(ref nErrorCode);
            if (0 == str.Length)
            {
                return false;
            }
            CssTokenKind eKey = CssDefaults.bfl(str);
            if (-1 < (int)eKey)
            {
                int i = FindKeywordIndex(eKey, aKeywordTable);
                if (0 < i)
                {
                    aValue.SetIntValue(aKeywordTable[i], eCSSUnit.Enumerated);
                    return true;
                }
            }
            UngetToken();
            return false;
        }

		/// <summary>
		/// 655425 is Normal|Inherit|Integer|Keyword. An integer passes only from 100 to 900 in
		/// steps of 100: 700 passes, 450 and 1000 fail, though the token is already consumed and
		/// aValue already set when false is returned.
		/// </summary>
		private bool ParseFontWeight(ref int nErrorCode, ref CSSValue aValue)
		{
			if (ParseVariant(ref nErrorCode, ref aValue, 655425, CssPropertyHelper.cmx)) 
			{
				if (eCSSUnit.Integer == aValue.Unit) 
				{
					int n = aValue.GetIntValue();

					return ((100 <= n) && (n <= 900)) && (0 == (n % 100));
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// 393217 is None|Inherit|Keyword. After a first table keyword, up to three more are read
		/// with ParseEnum and their values ORed in, stopping at the first non-keyword; two keywords
		/// with values 1 and 4 would store 5. none and inherit end the value at once.
		/// </summary>
		private bool ParseTextDecoration(ref int nErrorCode, ref CSSValue aValue)
		{
			if (ParseVariant(ref nErrorCode, ref aValue, 393217, CssPropertyHelper.cns))
			{
				if (eCSSUnit.Enumerated == aValue.Unit)
				{
					int n = aValue.GetIntValue();
					CSSValue value2 = new CSSValue();
					for (int i = 0; i < 3; i++)
					{
						if (!ParseEnum(ref nErrorCode, ref value2, CssPropertyHelper.cns))
						{
							break;
						}
						n |= value2.GetIntValue();
					}
					aValue.SetIntValue(n, eCSSUnit.Enumerated);
				}
				return true;
			}
			return false;
		}

        /// <summary>
        /// Runs ParseVariant, then refuses negatives: Number and length units are checked with
        /// GetFloatValue, percents with GetPercentValue, and any other unit such as a keyword, auto
        /// or inherit passes. Example: -2px and -10% fail, 0px passes.
        /// </summary>
        private bool ParseNonNegativeVariant(ref int nErrorCode, ref CSSValue aValue, int aVariantMask, int[] aKeywordTable)
        {
            if (!ParseVariant(ref nErrorCode, ref aValue, aVariantMask, aKeywordTable))
            {
                return false;
            }
            if ((eCSSUnit.Number != aValue.Unit) && !aValue.IsLengthUnit())
            {
                if ((eCSSUnit.Percent == aValue.Unit) && (aValue.GetPercentValue() < 0f))
                {
                    return false;
                }
                return true;
            }
            else if (aValue.GetFloatValue() < 0f)
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Public entry for declaration text without surrounding braces. A null or empty string
        /// returns true and leaves pDeclaration unchanged. HtmlComment tokens between declarations
        /// are skipped; any other token is pushed back and the declarations are parsed until input
        /// ends.
        /// </summary>
        public bool ParseDeclarationBlock(string sCSSDeclarationBlock, CSSDeclaration pDeclaration)
		{
			int nErrorCode = 0;

			if (sCSSDeclarationBlock == null)
				return true;

			if (sCSSDeclarationBlock.Length == 0)
			{
				return true;
			}
			tokenizer.cpg(sCSSDeclarationBlock);
			while (GetToken(ref nErrorCode, true))
			{
				if (CssParseState.HtmlComment == token.cqp)
				{
					continue;
				}
				UngetToken();
				// With brace checking off, ParseDeclarations returns true or throws, so this loop
				// ends when GetToken reaches end of input.
				if (!ParseDeclarations(ref nErrorCode, false, pDeclaration))
				{
					return false;
				}
			}

			return true;
		}

        /// <summary>
        /// Parses declarations until the input or the block ends. With bCheckForBraces it first
        /// requires '{' and stops after the matching '}'. A failing declaration is skipped through
        /// its ';' so later ones still parse; values it had already appended remain in
        /// pDeclaration.
        /// </summary>
        private bool ParseDeclarations(ref int nErrorCode, bool bCheckForBraces, CSSDeclaration pDeclaration)
        {
            if (bCheckForBraces && !ExpectSymbol(ref nErrorCode, '{', true))
            {
                return false;
            }
            // Checked after the brace test, so a missing '{' returns false before a null
            // declaration is noticed.
            if (pDeclaration == null)
            {
                throw new System.ArgumentNullException(Localization.ResourceStrings.ixf("", "pDeclaration argument was null"));
            }
            int num = 0;
            while (true)
            {
                // nChangeHint starts at 0 for each declaration and is passed by ref into the
                // parsers.
                int nChangeHint = 0;
                if (this.ParseDeclaration(ref nErrorCode, pDeclaration, bCheckForBraces, ref nChangeHint))
                {
                    num++;
                    continue;
                }
                // Stops when skipping reaches end of input or, in brace mode, when the next token
                // is the closing '}'.
                if (!this.SkipDeclaration(ref nErrorCode, bCheckForBraces) || (bCheckForBraces && this.ExpectSymbol(ref nErrorCode, '}', true)))
                {
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads one name: value declaration. Leading ';' tokens are skipped, so empty declarations
        /// vanish. Known properties go through ParseProperty, which appends values itself; an
        /// optional !important then marks pid. The declaration must end with ';', with '}' (left
        /// for the caller) in brace mode, or with end of input outside brace mode.
        /// </summary>
        private bool ParseDeclaration(ref int nErrorCode, CSSDeclaration pDeclaration, bool bCheckForBraces, ref int nChangeHint)
        {
            string sPropName = string.Empty;
            while (true)
            {
                if (!this.GetToken(ref nErrorCode, true))
                {
                    return false;
                }
                // A name must be followed by ':', otherwise the declaration fails and
                // SkipDeclaration takes over.
                if (CssParseState.Identifier == this.token.cqp)
                {
                    sPropName = this.token.cqr;
                    if (!this.ExpectSymbol(ref nErrorCode, ':', true))
                    {
                        return false;
                    }
                    break;
                }
                if (!this.token.cqw(';'))
                {
                    this.UngetToken();
                    return false;
                }
            }

            var pid = CssPropertyHelper.cof(sPropName);

            // Unknown names never fail: their raw text is stored and true returned without the
            // !important and terminator checks, since CollectUntil has already consumed the stop
            // symbol.
            if (eCSSProperty.Unknown == pid)
            {
                this.ParseUnknownProperty(ref nErrorCode, pDeclaration, sPropName);
                return true;
            }
            if (!this.ParseProperty(ref nErrorCode, pDeclaration, pid, ref nChangeHint))
            {
                return false;
            }
            bool aIsImportant = false;
            // End of input straight after the value is accepted only outside brace mode.
            if (!this.GetToken(ref nErrorCode, true))
            {
                if (bCheckForBraces)
                {
                    return false;
                }
                return true;
            }
            if (CssParseState.Symbol == this.token.cqp)
            {
                if ('!' == this.token.cqq)
                {
                    if (!this.GetToken(ref nErrorCode, true))
                    {
                        return false;
                    }
                    // '!' must be followed by the identifier important, compared case-sensitively;
                    // otherwise the declaration fails after its values were already appended.
                    if ((CssParseState.Identifier != this.token.cqp) || (this.token.cqr != "important"))
                    {
                        this.UngetToken();
                        return false;
                    }
                    aIsImportant = true;
                }
                else
                {
                    this.UngetToken();
                }
            }
            else
            {
                this.UngetToken();
            }
            if (aIsImportant)
            {
                // Called with pid, the ID as written, which for a shorthand is the shorthand's ID
                // rather than its sub-properties.
                pDeclaration.SetValueImportant(pid);
            }
            if (!this.GetToken(ref nErrorCode, true))
            {
                if (bCheckForBraces)
                {
                    return false;
                }
                return true;
            }
            // Outside brace mode only ';' or end of input may follow; in brace mode a '}' is
            // pushed back so ParseDeclarations can see it.
            if (CssParseState.Symbol == this.token.cqp)
            {
                if (';' == this.token.cqq)
                {
                    return true;
                }
                if (!bCheckForBraces)
                {
                    return false;
                }
                if ('}' == this.token.cqq)
                {
                    this.UngetToken();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends shorthands to their own parsers, which parse, check the end and append every
        /// sub-property themselves. All remaining IDs go through ParseSingleValueProperty, must be
        /// followed by the property end, and are appended under their own ID.
        /// </summary>
        private bool ParseProperty(ref int nErrorCode, CSSDeclaration pDeclaration, eCSSProperty aPropID, ref int nChangeHint)
        {
            eCSSProperty property = aPropID;
            switch (property)
            {
                case eCSSProperty.border_radius:
                    return this.ParseBorderRadius(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.outline_radius:
                    return this.ParseOutlineRadius(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Background:
                    return this.ParseBackground(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Background_position:
                    return this.ParseBackgroundPosition(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Border:
                    return this.ParseBorder(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Border_bottom:
                    return this.ParseBorderSide(ref nErrorCode, pDeclaration, borderBottomIDs, ref nChangeHint);

                case eCSSProperty.Border_color:
                    return this.ParseBorderColor(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Border_left:
                    return this.ParseBorderSide(ref nErrorCode, pDeclaration, borderLeftIDs, ref nChangeHint);

                case eCSSProperty.Border_right:
                    return this.ParseBorderSide(ref nErrorCode, pDeclaration, borderRightIDs, ref nChangeHint);

                case eCSSProperty.Border_spacing:
                    return this.ParseBorderSpacing(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Border_style:
                    return this.ParseBorderStyle(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Border_top:
                    return this.ParseBorderSide(ref nErrorCode, pDeclaration, borderTopIDs, ref nChangeHint);

                case eCSSProperty.Border_width:
                    return this.ParseBorderWidth(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Clip:
                    return this.ParseRect(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Content:
                    return this.ParseContent(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Counter_increment:
                    return this.ParseCounterData(ref nErrorCode, pDeclaration, aPropID, ref nChangeHint);

                case eCSSProperty.Counter_reset:
                    return this.ParseCounterData(ref nErrorCode, pDeclaration, aPropID, ref nChangeHint);

                case eCSSProperty.Cue:
                    return this.ParseCue(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Cursor:
                    return this.ParseCursor(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Font:
                    return this.ParseFont(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.List_style:
                    return this.ParseListStyle(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Margin:
                    return this.ParseMargin(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Outline:
                    return this.ParseOutline(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Padding:
                    return this.ParsePadding(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Pause:
                    return this.ParsePause(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Play_during:
                    return this.ParsePlayDuring(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Quotes:
                    return this.ParseQuotes(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Size:
                    return this.ParseSize(ref nErrorCode, pDeclaration, ref nChangeHint);

                case eCSSProperty.Text_shadow:
                    return this.ParseTextShadow(ref nErrorCode, pDeclaration, ref nChangeHint);

                // IDs that only exist as parts of a shorthand are refused when written directly as
                // a property name.
                case eCSSProperty.Background_x_position:
                case eCSSProperty.Background_y_position:
                case eCSSProperty.Border_x_spacing:
                case eCSSProperty.Border_y_spacing:
                case eCSSProperty.Clip_bottom:
                case eCSSProperty.Clip_left:
                case eCSSProperty.Clip_right:
                case eCSSProperty.Clip_top:
                case eCSSProperty.Play_during_flags:
                case eCSSProperty.Quotes_close:
                case eCSSProperty.Quotes_open:
                case eCSSProperty.Size_height:
                case eCSSProperty.Size_width:
                case eCSSProperty.Text_shadow_color:
                case eCSSProperty.Text_shadow_radius:
                case eCSSProperty.Text_shadow_x:
                case eCSSProperty.Text_shadow_y:
                    return false;
            }

            CSSValue value2 = new CSSValue();

            // The value must be followed by the property end; otherwise nothing is appended for
            // this property.
            if (!this.ParseSingleValueProperty(ref nErrorCode, ref value2, aPropID) || !this.CheckEndProperty(ref nErrorCode, true))
            {
                return false;
            }
            this.AppendValue(pDeclaration, aPropID, value2, ref nChangeHint);
            return true;
        }

        /// <summary>
        /// Parses one value for a longhand by choosing a ParseVariant mask and keyword table, or a
        /// dedicated parser. Shorthand and part-only IDs return false. The literal masks equal the
        /// Variant constants, for example 131081 is VariantHCK (Inherit|Color|Keyword) and 196614
        /// is VariantAHLP.
        /// </summary>
        private bool ParseSingleValueProperty(ref int nErrorCode, ref CSSValue aValue, eCSSProperty aPropID)
        {
            switch (aPropID)
            {
                case eCSSProperty.Unknown:
                case eCSSProperty.Background:
                case eCSSProperty.Background_position:
                case eCSSProperty.Border:
                case eCSSProperty.Border_bottom:
                case eCSSProperty.Border_color:
                case eCSSProperty.Border_left:
                case eCSSProperty.Border_right:
                case eCSSProperty.Border_spacing:
                case eCSSProperty.Border_style:
                case eCSSProperty.Border_top:
                case eCSSProperty.Border_width:
                case eCSSProperty.Clip:
                case eCSSProperty.Content:
                case eCSSProperty.Counter_increment:
                case eCSSProperty.Counter_reset:
                case eCSSProperty.Cue:
                case eCSSProperty.Cursor:
                case eCSSProperty.Font:
                case eCSSProperty.List_style:
                case eCSSProperty.Margin:
                case eCSSProperty.Outline:
                case eCSSProperty.Padding:
                case eCSSProperty.Pause:
                case eCSSProperty.Play_during:
                case eCSSProperty.Quotes:
                case eCSSProperty.Size:
                case eCSSProperty.Text_shadow:
                case eCSSProperty.Count:
                    return false;

                case eCSSProperty.Border_x_spacing:
                case eCSSProperty.Border_y_spacing:
                case eCSSProperty.Clip_bottom:
                case eCSSProperty.Clip_left:
                case eCSSProperty.Clip_right:
                case eCSSProperty.Clip_top:
                case eCSSProperty.Play_during_flags:
                case eCSSProperty.Quotes_close:
                case eCSSProperty.Quotes_open:
                case eCSSProperty.Size_height:
                case eCSSProperty.Size_width:
                case eCSSProperty.Text_shadow_color:
                case eCSSProperty.Text_shadow_radius:
                case eCSSProperty.Text_shadow_x:
                case eCSSProperty.Text_shadow_y:
                    return false;

                case eCSSProperty.Azimuth:
                    return this.ParseAzimuth(ref nErrorCode, ref aValue);

                case eCSSProperty.Background_color:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131081, CssPropertyHelper.clz);

                case eCSSProperty.Background_image:
                    // 393232 is VariantHUO (None|Inherit|Url); the empty table is never searched
                    // because the Keyword bit is off.
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393232, new int[0]);

                case eCSSProperty.Background_repeat:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cma);

                case eCSSProperty.Background_attachment:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cly);

                case eCSSProperty.Background_x_position:
                case eCSSProperty.Background_y_position:
                    // 131079 is VariantHKLP; keywords come from backgroundPositionKeywords, so top
                    // is stored as Enumerated 2.
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131079, backgroundPositionKeywords);

                case eCSSProperty.Behavior:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393232, new int[0]);

                case eCSSProperty.Border_collapse:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cmb);

                case eCSSProperty.Ddo_char_set:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 394240, new int[0]);

                case eCSSProperty.Border_bottom_color:
                case eCSSProperty.Border_left_color:
                case eCSSProperty.Border_right_color:
                case eCSSProperty.Border_top_color:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131081, CssPropertyHelper.cmc);

                case eCSSProperty.Border_bottom_style:
                case eCSSProperty.Border_left_style:
                case eCSSProperty.Border_right_style:
                case eCSSProperty.Border_top_style:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393217, CssPropertyHelper.cmd);

                case eCSSProperty.Border_bottom_width:
                case eCSSProperty.Border_left_width:
                case eCSSProperty.Border_right_width:
                case eCSSProperty.Border_top_width:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131075, CssPropertyHelper.cme);

                case eCSSProperty.border_radius_topLeft:
                case eCSSProperty.border_radius_topRight:
                case eCSSProperty.border_radius_bottomLeft:
                case eCSSProperty.border_radius_bottomRight:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131078, new int[0]);

                case eCSSProperty.outline_radius_topLeft:
                case eCSSProperty.outline_radius_topRight:
                case eCSSProperty.outline_radius_bottomLeft:
                case eCSSProperty.outline_radius_bottomRight:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131078, new int[0]);

                case eCSSProperty.Bottom:
                case eCSSProperty.Left:
                case eCSSProperty.Right:
                case eCSSProperty.Top:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 196614, new int[0]);

                case eCSSProperty.Box_sizing:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cmf);

                case eCSSProperty.Height:
                case eCSSProperty.Width:
                    // Same mask as the offsets above, but negative values are refused.
                    return this.ParseNonNegativeVariant(ref nErrorCode, ref aValue, 196614, new int[0]);

                case eCSSProperty.Caption_side:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cmg);

                case eCSSProperty.Clear:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393217, CssPropertyHelper.cmh);

                case eCSSProperty.Color:
                    // 0x20008 is Inherit|Color.
                    return this.ParseVariant(ref nErrorCode, ref aValue, 0x20008, new int[0]);

                case eCSSProperty.Cue_after:
                case eCSSProperty.Cue_before:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393232, new int[0]);

                case eCSSProperty.Direction:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cml);

                case eCSSProperty.Display:
                    // After a successful keyword parse, the Enumerated values 5, 6, 7 and 9 are
                    // refused and nErrorCode is set to 60001, the value of InternalParseError;
                    // every other display value passes.
                    if (this.ParseVariant(ref nErrorCode, ref aValue, 393217, CssPropertyHelper.cmm))
                    {
                        if (eCSSUnit.Enumerated == aValue.Unit)
                        {
                            switch (aValue.GetIntValue())
                            {
                                case 5:
                                case 6:
                                case 7:
                                case 9:
                                    nErrorCode = 60001;
                                    return false;
                            }
                        }
                        return true;
                    }
                    return false;

                case eCSSProperty.Elevation:
                    // 131201 is Inherit|Angle|Keyword.
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131201, CssPropertyHelper.cmn);

                case eCSSProperty.Empty_cells:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cmo);

                case eCSSProperty.Float:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393217, CssPropertyHelper.cmp);

                case eCSSProperty.Float_edge:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cmq);

                case eCSSProperty.Font_family:
                    return this.ParseFamily(ref nErrorCode, ref aValue);

                case eCSSProperty.Font_size:
                    {
                        // 131175 is Inherit|Integer|Number|Percent|Length|Keyword, with negatives
                        // refused.
                        bool flag = this.ParseNonNegativeVariant(ref nErrorCode, ref aValue, 131175, CssPropertyHelper.cms);
                        // In quirks mode a value whose last token was a plain number is refused.
                        if (flag && this.quirksMode && (CssParseState.Number == this.token.cqp))
                        {
                            return flag = false;
                        }
                        // A Number result is re-tagged as points with the same figure, so 12
                        // becomes 12 Point.
                        if (eCSSUnit.Number == aValue.Unit)
                        {
                            aValue.SetFloatValue(aValue.GetFloatValue(), eCSSUnit.Point);
                        }
                        return flag;
                    }

                case eCSSProperty.Font_size_adjust:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393248, new int[0]);

                case eCSSProperty.Font_stretch:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 0xa0001, CssPropertyHelper.cmu);

                case eCSSProperty.Font_style:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 0xa0001, CssPropertyHelper.cmv);

                case eCSSProperty.Font_variant:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 0xa0001, CssPropertyHelper.cmw);

                case eCSSProperty.Font_weight:
                    return this.ParseFontWeight(ref nErrorCode, ref aValue);

                case eCSSProperty.Letter_spacing:
                case eCSSProperty.Word_spacing:
                    // 0xa0002 is Normal|Inherit|Length; negative spacing is allowed.
                    return this.ParseVariant(ref nErrorCode, ref aValue, 0xa0002, new int[0]);

                case eCSSProperty.Key_equivalent:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393217, CssPropertyHelper.cmy);

                case eCSSProperty.Line_height:
                    // 0xa0026 is Normal|Inherit|Number|Percent|Length, checked non-negative; a
                    // bare number stays a Number here, unlike font-size.
                    return this.ParseNonNegativeVariant(ref nErrorCode, ref aValue, 0xa0026, new int[0]);

                case eCSSProperty.List_style_image:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393232, new int[0]);

                case eCSSProperty.List_style_position:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cmz);

                case eCSSProperty.List_style_type:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393217, CssPropertyHelper.cna);

                case eCSSProperty.Margin_bottom:
                case eCSSProperty.Margin_left:
                case eCSSProperty.Margin_right:
                case eCSSProperty.Margin_top:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 196614, new int[0]);

                case eCSSProperty.Marker_offset:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 196610, new int[0]);

                case eCSSProperty.Marks:
                    return this.ParseMarks(ref nErrorCode, ref aValue);

                case eCSSProperty.Max_height:
                case eCSSProperty.Max_width:
                    // 393222 is VariantHLPO, which adds none to lengths and percents.
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393222, new int[0]);

                case eCSSProperty.Min_height:
                case eCSSProperty.Min_width:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131078, new int[0]);

                case eCSSProperty.Opacity:
                    // 0x20024 is Inherit|Number|Percent, with no range check.
                    return this.ParseVariant(ref nErrorCode, ref aValue, 0x20024, new int[0]);

                case eCSSProperty.Orphans:
                case eCSSProperty.Widows:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131136, new int[0]);

                case eCSSProperty.Outline_color:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131081, CssPropertyHelper.cnb);

                case eCSSProperty.Outline_style:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393217, CssPropertyHelper.cmd);

                case eCSSProperty.Outline_width:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131075, CssPropertyHelper.cme);

                case eCSSProperty.Overflow:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 196609, CssPropertyHelper.cnc);

                case eCSSProperty.Padding_bottom:
                case eCSSProperty.Padding_left:
                case eCSSProperty.Padding_right:
                case eCSSProperty.Padding_top:
                    return this.ParseNonNegativeVariant(ref nErrorCode, ref aValue, 131078, new int[0]);

                case eCSSProperty.Page:
                    // 73728 is Auto|Identifier, so any name is stored as a string.
                    return this.ParseVariant(ref nErrorCode, ref aValue, 73728, new int[0]);

                case eCSSProperty.Page_break_after:
                case eCSSProperty.Page_break_before:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 196609, CssPropertyHelper.cnd);

                case eCSSProperty.Page_break_inside:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 196609, CssPropertyHelper.cne);

                case eCSSProperty.Pause_after:
                case eCSSProperty.Pause_before:
                    // 131588 is VariantHTP (Inherit|Time|Percent).
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131588, new int[0]);

                case eCSSProperty.Pitch:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131329, CssPropertyHelper.cnh);

                case eCSSProperty.Pitch_range:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131104, new int[0]);

                case eCSSProperty.Position:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cnj);

                case eCSSProperty.Resizer:
                    // 458753 is Auto|Inherit|None|Keyword.
                    return this.ParseVariant(ref nErrorCode, ref aValue, 458753, CssPropertyHelper.cnk);

                case eCSSProperty.Richness:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131104, new int[0]);

                case eCSSProperty.Speak:
                    // 917505 is Normal|None|Inherit|Keyword.
                    return this.ParseVariant(ref nErrorCode, ref aValue, 917505, CssPropertyHelper.cnl);

                case eCSSProperty.Speak_header:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cnm);

                case eCSSProperty.Speak_numeral:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cnn);

                case eCSSProperty.Speak_punctuation:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cno);

                case eCSSProperty.Speech_rate:
                    // 131105 is Inherit|Number|Keyword; Volume below adds Percent (131109).
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131105, CssPropertyHelper.cnp);

                case eCSSProperty.Stress:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131104, new int[0]);

                case eCSSProperty.Table_layout:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 196609, CssPropertyHelper.cnq);

                case eCSSProperty.Text_align:
                    // 132097 is Inherit|String|Keyword, so a string is accepted besides the table
                    // keywords.
                    return this.ParseVariant(ref nErrorCode, ref aValue, 132097, CssPropertyHelper.cnr);

                case eCSSProperty.Text_decoration:
                    return this.ParseTextDecoration(ref nErrorCode, ref aValue);

                case eCSSProperty.Text_indent:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131078, new int[0]);

                case eCSSProperty.Text_transform:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393217, CssPropertyHelper.cnt);

                case eCSSProperty.Unicode_bidi:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 0xa0001, CssPropertyHelper.cnu);

                case eCSSProperty.User_focus:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 917505, CssPropertyHelper.cnv);

                case eCSSProperty.User_input:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 458753, CssPropertyHelper.cnw);

                case eCSSProperty.User_modify:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.cnx);

                case eCSSProperty.User_select:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 393217, CssPropertyHelper.cny);

                case eCSSProperty.Vertical_align:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131079, CssPropertyHelper.cnz);

                case eCSSProperty.Visibility:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131073, CssPropertyHelper.coa);

                case eCSSProperty.Voice_family:
                    return this.ParseFamily(ref nErrorCode, ref aValue);

                case eCSSProperty.Volume:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 131109, CssPropertyHelper.cob);

                case eCSSProperty.White_space:
                    return this.ParseVariant(ref nErrorCode, ref aValue, 0xa0001, CssPropertyHelper.coc);

                case eCSSProperty.Z_index:
                    // 196672 is VariantAHI: auto, inherit or an integer.
                    return this.ParseVariant(ref nErrorCode, ref aValue, 196672, new int[0]);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Parses one to four values for top, right, bottom, left in aPropIDs order, each under its
        /// own property's rules, then spreads them the box way: one value fills all four, two give
        /// top/bottom and right/left, three give top, right/left and bottom. Example: margin: 1px
        /// 2px 3px sets top 1px, right 2px, bottom 3px, left 2px. All four sub-properties are
        /// appended.
        /// </summary>
        private bool ParseBoxProperties(ref int nErrorCode, CSSDeclaration pDeclaration, eCSSProperty[] aPropIDs, ref int nChangeHint)
        {
            int count;
            CSSValue[] values = new CSSValue[4];
            for (count = 0; count < 4; count++)
            {
                if (!this.ParseSingleValueProperty(ref nErrorCode, ref values[count], aPropIDs[count]))
                {
                    break;
                }
            }
            // A fifth value or any other trailing token makes CheckEndProperty fail.
            if ((count == 0) || !this.CheckEndProperty(ref nErrorCode, true))
            {
                return false;
            }
            // inherit is allowed only as the single value; with two or more values any inherit
            // refuses the whole property.
            if (1 < count)
            {
                int index;
                for (index = 0; index < 4; index++)
                {
                    if (eCSSUnit.Inherit == values[index].Unit)
                    {
                        return false;
                    }
                }
            }
            int num2 = count;
            switch (num2)
            {
                case 1:
                    values[1] = values[0];
                    values[2] = values[0];
                    // values[1] already holds values[0] here, so all four end up equal.
                    values[3] = values[1];
                    break;

                case 2:
                    values[2] = values[0];
                    values[3] = values[1];
                    break;

                case 3:
                    // Three values: left copies right.
                    values[3] = values[1];
                    break;
            }
            for (int i = 0; i < 4; i++)
            {
                this.AppendValue(pDeclaration, aPropIDs[i], values[i], ref nChangeHint);
            }
            return true;
        }

        private bool ParseCue(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return false;
        }

        private bool ParseCursor(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return false;
        }

        private bool ParseListStyle(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return false;
        }


        private bool ParsePlayDuring(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return false;
        }

        private bool ParseQuotes(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return false;
        }

        private bool ParseSize(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return false;
        }

        private bool ParseTextShadow(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return false;
        }

        private bool ParseAzimuth(ref int nErrorCode, ref CSSValue aValue)
        {
            return false;
        }

        private bool ParseContent(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return false;
        }

        private bool ParsePause(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return false;
        }

        /// <summary>
        /// Fills up to aNumIDs slots from values that may come in any order. Each round offers the
        /// next token to every still-empty slot in slot order; rounds stop after aNumIDs rounds or
        /// when a round fills nothing. Returns a mask of filled slots, e.g. 5 when slots 0 and 2
        /// were found. A lone inherit counts only in slot 0, where it is copied to every slot and
        /// the full mask returned; otherwise any inherit makes the result -1.
        /// </summary>
        private int ParseChoice(ref int nErrorCode, ref CSSValue[] aValues, eCSSProperty[] aPropIDs, int aNumIDs)
        {
            int b = 0;
            for (int num2 = 0; num2 < aNumIDs; num2++)
            {
                int num3 = b;
                for (int i = 0; i < aNumIDs; i++)
                {
                    int mask = 1 << i;
                    if ((0 == (b & mask)) && this.ParseSingleValueProperty(ref nErrorCode, ref aValues[i], aPropIDs[i]))
                    {
                        b |= mask;
                    }
                }
                if (b == num3)
                {
                    break;
                }
            }
            if (0 < b)
            {
                if (1 == b)
                {
                    if (eCSSUnit.Inherit == aValues[0].Unit)
                    {
                        for (int j = 1; j < aNumIDs; j++)
                        {
                            aValues[j].SetInheritValue();
                        }
                        b = (1 << aNumIDs) - 1;
                    }
                }
                else
                {
                    for (int k = 0; k < aNumIDs; k++)
                    {
                        if (eCSSUnit.Inherit == aValues[k].Unit)
                        {
                            b = -1;
                            break;
                        }
                    }
                }
            }
            return b;
        }

        /// <summary>
        /// Box spreading over the four side colors.
        /// </summary>
        private bool ParseBorderColor(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return this.ParseBoxProperties(ref nErrorCode, pDeclaration, borderColorIDs, ref nChangeHint);
        }

        /// <summary>
        /// 0x20002 is Inherit|Length. A second length (mask 2, length only) sets the y axis; a
        /// single length or inherit is copied to both. Example: 2px 4px gives x 2px and y 4px,
        /// while 2px alone gives 2px to both.
        /// </summary>
        private bool ParseBorderSpacing(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            CSSValue value = new CSSValue();
            if (this.ParseVariant(ref nErrorCode, ref value, 0x20002, new int[0]))
            {
                if (value.IsLengthUnit())
                {
                    CSSValue value2 = new CSSValue();
                    if (this.ParseVariant(ref nErrorCode, ref value2, 2, new int[0]))
                    {
                        if (this.CheckEndProperty(ref nErrorCode, true))
                        {
                            this.AppendValue(pDeclaration, eCSSProperty.Border_x_spacing, value, ref nChangeHint);
                            this.AppendValue(pDeclaration, eCSSProperty.Border_y_spacing, value2, ref nChangeHint);
                            return true;
                        }
                        return false;
                    }
                }
                if (this.CheckEndProperty(ref nErrorCode, true))
                {
                    this.AppendValue(pDeclaration, eCSSProperty.Border_x_spacing, value, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Border_y_spacing, value, ref nChangeHint);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Width, style and color may each appear once in any order. Slots not given get defaults:
        /// width Enumerated 1, style none, color Reset. Any one to three parts are accepted, and
        /// all three sub-properties are appended.
        /// </summary>
        private bool ParseBorderSide(ref int nErrorCode, CSSDeclaration pDeclaration, eCSSProperty[] aPropIDs, ref int nChangeHint)
        {
            CSSValue[] values = new CSSValue[3];
            int num = this.ParseChoice(ref nErrorCode, ref values, aPropIDs, 3);
            if ((num < 1) || !this.CheckEndProperty(ref nErrorCode, true))
            {
                return false;
            }
            if (0 == (num & 1))
            {
                values[0].SetIntValue(1, eCSSUnit.Enumerated);
            }
            if (0 == (num & 2))
            {
                values[1].SetNoneValue();
            }
            if (0 == (num & 4))
            {
                values[2].Reset();
            }
            for (int i = 0; i < 3; i++)
            {
                this.AppendValue(pDeclaration, aPropIDs[i], values[i], ref nChangeHint);
            }
            return true;
        }

        /// <summary>
        /// Accepts auto or inherit alone, applied to all four clip sides, or rect(top, right,
        /// bottom, left) with each side auto or a length (65538 is VariantAL). Commas between sides
        /// are optional because ExpectSymbol's result is not checked. Example: rect(0px, 10px,
        /// 20px, 5px) appends those to top, right, bottom and left.
        /// </summary>
        private bool ParseRect(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            eCSSProperty[] refPropIDs = new eCSSProperty[] { eCSSProperty.Clip_top, eCSSProperty.Clip_right, eCSSProperty.Clip_bottom, eCSSProperty.Clip_left };
            if (!this.GetToken(ref nErrorCode, true))
            {
                return false;
            }
            if ((CssParseState.Identifier == this.token.cqp) && (this.token.cqr == "auto"))
            {
                if (this.CheckEndProperty(ref nErrorCode, true))
                {
                    CSSValue auto = new CSSValue(eCSSUnit.Auto);
                    for (long i = 0L; i < 4L; i += 1L)
                    {
                        this.AppendValue(pDeclaration, refPropIDs[i], auto, ref nChangeHint);
                    }
                    return true;
                }
            }
            else if ((CssParseState.Identifier == this.token.cqp) && (this.token.cqr == "inherit"))
            {
                if (this.CheckEndProperty(ref nErrorCode, true))
                {
                    CSSValue inherit = new CSSValue(eCSSUnit.Inherit);
                    for (long i = 0L; i < 4L; i += 1L)
                    {
                        this.AppendValue(pDeclaration, refPropIDs[i], inherit, ref nChangeHint);
                    }
                    return true;
                }
            }
            else if ((CssParseState.Function == this.token.cqp) && (this.token.cqr == "rect"))
            {
                if (!this.ExpectSymbol(ref nErrorCode, '(', true))
                {
                    return true;
                }
                CSSValue[] values = new CSSValue[4];
                for (long i = 0L; i < 4L; i += 1L)
                {
                    if (!this.ParseVariant(ref nErrorCode, ref values[i], 65538, new int[0]))
                    {
                        return false;
                    }
                    if (3L != i)
                    {
                        this.ExpectSymbol(ref nErrorCode, ',', true);
                    }
                }
                if (!this.ExpectSymbol(ref nErrorCode, ')', true))
                {
                    return false;
                }
                if (this.CheckEndProperty(ref nErrorCode, true))
                {
                    for (long i = 0L; i < 4L; i += 1L)
                    {
                        this.AppendValue(pDeclaration, refPropIDs[i], values[i], ref nChangeHint);
                    }
                    return true;
                }
            }
            else
            {
                this.UngetToken();
            }
            return false;
        }

        /// <summary>
        /// Reads the background shorthand into six sub-properties in any order through ParseChoice:
        /// color, image, repeat, attachment, x and y position, with mask bits 1, 2, 4, 8, 16 and
        /// 32. Position keywords arrive as the flags of backgroundPositionKeywords and are turned
        /// into Enumerated 0, 50 or 100. Missing parts get defaults, and all six are appended.
        /// </summary>
        private bool ParseBackground(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            eCSSProperty[] aPropIDs = new eCSSProperty[] { eCSSProperty.Background_color, eCSSProperty.Background_image, eCSSProperty.Background_repeat, eCSSProperty.Background_attachment, eCSSProperty.Background_x_position, eCSSProperty.Background_y_position };
            CSSValue[] values = new CSSValue[6];
            int num = this.ParseChoice(ref nErrorCode, ref values, aPropIDs, 6);
            if ((num < 1) || !this.CheckEndProperty(ref nErrorCode, true))
            {
                return false;
            }
            if (0 != (num & 0x30))
            {
                // Only one position given. A keyword sets both axes: center 50/50, top 50/0,
                // bottom 50/100, left 0/50, right 100/50. An inherit x makes y inherit; any other
                // single value such as 10px keeps x and sets y to percent 0.5.
                if (0 == (num & 0x20))
                {
                    if (eCSSUnit.Enumerated == values[4].Unit)
                    {
                        switch (values[4].GetIntValue())
                        {
                            case 1:
                                values[4].SetIntValue(50, eCSSUnit.Enumerated);
                                values[5].SetIntValue(50, eCSSUnit.Enumerated);
                                break;

                            case 2:
                                values[4].SetIntValue(50, eCSSUnit.Enumerated);
                                values[5].SetIntValue(0, eCSSUnit.Enumerated);
                                break;

                            case 4:
                                values[4].SetIntValue(50, eCSSUnit.Enumerated);
                                values[5].SetIntValue(100, eCSSUnit.Enumerated);
                                break;

                            case 8:
                                values[4].SetIntValue(0, eCSSUnit.Enumerated);
                                values[5].SetIntValue(50, eCSSUnit.Enumerated);
                                break;

                            case 0x10:
                                values[4].SetIntValue(100, eCSSUnit.Enumerated);
                                values[5].SetIntValue(50, eCSSUnit.Enumerated);
                                break;
                        }
                    }
                    else if (eCSSUnit.Inherit == values[4].Unit)
                    {
                        values[5].SetInheritValue();
                    }
                    else
                    {
                        values[5].SetPercentValue(0.5f);
                    }
                }
                else if (eCSSUnit.Enumerated == values[4].Unit)
                {
                    // Two keywords, both required to be keywords. If the first is center, left or
                    // right (0x19), the second may not be left or right (0x18); otherwise the
                    // first is top or bottom, the second may not be top or bottom (6), and the
                    // pair is swapped so the horizontal one comes first. Example: top right swaps
                    // and stores x 100, y 0; left center stores x 0, y 50; left right fails.
                    if (eCSSUnit.Enumerated != values[5].Unit)
                    {
                        return false;
                    }
                    int aEnumValue = values[4].GetIntValue();
                    int num3 = values[5].GetIntValue();
                    if (0 != (aEnumValue & 0x19))
                    {
                        if (0 != (num3 & 0x18))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (0 != (num3 & 6))
                        {
                            return false;
                        }
                        int num4 = aEnumValue;
                        aEnumValue = num3;
                        num3 = num4;
                    }
                    switch (aEnumValue)
                    {
                        case 8:
                            values[4].SetIntValue(0, eCSSUnit.Enumerated);
                            break;

                        case 1:
                            values[4].SetIntValue(50, eCSSUnit.Enumerated);
                            break;

                        case 0x10:
                            values[4].SetIntValue(100, eCSSUnit.Enumerated);
                            break;
                    }
                    switch (num3)
                    {
                        case 2:
                            values[5].SetIntValue(0, eCSSUnit.Enumerated);
                            break;

                        case 1:
                            values[5].SetIntValue(50, eCSSUnit.Enumerated);
                            break;

                        case 4:
                            values[5].SetIntValue(100, eCSSUnit.Enumerated);
                            break;
                    }
                }
                else if (eCSSUnit.Enumerated == values[5].Unit)
                {
                    return false;
                }
            }
            // Defaults for parts not given: color Enumerated 1, image none, repeat Enumerated 3,
            // attachment Enumerated 0, and position 0%/0%.
            if (0 == (num & 1))
            {
                values[0].SetIntValue(1, eCSSUnit.Enumerated);
            }
            if (0 == (num & 2))
            {
                values[1].SetNoneValue();
            }
            if (0 == (num & 4))
            {
                values[2].SetIntValue(3, eCSSUnit.Enumerated);
            }
            if (0 == (num & 8))
            {
                values[3].SetIntValue(0, eCSSUnit.Enumerated);
            }
            if (0 == (num & 0x30))
            {
                values[4].SetPercentValue(0f);
                values[5].SetPercentValue(0f);
            }
            for (long i = 0L; i < 6L; i += 1L)
            {
                this.AppendValue(pDeclaration, aPropIDs[i], values[i], ref nChangeHint);
            }
            return true;
        }

        /// <summary>
        /// Appends aValue under aPropID only when it differs, by the != operator, from what
        /// pDeclaration.GetValue returns for that ID; nChangeHint is passed through untouched.
        /// </summary>
        private void AppendValue(CSSDeclaration pDeclaration, eCSSProperty aPropID, CSSValue aValue, ref int nChangeHint)
        {
            CSSValue value = pDeclaration.GetValue(aPropID);
            if (aValue != value)
            {
                pDeclaration.AppendValue(aPropID, aValue);
            }
        }

        /// <summary>
        /// 393217 is None|Inherit|Keyword. If a keyword is not followed by the property end,
        /// exactly one more keyword must follow and is ORed in; a third keyword then fails at
        /// CheckEndProperty in ParseProperty.
        /// </summary>
        private bool ParseMarks(ref int nErrorCode, ref CSSValue aValue)
        {
            if (this.ParseVariant(ref nErrorCode, ref aValue, 393217, CssPropertyHelper.cnf))
            {
                if ((eCSSUnit.Enumerated == aValue.Unit) && !this.CheckEndProperty(ref nErrorCode, true))
                {
                    CSSValue value = new CSSValue();
                    if (!this.ParseEnum(ref nErrorCode, ref value, CssPropertyHelper.cnf))
                    {
                        return false;
                    }
                    aValue.SetIntValue(aValue.GetIntValue() | value.GetIntValue(), eCSSUnit.Enumerated);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parsed like ParseBorderSide with the top-side IDs, then appended to all four sides,
        /// twelve appends in total, so a border without a colour gives every side the reset colour.
        /// </summary>
        private bool ParseBorder(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            eCSSProperty[] aPropIDs = new eCSSProperty[] { eCSSProperty.Border_top_width, eCSSProperty.Border_top_style, eCSSProperty.Border_top_color };
            CSSValue[] values = new CSSValue[3];
            int aMask = this.ParseChoice(ref nErrorCode, ref values, aPropIDs, 3);
            if ((aMask < 1) || !this.CheckEndProperty(ref nErrorCode, true))
            {
                return false;
            }
            if (0 == (aMask & 1))
            {
                values[0].SetIntValue(1, eCSSUnit.Enumerated);
            }
            if (0 == (aMask & 2))
            {
                values[1].SetNoneValue();
            }
            if (0 == (aMask & 4))
            {
                values[2].Reset();
            }
            // Loops over all four sides while reading only the three parsed values.
            for (int i = 0; i < 4; i++)
            {
                this.AppendValue(pDeclaration, borderWidthIDs[i], values[0], ref nChangeHint);
                this.AppendValue(pDeclaration, borderStyleIDs[i], values[1], ref nChangeHint);
                this.AppendValue(pDeclaration, borderColorIDs[i], values[2], ref nChangeHint);
            }
            return true;
        }

        private bool ParseBorderStyle(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return this.ParseBoxProperties(ref nErrorCode, pDeclaration, borderStyleIDs, ref nChangeHint);
        }

        private bool ParseBorderWidth(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return this.ParseBoxProperties(ref nErrorCode, pDeclaration, borderWidthIDs, ref nChangeHint);
        }

        private bool ParseBorderRadius(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return this.ParseBoxProperties(ref nErrorCode, pDeclaration, borderRadiusIDs, ref nChangeHint);
        }

        private bool ParseOutlineRadius(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return this.ParseBoxProperties(ref nErrorCode, pDeclaration, outlineRadiusIDs, ref nChangeHint);
        }

        /// <summary>
        /// Keeps an unrecognized property as text: the tokens after ':' are rebuilt into a string
        /// up to ';' or '}' and stored with AppendUnknownValue. If input ends right after ':', an
        /// empty string is stored.
        /// </summary>
        private void ParseUnknownProperty(ref int nErrorCode, CSSDeclaration pDeclaration, string sPropName)
        {
            StringBuilder sbResult = new StringBuilder(20);
            char[] aStopSymbols = new char[] { ';', '}' };
            if (this.GetToken(ref nErrorCode, true))
                this.CollectUntil(ref nErrorCode, ref sbResult, aStopSymbols);
            pDeclaration.AppendUnknownValue(sPropName, sbResult.ToString());
        }

        /// <summary>
        /// Starts from the token already in token, which the caller must have read, then keeps
        /// reading without skipping whitespace so spaces from the source are kept. Stops at a
        /// symbol in caStopSymbols, consumed but not appended, or at end of input; both exits
        /// return true. Percents are written as cqs times 100 followed by '%', and numbers use
        /// invariant culture.
        /// </summary>
        private bool CollectUntil(ref int nErrorCode, ref StringBuilder sbResult, char[] caStopSymbols)
        {
            bool flag = true;
            ArrayList list = new ArrayList(caStopSymbols);
            while (flag)
            {
                switch (this.token.cqp)
                {
                    case CssParseState.Unit:
                        sbResult.Append(this.token.cqs.ToString(CultureInfo.InvariantCulture));
                        sbResult.Append(this.token.cqr);
                        break;

                    case CssParseState.Function:
                        sbResult.Append(this.token.cqr);
                        break;

                    case CssParseState.ID:
                        sbResult.Append('#');
                        sbResult.Append(this.token.cqr);
                        break;

                    case CssParseState.Identifier:
                        sbResult.Append(this.token.cqr);
                        break;

                    case CssParseState.Number:
                        sbResult.Append(this.token.cqs.ToString(CultureInfo.InvariantCulture));
                        break;

                    case CssParseState.Percent:
                        sbResult.Append((this.token.cqs * 100f).ToString(CultureInfo.InvariantCulture));
                        sbResult.Append('%');
                        break;

                    case CssParseState.String:
                        sbResult.Append(this.token.cqq);
                        sbResult.Append(this.token.cqr);
                        sbResult.Append(this.token.cqq);
                        break;

                    // Symbols outside the stop set, such as ',', are copied as single characters.
                    case CssParseState.Symbol:
                        if (list.Contains(this.token.cqq))
                        {
                            return true;
                        }
                        sbResult.Append(this.token.cqq);
                        break;

                    case CssParseState.URL:
                        sbResult.Append(this.token.cqr);
                        break;

                    case CssParseState.Whitespace:
                        sbResult.Append(this.token.cqr);
                        break;
                }
                flag = this.GetToken(ref nErrorCode, false);
            }
            return true;
        }

        /// <summary>
        /// Two forms. A lone keyword from table cmr or inherit: inherit goes to all eight font
        /// sub-properties, while a keyword goes to font-family and the other seven get a new
        /// CSSValue. Otherwise style, variant and weight come in any order (missing ones normal),
        /// then a required size, an optional /line-height (normal if absent), then the family list
        /// and the property end. Example: 700 12px/1.5 Arial sets weight 700, size 12px,
        /// line-height 1.5, family Arial, stretch normal, size-adjust none.
        /// </summary>
        private bool ParseFont(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            eCSSProperty[] aPropIDs = new eCSSProperty[] { eCSSProperty.Font_style, eCSSProperty.Font_variant, eCSSProperty.Font_weight };
            CSSValue value2 = new CSSValue();
            // 131073 is Inherit|Keyword; when it fails the token is pushed back and the full form
            // is tried from the same place.
            if (this.ParseVariant(ref nErrorCode, ref value2, 131073, CssPropertyHelper.cmr))
            {
                if (!this.CheckEndProperty(ref nErrorCode, true))
                {
                    return false;
                }
                if (eCSSUnit.Inherit == value2.Unit)
                {
                    this.AppendValue(pDeclaration, eCSSProperty.Font_family, value2, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Font_style, value2, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Font_variant, value2, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Font_weight, value2, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Font_size, value2, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Line_height, value2, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Font_stretch, value2, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Font_size_adjust, value2, ref nChangeHint);
                }
                else
                {
                    this.AppendValue(pDeclaration, eCSSProperty.Font_family, value2, ref nChangeHint);
                    CSSValue value3 = new CSSValue();
                    // The same new CSSValue is passed for the seven other properties.
                    this.AppendValue(pDeclaration, eCSSProperty.Font_style, value3, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Font_variant, value3, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Font_weight, value3, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Font_size, value3, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Line_height, value3, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Font_stretch, value3, ref nChangeHint);
                    this.AppendValue(pDeclaration, eCSSProperty.Font_size_adjust, value3, ref nChangeHint);
                }
                return true;
            }
            CSSValue[] values = new CSSValue[3];
            int aMask = this.ParseChoice(ref nErrorCode, ref values, aPropIDs, 3);
            // A mask of 0 is allowed, so the value may start straight with the size.
            if ((aMask < 0) || (eCSSUnit.Inherit == values[0].Unit))
            {
                return false;
            }
            if (0 == (aMask & 1))
            {
                values[0].SetNormalValue();
            }
            if (0 == (aMask & 2))
            {
                values[1].SetNormalValue();
            }
            if (0 == (aMask & 4))
            {
                values[2].SetNormalValue();
            }
            CSSValue value4 = new CSSValue();
            // 7 is Keyword|Length|Percent with the font-size table, so inherit and the longhand's
            // non-negative check do not apply here.
            if (!this.ParseVariant(ref nErrorCode, ref value4, 7, CssPropertyHelper.cms))
            {
                return false;
            }
            CSSValue value5 = new CSSValue();
            // '/' starts the line-height; 0x80026 is Normal|Number|Percent|Length.
            if (this.ExpectSymbol(ref nErrorCode, '/', true))
            {
                if (!this.ParseVariant(ref nErrorCode, ref value5, 0x80026, new int[0]))
                {
                    return false;
                }
            }
            else
            {
                value5.SetNormalValue();
            }
            // value2 is reused for the family, and inherit as a family is refused here.
            if (this.ParseFamily(ref nErrorCode, ref value2) && (eCSSUnit.Inherit != value2.Unit) && this.CheckEndProperty(ref nErrorCode, true))
            {
                this.AppendValue(pDeclaration, eCSSProperty.Font_family, value2, ref nChangeHint);
                this.AppendValue(pDeclaration, eCSSProperty.Font_style, values[0], ref nChangeHint);
                this.AppendValue(pDeclaration, eCSSProperty.Font_variant, values[1], ref nChangeHint);
                this.AppendValue(pDeclaration, eCSSProperty.Font_weight, values[2], ref nChangeHint);
                this.AppendValue(pDeclaration, eCSSProperty.Font_size, value4, ref nChangeHint);
                this.AppendValue(pDeclaration, eCSSProperty.Line_height, value5, ref nChangeHint);
                this.AppendValue(pDeclaration, eCSSProperty.Font_stretch, new CSSValue(eCSSUnit.Normal), ref nChangeHint);
                this.AppendValue(pDeclaration, eCSSProperty.Font_size_adjust, new CSSValue(eCSSUnit.None), ref nChangeHint);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Box spreading over the four margins; sides may be negative because the margin mask has
        /// no non-negative check.
        /// </summary>
        private bool ParseMargin(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            eCSSProperty[] refPropIDs = new eCSSProperty[] { eCSSProperty.Margin_top, eCSSProperty.Margin_right, eCSSProperty.Margin_bottom, eCSSProperty.Margin_left };
            return this.ParseBoxProperties(ref nErrorCode, pDeclaration, refPropIDs, ref nChangeHint);
        }

        /// <summary>
        /// Slot order here is color, style, width; missing color and width get Enumerated 1 and a
        /// missing style gets none.
        /// </summary>
        private bool ParseOutline(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            eCSSProperty[] aPropIDs = new eCSSProperty[] { eCSSProperty.Outline_color, eCSSProperty.Outline_style, eCSSProperty.Outline_width };
            CSSValue[] values = new CSSValue[3];
            int aMask = this.ParseChoice(ref nErrorCode, ref values, aPropIDs, 3);
            if ((aMask < 1) || !this.CheckEndProperty(ref nErrorCode, true))
            {
                return false;
            }
            if (0 == (aMask & 1))
            {
                values[0].SetIntValue(1, eCSSUnit.Enumerated);
            }
            if (0 == (aMask & 2))
            {
                values[1].SetNoneValue();
            }
            if (0 == (aMask & 4))
            {
                values[2].SetIntValue(1, eCSSUnit.Enumerated);
            }
            for (int i = 0; i < 3; i++)
            {
                this.AppendValue(pDeclaration, aPropIDs[i], values[i], ref nChangeHint);
            }
            return true;
        }

        private bool ParseBackgroundPosition(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            return false;
        }

        /// <summary>
        /// Each side goes through ParseNonNegativeVariant, so padding: 1px -2px fails as a whole.
        /// </summary>
        private bool ParsePadding(ref int nErrorCode, CSSDeclaration pDeclaration, ref int nChangeHint)
        {
            eCSSProperty[] refPropIDs = new eCSSProperty[] { eCSSProperty.Padding_top, eCSSProperty.Padding_right, eCSSProperty.Padding_bottom, eCSSProperty.Padding_left };
            return this.ParseBoxProperties(ref nErrorCode, pDeclaration, refPropIDs, ref nChangeHint);
        }

        private bool ParseCounterData(ref int nErrorCode, CSSDeclaration pDeclaration, eCSSProperty aPropID, ref int nChangeHint)
        {
            return false;
        }
    }
}
