namespace MivoVia
{
    public enum ddFontStyleTypes
    {
        Normal = 0,
        Italic = 1,
        Oblique = 2,
        Inherit = 3,
    }

    /// <summary>
    /// The keywords use 0 to 4 and the numeric weights use their own values, so a weight like 700
    /// casts straight to dd700 with no mapping. Normal is 3, not 400.
    /// </summary>
    public enum ddFontWeightTypes
    {
        Lighter = 0,
        Bolder = 1,
        Bold = 2,
        Normal = 3,
        Inherit = 4,
        dd100 = 100,
        dd200 = 200,
        dd300 = 300,
        dd400 = 400,
        dd500 = 500,
        dd600 = 600,
        dd700 = 700,
        dd800 = 800,
        dd900 = 900,
    }

    /// <summary>
    /// There is no 0 member, so default(ddTextAlignTypes) names no alignment.
    /// </summary>
    public enum ddTextAlignTypes
    {
        Left = 1,
        Right = 2,
        Center = 3,
        Justify = 4,
        Inherit = 5,
    }

    /// <summary>
    /// Bit flags: Underline 1, Overline 2, Linethrough 4 and Blink 8 combine by OR, for example
    /// Blink_Underline is 8+1=9 and all four make 15. Inherit is 16, outside the combinations. Some
    /// names share a value (14 has two), so ToString may return either one.
    /// </summary>
    public enum ddTextDecorationTypes
    {
        None = 0,
        Underline = 1,
        Overline = 2,
        Linethrough = 4,
        Blink = 8,
        Inherit = 16,
        Blink_Overline = 10,
        Blink_Linethrough = 12,
        Blink_Underline = 9,
        Blink_Overline_Linethrough = 14,
        Blink_Overline_Underline = 11,
        Blink_Overline_Linethrough_Underline = 15,
        Blink_Linethrough_Underline = 13,
        Blink_Linethrough_Overline = 14,
        Linethrough_Overline = 6,
        Linethrough_Underline = 5,
        Linethrough_Overline_Underline = 7,
        Overline_Underline = 3,
    }

    /// <summary>
    /// Inherit is 0 and is the default value; the real alignments start at 10.
    /// </summary>
    public enum ddVerticalAlignTypes
    {
        BaseLine = 10,
        Sub = 11,
        Super = 12,
        Top = 13,
        TextTop = 14,
        Middle = 15,
        TextBottom = 16,
        Bottom = 17,
        Inherit = 0,
    }

    /// <summary>
    /// Values run from 0 to 3, and Inherit is last.
    /// </summary>
    public enum ddWhiteSpaceTypes
    {
        Normal = 0,
        Pre = 1,
        NoWrap = 2,
        Inherit = 3,
    }
}
