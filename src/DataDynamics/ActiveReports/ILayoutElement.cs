/*
 * Contract for a layout element with a settable width range, owner and tag. It measures its
 * minimum and maximum widths and its height for a given width, renders into a RenderContext, and
 * persists in versioned binary and XML form.
 */
using System.IO;

namespace DataDynamics.ActiveReports
{
	internal interface ILayoutElement
	{
		float MinWidth{get;set;}
		float MaxWidth{get;set;}
		IReportComponents Owner{get; set;}

		object Tag{get;set;}

		float CalculateMinWidth(System.Drawing.Graphics graphics, bool nowrap);
		
		float CalculateMaxWidth(System.Drawing.Graphics graphics, bool nowrap);

		float CalculateHeight(System.Drawing.Graphics graphics, float width);

		void Render(RenderContext context);
		

		void Load(BinaryReader reader, short fileVersion);
		void Save(BinaryWriter writer, short fileVersion);
		bool ReadXml(System.Xml.XmlNode node);
		bool WriteXml(System.Xml.XmlElement element);
	}
}
