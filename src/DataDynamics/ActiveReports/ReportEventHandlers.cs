/*
 * Event delegate types and a two-valued ArrangeMode enum.
 */
using System;

namespace DataDynamics.ActiveReports
{
    internal delegate void ReportEventHandler(object sender, EventArgs e);

    internal delegate void CellEventHandler(object sender, CellEventArgs e);

    internal enum ArrangeMode
    {
        Value0 = 0,
        Value1 = 1,
    }

    internal delegate void RowEventHandler(object sender, RowEventArgs e);

    /// <summary>
    /// Same signature as CellEventHandler but a distinct type, so one cannot be assigned to the
    /// other without wrapping.
    /// </summary>
    internal delegate void CellRenderHandler(object sender, CellEventArgs e);
}
