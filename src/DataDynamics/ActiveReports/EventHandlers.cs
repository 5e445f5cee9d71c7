namespace DataDynamics.ActiveReports
{
    /// <summary>
    /// Represents the method that handles a control event.
    /// </summary>
    public delegate void ARControlEventHandler(object sender, ARControlEventArgs e);

    /// <summary>
    /// Represents the method that handles a section event.
    /// </summary>
    public delegate void SectionEventHandler(object sender, SectionEventArgs e);
}
