namespace DataDynamics.ActiveReports.Options
{
    /// <summary>
    /// Determines the shape of pdf417
    /// </summary>
    public enum PDF417Type
    {
        /// <summary>
        /// Normal type
        /// </summary>
        Normal,
        /// <summary>
        /// Simple type
        /// </summary>
        Simple
    }
}
