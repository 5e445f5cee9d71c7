namespace DataDynamics.ActiveReports
{
    /// <summary>
    /// Defines the value that determines the way in which an image is aligned within a control
    /// </summary>
    public enum PictureAlignment
    {
        /// <summary>
        /// The picture is aligned at the top left of the control
        /// </summary>
        TopLeft,
        /// <summary>
        /// The picture is aligned at the top right of the control
        /// </summary>
        TopRight,
        /// <summary>
        /// The picture is aligned at the center of the control
        /// </summary>
        Center,
        /// <summary>
        /// The picture is aligned at the bottom left of the control
        /// </summary>
        BottomLeft,
        /// <summary>
        /// The picture is aligned at the bottom right of the control
        /// </summary>
        BottomRight
    }
}
