/*
 * Enum of five contiguous values, 0 through 4.
 */
namespace RtfImport
{
    internal enum BorderType
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
    }
}
