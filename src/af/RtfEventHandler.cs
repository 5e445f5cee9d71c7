/*
 * Returns int. When several handlers are attached, the invocation yields the last handler's
 * result.
 */
namespace af
{
    internal delegate int RtfEventHandler(object sender, RtfEventArgs eventArgs);
}
