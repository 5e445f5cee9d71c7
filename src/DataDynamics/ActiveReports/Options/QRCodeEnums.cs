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

    /// <summary>
    /// Determine the mask pattern of QRCode; the names are written as they are in the option string,
    /// so every pattern begins with "Mask" and the number is the pattern's reference bits
    /// </summary>
    public enum QRCodeMask
    {
        /// <summary>
        /// The encoder chooses the pattern with the lowest penalty
        /// </summary>
        Auto = -1,
        Mask000 = 0,
        Mask001 = 1,
        Mask010 = 2,
        Mask011 = 3,
        Mask100 = 4,
        Mask101 = 5,
        Mask110 = 6,
        Mask111 = 7
    }
}
