using System.Xml;

namespace DataDynamics.ActiveReports.Design
{
	/// <summary>
	/// Represents an object that persist itself to the ARI file.
	/// </summary>
	public interface IPersistControl
	{
		/// <summary>
		/// Writes this control to a specified XML node
		/// </summary>
		/// <param name="controlNode">Actual control XML node</param>
		/// <returns>True if save operation succeeded, false otherwise</returns>
		bool WriteXml(XmlElement controlNode);
		/// <summary>
		/// Reads this control from a specified XML node
		/// </summary>
		/// <param name="controlNode">Actual control XML node</param>
		/// <returns>True if load operation succeeded, false otherwise</returns>
		bool ReadXml(XmlNode controlNode);
	}
}
