namespace af
{
    /// <summary>
    /// Data of an RtfEventHandler event.
    /// </summary>
    internal class RtfEventArgs : System.EventArgs
    {
    }
}
