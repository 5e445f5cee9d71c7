namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Marks a component that a report element holds beside its own drawing (a table a cell belongs to).
	/// </summary>
	internal interface ISecondaryComponent
	{
	}
}
