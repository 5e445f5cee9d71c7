/*
 * Single flag valued 1. The default value 0 has no name.
 */
namespace ac
{
    internal enum FontFlags
    {
        Value1 = 1,
    }
}
