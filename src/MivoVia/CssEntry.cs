/*
 * Value type pairing a name and a text with an integer priority.
 */
using DataDynamics.ActiveReports.Parsing;

namespace MivoVia
{
	internal struct CssEntry
	{
		public string Name;
        public string Text;
        public int Priority;
    }
}
