/*
 * Delegate whose handler receives ElementEventArgs.
 */
using System.Security.Permissions;

namespace DataDynamics.ActiveReports
{
    internal delegate void ElementEventHandler(object sender, ElementEventArgs e);
}
