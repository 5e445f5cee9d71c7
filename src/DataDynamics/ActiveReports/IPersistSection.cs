using System.Xml;

namespace DataDynamics.ActiveReports
{
    /// <summary>
    /// Represents a section that persists itself to XML.
    /// </summary>
    public interface IPersistSection
    {
        /// <summary>
        /// Writes this section to a specified XML node
        /// </summary>
        /// <param name="controlNode">Actual XML node</param>
        /// <returns>True if save operation succeeded, false otherwise</returns>
        bool WriteXml(XmlElement controlNode);
        /// <summary>
        /// Reads this section from a specified XML node
        /// </summary>
        /// <param name="controlNode">Actual XML node</param>
        /// <returns>True if load operation succeeded, false otherwise</returns>
        bool ReadXml(XmlNode controlNode);
    }
}
