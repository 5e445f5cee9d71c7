/*
 * Exposes two read-only parts of a report: a primary table cell and a secondary component.
 */
namespace DataDynamics.ActiveReports
{
    internal interface IReportComponents
    {
        ITableCell PrimaryComponent { get; }
        ISecondaryComponent SecondaryComponent { get; }
    }
}
