/*
 * Shares ElementEventHandler's signature but is a separate delegate type, so the two are not
 * interchangeable.
 */
namespace DataDynamics.ActiveReports
{
	internal delegate void LayoutEventHandler(object sender, ElementEventArgs e);
}
