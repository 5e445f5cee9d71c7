/*
 * Delegate taking RowEventArgs, with the same signature as RowEventHandler but as a separate type.
 */
using System.Drawing.Design;
using DataDynamics.ActiveReports.Document;

namespace DataDynamics.ActiveReports
{
    internal delegate void RowLayoutHandler(object sender, RowEventArgs e);
}
