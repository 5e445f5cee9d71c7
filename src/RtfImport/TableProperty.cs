namespace RtfImport
{
    /// <summary>
    /// Only 0 to 8 are defined; a cast of any other int matches no member.
    /// </summary>
    internal enum TableProperty
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
        Value5 = 5,
        Value6 = 6,
        Value7 = 7,
        Value8 = 8,
    }
}
