namespace RtfImport
{
    /// <summary>
    /// Values run from 0 to 5 with no gaps; keep them in order if the ints are stored or compared.
    /// </summary>
    internal enum ShadingPattern
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
        Value5 = 5,
    }
}
