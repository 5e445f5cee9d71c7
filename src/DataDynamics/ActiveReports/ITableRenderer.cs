/*
 * Renders a table at three levels: table, row and cell. Each level gets a RenderContext and
 * returns a bool.
 */
using System.Xml.XPath;
using System.Xml.Serialization;
using MivoVia;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Drawing.Imaging;
using DataDynamics.ActiveReports.Parsing;

namespace DataDynamics.ActiveReports
{
    internal interface ITableRenderer
    {
        bool TableRender(ISecondaryComponent table, RenderContext context);
        bool RowRender(RowBlock row, RenderContext context);
        bool CellRender(ITableCell cell, RenderContext context);
    }
}
