/*
 * Event delegate whose handler receives a PropertyValueChangedArgs.
 */
namespace DataDynamics.ActiveReports
{
	internal delegate void ContentEventHandler(object sender, PropertyValueChangedArgs e);
}
