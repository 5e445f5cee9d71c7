namespace DataDynamics.ActiveReports.Options
{
    /// <summary>
    /// Determine the value that determines the error correct level
    /// </summary>
    public enum QRCodeErrorLevel
    {
        /// <summary>
        /// Level M
        /// </summary>
        M = 0,
        /// <summary>
        /// Leve H
        /// </summary>
        H = 2,
        /// <summary>
        /// Level Q
        /// </summary>
        Q = 3,
        /// <summary>
        /// Level L
        /// </summary>
        L = 1
    }

    /// <summary>
    /// Determine the value that determines the type of QRCode
    /// </summary>
    public enum QRCodeModel
    {
        /// <summary>
        /// Model1
        /// </summary>
        Model1 = 1,
        /// <summary>
        /// Model2
        /// </summary>
        Model2 = 2
    }
}
