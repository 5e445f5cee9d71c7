/*
 * Six values, 0 to 5, each paired with a short alias of the same value, so ToString may return
 * either name.
 */
namespace RtfImport
{
    internal enum ShadingPattern
    {
        Property = 0, cwf = Property,
        Character = 1, cwd = Character,
        UnicodeCharacter = 2, cwc = UnicodeCharacter,
        Destination = 3, cws = Destination,
        Header = 4, cwp = Header,
        Special = 5, cwi = Special,
    }
}
