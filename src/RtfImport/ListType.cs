/*
 * Enum of four contiguous values, 0 through 3.
 */
using System.Drawing.Design;
using System.Windows.Forms;

namespace RtfImport
{
	internal enum ListType
    {
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
        Value3 = 3,
    }
}
