using System.Collections.ObjectModel;

namespace DataDynamics.ActiveReports.Document
{
	/// <summary>
	/// The output of a report run: its pages in order. The engine clears the pages at the start of
	/// a run and adds each page as it is laid out.
	/// </summary>
	public class Document
	{
		private PagesCollection _pages = new PagesCollection();
		private Printer _printer = new Printer();

		/// <summary>
		/// The pages of the document, in order.
		/// </summary>
		public PagesCollection Pages
		{
			get { return _pages; }
		}

		/// <summary>
		/// The printer settings the layout reads (only the orientation).
		/// </summary>
		public Printer Printer
		{
			get { return _printer; }
		}
	}

	/// <summary>
	/// The ordered pages of a document.
	/// </summary>
	public class PagesCollection : Collection<Page>
	{
	}

	/// <summary>
	/// Printer settings of a document. It holds the value itself and asks no installed printer.
	/// </summary>
	public class Printer
	{
		/// <summary>
		/// True when pages are printed across the long side of the paper.
		/// </summary>
		public bool Landscape;
	}

	/// <summary>
	/// Page margins in inches.
	/// </summary>
	public class Margins
	{
		public float Left, Right, Top, Bottom;
	}

	/// <summary>
	/// Orientation of a page; Orientation_NotSet follows the printer.
	/// </summary>
	public enum PageOrientation
	{
		Orientation_NotSet = 0,
		Portrait = 1,
		Landscape = 2
	}

	/// <summary>
	/// The kind of control a group of page items was drawn by.
	/// </summary>
	public enum ControlType
	{
		Control,
		TextBox,
		CheckControl,
		Line,
		BoxControl,
		Image,
		ReportInfo,
		RichTextBox,
		Barcode,
		ChartControl,
		OleObject,
		CustomControl
	}
}
