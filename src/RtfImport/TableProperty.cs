/*
 * Nine contiguous values: eight short names for 0 to 7, then Value8.
 */
namespace RtfImport
{
    internal enum TableProperty
    {
        dkf = 0,
        dkg = 1,
        dkh = 2,
        dki = 3,
        dkj = 4,
        dkk = 5,
        dkl = 6,
        dkm = 7,
        Value8 = 8,
    }
}
