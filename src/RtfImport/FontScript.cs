/*
 * Enum of three contiguous values, 0 through 2.
 */
using System.Windows.Forms;

namespace RtfImport
{
	internal enum FontScript 
	{
        Value0 = 0,
        Value1 = 1,
        Value2 = 2,
    }
}
