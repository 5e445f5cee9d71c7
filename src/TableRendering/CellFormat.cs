/*
 * Holds the per-cell text formatting values that a table cell carries, a byte of bit flags, and a
 * block of integer code constants. CellFormat.Clone assigns each of its fields into a new
 * instance, and TableCell's Clone relies on it to give a copied cell its own format object.
 */
namespace TableRendering 
{
using System;


    internal class CellFormat : ICloneable
    {
        /// <summary>
        /// Combined from CellFormatFlag values; bits 1, 2, 4 and 8 all fit in the low nibble, so
        /// FlagBit1 | FlagBit4 stores 5.
        /// </summary>
        internal byte Flags = 0;

        /// <summary>
        /// Assigns all thirteen fields, Flags included, one by one into a fresh CellFormat;
        /// TableCell's Clone clears Flags on the result straight after calling this.
        /// </summary>
        public object Clone()
        {
            var clone = new CellFormat();
            clone.Alignment = Alignment;
            clone.Unit = Unit;
            clone.Padding = Padding;
            clone.Spacing = Spacing;
            clone.Bold = Bold;
            clone.Italic = Italic;
            clone.Underline = Underline;
            clone.Strikeout = Strikeout;
            clone.WordWrap = WordWrap;
            clone.Hidden = Hidden;
            clone.Indent = Indent;
            clone.Tab = Tab;
            clone.Flags = Flags;
            return clone;
        }

        internal int Alignment = 0;
        internal DataDynamics.ActiveReports.NumericUnit Unit = new DataDynamics.ActiveReports.NumericUnit();
        internal int Padding = 0;
        internal int Spacing = 0;
        internal bool Bold = false;
        internal bool Italic = false;
        internal bool Underline = false;
        internal bool Strikeout = false;
        internal bool WordWrap = false;
        internal bool Hidden = false;
        internal int Indent = 0;
        internal int Tab = 0;


        /// <summary>
        /// Each value is a distinct power of two, so several flags can be OR-ed into Flags and
        /// tested with a bitwise AND.
        /// </summary>
        internal enum CellFormatFlag
        {
            FlagBit1 = 1,
            FlagBit2 = 2,
            FlagBit4 = 4,
            FlagBit8 = 8
        }


        public CellFormat()
        {
        }
    }

    /// <summary>
    /// Integer constants numbered 0 through 24 with no behaviour of their own; the constructor does
    /// nothing.
    /// </summary>
    internal class CellCodes
    {
        internal const int Code0 = 0;
        internal const int Code1 = 1;
        internal const int Code2 = 2;
        internal const int Code3 = 3;
        internal const int Code4 = 4;
        internal const int Code5 = 5;
        internal const int Code6 = 6;
        internal const int Code7 = 7;
        internal const int Code8 = 8;
        internal const int Code9 = 9;
        internal const int Code10 = 10;
        internal const int Code11 = 11;
        internal const int Code12 = 12;
        internal const int Code13 = 13;
        internal const int Code14 = 14;
        internal const int Code15 = 15;
        internal const int Code16 = 16;
        internal const int Code17 = 17;
        internal const int Code18 = 18;
        internal const int Code19 = 19;
        internal const int Code20 = 20;
        internal const int Code21 = 21;
        internal const int Code22 = 22;
        internal const int Code23 = 23;
        internal const int Code24 = 24;

        public CellCodes()
        {
        }
    }
}
