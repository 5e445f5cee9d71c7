/*
 * Contract for a disposable table cell with attributes, read-only text and content bounds, a
 * selection flag, a change event and Clone.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.XPath;
using System.Xml.Serialization;
using MivoVia;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using DataDynamics.ActiveReports.Parsing;
using DataDynamics.ActiveReports.Design;
using System.Drawing.Design;
using System.ComponentModel.Design;
using DataDynamics.ActiveReports.Document;

namespace DataDynamics.ActiveReports
{
    /// <summary>
    /// The converter is named by an assembly-qualified string, so it is resolved by name when
    /// requested and is not referenced at compile time.
    /// </summary>
    [TypeConverter("DataDynamics.ActiveReports.TableCellConverter, ActiveReports.Design")]
    internal interface ITableCell : IDisposable
    {
        [Browsable(false)]
        event PropertyChangedEventHandler PropertyChanged;
        TableCellAttributes CellAttributes{get; set;}
        string CellText { get; }
        RectangleF ContentBounds { get; }
        bool IsSelected{get; set;}

        ITableCell Clone();
    }
}
