/*
 * Seventeen values, 0 to 16. Value 0 is success, 1 to 11 carry names such as stackUnderflow and
 * streamEnd, and 12 to 16 are named only by their numbers.
 */
namespace RtfImport
{
    internal enum CharProperty
    {
        success = 0,
        stackUnderflow = 1,
        wrongOrder = 2,
        underbrace = 3,
        badNumber = 4,
        invalidKeyword = 5,
        invalidRtfDocument = 6,
        outOfMem = 7,
        streamEnd = 8,
        cwUnknown = 9,
        binCopyStringError = 10,
        NoGroupFontKeywordSpecified = 11,
        Value12 = 12,
        Value13 = 13,
        Value14 = 14,
        Value15 = 15,
        Value16 = 16,
    }
}
