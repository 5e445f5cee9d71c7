/*
 * A type converter that adds nothing to the base TypeConverter behavior.
 */
using System.ComponentModel;

namespace DataDynamics.ActiveReports.Design
{
	internal class EmptyTypeConverter : TypeConverter
	{
		public EmptyTypeConverter()
		{
		}
	}
}
