using System;

namespace DataDynamics.ActiveReports
{
    /// <summary>
    /// Defines the position of a barcode caption
    /// </summary>
    public enum BarCodeCaptionPosition
    {
        /// <summary>
        /// The stored numbers are part of the contract, so existing members must keep their values
        /// when new ones are added.
        /// </summary>
        None = 0,
        Above = 1,
        Below = 2
    }

    /// <summary>
    /// Defines the direction in which a barcode is drawn
    /// </summary>
    public enum BarCodeDirection
    {
        LeftToRight = 0,
        RightToLeft = 1,
        TopToBottom = 2,
        BottomToTop = 3
    }

    /// <summary>
    /// Defines the symbology of a barcode. The numbers are stored in layouts; linear styles are
    /// numbered below 24 and two-dimensional or stacked ones from 24.
    /// </summary>
    public enum BarCodeStyle
    {
        /// <summary>
        /// Code 39 (3 of 9): digits, capital letters, space and - . $ / + %
        /// </summary>
        Ansi39 = 0,
        /// <summary>
        /// Code 128, switching code sets A, B and C as the data needs
        /// </summary>
        Code128 = 1,
        /// <summary>
        /// GS1-128 (UCC/EAN-128): Code 128 with FNC1 after the start character
        /// </summary>
        EAN128 = 2,
        /// <summary>
        /// GS1-128 where each line break of the text becomes an FNC1 separator
        /// </summary>
        EAN128FNC1 = 3,
        /// <summary>
        /// Code 49 (stacked)
        /// </summary>
        Code49 = 24,
        /// <summary>
        /// PDF417 (stacked)
        /// </summary>
        PDF417 = 25,
        /// <summary>
        /// QR Code (matrix)
        /// </summary>
        QRCode = 26
    }

    /// <summary>
    /// Defines the alignment of a cell's content
    /// </summary>
    public enum CellAlignmentTypes
    {
        Near = 0,
        Center = 1,
        Far = 2
    }

    /// <summary>
    /// Defines the order in which columns are filled
    /// </summary>
    public enum ColumnDirection
    {
        DownAcross = 0,
        AcrossDown = 1
    }

    /// <summary>
    /// Defines the data type of a field
    /// </summary>
    public enum FieldTypeEnum
    {
        None = 0,
        String = 1,
        Date = 2,
        Int32 = 3,
        Float = 4,
        Double = 5,
        Boolean = 6
    }

    /// <summary>
    /// Defines how a group is kept together on a page
    /// </summary>
    public enum GroupKeepTogether
    {
        None = 0,
        FirstDetail = 1,
        All = 2
    }

    /// <summary>
    /// Defines the format of a rendered image
    /// </summary>
    public enum ImageTypes
    {
        Metafile = 0,
        PNG = 1
    }

    /// <summary>
    /// Defines the layout actions taken after a section is processed
    /// </summary>
    [Flags]
    public enum LayoutAction
    {
        /// <summary>
        /// Flag values are powers of two so that actions can be combined, for example PrintSection
        /// | NextRecord equals 5.
        /// </summary>
        PrintSection = 1,
        MoveLayout = 2,
        NextRecord = 4
    }

    /// <summary>
    /// Defines the style of a line
    /// </summary>
    public enum LineStyle
    {
        Transparent = 0,
        Solid = 1,
        Dash = 2,
        Dot = 3,
        DashDot = 4,
        DashDotDot = 5
    }

    /// <summary>
    /// Defines when a new column is started
    /// </summary>
    public enum NewColumn
    {
        /// <summary>
        /// BeforeAfter equals Before plus After in value (1 + 2 = 3), but the enum is not marked
        /// with the Flags attribute.
        /// </summary>
        None = 0,
        Before = 1,
        After = 2,
        BeforeAfter = 3
    }

    /// <summary>
    /// Defines when a new page is started
    /// </summary>
    public enum NewPage
    {
        None = 0,
        Before = 1,
        After = 2,
        BeforeAfter = 3
    }

    /// <summary>
    /// Defines how a section is repeated
    /// </summary>
    public enum RepeatStyle
    {
        None = 0,
        OnPage = 1,
        OnColumn = 2,
        All = 3,
        /// <summary>
        /// OnPageIncludeNoDetail comes after All in numbering, so members cannot be ordered by how
        /// widely they repeat.
        /// </summary>
        OnPageIncludeNoDetail = 4
    }

    /// <summary>
    /// Defines the format of rich text content
    /// </summary>
    public enum RichTextType
    {
        Rtf = 0,
        Html = 1,
        Text = 2
    }

    /// <summary>
    /// Defines the type of a shape
    /// </summary>
    public enum ShapeType
    {
        Rectangle = 0,
        Ellipse = 1,
        RoundRect = 2
    }

    /// <summary>
    /// Defines how an image is sized within a control
    /// </summary>
    public enum SizeModes
    {
        Clip = 0,
        Stretch = 1,
        Zoom = 2
    }

    /// <summary>
    /// Defines the function used to compute a summary
    /// </summary>
    public enum SummaryFunc
    {
        /// <summary>
        /// Members 9 to 15 repeat the functions at 1 to 8 with a D prefix, so each D member is its
        /// plain counterpart plus 8 (Avg 1, DAvg 10); Sum is the only plain member without a D
        /// counterpart at 8.
        /// </summary>
        Sum = 0,
        Avg = 1,
        Count = 2,
        Min = 3,
        Max = 4,
        Var = 5,
        VarP = 6,
        StdDev = 7,
        StdDevP = 8,
        DSum = 9,
        DAvg = 10,
        DCount = 11,
        DVar = 12,
        DVarP = 13,
        DStdDev = 14,
        DStdDevP = 15
    }

    /// <summary>
    /// Defines how a summary is accumulated
    /// </summary>
    public enum SummaryRunning
    {
        /// <summary>
        /// None is 0, so a default-initialized field or variable of this type means no running
        /// accumulation.
        /// </summary>
        None = 0,
        Group = 1,
        All = 2
    }

    /// <summary>
    /// Defines the kind of a summary
    /// </summary>
    public enum SummaryType
    {
        None = 0,
        GrandTotal = 1,
        PageTotal = 2,
        SubTotal = 3,
        PageCount = 4
    }

    /// <summary>
    /// Defines a unit of measure
    /// </summary>
    public enum UnitType
    {
        /// <summary>
        /// Auto is 0, so a default-initialized unit value reads as Auto.
        /// </summary>
        Auto = 0,
        Pixel = 1,
        Percentage = 2,
        Inches = 3,
        Twips = 4
    }
}
