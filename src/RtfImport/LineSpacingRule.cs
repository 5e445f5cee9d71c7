/*
 * Three members, normal, skip and ASCII, valued 0, 1 and 2.
 */
namespace RtfImport
{
    internal enum LineSpacingRule
    {
        normal = 0,
        skip = 1,
        ASCII = 2,
    }
}
