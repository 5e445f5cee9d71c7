/*
 * Turns CSS text into numbers and back for the parser's value storage. CssDefaults maps keyword
 * text to CssTokenKind, and CssPropertyHelper maps property names to eCSSProperty. Both hashtables
 * ignore case and are built once, on first use, from enum member names, so each lookup calls
 * Initialize itself and callers need no setup order. The per-property keyword tables give the
 * integer stored for an enumerated value, and LookupEnum walks the same table from that integer
 * back to keyword text.
 */
using System;
using System.Collections;
using System.Drawing;
using K = MivoVia.CssTokenKind;

namespace MivoVia
{
	/// <summary>
	/// The CSS keyword list: keyword text to CssTokenKind, ignoring case. The text of a kind is
	/// its member name in lower case with '_' read as '-' (Line_through is "line-through").
	/// </summary>
	internal class CssDefaults
	{
		/// <summary>
		/// Null until Initialize runs; every lookup reads it only after calling Initialize.
		/// </summary>
		private static Hashtable keywords;

		public static void Initialize()
		{
			// Later calls return at once, so the table is built a single time.
			if (keywords != null)
			{
				return;
			}
			Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
			foreach (CssTokenKind kind in Enum.GetValues(typeof(CssTokenKind)))
			{
				string name = kind.ToString();
				// Unknown and the kinds whose names begin with "Value" get no entry, so no text
				// maps to them. A later kind whose text equals an earlier one's replaces it,
				// because the indexer overwrites.
				if (kind != CssTokenKind.Unknown && !name.StartsWith("Value", StringComparison.Ordinal))
				{
					table[GetKeywordName(kind)] = kind;
				}
			}
			// The field is set only after the loop, so the null check above holds until the table
			// is complete.
			keywords = table;
		}

		/// <summary>
		/// Same as Initialize.
		/// </summary>
		public static void bfj()
		{
			Initialize();
		}

		/// <summary>
		/// The kind of a keyword, or Unknown (-1) when the text is no keyword.
		/// </summary>
		public static CssTokenKind bfl(string keyword)
		{
			Initialize();
			// The Hashtable indexer throws on a null key, hence the test. "LINE-THROUGH" finds
			// Line_through because the table ignores case.
			object kind = keyword == null ? null : keywords[keyword];
			return kind == null ? CssTokenKind.Unknown : (CssTokenKind)kind;
		}

		public static string GetKeywordName(CssTokenKind kind)
		{
			// Example: Xx_small becomes "xx-small" and Inline_block becomes "inline-block".
			return kind.ToString().ToLowerInvariant().Replace('_', '-');
		}
	}

	/// <summary>
	/// Property names and the keyword tables of the properties. A table is a flat list of
	/// (keyword, value) pairs that ends with a negative keyword slot (see
	/// CssParser.FindKeywordIndex); the value is what is stored as Enumerated.
	/// </summary>
	internal class CssPropertyHelper
	{
		internal static int[] cly = T(K.Fixed, 1, K.Scroll, 0);
		internal static int[] clz = T(K.Transparent, 1);
		internal static int[] cma = T(K.No_repeat, 0, K.Repeat_x, 1, K.Repeat_y, 2, K.Repeat, 3);
		internal static int[] cmb = T(K.Collapse, 0, K.Separate, 1);
		internal static int[] cmc = T(K.Transparent, 0);
		internal static int[] cmd = T(K.Hidden, 1, K.Dotted, 2, K.Dashed, 3, K.Solid, 4, K.Double, 5, K.Groove, 6, K.Ridge, 7, K.Inset, 8, K.Outset, 9);
		internal static int[] cme = T(K.Thin, 0, K.Medium, 1, K.Thick, 2);
		internal static int[] cmf = T(K.Content_box, 0, K.Padding_box, 1, K.Border_box, 2);
		internal static int[] cmg = T(K.Top, 0, K.Right, 1, K.Bottom, 2, K.Left, 3);
		/// <summary>
		/// Left is stored as 1 here, but as 0 in the background x-position table and as 3 in cnd. A
		/// stored value only has meaning together with its property.
		/// </summary>
		internal static int[] cmh = T(K.Left, 1, K.Right, 2, K.Both, 3);
		/// <summary>
		/// The CSS2 system colours; the value is the KnownColor.
		/// </summary>
		internal static int[] cmi = T(K.Activeborder, KnownColor.ActiveBorder, K.Activecaption, KnownColor.ActiveCaption,
			K.Appworkspace, KnownColor.AppWorkspace, K.Background, KnownColor.Desktop, K.Buttonface, KnownColor.Control,
			K.Buttonhighlight, KnownColor.ControlLightLight, K.Buttonshadow, KnownColor.ControlDark, K.Buttontext, KnownColor.ControlText,
			K.Captiontext, KnownColor.ActiveCaptionText, K.Graytext, KnownColor.GrayText, K.Highlight, KnownColor.Highlight,
			K.Highlighttext, KnownColor.HighlightText, K.Inactiveborder, KnownColor.InactiveBorder, K.Inactivecaption, KnownColor.InactiveCaption,
			K.Inactivecaptiontext, KnownColor.InactiveCaptionText, K.Infobackground, KnownColor.Info, K.Infotext, KnownColor.InfoText,
			K.Menu, KnownColor.Menu, K.Menutext, KnownColor.MenuText, K.Scrollbar, KnownColor.ScrollBar,
			K.Threeddarkshadow, KnownColor.ControlDarkDark, K.Threedface, KnownColor.Control, K.Threedhighlight, KnownColor.ControlLightLight,
			K.Threedlightshadow, KnownColor.ControlLight, K.Threedshadow, KnownColor.ControlDark, K.Window, KnownColor.Window,
			K.Windowframe, KnownColor.WindowFrame, K.Windowtext, KnownColor.WindowText);
		internal static int[] cml = T(K.Ltr, 0, K.Rtl, 1);
		internal static int[] cmm = T(K.Block, 1, K.Inline, 2, K.Inline_block, 3, K.List_item, 4, K.Marker, 5, K.Run_in, 6, K.Compact, 7,
			K.Table, 8, K.Inline_table, 9, K.Table_row_group, 10, K.Table_header_group, 11, K.Table_footer_group, 12, K.Table_row, 13,
			K.Table_column_group, 14, K.Table_column, 15, K.Table_cell, 16, K.Table_caption, 17);
		internal static int[] cmn = T(K.Below, 0, K.Level, 1, K.Above, 2, K.Higher, 3, K.Lower, 4);
		internal static int[] cmo = T(K.Show, 0, K.Hide, 1);
		internal static int[] cmp = T(K.Left, 1, K.Right, 2);
		internal static int[] cmq = T(K.Content_box, 0, K.Padding_box, 1, K.Border_box, 2, K.Margin_box, 3);
		internal static int[] cmr = T(K.Caption, 0, K.Icon, 1, K.Menu, 2, K.Message_box, 3, K.Small_caption, 4, K.Status_bar, 5);
		internal static int[] cms = T(K.Xx_small, 0, K.X_small, 1, K.Small, 2, K.Medium, 3, K.Large, 4, K.X_large, 5, K.Xx_large, 6, K.Larger, 7, K.Smaller, 8);
		internal static int[] cmu = T(K.Ultra_condensed, 1, K.Extra_condensed, 2, K.Condensed, 3, K.Semi_condensed, 4, K.Semi_expanded, 5,
			K.Expanded, 6, K.Extra_expanded, 7, K.Ultra_expanded, 8, K.Wider, 9, K.Narrower, 10);
		internal static int[] cmv = T(K.Italic, 1, K.Oblique, 2);
		internal static int[] cmw = T(K.Small_caps, 1);
		/// <summary>
		/// The -1 of lighter is a value, not the end mark, because readers test only the keyword
		/// slot for a negative number.
		/// </summary>
		internal static int[] cmx = T(K.Bold, 700, K.Bolder, 1, K.Lighter, -1);
		/// <summary>
		/// Holds only the end mark, so no keyword matches and LookupEnum returns "" for any value.
		/// </summary>
		internal static int[] cmy = T();
		internal static int[] cmz = T(K.Inside, 0, K.Outside, 1);
		internal static int[] cna = T(K.Disc, 1, K.Circle, 2, K.Square, 3, K.Decimal, 4, K.Decimal_leading_zero, 5, K.Lower_roman, 6,
			K.Upper_roman, 7, K.Lower_greek, 8, K.Lower_alpha, 9, K.Lower_latin, 10, K.Upper_alpha, 11, K.Upper_latin, 12, K.Hebrew, 13,
			K.Armenian, 14, K.Georgian, 15, K.Cjk_ideographic, 16, K.Hiragana, 17, K.Katakana, 18, K.Hiragana_iroha, 19, K.Katakana_iroha, 20);
		internal static int[] cnb = T(K.Invert, 1);
		internal static int[] cnc = T(K.Visible, 0, K.Hidden, 1, K.Scroll, 2);
		internal static int[] cnd = T(K.Always, 1, K.Avoid, 2, K.Left, 3, K.Right, 4);
		internal static int[] cne = T(K.Avoid, 2);
		internal static int[] cnf = T(K.Crop, 1, K.Cross, 2);
		internal static int[] cnh = T(K.X_low, 0, K.Low, 1, K.Medium, 2, K.High, 3, K.X_high, 4);
		internal static int[] cnj = T(K.Static, 0, K.Relative, 1, K.Absolute, 2, K.Fixed, 3);
		internal static int[] cnk = T(K.Both, 1, K.Horizontal, 2, K.Vertical, 3);
		internal static int[] cnl = T(K.Spell_out, 1);
		internal static int[] cnm = T(K.Once, 0, K.Always, 1);
		internal static int[] cnn = T(K.Digits, 0, K.Continuous, 1);
		internal static int[] cno = T(K.Code, 0, K.None, 1);
		internal static int[] cnp = T(K.X_slow, 0, K.Slow, 1, K.Medium, 2, K.Fast, 3, K.X_fast, 4, K.Faster, 5, K.Slower, 6);
		internal static int[] cnq = T(K.Fixed, 1);
		internal static int[] cnr = T(K.Left, 1, K.Right, 2, K.Center, 3, K.Justify, 4);
		/// <summary>
		/// The values are single bits (1, 2, 4, 8), but LookupEnum matches only a whole value. A
		/// sum such as 5 finds no keyword and gives "".
		/// </summary>
		internal static int[] cns = T(K.None, 0, K.Underline, 1, K.Overline, 2, K.Line_through, 4, K.Blink, 8);
		internal static int[] cnt = T(K.Capitalize, 1, K.Uppercase, 2, K.Lowercase, 3);
		internal static int[] cnu = T(K.Embed, 1, K.Bidi_override, 2);
		internal static int[] cnv = T(K.Ignore, 1, K.Select_all, 2, K.Select_before, 3, K.Select_after, 4, K.Select_same, 5, K.Select_menu, 6);
		internal static int[] cnw = T(K.Enabled, 1, K.Disabled, 2);
		internal static int[] cnx = T(K.Read_only, 1, K.Read_write, 2, K.Write_only, 3);
		internal static int[] cny = T(K.Text, 1, K.Element, 2, K.Elements, 3, K.All, 4, K.Toggle, 5, K.Tri_state, 6);
		internal static int[] cnz = T(K.Baseline, 10, K.Sub, 11, K.Super, 12, K.Top, 13, K.Text_top, 14, K.Middle, 15, K.Text_bottom, 16, K.Bottom, 17);
		internal static int[] coa = T(K.Visible, 0, K.Hidden, 1, K.Collapse, 2);
		internal static int[] cob = T(K.Silent, 0, K.X_soft, 1, K.Soft, 2, K.Medium, 3, K.Loud, 4, K.X_loud, 5);
		internal static int[] coc = T(K.Pre, 1, K.Nowrap, 2);

		private static Hashtable names;
		private static Hashtable tables;

		/// <summary>
		/// Builds a keyword table from (keyword, value) pairs and adds the end mark.
		/// </summary>
		private static int[] T(params object[] pairs)
		{
			// Has one slot more than the pairs for the end mark: two pairs give five slots.
			int[] table = new int[pairs.Length + 1];
			for (int i = 0; i < pairs.Length; i++)
			{
				// Convert.ToInt32 takes the boxed enum members (CssTokenKind, KnownColor) as well
				// as plain ints and gives their numeric values.
				table[i] = Convert.ToInt32(pairs[i]);
			}
			// Readers stop at the first negative keyword slot, so this mark ends every table.
			table[pairs.Length] = -1;
			return table;
		}

		public static void Initialize()
		{
			// Tests tables, which is set last, so a non-null tables means names is set too.
			if (tables != null)
			{
				return;
			}
			Hashtable nameTable = new Hashtable(StringComparer.OrdinalIgnoreCase);
			foreach (eCSSProperty p in Enum.GetValues(typeof(eCSSProperty)))
			{
				if (p != eCSSProperty.Unknown && p != eCSSProperty.Count)
				{
					// Each property except Unknown and Count is keyed by its CSS name; for
					// example, Font_size is stored under "font-size".
					nameTable[LookupPropertyName(p)] = p;
				}
			}
			Hashtable t = new Hashtable();
			// Entries alternate between a property and its table. One array can serve several
			// properties (cmc for all four border colours, cmd for the border styles and the
			// outline style), so a change to it reaches all of them.
			object[] map = {
				eCSSProperty.Background_attachment, cly, eCSSProperty.Background_color, clz, eCSSProperty.Background_repeat, cma,
				eCSSProperty.Background_x_position, T(K.Left, 0, K.Center, 50, K.Right, 100),
				eCSSProperty.Background_y_position, T(K.Top, 0, K.Center, 50, K.Bottom, 100),
				eCSSProperty.Border_collapse, cmb, eCSSProperty.Border_top_color, cmc, eCSSProperty.Border_right_color, cmc,
				eCSSProperty.Border_bottom_color, cmc, eCSSProperty.Border_left_color, cmc, eCSSProperty.Border_top_style, cmd,
				eCSSProperty.Border_right_style, cmd, eCSSProperty.Border_bottom_style, cmd, eCSSProperty.Border_left_style, cmd,
				eCSSProperty.Outline_style, cmd, eCSSProperty.Border_top_width, cme, eCSSProperty.Border_right_width, cme,
				eCSSProperty.Border_bottom_width, cme, eCSSProperty.Border_left_width, cme, eCSSProperty.Outline_width, cme,
				eCSSProperty.Box_sizing, cmf, eCSSProperty.Caption_side, cmg, eCSSProperty.Clear, cmh,
				eCSSProperty.Direction, cml, eCSSProperty.Display, cmm, eCSSProperty.Elevation, cmn, eCSSProperty.Empty_cells, cmo,
				eCSSProperty.Float, cmp, eCSSProperty.Float_edge, cmq, eCSSProperty.Font_family, cmr,
				eCSSProperty.Font_stretch, cmu, eCSSProperty.Font_style, cmv, eCSSProperty.Font_variant, cmw, eCSSProperty.Font_weight, cmx,
				eCSSProperty.Key_equivalent, cmy, eCSSProperty.List_style_position, cmz, eCSSProperty.List_style_type, cna,
				eCSSProperty.Outline_color, cnb, eCSSProperty.Overflow, cnc, eCSSProperty.Page_break_after, cnd,
				eCSSProperty.Page_break_before, cnd, eCSSProperty.Page_break_inside, cne, eCSSProperty.Marks, cnf, eCSSProperty.Pitch, cnh,
				eCSSProperty.Position, cnj, eCSSProperty.Resizer, cnk, eCSSProperty.Speak, cnl, eCSSProperty.Speak_header, cnm,
				eCSSProperty.Speak_numeral, cnn, eCSSProperty.Speak_punctuation, cno, eCSSProperty.Speech_rate, cnp,
				eCSSProperty.Table_layout, cnq, eCSSProperty.Text_align, cnr, eCSSProperty.Text_decoration, cns,
				eCSSProperty.Text_transform, cnt, eCSSProperty.Unicode_bidi, cnu, eCSSProperty.User_focus, cnv,
				eCSSProperty.User_input, cnw, eCSSProperty.User_modify, cnx, eCSSProperty.User_select, cny,
				eCSSProperty.Vertical_align, cnz, eCSSProperty.Visibility, coa, eCSSProperty.Volume, cob, eCSSProperty.White_space, coc };
			for (int i = 0; i < map.Length; i += 2)
			{
				// Keys are boxed eCSSProperty values, and tables[p] finds them because boxed enums
				// compare by value. A property not listed here has no table.
				t[map[i]] = map[i + 1];
			}
			// names is stored before tables so that the guard on tables never passes while names
			// is still null.
			names = nameTable;
			tables = t;
		}

		/// <summary>
		/// Same as Initialize.
		/// </summary>
		public static void cod()
		{
			Initialize();
		}

		/// <summary>
		/// The property of a CSS name, ignoring case; Unknown when there is none.
		/// </summary>
		public static eCSSProperty LookupProperty(string name)
		{
			Initialize();
			// A null or unknown name gives Unknown; "Font-Size" finds Font_size.
			object p = name == null ? null : names[name];
			return p == null ? eCSSProperty.Unknown : (eCSSProperty)p;
		}

		/// <summary>
		/// Same result as LookupProperty.
		/// </summary>
		public static eCSSProperty cof(string name)
		{
			return LookupProperty(name);
		}

		public static string LookupPropertyName(eCSSProperty p)
		{
			// Border_top_color gives "border-top-color", by the same rule as
			// CssDefaults.GetKeywordName.
			return p.ToString().ToLowerInvariant().Replace('_', '-');
		}

		/// <summary>
		/// The keyword of a stored value in the table of the property, or "" when there is none.
		/// </summary>
		public static string LookupEnum(eCSSProperty p, int value)
		{
			Initialize();
			// Null for a property without a table, which skips the loop and returns "".
			int[] table = (int[])tables[p];
			// Steps pair by pair, stops at the negative end mark, and returns the first pair whose
			// value matches. Example: Text_align with 3 passes left, right and justify checks
			// until it reaches (Center, 3) and returns "center".
			for (int i = 0; table != null && table[i] >= 0; i += 2)
			{
				if (table[i + 1] == value)
				{
					return CssDefaults.GetKeywordName((CssTokenKind)table[i]);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Writes 0xRRGGBB as "#rrggbb"; false when the number is no such colour.
		/// </summary>
		public static bool Color_HexToRGBColorString(int rgb, ref string s)
		{
			// Only 0 through 0xFFFFFF fit in six hex digits; on false, s is left unchanged.
			if (rgb < 0 || rgb > 0xFFFFFF)
			{
				return false;
			}
			// The x6 format pads with zeros: 255 gives "#0000ff" and 0xFF8000 gives "#ff8000".
			s = "#" + rgb.ToString("x6");
			return true;
		}
	}
}
