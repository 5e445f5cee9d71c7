/*
 * Six shared static Hashtables. None is initialized here, so each stays null until it is assigned.
 * Their untyped keys and values need casts on read.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

internal class LookupTables 
{
    internal static System.Collections.Hashtable ObjectCache;
    internal static System.Collections.Hashtable NameIndex;
    internal static System.Collections.Hashtable IdIndex;
    internal static System.Collections.Hashtable StyleIndex;
    internal static System.Collections.Hashtable ColorIndex;
    internal static System.Collections.Hashtable FontIndex;
}
