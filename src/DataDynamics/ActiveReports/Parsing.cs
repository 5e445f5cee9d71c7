// The Parsing namespace is named by using directives only; no type from it is used.
namespace DataDynamics.ActiveReports.Parsing
{
}
