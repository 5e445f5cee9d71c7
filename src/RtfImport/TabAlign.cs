/*
 * Enum of five contiguous values, 0 through 4, whose default is Value0.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace RtfImport
{
    internal enum TabAlign
	{
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
        Value4 = 4,
    }
}
