/*
 * Contract for a positioned layout item with a grid cell (Column, Row), edges, size and bounds. It
 * has the same measuring, rendering and versioned binary and XML persistence as a layout element,
 * and ShallowClone returns another ILayoutItem.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace DataDynamics.ActiveReports
{
    /// <summary>
    /// Because the interface inherits IComparable, sorts such as Array.Sort order items through
    /// CompareTo.
    /// </summary>
    internal interface ILayoutItem : IComparable
    {
        IReportComponents Owner{get; set;}
        int Column{get; set;}
        int Row { get; set; }

        float Left{get; set;}
        float Top{get; set;}
        float Right { get; set; }
        float Bottom { get; set; }
        float Height{ get;}

        SizeF Size{get; set;}
        RectangleF Bounds{get; set;}

        void ResetLayoutData();
        float CalculateMinWidth(Graphics graphics, bool noWrap) ;
        float CalculateMaxWidth(Graphics graphics, bool noWrap) ;
        float CalculateHeight(Graphics graphics, float width);
        void Render(RenderContext context);

        void Save(BinaryWriter writer, short fileVersion);
        void Load(BinaryReader reader, short fileVersion);
        bool ReadXml(XmlNode controlNode);
        bool WriteXml(XmlElement controlNode);
        ILayoutItem ShallowClone();
    }
}
