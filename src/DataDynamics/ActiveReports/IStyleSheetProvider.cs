using MivoVia;

namespace DataDynamics.ActiveReports
{
    /// <summary>
    /// Represents a list of CSS2 objects.
    /// </summary>
	public interface IStyleSheetProvider
	{
        /// <summary>
        /// Gets a collection values of CSS2 properties that control the formatting of elements
        /// </summary>
		StyleSheet StyleSheet{get;}
	}
}
