/*
 * Declares internal barcode enums, each member with an explicit number.
 */
using System;

namespace GrapeCity.DD.BarCode.ValueType
{
    /// <summary>
    /// No member is 0, so an unassigned BarCodeMode field matches no named member.
    /// </summary>
    internal enum BarCodeMode
    {
        Milli = 1,
        Inch = 2,
        Point = 3,
        Twips = 4,
        Pixel = 5
    }

    internal enum BarCodeFormat
    {
        Format1 = 1,
        Format2 = 2,
        Format3 = 3
    }

    /// <summary>
    /// Each member's number equals its angle in degrees, so casting to int gives 0, 90, 180 or 270.
    /// </summary>
    internal enum RotationAngle
    {
        Rotate0 = 0,
        Rotate90 = 90,
        Rotate180 = 180,
        Rotate270 = 270
    }

    /// <summary>
    /// Members are listed out of numeric order, and the numbers skip values such as 2 and 11.
    /// </summary>
    internal enum BarCodeSymbology
    {
        Symbology6 = 6,
        Symbology7 = 7,
        Symbology8 = 8,
        Symbology1 = 1,
        Symbology4 = 4,
        Symbology5 = 5,
        Symbology9 = 9,
        Symbology10 = 10,
        Symbology13 = 13,
        Symbology17 = 17,
        Symbology18 = 18,
        Symbology3 = 3,
        Symbology19 = 19,
        Symbology20 = 20
    }

    internal enum BarCodeEncoding
    {
        None = 0,
        Default = 1,
        Center = 2,
        Right = 3,
        Justify = 4
    }
}
