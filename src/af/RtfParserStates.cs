/*
 * Four state enums with gaps and negative values. Each includes 0, so a default value is always a
 * named member.
 */
namespace af
{
    internal enum ParseResult
    {
        Value0 = 0,
        Value1 = 1,
        Value9 = 9,
        ValueMinus1 = -1,
    }

    internal enum RtfFlowState
    {
        ValueMinus1 = -1,
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
    }

    internal enum RtfStatus
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        ValueMinus1 = -1,
        ValueMinus2 = -2,
        ValueMinus3 = -3,
        ValueMinus4 = -4,
        ValueMinus5 = -5,
        ValueMinus6 = -6,
    }

    internal enum RtfScope
    {
        /// <summary>
        /// Value1 is declared before Value0, but each member's number, not its position, decides
        /// comparisons and casts.
        /// </summary>
        Value1 = 1,
        Value2 = 2,
        Value0 = 0,
    }
}
