namespace RtfImport
{
    /// <summary>
    /// Only 0 to 2 are defined; a cast of any other int matches no member.
    /// </summary>
    internal enum LineSpacingRule
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
    }
}
