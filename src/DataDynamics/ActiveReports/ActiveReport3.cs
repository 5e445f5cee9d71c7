using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DataDynamics.ActiveReports.DataSources;
using DataDynamics.ActiveReports.Document;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// A banded report: sections holding controls, bound to data and run into the pages of a document.
	/// </summary>
	public partial class ActiveReport3 : Component, IStyleSheetProvider, ISupportInitialize
	{
		/// <summary>
		/// The state of a report run.
		/// </summary>
		public enum ReportState
		{
			Closed,
			InProgress,
			Completed
		}

		/// <summary>
		/// Screen resolution (dots per inch) written by the layout before a run.
		/// </summary>
		internal static class ScaleFactors
		{
			internal static float ikh = 96f;
			internal static float iki = 96f;
		}

		/// <summary>
		/// Counts the pages that still wait for deferred drawing (summaries known only later).
		/// </summary>
		internal class PageLocks
		{
			internal int Count;

			internal void iui(Page page)
			{
				Count++;
			}

			internal void iuj(Page page)
			{
				Count--;
			}
		}

		#region Fields

		private SectionCollection m_sections;
		private Document.Document m_document;
		private ParameterCollection m_parameters;
		private FieldCollection m_calculatedFields;
		private PageSettings m_pageSettings;
		private float m_printWidth;
		private ReportLayout m_layout;
		private ArrayList m_referencedObjects;
		private int m_pageIndex = -1;
		private int m_pageNumber;
		private bool m_reportEndRaised;
		private bool m_noDataRaised;
		private bool m_calculatedMerged;
		private DateTime m_runDateTime;

		internal Page igu;
		internal ReportState igq = ReportState.Closed;
		internal bool igg;
		internal byte igr = 7;
		internal PageLocks iey = new PageLocks();
		internal DataLayer igd;
		internal SectionBinder ige;
		internal ReportScripting.ScriptHost igy;
		internal MivoVia.StyleSheet styleSheet;
		internal bool Initializing;
		internal bool IsSerializing;

		#endregion

		/// <summary>
		/// Creates an empty report with Letter paper and one-inch margins.
		/// </summary>
		public ActiveReport3()
		{
			styleSheet = new MivoVia.StyleSheet(true);
			m_document = new Document.Document();
			m_pageSettings = new PageSettings();
			m_printWidth = m_pageSettings.PaperWidth - m_pageSettings.Margins.Left - m_pageSettings.Margins.Right;
			m_parameters = new ParameterCollection(this);
			m_calculatedFields = new FieldCollection();
			m_referencedObjects = new ArrayList();
			igd = new DataLayer(this);
			ige = new SectionBinder(this);
			m_sections = new SectionCollection(this);
		}

		#region Events

		public event EventHandler ReportStart;
		public event EventHandler DataInitialize;
		public event FetchEventHandler FetchData;
		public event EventHandler NoData;
		public event EventHandler PageStart;
		public event EventHandler PageEnd;
		public event EventHandler ReportEnd;
		public event SectionEventHandler SectionInserted;
		public event SectionEventHandler SectionRemoved;

		#endregion

		#region Properties

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SectionCollection Sections
		{
			get { return m_sections; }
		}

		[Browsable(false)]
		public Document.Document Document
		{
			get { return m_document; }
		}

		public PageSettings PageSettings
		{
			get { return m_pageSettings; }
		}

		/// <summary>
		/// Width of the printed area in inches.
		/// </summary>
		public float PrintWidth
		{
			get { return m_printWidth; }
			set { m_printWidth = value; }
		}

		public object DataSource
		{
			get { return igd.DataSource; }
			set { igd.DataSource = value; }
		}

		public string DataMember
		{
			get { return igd.DataMember; }
			set { igd.DataMember = value; }
		}

		[Browsable(false)]
		public FieldCollection Fields
		{
			get { return igd.Fields; }
		}

		public FieldCollection CalculatedFields
		{
			get { return m_calculatedFields; }
		}

		public ParameterCollection Parameters
		{
			get { return m_parameters; }
		}

		[Browsable(false)]
		public ReportState State
		{
			get { return igq; }
		}

		/// <summary>
		/// Page number (1-based) of the page being laid out.
		/// </summary>
		[Browsable(false)]
		public int PageNumber
		{
			get { return m_pageNumber; }
		}

		[Browsable(false)]
		public DateTime RunDateTime
		{
			get { return m_runDateTime; }
		}

		[Browsable(false)]
		public LayoutAction LayoutAction
		{
			get { return (LayoutAction)igr; }
			set { igr = (byte)value; }
		}

		public string ExpressionErrorMessage { get; set; }

		public bool MasterReport { get; set; }

		/// <summary>
		/// Script code run with the report: methods named like "Detail_Format" or
		/// "ActiveReport_ReportStart" are called on those events.
		/// </summary>
		public string Script { get; set; }

		/// <summary>
		/// "C#" (default) or "VB.NET".
		/// </summary>
		public string ScriptLanguage { get; set; }

		/// <summary>
		/// Assemblies the script must reference.
		/// </summary>
		[Browsable(false)]
		public ArrayList ReferencedObjects
		{
			get { return m_referencedObjects; }
		}

		MivoVia.StyleSheet IStyleSheetProvider.StyleSheet
		{
			get { return styleSheet; }
		}

		internal DataLayer dataProvider
		{
			get { return igd; }
		}

		/// <summary>
		/// Printable area on the page in inches: left, top, right and bottom inside the margins.
		/// </summary>
		internal RectangleF PageRect
		{
			get
			{
				SizeF paper = CanvasSize;
				Margins m = m_pageSettings.Margins;
				return RectangleF.FromLTRB(m.Left, m.Top, paper.Width - m.Right, paper.Height - m.Bottom);
			}
		}

		private bool Landscape
		{
			get { return m_pageSettings.Orientation == PageOrientation.Landscape || m_document.Printer.Landscape; }
		}

		/// <summary>
		/// Paper size in inches, turned for landscape.
		/// </summary>
		internal SizeF CanvasSize
		{
			get
			{
				if (Landscape)
					return new SizeF(m_pageSettings.PaperHeight, m_pageSettings.PaperWidth);
				return new SizeF(m_pageSettings.PaperWidth, m_pageSettings.PaperHeight);
			}
		}

		#endregion

		#region Run

		/// <summary>
		/// Runs the report: lays the sections out over the data into the pages of Document.
		/// </summary>
		public void Run()
		{
			ReportLayout layout = (ReportLayout)iiv();
			IReportRenderEngine engine = layout;
			bool initialized = false;
			igq = ReportState.InProgress;
			igg = false;
			m_pageIndex = -1;
			m_noDataRaised = false;
			m_calculatedMerged = false;
			try
			{
				layout.InitializeSections();
				ijj(false);
				ijl();
				ijm();
				iio();
				if (!igg && !layout.ReportStarted)
				{
					layout.ReportStarted = true;
					ijr();
				}
				if (igg)
					return;
				ijz(true);
				ijk();
				RectangleF r = PageRect;
				initialized = engine.SE_Initialize(null, r.Left, r.Top, r.Right, r.Bottom);
				if (!initialized)
					return;
				uint status = ReportLayout.FlagStart;
				while (status == ReportLayout.FlagStart && !igg)
				{
					status = 0;
					engine.RenderPage(CreatePage(), r.Left, r.Top, r.Right, r.Bottom, 0, ref status);
					m_document.Pages.Add(igu);
				}
				layout.FinalizeSummaries();
			}
			finally
			{
				// The data closes and the sections unlock however the run ends.
				if (initialized)
					engine.SE_Shutdown();
				else
					ijz(false);
				ijo();
				ARControl.TerminateInterop();
				for (int i = 0; i < m_sections.Count; i++)
					m_sections[i].ReleaseScriptHost();
				if (initialized)
					layout.InitElementsPosition();
				igy = null;
				igq = ReportState.Completed;
			}
		}

		/// <summary>
		/// Asks the running report to stop after the current section.
		/// </summary>
		public void Cancel()
		{
			igg = true;
		}

		/// <summary>
		/// Runs the report if it has no pages yet and shows them in a preview window.
		/// </summary>
		public void Show()
		{
			if (m_document.Pages.Count == 0)
				Run();
			PreviewForm form = new PreviewForm();
			form.ReportDocument = m_document;
			form.Show();
		}

		public int GetPageNumber()
		{
			return m_pageIndex;
		}

		private Page CreatePage()
		{
			Page page = new Page();
			SizeF paper = CanvasSize;
			page.Width = paper.Width;
			page.Height = paper.Height;
			page.Orientation = Landscape ? PageOrientation.Landscape : m_pageSettings.Orientation;
			Margins m = iix();
			page.Margins.Left = m.Left;
			page.Margins.Right = m.Right;
			page.Margins.Top = m.Top;
			page.Margins.Bottom = m.Bottom;
			return page;
		}

		internal IReportRenderEngine iiv()
		{
			if (m_layout == null)
			{
				m_layout = new ReportLayout(this);
				m_layout.Sections = m_sections;
			}
			return m_layout;
		}

		/// <summary>
		/// True when this report runs as a subreport of another one.
		/// </summary>
		internal bool iip()
		{
			return m_layout != null && m_layout.ParentReport != null;
		}

		internal void ijb(Page page)
		{
			igu = page;
			m_pageIndex++;
			m_pageNumber = m_pageIndex + 1;
		}

		internal int iit()
		{
			return m_pageIndex;
		}

		internal void iiz(Section section)
		{
		}

		internal void ija(int pageIndex)
		{
			m_pageNumber = pageIndex + 1;
		}

		internal void ijd()
		{
			igu = CreatePage();
		}

		internal Margins iix()
		{
			Margins m = m_pageSettings.Margins;
			Margins copy = new Margins();
			copy.Left = m.Left;
			copy.Right = m.Right;
			copy.Top = m.Top;
			copy.Bottom = m.Bottom;
			return copy;
		}

		internal void ijj(bool ended)
		{
			m_reportEndRaised = ended;
		}

		internal void ijl()
		{
			m_runDateTime = DateTime.Now;
			ARControl.InitializeInterop();
			igy = null;
			if (Script == null || Script.Trim().Length == 0)
				return;
			igy = new ReportScripting.ScriptHost();
			igy.Language = ScriptLanguage == "VB.NET" ? ReportScripting.ScriptHost.ScriptLanguage.VisualBasic : ReportScripting.ScriptHost.ScriptLanguage.CSharp;
			igy.SetContext(this);
			igy.AddNamedTypedItem("rpt", GetType(), this);
			for (int i = 0; i < m_sections.Count; i++)
			{
				igy.AddNamedTypedItem(m_sections[i].Name, m_sections[i].GetType(), m_sections[i]);
				foreach (ARControl control in m_sections[i].Controls)
					igy.AddNamedTypedItem(control.Name, control.GetType(), control);
			}
			igy.AddCode(Script);
		}

		internal void ijm()
		{
			if (ReportStart != null)
				ReportStart(this, EventArgs.Empty);
			if (igy == null)
				return;
			// The first call compiles the script; one that does not compile leaves no host to
			// compile it again when the run ends.
			try
			{
				igy.isf("ActiveReport_ReportStart");
			}
			catch (ReportScriptException)
			{
				igy = null;
				throw;
			}
		}

		internal void iio()
		{
			object source = igd.DataSource;
			if (source is OleDBDataSource)
				m_parameters.ParseQuery(((OleDBDataSource)source).SQL);
			else if (source is SqlDBDataSource)
				m_parameters.ParseQuery(((SqlDBDataSource)source).SQL);
		}

		internal void ijr()
		{
			if (DataInitialize != null)
				DataInitialize(this, EventArgs.Empty);
			if (igy != null)
				igy.isf("ActiveReport_DataInitialize");
		}

		internal void ijz(bool locked)
		{
			m_sections.LockShape = locked;
		}

		internal void ijk()
		{
			for (int i = 0; i < m_sections.Count; i++)
			{
				Section section = m_sections[i];
				section.BindScripts(this);
				foreach (ARControl control in section.Controls)
				{
					ReportInfo info = control as ReportInfo;
					if (info != null)
						info.SummaryType = info.ContainsPageNumberToken() || info.ContainsPageCountToken() ? SummaryType.PageCount : SummaryType.None;
				}
			}
		}

		internal void ijv()
		{
			if (m_noDataRaised || !igd.IsEmpty)
				return;
			m_noDataRaised = true;
			if (NoData != null)
				NoData(this, EventArgs.Empty);
			if (igy != null)
				igy.isf("ActiveReport_NoData");
		}

		internal void ijp()
		{
			if (PageStart != null)
				PageStart(this, EventArgs.Empty);
			if (igy != null)
				igy.isf("ActiveReport_PageStart");
		}

		internal void ijq()
		{
			if (PageEnd != null)
				PageEnd(this, EventArgs.Empty);
			if (igy != null)
				igy.isf("ActiveReport_PageEnd");
		}

		internal void ijo()
		{
			if (m_reportEndRaised)
				return;
			m_reportEndRaised = true;
			if (ReportEnd != null)
				ReportEnd(this, EventArgs.Empty);
			if (igy != null)
				igy.isf("ActiveReport_ReportEnd");
		}

		#endregion

		#region Data

		/// <summary>
		/// Bound fields and calculated fields in one collection.
		/// </summary>
		internal FieldCollection AllFields()
		{
			FieldCollection fields = igd.Fields;
			if (!m_calculatedMerged)
			{
				m_calculatedMerged = true;
				foreach (Field field in m_calculatedFields)
				{
					if (fields[field.Name] == null)
						fields.Add(field);
				}
			}
			return fields;
		}

		internal void MoveNext(ref bool eof)
		{
			if (FetchData == null)
				return;
			FetchEventArgs args = new FetchEventArgs();
			args.EOF = eof;
			FetchData(this, args);
			eof = args.EOF;
		}

		/// <summary>
		/// True when the name is a field, a parameter or, with an XML data source, an element of
		/// the record (named item of an expression).
		/// </summary>
		internal bool ihw(string name)
		{
			return AllFields()[name] != null || m_parameters[name] != null || igd.IsFreeForm && ((XMLDataSource)igd.DataSource).HasField(name);
		}

		/// <summary>
		/// Value of the field or parameter of that name.
		/// </summary>
		internal object ihx(string name)
		{
			Field field = AllFields()[name];
			if (field != null)
				return field.Value;
			Parameter parameter = m_parameters[name];
			if (parameter != null)
				return parameter.Value;
			return igd.GetFieldValue(name, false);
		}

		internal void ihz(Parameter parameter)
		{
		}

		#endregion

		#region Names and designer hooks

		internal bool irNameValid(string name)
		{
			return ARControl.IsValidIdentifier(name);
		}

		internal bool ikd(string name)
		{
			return ARControl.IsValidIdentifier(name);
		}

		internal bool irAssertUniqueName(ARControl control, string name)
		{
			return !NameInUse(control, name);
		}

		internal bool ihs(Section section, string name)
		{
			return !NameInUse(section, name);
		}

		internal bool ContainsControl(ARControl control)
		{
			return control.Name != null && control.Name.Length != 0 && NameInUse(control, control.Name);
		}

		/// <summary>
		/// True when a section, control or field other than owner already has the name.
		/// </summary>
		private bool NameInUse(object owner, string name)
		{
			for (int i = 0; i < m_sections.Count; i++)
			{
				Section section = m_sections[i];
				if (section != owner && section.Name == name)
					return true;
				foreach (ARControl control in section.Controls)
				{
					if (control != owner && control.Name == name)
						return true;
				}
			}
			foreach (Field field in m_calculatedFields)
			{
				if (field != owner && field.Name == name)
					return true;
			}
			return false;
		}

		internal void RaiseSectionInserted(SectionEventArgs e)
		{
			if (SectionInserted != null)
				SectionInserted(this, e);
		}

		internal void RaiseSectionRemoved(SectionEventArgs e)
		{
			if (SectionRemoved != null)
				SectionRemoved(this, e);
		}

		internal void onControlSerialized(ARControl control)
		{
		}

		internal void PrepareSectionForSave(Section section)
		{
		}

		void ISupportInitialize.BeginInit()
		{
			Initializing = true;
		}

		void ISupportInitialize.EndInit()
		{
			Initializing = false;
			m_sections.ApplySectionLayout(false);
			m_sections.ResetPendingSections();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_layout != null)
			{
				m_layout.ReleaseResources();
				m_layout = null;
			}
			base.Dispose(disposing);
		}

		#endregion
	}

	/// <summary>
	/// Paper size (inches), margins and orientation of a report.
	/// </summary>
	public class PageSettings
	{
		private Margins m_margins;

		public PageSettings()
		{
			m_margins = new Margins();
			m_margins.Left = 1f;
			m_margins.Right = 1f;
			m_margins.Top = 1f;
			m_margins.Bottom = 1f;
			PaperWidth = 8.5f;
			PaperHeight = 11f;
			Orientation = PageOrientation.Portrait;
		}

		public Margins Margins
		{
			get { return m_margins; }
		}

		public float PaperWidth { get; set; }

		public float PaperHeight { get; set; }

		public PageOrientation Orientation { get; set; }
	}
}
