/*
 * Resolves a keyword string to a KeywordEntry record taken from one static array of entries.
 * TryGetKeyword is the only way in. On its first call it builds a Hashtable from each entry's
 * Keyword to that entry's array position, and every later call reuses that index. Every lookup,
 * including the one-time build, runs under a lock on the entries array, so the array also serves
 * as the lock object. Each entry pairs a KeywordTable kind with a ShadingPattern category, a value
 * and two flags, and which of four constructors built it decides those flags.
 */
namespace RtfImport
{
    using System.Collections;
    using System.Threading;

    /// <summary>
    /// Holds only static state, the entry array and its lazily built index, so every caller in the
    /// process shares one table and nothing here depends on an instance.
    /// </summary>
    internal class RtfKeywordTable
    {
        /// <summary>
        /// Looks up keyword and, on a hit, copies the matching entry into item and returns true. On
        /// a miss it returns false and leaves item exactly as the caller passed it, so callers must
        /// test the result before reading item. The match is exact and case-sensitive, because the
        /// Hashtable compares keys with string equality: "trqr" finds the RowAlignment entry with
        /// DefaultValue 1, while "TRQR" returns false. A null keyword makes the Hashtable indexer
        /// throw ArgumentNullException instead of returning false.
        /// </summary>
        internal static bool TryGetKeyword(string keyword, ref KeywordEntry item)
        {
            int num;
            object obj2;
            KeywordEntry[] syncRoot;
            // Locks the static entries array for the whole method, which works like a lock
            // statement on it. This stops two threads from both seeing keywordIndex as null and
            // building it at once, and it stops a thread from reading a table that is still being
            // filled. The reference is kept in syncRoot so that Exit releases the same object that
            // Enter took.
            Monitor.Enter(syncRoot = entries);
            try
            {
                // The index is built on the first call only. keywordIndex starts null and nothing
                // here resets it, so the walk over the array is paid once and every later call
                // goes straight to the lookup.
                if (keywordIndex == null)
                {
                    // The values stored are boxed array positions, not entries. On a hit the entry
                    // itself is read back from entries through that position.
                    keywordIndex = new Hashtable();
                    for (num = 0; num < entries.Length; num++)
                    {
                        // Hashtable.Add throws ArgumentException when a key is already present, so
                        // every Keyword string in the array must be unique, or the first lookup
                        // throws. Distinct strings may still share a Kind, as "cb" and "highlight"
                        // both map to BackColor.
                        keywordIndex.Add(entries[num].Keyword, num);
                    }
                }
                // The Hashtable indexer returns null for a missing key instead of throwing, and
                // the next test relies on that null to report a miss.
                obj2 = keywordIndex[keyword];
                if (obj2 == null)
                {
                    // Returning here still runs the finally block, so the lock is released on a
                    // miss just as on a hit.
                    return false;
                }
                // Unboxes the stored position and copies the struct out of the array. Because
                // KeywordEntry is a value type, changes the caller makes to item do not alter the
                // shared table. Example: "ulwave" sits at position 1, so item gets Kind Underline,
                // HasDefault true, DefaultValue 11 and ParsesParameter false.
                item = entries[(int) obj2];
            }
            finally
            {
                // Runs on every path, including an exception thrown during the build or the
                // lookup, so a failure does not leave the array locked for other threads.
                Monitor.Exit(syncRoot);
            }
            // Reached only through the hit path, after item has been assigned.
            return true;
        }

        /// <summary>
        /// The table itself. An entry's position in this array is the value the index stores, so
        /// the order of entries does not matter to callers, but every keyword must stay unique. The
        /// constructor overload decides the flags. An int alone sets HasDefault with
        /// ParsesParameter false, so "trql", "trqr" and "trqc" give RowAlignment 0, 1 and 2. A bool
        /// alone leaves HasDefault false, as for "pgnx". An int and a bool set both, as "b" with 1
        /// and true. With neither argument, both flags stay false.
        /// </summary>
        private static KeywordEntry[] entries = new KeywordEntry[] { 
            new KeywordEntry(KeywordTable.Underline, "ulnone", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.Underline, "ulwave", ShadingPattern.Property, 11), new KeywordEntry(KeywordTable.Underline, "uldash", ShadingPattern.Property, 7), new KeywordEntry(KeywordTable.Underline, "uldashd", ShadingPattern.Property, 9), new KeywordEntry(KeywordTable.Underline, "uldashdd", ShadingPattern.Property, 10), new KeywordEntry(KeywordTable.Underline, "ulhair", ShadingPattern.Property, 5), new KeywordEntry(KeywordTable.Underline, "ulth", ShadingPattern.Property, 6), new KeywordEntry(KeywordTable.Underline, "uldb", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.Underline, "ulw", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.Underline, "uld", ShadingPattern.Property, 4), 
            new KeywordEntry(KeywordTable.Underline, "ul", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.UnicodeSkip, "uc", ShadingPattern.Property), new KeywordEntry(KeywordTable.UnicodeChar, "u", ShadingPattern.Property), new KeywordEntry(KeywordTable.DefaultLanguageFarEast, "deflangfe", ShadingPattern.Property), new KeywordEntry(KeywordTable.LeftIndent, "li", ShadingPattern.Property), new KeywordEntry(KeywordTable.RightIndent, "ri", ShadingPattern.Property), new KeywordEntry(KeywordTable.FirstLineIndent, "fi", ShadingPattern.Property), new KeywordEntry(KeywordTable.FontSize, "fs", ShadingPattern.Property), new KeywordEntry(KeywordTable.Font, "f", ShadingPattern.Property), new KeywordEntry(KeywordTable.Italic, "i", ShadingPattern.Property, 1, true), 
            new KeywordEntry(KeywordTable.Bold, "b", ShadingPattern.Property, 1, true), new KeywordEntry(KeywordTable.Hidden, "v", ShadingPattern.Property, 1, true), new KeywordEntry(KeywordTable.Deleted, "deleted", ShadingPattern.Property), new KeywordEntry(KeywordTable.Protect, "protect", ShadingPattern.Property), new KeywordEntry(KeywordTable.Strike, "strike", ShadingPattern.Property, 1, true), new KeywordEntry(KeywordTable.Plain, "plain", ShadingPattern.Property), new KeywordEntry(KeywordTable.Caps, "caps", ShadingPattern.Property, 2, true), new KeywordEntry(KeywordTable.NoCharWrap, "nocwrap", ShadingPattern.Property), new KeywordEntry(KeywordTable.NoWordWrap, "nowwrap", ShadingPattern.Property), new KeywordEntry(KeywordTable.NoOverflow, "nooverflow", ShadingPattern.Property), 
            new KeywordEntry(KeywordTable.Direction, "rtlpar", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.Direction, "ltrpar", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.Subscript, "sub", ShadingPattern.Property), new KeywordEntry(KeywordTable.Superscript, "super", ShadingPattern.Property), new KeywordEntry(KeywordTable.NoSuperSub, "nosupersub", ShadingPattern.Property), new KeywordEntry(KeywordTable.Down, "dn", ShadingPattern.Property), new KeywordEntry(KeywordTable.Up, "up", ShadingPattern.Property), new KeywordEntry(KeywordTable.ForeColor, "cf", ShadingPattern.Property), new KeywordEntry(KeywordTable.BackColor, "cb", ShadingPattern.Property), new KeywordEntry(KeywordTable.BackColor, "highlight", ShadingPattern.Property), 
            new KeywordEntry(KeywordTable.Columns, "cols", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.RowDefaults, "trowd", ShadingPattern.Property), new KeywordEntry(KeywordTable.Row, "row", ShadingPattern.Property), new KeywordEntry(KeywordTable.Cell, "cell", ShadingPattern.Property), new KeywordEntry(KeywordTable.InTable, "intbl", ShadingPattern.Property), new KeywordEntry(KeywordTable.RowAlignment, "trql", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.RowAlignment, "trqr", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.RowAlignment, "trqc", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.RowBorder, "trbrdrt", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.RowBorder, "trbrdrb", ShadingPattern.Property, 1), 
            new KeywordEntry(KeywordTable.RowBorder, "trbrdrl", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.RowBorder, "trbrdrr", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.RowBorder, "trbrdrh", ShadingPattern.Property, 4), new KeywordEntry(KeywordTable.RowBorder, "trbrdrv", ShadingPattern.Property, 5), new KeywordEntry(KeywordTable.RowGap, "trgaph", ShadingPattern.Property), new KeywordEntry(KeywordTable.RowLeft, "trleft", ShadingPattern.Property), new KeywordEntry(KeywordTable.RowHeight, "trrh", ShadingPattern.Property), new KeywordEntry(KeywordTable.RowKeep, "trkeep", ShadingPattern.Property), new KeywordEntry(KeywordTable.CellX, "cellx", ShadingPattern.Property), new KeywordEntry(KeywordTable.CellWidth, "clwWidth", ShadingPattern.Property), 
            new KeywordEntry(KeywordTable.CellWidthUnit, "clftsWidth", ShadingPattern.Property), new KeywordEntry(KeywordTable.CellMergeFirst, "clmgf", ShadingPattern.Property), new KeywordEntry(KeywordTable.CellMerge, "clmrg", ShadingPattern.Property), new KeywordEntry(KeywordTable.TablePositionY, "tposy", ShadingPattern.Property), new KeywordEntry(KeywordTable.TablePositionX, "tposx", ShadingPattern.Property), new KeywordEntry(KeywordTable.TableTextLeft, "tdfrmtxtLeft", ShadingPattern.Property), new KeywordEntry(KeywordTable.TableTextRight, "tdfrmtxtRight", ShadingPattern.Property), new KeywordEntry(KeywordTable.TableTextTop, "tdfrmtxtTop", ShadingPattern.Property), new KeywordEntry(KeywordTable.TableTextBottom, "tdfrmtxtBottom", ShadingPattern.Property), new KeywordEntry(KeywordTable.TableWidthValue, "tableWidthValue", ShadingPattern.Property), 
            new KeywordEntry(KeywordTable.TableWidthUnit, "tableWidthUnit", ShadingPattern.Property), new KeywordEntry(KeywordTable.RowWidth, "trwWidth", ShadingPattern.Property), new KeywordEntry(KeywordTable.RowWidthUnit, "trftsWidth", ShadingPattern.Property), new KeywordEntry(KeywordTable.RowWidthBefore, "trwWidthB", ShadingPattern.Property), new KeywordEntry(KeywordTable.RowWidthBeforeUnit, "trftsWidthB", ShadingPattern.Property), new KeywordEntry(KeywordTable.RowWidthAfter, "trwWidthA", ShadingPattern.Property), new KeywordEntry(KeywordTable.RowWidthAfterUnit, "trftsWidthA", ShadingPattern.Property), new KeywordEntry(KeywordTable.CellVerticalMergeFirst, "clvmgf", ShadingPattern.Property), new KeywordEntry(KeywordTable.CellVerticalMerge, "clvmrg", ShadingPattern.Property), new KeywordEntry(KeywordTable.CellBorder, "clbrdrt", ShadingPattern.Property, 0), 
            new KeywordEntry(KeywordTable.CellBorder, "clbrdrl", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.CellBorder, "clbrdrb", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.CellBorder, "clbrdrr", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.RowAutoFit, "trautofit", ShadingPattern.Property), new KeywordEntry(KeywordTable.RowSpacing, "trspdt", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.RowSpacing, "trspdb", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.RowSpacing, "trspdl", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.RowSpacing, "trspdr", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.RowSpacingUnit, "trspdft", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.RowSpacingUnit, "trspdfb", ShadingPattern.Property, 1), 
            new KeywordEntry(KeywordTable.RowSpacingUnit, "trspdfl", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.RowSpacingUnit, "trspdfr", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.CellFitText, "clFitText", ShadingPattern.Property), new KeywordEntry(KeywordTable.CellNoWrap, "clNoWrap", ShadingPattern.Property), new KeywordEntry(KeywordTable.CellPadding, "clpadt", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.CellPadding, "clpadb", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.CellPadding, "clpadl", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.CellPadding, "clpadr", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.CellPaddingUnit, "clpadft", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.CellPaddingUnit, "clpadfl", ShadingPattern.Property, 2), 
            new KeywordEntry(KeywordTable.CellPaddingUnit, "clpadfb", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.CellPaddingUnit, "clpadfr", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.RowPadding, "trpaddt", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.RowPadding, "trpaddb", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.RowPadding, "trpaddl", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.RowPadding, "trpaddr", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.RowPaddingUnit, "trpaddft", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.RowPaddingUnit, "trpaddfl", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.RowPaddingUnit, "trpaddfb", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.RowPaddingUnit, "trpaddfr", ShadingPattern.Property, 3), 
            new KeywordEntry(KeywordTable.NestCell, "nestcell", ShadingPattern.Property), new KeywordEntry(KeywordTable.NestRow, "nestrow", ShadingPattern.Property), new KeywordEntry(KeywordTable.NestTableProperties, "nesttableprops", ShadingPattern.Destination), new KeywordEntry(KeywordTable.NoNestTables, "nonesttables", ShadingPattern.Destination), new KeywordEntry(KeywordTable.NestingLevel, "itap", ShadingPattern.Property), new KeywordEntry(KeywordTable.CellBackgroundPattern, "clbghoriz", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.CellBackgroundPattern, "clbgvert", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.CellBackgroundPattern, "clbgfdiag", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.CellBackgroundPattern, "clbgbdiag", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.CellBackgroundPattern, "clbgcross", ShadingPattern.Property, 4), 
            new KeywordEntry(KeywordTable.CellBackgroundPattern, "clbgdcross", ShadingPattern.Property, 5), new KeywordEntry(KeywordTable.CellBackgroundPattern, "clbgdkhor", ShadingPattern.Property, 6), new KeywordEntry(KeywordTable.CellBackgroundPattern, "clbgdkvert", ShadingPattern.Property, 7), new KeywordEntry(KeywordTable.CellBackgroundPattern, "clbgdkfdiag", ShadingPattern.Property, 8), new KeywordEntry(KeywordTable.CellBackgroundPattern, "clbgdkbdiag", ShadingPattern.Property, 9), new KeywordEntry(KeywordTable.CellBackgroundPattern, "clbgdkcross", ShadingPattern.Property, 10), new KeywordEntry(KeywordTable.CellBackgroundPattern, "clbgdkdcross", ShadingPattern.Property, 11), new KeywordEntry(KeywordTable.CellPatternForeColor, "clcfpat", ShadingPattern.Property), new KeywordEntry(KeywordTable.CellPatternBackColor, "clcbpat", ShadingPattern.Property), new KeywordEntry(KeywordTable.CellShading, "clshdng", ShadingPattern.Property), 
            new KeywordEntry(KeywordTable.CellPatternBackColorRaw, "clcbpatraw", ShadingPattern.Property), new KeywordEntry(KeywordTable.CellVerticalAlignment, "clvertalt", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.CellVerticalAlignment, "clvertalc", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.CellVerticalAlignment, "clvertalb", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.CellVerticalAlignment, "cltxlrtb", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.CellVerticalAlignment, "cltxtbrl", ShadingPattern.Property, 4), new KeywordEntry(KeywordTable.CellVerticalAlignment, "cltxbtlr", ShadingPattern.Property, 5), new KeywordEntry(KeywordTable.CellVerticalAlignment, "cltxlrtbv", ShadingPattern.Property, 6), new KeywordEntry(KeywordTable.CellVerticalAlignment, "cltxtbrlv", ShadingPattern.Property, 7), new KeywordEntry(KeywordTable.BorderStyle, "brdrs", ShadingPattern.Property, 0), 
            new KeywordEntry(KeywordTable.BorderStyle, "brdrth", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.BorderStyle, "brdrsh", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.BorderStyle, "brdrdb", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.BorderStyle, "brdrdot", ShadingPattern.Property, 4), new KeywordEntry(KeywordTable.BorderStyle, "brdrdash", ShadingPattern.Property, 5), new KeywordEntry(KeywordTable.BorderStyle, "brdrhair", ShadingPattern.Property, 6), new KeywordEntry(KeywordTable.BorderStyle, "brdrdashsm", ShadingPattern.Property, 7), new KeywordEntry(KeywordTable.BorderStyle, "brdrdashd", ShadingPattern.Property, 8), new KeywordEntry(KeywordTable.BorderStyle, "brdrdashdd", ShadingPattern.Property, 9), new KeywordEntry(KeywordTable.BorderStyle, "brdrtriple", ShadingPattern.Property, 10), 
            new KeywordEntry(KeywordTable.BorderStyle, "brdrtnthsg", ShadingPattern.Property, 11), new KeywordEntry(KeywordTable.BorderStyle, "brdrthtnsg", ShadingPattern.Property, 12), new KeywordEntry(KeywordTable.BorderStyle, "brdrtnthtnsg", ShadingPattern.Property, 13), new KeywordEntry(KeywordTable.BorderStyle, "brdrtnthmg", ShadingPattern.Property, 14), new KeywordEntry(KeywordTable.BorderStyle, "brdrthtnmg", ShadingPattern.Property, 15), new KeywordEntry(KeywordTable.BorderStyle, "brdrtnthtnmg", ShadingPattern.Property, 16), new KeywordEntry(KeywordTable.BorderStyle, "brdrtnthlg", ShadingPattern.Property, 17), new KeywordEntry(KeywordTable.BorderStyle, "brdrthtnlg", ShadingPattern.Property, 18), new KeywordEntry(KeywordTable.BorderStyle, "brdrtnthtnlg", ShadingPattern.Property, 19), new KeywordEntry(KeywordTable.BorderStyle, "brdrwavy", ShadingPattern.Property, 20), 
            new KeywordEntry(KeywordTable.BorderStyle, "brdrwavydb", ShadingPattern.Property, 21), new KeywordEntry(KeywordTable.BorderStyle, "brdrdashdotstr", ShadingPattern.Property, 22), new KeywordEntry(KeywordTable.BorderStyle, "brdremboss", ShadingPattern.Property, 23), new KeywordEntry(KeywordTable.BorderStyle, "brdrengrave", ShadingPattern.Property, 24), new KeywordEntry(KeywordTable.BorderWidth, "brdrw", ShadingPattern.Property), new KeywordEntry(KeywordTable.BorderColor, "brdrcf", ShadingPattern.Property), new KeywordEntry(KeywordTable.BorderSpace, "brsp", ShadingPattern.Property), new KeywordEntry(KeywordTable.SectionBreak, "sbknone", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.SectionBreak, "sbkcol", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.SectionBreak, "sbkeven", ShadingPattern.Property, 2), 
            new KeywordEntry(KeywordTable.SectionBreak, "sbkodd", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.SectionBreak, "sbkpage", ShadingPattern.Property, 4), new KeywordEntry(KeywordTable.PageNumberX, "pgnx", ShadingPattern.Property, true), new KeywordEntry(KeywordTable.PageNumberY, "pgny", ShadingPattern.Property, true), new KeywordEntry(KeywordTable.FacingPages, "facingp", ShadingPattern.Property, 1, true), new KeywordEntry(KeywordTable.Landscape, "landscape", ShadingPattern.Property, 1, true), new KeywordEntry(KeywordTable.PageNumberStart, "pgnstart", ShadingPattern.Property, 1, true), new KeywordEntry(KeywordTable.PageNumberFormat, "pgndec", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.PageNumberFormat, "pgnucrm", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.PageNumberFormat, "pgnlcrm", ShadingPattern.Property, 2), 
            new KeywordEntry(KeywordTable.PageNumberFormat, "pgnucltr", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.PageNumberFormat, "pgnlcltr", ShadingPattern.Property, 4), new KeywordEntry(KeywordTable.Alignment, "qc", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.Alignment, "ql", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.Alignment, "qr", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.Alignment, "qj", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.Alignment, "qd", ShadingPattern.Property, 6), new KeywordEntry(KeywordTable.PaperWidth, "paperw", ShadingPattern.Property, 0x2fd0, true), new KeywordEntry(KeywordTable.PaperHeight, "paperh", ShadingPattern.Property, 0x3c78, true), new KeywordEntry(KeywordTable.MarginLeft, "margl", ShadingPattern.Property, 0x708, true), 
            new KeywordEntry(KeywordTable.MarginRight, "margr", ShadingPattern.Property, 0x708, true), new KeywordEntry(KeywordTable.MarginTop, "margt", ShadingPattern.Property, 0x5a0, true), new KeywordEntry(KeywordTable.MarginBottom, "margb", ShadingPattern.Property, 0x5a0, true), new KeywordEntry(KeywordTable.ParagraphDefault, "pard", ShadingPattern.Property), new KeywordEntry(KeywordTable.SpaceBefore, "sb", ShadingPattern.Property, true), new KeywordEntry(KeywordTable.SpaceAfter, "sa", ShadingPattern.Property, true), new KeywordEntry(KeywordTable.LineSpacing, "sl", ShadingPattern.Property, true), new KeywordEntry(KeywordTable.LineSpacingMultiple, "slmult", ShadingPattern.Property, true), new KeywordEntry(KeywordTable.Character, "~", ShadingPattern.Character, 0x20), new KeywordEntry(KeywordTable.Character, "bullet", ShadingPattern.UnicodeCharacter, 0x2022), 
            new KeywordEntry(KeywordTable.Character, "lquote", ShadingPattern.UnicodeCharacter, 0x2018), new KeywordEntry(KeywordTable.Character, "rquote", ShadingPattern.UnicodeCharacter, 0x2019), new KeywordEntry(KeywordTable.Character, "endash", ShadingPattern.UnicodeCharacter, 0x2013), new KeywordEntry(KeywordTable.Character, "emdash", ShadingPattern.UnicodeCharacter, 0x2014), new KeywordEntry(KeywordTable.Character, "ldblquote", ShadingPattern.UnicodeCharacter, 0x201c), new KeywordEntry(KeywordTable.Character, "rdblquote", ShadingPattern.UnicodeCharacter, 0x201d), new KeywordEntry(KeywordTable.SkipDestination, "author", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "buptim", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "comment", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "creatim", ShadingPattern.Destination), 
            new KeywordEntry(KeywordTable.SkipDestination, "doccomm", ShadingPattern.Destination), new KeywordEntry(KeywordTable.ColorTable, "colortbl", ShadingPattern.Destination), new KeywordEntry(KeywordTable.FontTable, "fonttbl", ShadingPattern.Destination), new KeywordEntry(KeywordTable.Picture, "pict", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "footer", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "footerf", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "footerl", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "footerr", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "footnote", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "ftncn", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "ftnsep", ShadingPattern.Destination), 
            new KeywordEntry(KeywordTable.SkipDestination, "ftnsepc", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "header", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "headerf", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "headerl", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "headerr", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "info", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "keywords", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "operator", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "printim", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "private1", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "revtim", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "rxe", ShadingPattern.Destination), new KeywordEntry(KeywordTable.StyleSheet, "stylesheet", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "subject", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "tc", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "title", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "txe", ShadingPattern.Destination), new KeywordEntry(KeywordTable.SkipDestination, "xe", ShadingPattern.Destination), 
            new KeywordEntry(KeywordTable.Character, "{", ShadingPattern.Character, 0x7b), new KeywordEntry(KeywordTable.Character, "}", ShadingPattern.Character, 0x7d), new KeywordEntry(KeywordTable.Character, @"\", ShadingPattern.Character, 0x5c), new KeywordEntry(KeywordTable.Rtf, "rtf", ShadingPattern.Header), new KeywordEntry(KeywordTable.Ansi, "ansi", ShadingPattern.Header), new KeywordEntry(KeywordTable.Mac, "mac", ShadingPattern.Header), new KeywordEntry(KeywordTable.Pc, "pc", ShadingPattern.Header), new KeywordEntry(KeywordTable.Pca, "pca", ShadingPattern.Header), new KeywordEntry(KeywordTable.AnsiCodePage, "ansicpg", ShadingPattern.Header), new KeywordEntry(KeywordTable.DefaultFont, "deff", ShadingPattern.Header), new KeywordEntry(KeywordTable.DefaultLanguage, "deflang", ShadingPattern.Header), new KeywordEntry(KeywordTable.Language, "lang", ShadingPattern.Property), new KeywordEntry(KeywordTable.LanguageFarEast, "langfe", ShadingPattern.Property), 
            new KeywordEntry(KeywordTable.DefaultTab, "deftab", ShadingPattern.Header), new KeywordEntry(KeywordTable.TabPosition, "tx", ShadingPattern.Property), new KeywordEntry(KeywordTable.BarTab, "tb", ShadingPattern.Property), new KeywordEntry(KeywordTable.TabAlignment, "tqr", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.TabAlignment, "tqc", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.TabAlignment, "tqdec", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.TabLeader, "tldot", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.TabLeader, "tlhyph", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.TabLeader, "tlul", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.TabLeader, "tlth", ShadingPattern.Property, 4), new KeywordEntry(KeywordTable.TabLeader, "tleq", ShadingPattern.Property, 5), new KeywordEntry(KeywordTable.WidowControl, "widowctrl", ShadingPattern.Property), 
            new KeywordEntry(KeywordTable.WidowControlParagraph, "nowidctlpar", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.WidowControlParagraph, "widctlpar", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.AutoSpaceAlpha, "aspalpha", ShadingPattern.Property), new KeywordEntry(KeywordTable.AutoSpaceNumeric, "aspnum", ShadingPattern.Property), new KeywordEntry(KeywordTable.FontAlignment, "faauto", ShadingPattern.Property, 0), new KeywordEntry(KeywordTable.FontAlignment, "fahang", ShadingPattern.Property, 1), new KeywordEntry(KeywordTable.FontAlignment, "facenter", ShadingPattern.Property, 2), new KeywordEntry(KeywordTable.FontAlignment, "faroman", ShadingPattern.Property, 3), new KeywordEntry(KeywordTable.FontAlignment, "favar", ShadingPattern.Property, 4), new KeywordEntry(KeywordTable.FontAlignment, "fafixed", ShadingPattern.Property, 5), new KeywordEntry(KeywordTable.Page, "page", ShadingPattern.Special), 
            new KeywordEntry(KeywordTable.Binary, "bin", ShadingPattern.Special), new KeywordEntry(KeywordTable.IgnorableDestination, "*", ShadingPattern.Special), new KeywordEntry(KeywordTable.HexChar, "'", ShadingPattern.Special), new KeywordEntry(KeywordTable.Paragraph, "par", ShadingPattern.Special), new KeywordEntry(KeywordTable.Paragraph, "line", ShadingPattern.Special), new KeywordEntry(KeywordTable.Paragraph, "\x0a", ShadingPattern.Special), new KeywordEntry(KeywordTable.Paragraph, "\x0d", ShadingPattern.Special), new KeywordEntry(KeywordTable.Character, "tab", ShadingPattern.Character, 9), new KeywordEntry(KeywordTable.Style, "s", ShadingPattern.Property) };

        /// <summary>
        /// Stays null until the first TryGetKeyword call fills it, and that null is the signal the
        /// first call tests. It is read and written only while the lock on entries is held.
        /// </summary>
        private static Hashtable keywordIndex = null;

        /// <summary>
        /// One row of the table. As a struct it is copied on each read out of the array. Each of
        /// its four constructors assigns all six fields explicitly, including a DefaultValue of 0
        /// where the constructor takes no value.
        /// </summary>
        internal struct KeywordEntry
        {
            /// <summary>
            /// The kind a caller acts on. Several keywords can share one Kind and differ only by
            /// DefaultValue, as the twelve CellBackgroundPattern entries numbered 0 to 11 do.
            /// </summary>
            public KeywordTable Kind;
            /// <summary>
            /// The exact lookup key. Besides words, the table has single-character keys such as
            /// "*", "'" and "~". It also has one key holding a single line-feed character and one
            /// holding a single carriage-return character, and both map to Paragraph like "par" and
            /// "line".
            /// </summary>
            public string Keyword;
            /// <summary>
            /// The category that sorts entries into groups such as Property, Destination, Header,
            /// Special, Character and UnicodeCharacter. The table only stores it and does not act
            /// on it.
            /// </summary>
            public ShadingPattern Category;
            /// <summary>
            /// True only for entries built by the two constructors that take an int. Entries
            /// without a default still carry DefaultValue 0, so a reader must check this flag
            /// rather than trust a zero.
            /// </summary>
            public bool HasDefault;
            /// <summary>
            /// True only for entries built with a true bool argument, such as "b", "i", "paperw"
            /// and "sb". Entries built without a bool argument get false.
            /// </summary>
            public bool ParsesParameter;
            /// <summary>
            /// The default or fixed value for the keyword. It can be a variant number, such as 3
            /// for "uldb", a preset value, such as the one on "paperw", or a character code for
            /// Character and UnicodeCharacter entries.
            /// </summary>
            public int DefaultValue;
            /// <summary>
            /// Sets HasDefault to true and takes ParsesParameter from the caller, so the entry has
            /// both a value and a caller-chosen parsing flag. For example, "caps" gets DefaultValue
            /// 2 with ParsesParameter true.
            /// </summary>
            public KeywordEntry(KeywordTable id, string keyword, ShadingPattern type, int defaultValue, bool bParseParam)
            {
                this.Kind = id;
                this.Keyword = keyword;
                this.Category = type;
                this.HasDefault = true;
                this.ParsesParameter = bParseParam;
                this.DefaultValue = defaultValue;
            }

            /// <summary>
            /// For entries with no default. HasDefault is false and DefaultValue is 0, and only
            /// ParsesParameter comes from the caller, as "pgnx" and "sb" do with true.
            /// </summary>
            public KeywordEntry(KeywordTable id, string keyword, ShadingPattern type, bool bParseParam)
            {
                this.Kind = id;
                this.Keyword = keyword;
                this.Category = type;
                this.HasDefault = false;
                this.ParsesParameter = bParseParam;
                this.DefaultValue = 0;
            }

            /// <summary>
            /// Chosen when an int is passed without a bool. HasDefault is true and ParsesParameter
            /// is false, so DefaultValue acts as a fixed value, as for "qc" with 1 or "tab" with
            /// its character code.
            /// </summary>
            public KeywordEntry(KeywordTable id, string keyword, ShadingPattern type, int constValue)
            {
                this.Kind = id;
                this.Keyword = keyword;
                this.Category = type;
                this.HasDefault = true;
                this.DefaultValue = constValue;
                this.ParsesParameter = false;
            }

            /// <summary>
            /// A bare entry with neither flag set and DefaultValue 0. It is used for destinations
            /// such as "fonttbl" and for keywords such as "par" and "pard".
            /// </summary>
            public KeywordEntry(KeywordTable id, string keyword, ShadingPattern type)
            {
                this.Kind = id;
                this.Keyword = keyword;
                this.Category = type;
                this.ParsesParameter = false;
                this.DefaultValue = 0;
                this.HasDefault = false;
            }
        }
    }
}
