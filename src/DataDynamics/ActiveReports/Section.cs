/*
 * Models one report band: it owns a collection of controls and the band's layout flags, decides
 * where the band may be cut across pages, drives embedded subreports across page boundaries, binds
 * calculated-field expressions, and reads and writes its attributes as XML. Cutting works from two
 * lists rebuilt from the controls: the sorted Y positions of enabled page break controls, and the
 * vertical ranges of overlapping controls, both consumed by ComputeBreakPosition. Subreports are
 * tracked as SubReportRun entries built by BuildSubReportList or ResetSubReports, laid out by
 * LayoutSubReports, drawn by the Render methods and carried through snapshots. A snapshot's binary
 * stream holds controls, bookmarks and runs in an order LoadControls must read back identically.
 * BindScripts must run before RunFormatPass, because ApplyScriptValues reads the evaluators it
 * compiles.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;

using System.Xml;
using System.Globalization;

using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.InternalC;
#endregion

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Represents an ActiveReports report section
	/// </summary>
    [ToolboxItem(false),
	DesignerAttribute("DataDynamics.ActiveReports.Design.ReportSectionDesigner, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner)),
	DefaultEvent("Format"),
	DefaultProperty("Name")]
	public partial class Section : IComponent, IDisposable, IPersistSection
	{
		#region "Default Values"

		/// <summary>
		/// Used by ReadXmlAttributes as the height when no Height attribute is present; the
		/// constructor assigns the same value 2 as a literal, so a change here needs the same
		/// change there.
		/// </summary>
		internal const float DefaultHeight = 2f;
		internal const int DefaultColumnCount = 1;
		internal const ColumnDirection DefaultColumnDirection = ColumnDirection.DownAcross;
		internal const float DefaultColumnSpacing = 0f;
		internal const GroupKeepTogether DefaultGroupKeepTogether = GroupKeepTogether.None;
		internal const bool DefaultUnderlayNext = false;
		internal const RepeatStyle DefaultRepeatStyle = RepeatStyle.None;
		internal const NewPage DefaultNewPage = NewPage.None;
		internal const NewColumn DefaultNewColumn = NewColumn.None;
		internal const bool DefaultKeepTogether = false;
		internal const bool DefaultPrintAtBottom = false;
		internal const bool DefaultVisible = true;
		/// <summary>
		/// Added to the bottom edge of the area handed to a subreport on its first RenderPage call
		/// in LayoutSubReports, widening it by 1e-06; this is its only use.
		/// </summary>
		private const float CutTolerance = 1e-06f;
		#endregion

		#region "Private Fields"

		/// <summary>
		/// Set by the first Dispose(true) call and checked so that later calls do nothing.
		/// </summary>
		private bool m_fIsDisposed;
		private ISite m_Site;
		private string m_Name;
		private EventHandler m_DisposedEvent;
		private EventHandler m_FormatEvent;
		private EventHandler m_BeforePrintEvent;
		private EventHandler m_AfterPrintEvent;
		private ARControlEventHandler m_AddedEvent;
		private ARControlEventHandler m_RemovedEvent;
		/// <summary>
		/// Created in the constructor with this section as owner and disposed with the section;
		/// Controls returns this same instance.
		/// </summary>
		private ControlCollection _controls;
		private bool m_bVisible;
		private Color m_BackColor;
		private bool m_CanGrow;
		private bool m_CanShrink;
		private bool m_bSuppressLayout;
		private int m_renderPass;
		private SizeF[] m_cachedSizes;
		private bool[] m_cachedFlags;
		private float[] m_cachedOffsets;
		/// <summary>
		/// One SubReportRun per subreport control that has a report, kept sorted by top; null when
		/// the section has none. BuildSubReportList creates it, ResetSubReports renews its entries,
		/// ReadFormResults replaces it from a snapshot, and the layout and render methods walk it.
		/// </summary>
		private ArrayList m_FormResults;
		/// <summary>
		/// Both tables are keyed by run id and filled by WriteFormResults with the report and the
		/// control, which the binary snapshot cannot hold, so that ReadFormResults can bind them
		/// back.
		/// </summary>
		private Hashtable m_ReportRestore;
		private Hashtable m_RestoreCtrlArr;
		/// <summary>
		/// BookmarkEntry items whose positions are relative to the section top; null when there are
		/// none.
		/// </summary>
		private ArrayList bookmarkList;
		private ReportScripting.ScriptHost m_scriptHost;
		/// <summary>
		/// Compiled evaluator for the section's own DataField, set by BindScripts and read by
		/// GetScriptValue.
		/// </summary>
		private l.ExpressionEvaluator m_compiledField;
		/// <summary>
		/// Parallel to m_controlFormulaRelations: the evaluator at index i belongs to the control
		/// at index i, and both lists are created together.
		/// </summary>
		private ArrayList m_calculatedFieldsList;
		private ArrayList m_controlFormulaRelations;
		private object m_tag;
		/// <summary>
		/// Process-wide run id counter, incremented only under the lock on the SubReportRun type.
		/// </summary>
		private static int s_formResults_g = 0;
		#endregion

		#region "Internal Fields"

		internal ActiveReport3 ownerReport;
		internal bool isSelected;
		internal SectionType sectionType;
		internal bool printAtBottom;
		internal bool columnLayoutEnabled;
		internal bool underlayNext;
		/// <summary>
		/// Raw backing value of Height; internal code such as RestoreSnapshot and ReadXmlAttributes
		/// writes it directly, bypassing the clamp to zero in the Height setter.
		/// </summary>
		internal float height;
		internal RepeatStyle repeatStyle;
		internal int columnCount;
		internal ColumnDirection columnDirection;
		internal float columnSpacing;
		internal string dataField;
		internal GroupKeepTogether groupKeepTogether;
		internal bool colKeepTogether;
		internal NewPage newPage;
		internal NewColumn newColumn;
		internal bool keepTogether;
		internal bool isDirty;
		internal int pageIndex;
		internal bool isMarkedForPrint;
		internal object groupValue;
		/// <summary>
		/// Lowest subreport bottom found by the last LayoutSubReports pass, -1 when none was
		/// recorded. bottomIsAbsolute is true when that value came from a control's top or the area
		/// offset, and false when it came from a subreport's grown or current bottom.
		/// </summary>
		internal float lastBottom;
		internal bool bottomIsAbsolute;
		internal bool keepLayout;
		internal byte anchorFlags;
		internal SectionBinder.SectionBinding groupState;
		/// <summary>
		/// Holds the SpanRange entries built by RebuildSpanList. spansDirty starts true so the
		/// first ComputeBreakPosition builds the list; LayoutSubReports rebuilds it after moving
		/// controls.
		/// </summary>
		internal ArrayList spanList;
		/// <summary>
		/// Ascending Y positions of enabled PageBreak controls, filled by RebuildBreakList and
		/// searched in order by ComputeBreakPosition.
		/// </summary>
		internal ArrayList breakList;
		internal bool spansDirty;
		internal bool isInitialized;
		internal float minHeight;
		internal bool pageBreakEnabled;
		internal PageRenderer.SectionState snapshot;
		internal bool isRenderBlocked;
		internal ArrayList renderSnapshots;
		#endregion

		#region "Constructors"

		/// <summary>
		/// Initializes a new instance of the ActiveReport.Section class
		/// </summary>
		public Section()
		{
			// Every field is set explicitly, with CanGrow on, CanShrink off and a transparent back
			// color; the restore tables and the control collection are created here and live as
			// long as the section.
			m_fIsDisposed = false;
			m_Site = null;
			ownerReport = null;
			isSelected = false;
			sectionType = SectionType.Detail;
            m_bVisible = true;
            printAtBottom = false;
            columnLayoutEnabled = true;
			height = 2f;
			repeatStyle = RepeatStyle.None;
			columnCount = 1;
			columnDirection = ColumnDirection.DownAcross;
			columnSpacing = 0f;
			dataField = null;
			groupKeepTogether = GroupKeepTogether.None;
			colKeepTogether = false;
			m_BackColor = Color.Transparent;
			newPage = NewPage.None;
			newColumn = NewColumn.None;
			keepTogether = false;
            m_CanGrow = true;
			m_CanShrink = false;
			m_bSuppressLayout = false;
			pageIndex = 0;
			isMarkedForPrint = false;
			groupValue = null;
			lastBottom = -1f;
			bottomIsAbsolute = true;
			keepLayout = false;
			anchorFlags = 7;
			groupState = null;
			spanList = null;
			breakList = null;
			spansDirty = true;
			m_renderPass = 0;
			m_FormResults = null;
			minHeight = 0f;
			bookmarkList = null;
			pageBreakEnabled = false;
			snapshot = null;
			isRenderBlocked = false;
			renderSnapshots = null;
			m_scriptHost = null;
			m_compiledField = null;
			m_calculatedFieldsList = null;
			m_controlFormulaRelations = null;
			m_tag = null;
			isInitialized = false;
			m_ReportRestore = new Hashtable();
			m_RestoreCtrlArr = new Hashtable();
			_controls = new ControlCollection(this);
		}

		#endregion

		#region "IDisposable Implementation"

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the first call with disposing true acts: it disposes the controls, marks the
		/// section disposed and then raises Disposed. Later calls, and calls with false, do
		/// nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing && !m_fIsDisposed)
			{
				_controls.Dispose();
				m_fIsDisposed = true;
				if (m_DisposedEvent != null)
					m_DisposedEvent(this, EventArgs.Empty);
			}
		}

		#endregion

		#region "IComponent Implementation"
		/// <summary>
		/// Assigned by a designer container; when set, it takes over naming in Name, and SizeToFit
		/// and ReadXmlAttributes route their changes through property descriptors.
		/// </summary>
		[
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
		BrowsableAttribute(false)
		]
		public ISite Site
		{
            get { return m_Site; }
            set { m_Site = value; }
		}
		/// <summary>
		/// Event raised when this component is disposed
		/// <seealso cref="IComponent.Disposed">IComponent.Disposed Event</seealso>
		/// </summary>
		[
		BrowsableAttribute(false),
		EditorBrowsable(EditorBrowsableState.Advanced)
		]
		public event EventHandler Disposed
		{
			add
			{
				m_DisposedEvent += value;
			}
			remove
			{
				m_DisposedEvent -= value;
			}
		}
		/// <summary>
		/// Format, BeforePrint and AfterPrint keep their handlers in backing delegates that
		/// OnFormat, RaiseBeforePrint and RaiseAfterPrint invoke, each only when a handler is
		/// attached.
		/// </summary>
		public event EventHandler Format
		{
			add
			{
				m_FormatEvent += value;
			}
			remove
			{
				m_FormatEvent -= value;
			}
		}
		public event EventHandler BeforePrint
		{
			add
			{
				m_BeforePrintEvent += value;
			}
			remove
			{
				m_BeforePrintEvent -= value;
			}
		}
		public event EventHandler AfterPrint
		{
			add
			{
				m_AfterPrintEvent += value;
			}
			remove
			{
				m_AfterPrintEvent -= value;
			}
		}

		[
		EditorBrowsable(EditorBrowsableState.Advanced),
		BrowsableAttribute(false)
		]
		public event ARControlEventHandler ControlAdded
		{
			add
			{
				m_AddedEvent += value;
			}
			remove
			{
				m_AddedEvent -= value;
			}
		}
		[
		EditorBrowsable(EditorBrowsableState.Advanced),
		BrowsableAttribute(false)
		]
		public event ARControlEventHandler ControlRemoved
		{
			add
			{
				m_RemovedEvent += value;
			}
			remove
			{
				m_RemovedEvent -= value;
			}
		}
        /// <summary>
        /// Forwards the collection's add notification to ControlAdded handlers with this section as
        /// sender; nothing happens when no handler is attached.
        /// </summary>
        internal void OnControlAdded(ARControlEventArgs controlEventArgs)
		{
			if (m_AddedEvent != null)
                m_AddedEvent(this, controlEventArgs);
		}
        internal void OnControlRemoved(ARControlEventArgs controlEventArgs)
		{
			if (m_RemovedEvent != null)
                m_RemovedEvent(this, controlEventArgs);
		}
		/// <summary>
		/// Write-only: the style sheet goes straight to the control collection and is not kept by
		/// the section.
		/// </summary>
		internal MivoVia.StyleSheet StyleSheet
		{
			set
			{
				_controls.StyleSheet = value;
			}
		}

		/// <summary>
		/// Passes null rather than EventArgs.Empty as the argument, so Format handlers must not
		/// dereference it; RunFormatPass calls this after applying calculated values and before the
		/// section's Format script.
		/// </summary>
		[BrowsableAttribute(false)]
	    internal void OnFormat()
	    {
	        if (m_FormatEvent != null)
	        {
	            m_FormatEvent(this, null);
	        }
	    }

		#endregion

		#region "Static Field-parsing Functions"


		/// <summary>
		/// Exact, case-sensitive match on the names WriteXmlAttributes produces; an unknown name or
		/// null falls back to Detail.
		/// </summary>
		internal static SectionType ParseSectionType(string typeName)
		{
			switch (typeName)
			{
				case "Detail":
					return SectionType.Detail;
				case "PageHeader":
					return SectionType.PageHeader;
				case "PageFooter":
					return SectionType.PageFooter;
				case "ReportHeader":
					return SectionType.ReportHeader;
				case "ReportFooter":
					return SectionType.ReportFooter;
				case "GroupHeader":
					return SectionType.GroupHeader;
				case "GroupFooter":
					return SectionType.GroupFooter;
			}
			return SectionType.Detail;
		}

		#endregion

		#region "#PROPERTIES"

		#region General Properties
		/// <summary>
		/// The section name       
		/// </summary>
		[
		BrowsableAttribute(false)
		]
		public string Name
		{
		    // When sited, the site's name wins and is copied into m_Name, so a rename made through
		    // the site shows here on the next read.
		    get
		    {
                var result = m_Name;
                if (m_Site != null)
                    m_Name = result = m_Site.Name;
                return result;
		    }
			// Assigning the current name does nothing. In a report, an unsited section must also
			// pass ownerReport.ikd, and every section must pass ownerReport.ihs; either returning
			// false throws ReportException with the name in its message. The site's name is then
			// brought in line.
			set
			{
			    if (m_Name != value)
			    {
			        if (ownerReport != null && m_Site == null && !ownerReport.ikd(value))
			            throw new ReportException("Invalid Section Name: " + value);
			        if (ownerReport != null && !ownerReport.ihs(this, value))
			            throw new ReportException("Invalid Section Name: " + value +
			                                      ".  Report component already exists with that name.");
			        m_Name = value;
			        if (m_Site != null && m_Site.Name != m_Name)
			            m_Site.Name = m_Name;
			    }
			}
		}
		/// <summary>
		/// The section type        
		/// </summary>
		[
		CategoryAttribute("Behavior")
		]
		public SectionType Type
		{
			// Read-only here; the type lives in sectionType, which the constructor sets to Detail
			// and WriteXmlAttributes turns back into its name.
			get
			{
				return sectionType;
			}
		}
		/// <summary>
		/// Whether or not to display the section
		/// </summary>
		[
		DefaultValue(true),
		CategoryAttribute("Behavior")
		]
		public bool Visible
		{
			get
			{
				return m_bVisible;
			}
			set
			{
				m_bVisible = value;
			}
		}
		/// <summary>
		/// Indicate the height of the section
		/// </summary>

		[CategoryAttribute("Layout")]
		public float Height
		{
			get
			{
				return height;
			}
			// Negative values are clamped to 0, so -0.5 stores 0; there is no upper bound.
			set
			{
				if (value < 0)
					value = 0;
				height = value;
			}
		}
		/// <summary>
		/// Indicate the back color
		/// </summary>
		[
		DefaultValue(typeof(Color), "Transparent"),
		CategoryAttribute("Appearance")
		]
		public Color BackColor
		{
			get
			{
				return m_BackColor;
			}
			set
			{
				if (m_BackColor != value)
				{
					m_BackColor = value;					
				}
			}
		}
		/// <summary>
		/// Read by LayoutSubReports: when false, the section keeps its height when subreports need
		/// more room, and subreports that reach their cached height are held to it.
		/// </summary>
		[
		DefaultValue(true),
		CategoryAttribute("Behavior")
		]
		public bool CanGrow
		{
			get
			{
				return m_CanGrow;
			}
			set
			{
				m_CanGrow = value;
			}
		}
		/// <summary>
		/// Read by LayoutSubReports when resized subreports leave the content shorter than the
		/// current height; see the height rules at the end of that method.
		/// </summary>
		[
		DefaultValue(false),
		CategoryAttribute("Behavior")
		]
		public bool CanShrink
		{
			get
			{
				return m_CanShrink;
			}
			set
			{
				m_CanShrink = value;
			}
		}
		/// <summary>
		/// Collection of child controls contained in the container
		/// </summary>
		[
		BrowsableAttribute(false),
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)
		]
        public ControlCollection Controls
		{
			get
			{
				return _controls;
			}
		}
		#endregion

		#region Private Members

		internal void SetSuppressLayout(bool flag)
		{
			m_bSuppressLayout = flag;
		}
		/// <summary>
		/// Resize the section to the bottom of the lowest control
		/// </summary>
		public void SizeToFit()
		{
			SizeToFit(true);
		}
		/// <summary>
		/// Sets Height to the lowest point among the controls; with bAllowShrink false it only ever
		/// raises it. Page breaks count as their Y plus 0.05 and other controls by the bottom of
		/// their bounds. Example: controls ending at 1.2 and 0.8 with Height 2 give 1.2 when
		/// shrinking is allowed and leave 2 otherwise; with no controls and shrinking allowed, the
		/// height becomes 0.
		/// </summary>
		public void SizeToFit(bool bAllowShrink)
		{
			int nCount = this.Controls.Count;
			int i;
			RectangleF r;
			ARControl ctl;
			float maxBottom = 0;
			for (i = 0; i < nCount; i++)
			{
				ctl = this.Controls[i];
				// Line endpoints are checked one at a time: an endpoint lower than the current
				// maximum sets the maximum to that endpoint plus LineWeight/144.
				if (ctl is Line)
				{
					Line l = (Line)ctl;
					if (l.Y2 > maxBottom)
					{
						maxBottom = l.Y2 + l.LineWeight / 144;
					}
					if (l.Y1 > maxBottom)
					{
						maxBottom = l.Y1 + l.LineWeight / 144;
					}
				}
				else if (ctl is PageBreak)
				{
					PageBreak _break = (PageBreak)ctl;
					if (_break.Location.Y > maxBottom)
						maxBottom = _break.Location.Y + 0.05f;//for one pixel
				}
				else
				{
                    r = ctl.GetBounds();
					if (r.Bottom > maxBottom)
						maxBottom = r.Bottom;
				}
			}
            // Sited sections change Height through its property descriptor, so the designer is
            // told of the change, and they skip it when the value is unchanged; unsited sections
            // assign it directly.
            if (bAllowShrink || maxBottom > Height)
            {
                if (m_Site != null)
                {
                    PropertyDescriptor prop = TypeDescriptor.GetProperties(typeof(Section))["Height"];
                    if (prop != null && maxBottom != height)
                    {
                        prop.SetValue(this, maxBottom);
                    }
                }
                else
                {
                    Height = maxBottom;
                }
            }
		}

		#endregion

		#region Internal Members
		/// <summary>
		/// Reads come only from the group binding in groupState, so with no binding the getter
		/// returns null even after a value was set; writes go both to the binding and to
		/// groupValue, which snapshots save.
		/// </summary>
		[BrowsableAttribute(false)]
		internal object GroupValue
		{
			get
			{
				if (groupState == null)
					return null;
				return groupState.CurrentValue;
			}
			set
			{
				if (groupState != null)
					groupState.CurrentValue = value;
				groupValue = value;
			}
		}
		/// <summary>
		/// Collects the positions of the enabled page break controls
		/// </summary>
		internal void RebuildBreakList()
		{
			// Collects the Y of each enabled PageBreak control into breakList, sorted ascending,
			// for ComputeBreakPosition. A section with no controls returns before touching
			// breakList.
			int i;
			int nCount = this.Controls.Count;
			if (nCount == 0)
				return;
			if (breakList != null)
				breakList.Clear();
			else
				breakList = new ArrayList();
			for (i = 0; i < nCount; i++)
			{
				ARControl ctrl = this.Controls[i];
				if (ctrl is PageBreak)
				{
					PageBreak breakCtrl = (PageBreak)ctrl;
					if (breakCtrl.Enabled)
						breakList.Add(breakCtrl.Location.Y);
				}
			}
			//sort the cut pos in asceding order
			breakList.Sort(new ReportLayout.RowFloatComparer());
		}

		/// <summary>
		/// Gets the non-clipping areas of the section
		/// </summary>
		internal void RebuildSpanList()
		{
			// Groups the visible controls that are not subreports into vertical ranges that should
			// not be cut: controls whose extents overlap, directly or through a chain of others,
			// end up in one SpanRange running from their smallest top to their largest bottom.
			// Each control's bounds are cached in SpanRect, the controls are sorted with
			// ControlTopComparer, and the list is walked from its last entry to its first, so
			// spanList holds the ranges in the reverse of that order.
			int i, nCount;
			ARControl ctl;
			ArrayList controlList = new ArrayList();
			if (spanList != null)
				spanList.Clear();
			else
				spanList = new ArrayList();
			nCount = this.Controls.Count;
			controlList.Capacity = nCount;
			for (i = 0; i < nCount; i++)
			{
				ctl = this.Controls[i];
				if (ctl.Visible && !(ctl is SubReport))
				{
					ctl.SpanRect = ctl.GetBounds();
					controlList.Add(ctl);
				}
			}
			controlList.Sort(new ReportLayout.ControlTopComparer());
			nCount = controlList.Count;
			ARControl firstControl = null;
			ARControl otherControl;
			float areaTop = 0;
			int firstIndex = nCount - 1;
			float maxBottom = 0;
			// Each outer pass starts a range at firstControl and scans backwards. A control with a
			// smaller top widens the range and moves firstIndex past it; the first control ending
			// at or above areaTop closes the range. Example with extents in list order [0,1],
			// [0.5,2], [3,4]: the scan from [3,4] meets [0.5,2], closes range 3–4 and restarts
			// there; then [0.5,2] and [0,1] merge into range 0–2, which the block after the loop
			// adds.
			while (firstIndex >= 0)
			{
				firstControl = controlList[firstIndex] as ARControl;
				areaTop = firstControl.SpanRect.Top;
				maxBottom = firstControl.SpanRect.Bottom;
				for (i = firstIndex; i >= 0; i--)
				{
					otherControl = controlList[i] as ARControl;
					if (maxBottom < otherControl.SpanRect.Bottom)
						maxBottom = otherControl.SpanRect.Bottom;
					//Control is after the nc area
					if (otherControl.SpanRect.Bottom <= areaTop)
					{
						SpanRange ncArea = new SpanRange();
						ncArea.top = areaTop;
						ncArea.bottom = maxBottom;
						// Ranges closed inside the loop are dropped when empty; the final range
						// added after the loop is kept even when its top equals its bottom.
						if (ncArea.top != ncArea.bottom)
							spanList.Add(ncArea);
						// A control of zero height that closes a range is stepped over instead of
						// starting the next range.
						if (otherControl.SpanRect.Bottom <= otherControl.SpanRect.Top)
							firstIndex = i - 1;
						else
							firstIndex = i;
						break;
					}
					if (otherControl.SpanRect.Top < areaTop)
					{
						areaTop = otherControl.SpanRect.Top;
						firstIndex = i - 1;
					}
				}
				if (i < 0)
					break;
			}
			if (nCount != 0)
			{
				SpanRange ncArea = new SpanRange();
				ncArea.top = areaTop;
				ncArea.bottom = maxBottom;
				spanList.Add(ncArea);
			}
			spansDirty = false;
		}

		/// <summary>
		/// Returns where to cut the section when it starts at start and availSpace is left on the
		/// page, or -2 when no cut is needed or none fits. Enabled page break controls are tried
		/// first; otherwise the span ranges decide, so that where a range straddles the limit the
		/// cut moves to a range edge instead of passing through overlapping controls.
		/// </summary>
		internal float ComputeBreakPosition(float start, float availSpace, ref bool bPageBreak)
		{
			if (spansDirty)
				RebuildSpanList();
			bPageBreak = false;
			int i, nCount;
			float finish = start + availSpace;
			float pos;
			float height = this.height;
			// Page headers, page footers and group headers with any RepeatStyle other than None
			// and OnColumn ignore page break controls.
			if (sectionType != SectionType.PageHeader &&
				sectionType != SectionType.PageFooter &&
				(sectionType != SectionType.GroupHeader || 
				repeatStyle == RepeatStyle.None || repeatStyle == RepeatStyle.OnColumn))
			{
				//Check to see whether the cut pos falls on the pagebreak control
				nCount = this.breakList == null ? 0 : breakList.Count;
				for (i = 0; i < nCount; i++)
				{
					pos = (float)breakList[i];
					// A break counts when it lies after start and no later than start +
					// availSpace, and a break at 0 also counts when the section starts at 0. The
					// first such break in sorted order is returned, unless it lies below the
					// section height, which ends the break search. Example: breaks 0.5 and 1.8,
					// start 0.5, availSpace 2: 0.5 is not after start, 1.8 is within 2.5, so 1.8
					// is returned with bPageBreak set.
					if (((pos > start) || (start == 0 && pos == 0))  && pos <= start + availSpace)
					{
						if (pos > height)
                            break;
						bPageBreak = true;
						return pos;
					}
				}				
			}
			nCount = (int) this.spanList.Count;
			float prevBottom = 0;
			for (i = 0; i < nCount; i++)
			{
				pos = ((SpanRange)spanList[i]).bottom;
				// The first range in list order whose bottom is within both the section height and
				// finish decides. If start is already at or past that bottom, -2 is returned; for
				// the first range, finish; if the range before it has a top (held in prevBottom)
				// less than finish, that top. Example: ranges [1.5,2.5] then [0.2,1.0], height 3,
				// start 0, availSpace 2: bottom 2.5 is past 2, the second range fits, and 1.5 < 2
				// returns 1.5.
				if ((pos <= height) && (pos <= finish))
				{
					//Get the position of the previous area bottom
					if (start >= pos)
						return -2;
					//it is the first item, cutting at the end is ok
					if (i == 0)
						return finish;
					//real cut pos is found
					if (prevBottom < finish)
						return prevBottom;
					if (pos < prevBottom)
						return finish;
					return pos;
				}
				prevBottom = ((SpanRange) spanList[i]).top;
			}
			// No visible, non-subreport controls means no ranges, so the whole available space can
			// be used.
			if (nCount == 0)
				return finish;
			return -2;//no need to do anything, no cut pos value found
		}

		/// <summary>
		/// Returns a cut position at or near cutpos that every visible flex-size control crossing
		/// it accepts, or -1 when no control crosses it or one refuses. A control crosses when
		/// cutpos is between its top and bottom inclusive, and only controls whose parent is the
		/// section or null are considered.
		/// </summary>
		internal float FindCutPosition(float cutpos)
		{
			ArrayList ctls = new ArrayList();
			int i;
			int nCount = this.Controls.Count;
			ARControl ctl;
			RectangleF r;
			for (i = 0; i < nCount; i++)
			{
				ctl = this.Controls[i];
				if (ctl.IsFlexSizeSupported() && ctl.Visible)
				{
					if (ctl.Parent is Section || ctl.Parent == null)
					{
						r = ctl.GetBounds();
						if (cutpos >= r.Top && cutpos <= r.Bottom)
							ctls.Add(ctl);
					}
				}
			}
			nCount = ctls.Count;
			if (nCount == 0)
				return -1;
			// The first crossing control may move the cut through CalcCutWithBorder, working
			// relative to its own top; each other crossing control must then accept the moved cut
			// through CanCutAt. Example: cutpos 1.4 and a first control at top 1.0 ask about 0.4;
			// if it answers 0.35, a second control at top 1.2 is asked about 0.15, and 1.35 is
			// returned.
			ctl = (ARControl)ctls[0];
			r = ctl.GetBounds();
			float pos = cutpos;
			pos -= r.Top;
			if (!ctl.CalcCutWithBorder(ref pos))
				return -1;
			pos += r.Top;
			for (i = 1; i < nCount; i++)
			{
				ctl = (ARControl)ctls[i];
				r = ctl.GetBounds();
				float pos2 = pos - r.Top;
				if (!ctl.CanCutAt(pos2))
					return -1;
			}
			return pos;
		}
		/// <summary>
		/// Captures the layout flags, height, back color, group value and NewPage setting, plus a
		/// binary image of controls, bookmarks and subreport runs written by SaveControls.
		/// RestoreSnapshot and FillSnapshot pair the same fields with the same SectionState
		/// members, so a field added to one of the three methods needs adding to all.
		/// </summary>
		internal PageRenderer.SectionState CreateSnapshot()
		{
			PageRenderer.SectionState foData = new PageRenderer.SectionState();
			foData.jte = isDirty;
			foData.jtd = m_BackColor;
			foData.jtg = keepLayout;
			foData.jth = isMarkedForPrint;
			foData.jtc = printAtBottom;
			foData.jtb = m_bVisible;
			foData.jtj = height;
			foData.jtf = anchorFlags;
			foData.jta = groupValue;
			foData.jti = newPage;
			foData.jtl = new MemoryStream();
			SaveControls(foData.jtl);
			return foData;
		}

		/// <summary>
		/// Rewinds the stream before LoadControls because saving leaves it at its end. The controls
		/// must be in the same order and number as when the snapshot was taken, because they are
		/// matched by index.
		/// </summary>
		internal void RestoreSnapshot(PageRenderer.SectionState data)
		{
			isDirty = data.jte;
			m_BackColor = data.jtd;
			keepLayout = data.jtg;
			isMarkedForPrint = data.jth;
			printAtBottom = data.jtc;
			m_bVisible = data.jtb;
			height = data.jtj;
			anchorFlags = data.jtf;
			groupValue = data.jta;
			newPage = data.jti;
			data.jtl.Seek(0, SeekOrigin.Begin);
			LoadControls(data.jtl);
		}
		/// <summary>
		/// Refills an existing snapshot in place: its stream is rewound and written again from the
		/// start instead of a new MemoryStream being allocated as in CreateSnapshot.
		/// </summary>
		internal PageRenderer.SectionState FillSnapshot(PageRenderer.SectionState data)
		{
			data.jte = isDirty;
			data.jtd = m_BackColor;
			data.jtg = keepLayout;
			data.jth = isMarkedForPrint;
			data.jtc = printAtBottom;
			data.jtb = m_bVisible;
			data.jtj = height;
			data.jtf = anchorFlags;
			data.jta = groupValue;
			data.jti = newPage;

			data.jtl.Seek(0, SeekOrigin.Begin);
			SaveControls(data.jtl);
			return data;
		}

		/// <summary>
		/// Stream layout: an Int32 control count, each control's QuickSave data in collection
		/// order, then WriteBookmarks and WriteFormResults. The writer uses Unicode encoding and is
		/// not disposed, so the stream stays open and positioned after the data; LoadControls reads
		/// the same layout with the same encoding.
		/// </summary>
		internal void SaveControls(Stream stream)
		{
			System.IO.BinaryWriter binWriter = new System.IO.BinaryWriter(stream, System.Text.Encoding.Unicode);
			int nCount = this.Controls.Count;
			binWriter.Write(nCount);
			for (int i = 0; i < nCount; i++)
			{
				ARControl ctrl = (ARControl) this.Controls[i];		
				((IDesignableControl)ctrl).QuickSave(binWriter);
			}
			WriteBookmarks(binWriter);
			WriteFormResults(binWriter);
		}
		/// <summary>
		/// Reads what SaveControls wrote; the count from the stream indexes the current Controls
		/// collection directly, so saving and loading must see the same controls in the same order.
		/// </summary>
		internal void LoadControls(Stream stream)
		{
			System.IO.BinaryReader binReader = new BinaryReader(stream, System.Text.Encoding.Unicode);
			int ctls = binReader.ReadInt32();
			for (int i = 0; i < ctls; i++)
			{
				ARControl ctrl = this.Controls[i];
				((IDesignableControl)ctrl).QuickLoad(binReader);
			}
			ReadBookmarks(binReader);
			ReadFormResults(binReader);
		}
		/// <summary>
		/// get new identity for all controls
		/// </summary>
		internal void UpdateIdentities()
		{
			int i;
			int nCount = this.Controls.Count;
			if (nCount == 0)
				return;
			// icId starts at 0 and every control gets NewIdentity with it; in a GroupFooter, the
			// first RichTextBox switches it to -1, and it stays -1 for that control and every
			// later one.
			bool bChild = this is GroupFooter;
			int icId = 0;
			for (i = 0; i < nCount; i++)
			{
				ARControl ctrl = this.Controls[i];
				if (ctrl is RichTextBox)
				{
					if (bChild)
						icId = -1;
				}
				((IDesignableControl)ctrl).NewIdentity(icId);
			}
		}
		/// <summary>
		/// Starts from an empty list and adds one SubReportRun for each SubReport control whose
		/// Report is set, with a fresh process-wide id and the report's renderer bound; the list
		/// stays null when there are none. Sorting by Location.Y keeps layout and rendering in
		/// top-to-bottom order, which LayoutSubReports relies on when it compares each run with the
		/// one before it.
		/// </summary>
		internal void BuildSubReportList()
		{
			RemoveFormResults();
			int i;
			int nCount = this.Controls.Count;
			for (i = 0; i < nCount; i++)
			{
				ARControl ctrl = this.Controls[i];
				SubReportRun restorePoint;
				SubReport subr = ctrl as SubReport;
				if (subr != null && subr.Report != null)
				{
                    // The counter and the construction share a lock on the SubReportRun type, the
                    // same lock ResetSubReports takes, so two sections building lists at once
                    // cannot hand out the same id.
                    lock (typeof(SubReportRun))
                    {
                        s_formResults_g++;
                        restorePoint = new SubReportRun(s_formResults_g);
                    }
					restorePoint.BindRenderer(subr.Report);
					restorePoint.subReport = (SubReport)ctrl;
					if (m_FormResults == null)
						m_FormResults = new ArrayList();
					m_FormResults.Add(restorePoint);
				}
			}
			if (m_FormResults != null)
			{
				m_FormResults.Sort(new SubReportPositionComparer()); //need to render in the y order
			}
		}

		private void RemoveFormResults()
		{
			if (m_FormResults != null)
				m_FormResults.Clear();
			m_FormResults = null;
		}

		internal bool HasSubReports()
		{
			return m_FormResults != null && m_FormResults.Count > 0;
		}

		/// <summary>
		/// Per run, in this exact order: id, renderState, canGrowFlag, canShrinkFlag, isFinished,
		/// isStarted, isLaidOut, renderedHeight, accumulatedOffset, then the span count and each
		/// span's execId and length; ReadFormResults reads the same order. Report and control
		/// objects cannot go into the stream, so they are parked in m_ReportRestore and
		/// m_RestoreCtrlArr under the run id.
		/// </summary>
		private void WriteFormResults(BinaryWriter binWriter)
		{
			int i;
			int nCount = m_FormResults == null ? 0 : m_FormResults.Count;
			binWriter.Write(nCount);
			for (i = 0; i < nCount; i++)
			{
				SubReportRun restore = (SubReportRun) (m_FormResults[i]);
				binWriter.Write(restore.id);
				binWriter.Write(restore.renderState);
				binWriter.Write(restore.canGrowFlag);
				binWriter.Write(restore.canShrinkFlag);
				binWriter.Write(restore.isFinished);
				binWriter.Write(restore.isStarted);
				binWriter.Write(restore.isLaidOut);
				binWriter.Write(restore.renderedHeight);
				binWriter.Write(restore.accumulatedOffset);
				int lCount = restore.GetSpanCount();
				binWriter.Write(lCount);
				for (int j = 0; j < lCount; j++)
				{
					SubReportRun.ExecutionSpan frLength = restore.GetSpan(j);
					binWriter.Write(frLength.execId);
					binWriter.Write(frLength.length);
				}
				// The control's Report is preferred; when it is null, the renderer's Report is
				// used if the renderer is a ReportLayout.
				m_ReportRestore[restore.id] = restore.subReport.Report;
				if (m_ReportRestore[restore.id] == null)
				{
					ReportLayout layout = restore.GetRenderer() as ReportLayout;
					if (layout != null)
						m_ReportRestore[restore.id] = layout.Report;
				}
				m_RestoreCtrlArr[restore.id] = restore.subReport;
			}
		}

		/// <summary>
		/// Replaces m_FormResults with runs rebuilt from the stream, keeping their stored ids
		/// rather than drawing new ones, so each id finds the report and control parked by
		/// WriteFormResults. A count of zero leaves m_FormResults null.
		/// </summary>
		private void ReadFormResults(BinaryReader binReader)
		{
			
			int nCount = binReader.ReadInt32();
			if (nCount != 0)
				m_FormResults = new ArrayList();
			else
				m_FormResults = null;
			for (int i = 0; i < nCount; i++)
			{
				int formId = binReader.ReadInt32();
				SubReportRun restore = new SubReportRun(formId);
				object rptObject = m_ReportRestore[formId];
				restore.BindRenderer(rptObject);
				restore.subReport = (SubReport) m_RestoreCtrlArr[formId];
				// The control gets back the parked report, or null when none was parked, so a
				// report assigned after the snapshot was written is undone.
				if (rptObject != null)
					restore.subReport.Report = (ActiveReport3) rptObject;
				else if (restore.subReport != null)
					restore.subReport.Report = null;
				restore.renderState = binReader.ReadUInt32();
				restore.canGrowFlag = binReader.ReadBoolean();
				restore.canShrinkFlag = binReader.ReadBoolean();
				restore.isFinished = binReader.ReadBoolean();
				restore.isStarted = binReader.ReadBoolean();
				restore.isLaidOut = binReader.ReadBoolean();
				restore.renderedHeight = binReader.ReadSingle();
				restore.accumulatedOffset = binReader.ReadSingle();
				int lengths = binReader.ReadInt32();
				for (int j = 0; j < lengths; j++)
				{
					uint execID = binReader.ReadUInt32();
					float val = binReader.ReadSingle();
					restore.AddSpan(execID, val);
				}
				m_FormResults.Add(restore);
			}
		}

		/// <summary>
		/// Gives every run a new id and a zeroed render state for a fresh pass while keeping the
		/// same control. The renderer is bound again from the control's current Report, so a report
		/// assigned in a Format handler is the one rendered, since RunFormatPass calls this last. A
		/// run without a control gets no renderer. A missing list is built first, and nothing
		/// happens if the section has no subreports.
		/// </summary>
		internal void ResetSubReports()
		{
			if (m_FormResults == null)
			{
				BuildSubReportList();
				if (m_FormResults == null)
					return;
			}
			int nCount;
			int i;
			nCount = m_FormResults.Count;
			
			for (i = 0; i < nCount; i++)
			{
				SubReportRun osFormResult = (SubReportRun) m_FormResults[i];
				SubReport subrpt = osFormResult.subReport;
				lock (typeof(SubReportRun))
				{
					s_formResults_g++;
					osFormResult = new SubReportRun(s_formResults_g);
				}
				//If the report is a new instance
				if (subrpt != null)
				{
					osFormResult.BindRenderer(subrpt.Report);
				}
				osFormResult.subReport = subrpt;
				m_FormResults[i] = osFormResult;
				osFormResult.renderState = 0;
				osFormResult.isStarted = false;
				osFormResult.isLaidOut = false;
				osFormResult.accumulatedOffset = 0f;
			}
		}

		/// <summary>
		/// True while any run whose control is visible is neither finished nor in state 3; a run
		/// without a control does not count.
		/// </summary>
		internal bool HasVisibleSubReport()
		{
			if (m_FormResults == null)
				return false;
            {
                int i;
                int nCount = m_FormResults.Count;
                for (i = 0; i < nCount; i++)
                {
                    SubReportRun osFormResult = (SubReportRun) m_FormResults[i];
                    if (!osFormResult.isFinished && osFormResult.renderState != 3u &&
                        osFormResult.subReport != null && osFormResult.subReport.Visible)
                    {
                        return true;
                    }
                }
            }
			
			return false;
		}
		
		/// <summary>
		/// Called first in RunFormatPass: every bound renderer gets SE_SetExecID(0xFFFFFF, 0)
		/// before the section is formatted again.
		/// </summary>
		internal void ClearExecIds()
		{
			if (m_FormResults == null)
				return;
            int i;
            int nCount = m_FormResults.Count;
            if (nCount == 0)
                return;
            for (i = 0; i < nCount; i++)
            {
                SubReportRun osFormResult = (SubReportRun) m_FormResults[i];
                IReportRenderEngine fp = osFormResult.GetRenderer();
                if (fp != null)
                    fp.SE_SetExecID(0xFFFFFFu, 0u);
            }
		}

		/// <summary>
		/// Renders what is left of the subreports up to the given bottom position
		/// </summary>
		internal void RenderSubReports(uint execID, uint execID2, float cmTop, float cmBottom,
									DataDynamics.ActiveReports.Document.Page canvas)
		{
			// For each run, sets the renderer's exec ids to execID and execID2, then handles the
			// subreports whose control starts above cmBottom: a started, unfinished one gets
			// RenderPage with flag 32 and an empty rectangle, and its spans are committed.
			if (m_FormResults == null)
				return;
            int i;
            int nCount = m_FormResults.Count;
            if (nCount == 0)
                return;
            for (i = 0; i < nCount; i++)
            {
                SubReportRun osFormResult = (SubReportRun) m_FormResults[i];
                IReportRenderEngine fp = osFormResult.GetRenderer();
                if (fp != null)
					fp.SE_SetExecID(execID, execID2);
                if (osFormResult.subReport != null)
                {
                    // A subreport whose top is at or below cmBottom, and a run with no control,
                    // get a zero-length span under execID2 instead.
                    if (!(osFormResult.subReport.GetBounds().Top >= cmBottom))
                    {
                        if (fp != null && osFormResult.isStarted && !osFormResult.isFinished)
                        {
                            uint del = 0;
                            fp.RenderPage(canvas, 0, 0, 0, 0, 32u, ref del);
                        }
                        // CommitSpans adds every recorded span length into accumulatedOffset and
                        // clears the spans, so the next layout continues from the total height
                        // already used.
                        osFormResult.CommitSpans();
                    }
                    else
                    {
                        osFormResult.SetSpanLength(execID2, 0);
                    }
                }
                else
                {
                    osFormResult.SetSpanLength(execID2, 0);
                }
            }
		}
		/// <summary>
		/// Draws the started subreports inside the current region: rData.jvh is the clip rectangle,
		/// rData.jvi is subtracted from control tops to place them in it, rData.jvk is the page and
		/// rData.jvf and rData.jvg are the exec ids. Each run is clipped to its control's column,
		/// rendered, marked finished when done, and given its border piece.
		/// </summary>
		internal void RenderSubReportsClipped(PageRenderer.SectionRenderArgs rData)
		{
			if (m_FormResults == null)
				return;
            {
                int i;
                int nCount = m_FormResults.Count;
                for (i = 0; i < nCount; i++)
                {
                    SubReportRun osFormResult = (SubReportRun) m_FormResults[i];
				
                    if (osFormResult.isStarted)
                    {
                        IReportRenderEngine fp = osFormResult.GetRenderer();
                        if (fp == null)
                            continue;
                        fp.SE_SetExecID(rData.jvf, rData.jvg);
                        RectangleF subRptBds = osFormResult.subReport.GetBounds();
                        // A control whose top minus rData.jvi is at or beyond the clip height lies
                        // past the region: its renderer gets RenderPage with flag 16 and an empty
                        // rectangle, and the run is skipped, except a non-growing run in state 2,
                        // which goes on to be drawn.
                        if (subRptBds.Top - rData.jvi >= rData.jvh.Bottom - rData.jvh.Top)
                        {
                            // if we already know the form won't be coming out on the page, skip all this work
                            if (osFormResult.renderState != 2u || osFormResult.canGrowFlag)
                            {
                                uint del = 0;
                                fp.RenderPage(rData.jvk, 0, 0, 0, 0, 16u, ref del);
                                continue;
                            }
                        }
                        // The clip starts from rData.jvh, moved right by the control's X and
                        // narrowed to its width, then pushed down by how far the control's top
                        // lies below rData.jvi. Example: jvh (0,0,8,5), jvi 1, control at (2,1.5)
                        // sized 3 by 2 gives bodyClip (2,0.5,3,4.5).
                        float xPos = subRptBds.X;
                        float ypos = subRptBds.Y;
                        RectangleF bodyClip = rData.jvh;
                        bodyClip.X += xPos;
                        bodyClip.Width = subRptBds.Width;
                        float shift;
                        if (rData.jvi < ypos)
                        {
                            shift = ypos - rData.jvi;
                            bodyClip.Y += shift;
                            bodyClip.Height -= shift;
                        }
                        DataDynamics.ActiveReports.Document.Page c = rData.jvk;
                        c.SaveClip();
                        // This SaveClip is matched by the RestoreClip after rendering; both
                        // continue statements come before it, so no path leaves the clip saved.
                        if (!osFormResult.canGrowFlag)
                        {
                            // if it can't grow, always clip at it's bottom
                            c.IntersectClip(bodyClip.X, bodyClip.Y, bodyClip.Width, subRptBds.Height);
                        }
                        else
                        {
                            // otherwise clip from the section top to it's bottom
                            c.IntersectClip(bodyClip.X, bodyClip.Y, bodyClip.Width, bodyClip.Bottom);
                        }
                        uint prevRenderState = osFormResult.renderState;
                        // Flag 64 always, 256 added in a page footer and 4 when rData.jvj is set;
                        // RenderPage runs only when SE_QueryPos is non-zero.
                        uint flags = 64u;
                        if (sectionType == SectionType.PageFooter)
                            flags |= 256u;
                        if (rData.jvj)
                            flags |= 4u;

                        float formBottom = fp.SE_QueryPos();
                        if (formBottom != 0.0f)
                        {
                            fp.RenderPage(rData.jvk, bodyClip.X, bodyClip.Y, bodyClip.Right,
                                          bodyClip.Top + formBottom, flags, ref osFormResult.renderState);
                        }
                        // A non-growing run that was in state 2 before rendering is held at 2
                        // whatever RenderPage wrote; states 2 and 3 then mark the run finished.
                        if (prevRenderState == 2u && !osFormResult.canGrowFlag)
                        {
                            osFormResult.renderState = 2u;
                        }
                        if (osFormResult.renderState == 2u || osFormResult.renderState == 3u)
                        {
                            osFormResult.isFinished = true;
                        }
                        c.RestoreClip();

                        RectangleF thisRect;

                        // If the sub-report finished the process step, then it needs to have the right subreport height
                        if (formBottom != 0.0f)
                        {
                            thisRect = bodyClip;
                            // formBottom is clamped to the control's cached height, not above it
                            // when the run cannot grow and not below it when it cannot shrink, and
                            // the border rectangle takes the clamped height.
                            if (!osFormResult.canGrowFlag && formBottom > osFormResult.subReport.GetCachedHeight())
                            {
                                formBottom = osFormResult.subReport.GetCachedHeight();
                                thisRect.Height = osFormResult.subReport.GetCachedHeight();
                            }
                            if (!osFormResult.canShrinkFlag && formBottom < osFormResult.subReport.GetCachedHeight())
                            {
                                formBottom = osFormResult.subReport.GetCachedHeight();
                            }
                            thisRect.Height = formBottom;

                            // The border is drawn only when rData.jvi falls within the control's
                            // rendered extent (top plus accumulatedOffset plus formBottom) and the
                            // control ends at or below rData.jvi.
                            if (rData.jvi <= ypos + osFormResult.accumulatedOffset + formBottom &&
                                subRptBds.Bottom >= rData.jvi)
                            {
                                ARControl ctrl = osFormResult.subReport;
                                SubReport subreport = osFormResult.subReport;

                                bool first = rData.jvi <= ypos;
                                bool isClosed = osFormResult.isFinished;

                                // first means the control starts inside this region and isClosed
                                // that the run has finished. CloseBorder, or a first piece that
                                // has also finished, gets the full border with the bottom margin
                                // subtracted; a first piece loses its bottom line, a last piece
                                // its top line, and a middle piece both. Changed styles are
                                // restored right after drawing a clone, leaving the control's own
                                // Border as it was.
                                if (subreport.CloseBorder ||
                                    (first && (isClosed)))
                                {
                                    thisRect.Height -= ctrl.Border.Margins.Bottom / 72.0F;
                                    c.DrawBorder(ctrl.Border.Clone(), thisRect.Left, thisRect.Top,
                                               thisRect.Width, thisRect.Height);
                                }
                                else if (first)
                                {
                                    BorderLineStyle savedStyle = ctrl.Border.BottomStyle;
                                    ctrl.Border.BottomStyle = BorderLineStyle.None; 
                                    c.DrawBorder(ctrl.Border.Clone(), thisRect.Left, thisRect.Top,
                                               thisRect.Width, thisRect.Height);
                                    ctrl.Border.BottomStyle = savedStyle;
                                }
                                else if (isClosed)
                                {
                                    BorderLineStyle savedStyle = ctrl.Border.TopStyle;
                                    ctrl.Border.TopStyle = BorderLineStyle.None;
                                    c.DrawBorder(ctrl.Border.Clone(), thisRect.Left, thisRect.Top, 
                                               thisRect.Width, thisRect.Height);
                                    ctrl.Border.TopStyle = savedStyle;
                                }
                                else
                                {
                                    BorderLineStyle savedStyleTop = ctrl.Border.TopStyle;
                                    ctrl.Border.TopStyle = BorderLineStyle.None;
                                    BorderLineStyle savedStyleBottom = ctrl.Border.BottomStyle;
                                    ctrl.Border.BottomStyle = BorderLineStyle.None;
                                    c.DrawBorder(ctrl.Border.Clone(), thisRect.Left, thisRect.Top, 
                                               thisRect.Width, thisRect.Height);
                                    ctrl.Border.TopStyle = savedStyleTop;
                                    ctrl.Border.BottomStyle = savedStyleBottom;
                                }
                            }
                        }

                        // renderedHeight falling from non-zero to zero means the subreport has
                        // nothing left; the run is finished, and states 0 and 1 become 2.
                        float prev = osFormResult.renderedHeight;
                        osFormResult.renderedHeight = fp.SE_QueryPos();
                        if (prev != 0 && osFormResult.renderedHeight == 0)
                        {
                            osFormResult.isFinished = true;
                            if (osFormResult.renderState == 1u || osFormResult.renderState == 0u)
                            {
                                osFormResult.renderState = 2u;
                            }
                        }
					}
				}
			}
		}

		/// <summary>
		/// Gives started, unfinished subreports a RenderPage call with flag 8 and an empty
		/// rectangle under the given exec ids; finished runs and runs never started are left alone.
		/// </summary>
		internal void RenderPendingSubReports(uint execID, uint execID2, DataDynamics.ActiveReports.Document.Page page)
		{
			if (m_FormResults == null)
				return;
			int i;
			int nCount = m_FormResults.Count;
			if (nCount == 0)
				return;
			for (i = 0; i < nCount; i++)
			{
				SubReportRun osFormResult = (SubReportRun) m_FormResults[i];
				IReportRenderEngine fp = osFormResult.GetRenderer();
				if (fp != null && osFormResult.isStarted && !osFormResult.isFinished)
				{
					fp.SE_SetExecID(execID, execID2);
					uint del = 0;
					fp.RenderPage(page, 0, 0, 0, 0, 8u, ref del);
				}
			}
		}

		/// <summary>
		/// Calls SE_Cleanup with instanceID on the renderer of each started, unfinished run only.
		/// </summary>
		internal void CleanupSubReports(uint instanceID)
		{
			if (m_FormResults == null)
				return;
			int i;
			int nCount = m_FormResults.Count;
			if (nCount == 0)
				return;
			for (i = 0; i < nCount; i++)
			{
				SubReportRun osFormResult = (SubReportRun) m_FormResults[i];
				IReportRenderEngine fp = osFormResult.GetRenderer();
				if (fp != null && osFormResult.isStarted && !osFormResult.isFinished)
				{
					fp.SE_Cleanup(instanceID);
				}
			}
		}

		/// <summary>
		/// Lays out the subreports of the section and resizes the section to fit them
		/// </summary>
		internal void LayoutSubReports(ActiveReport3 parentReport, PageRenderer.LayoutContext rData)
		{
			// Walks the runs in top order and, for the area in rData (rData.jvn the available
			// rectangle, rData.jvo the offset subtracted from control tops, rData.jvq the page,
			// rData.jvm the exec id spans are recorded under), starts or continues each subreport,
			// records how much of it was placed, resizes its control to match and pushes the
			// controls below. newHeight collects the lowest control bottom and decides the section
			// height at the end. The loop breaks when a subreport could place nothing, leaving
			// later runs untouched.
			int i, nCount;
			SubReportRun prevRun, run;
			IReportRenderEngine renderer;
			RectangleF bounds;
			RectangleF prevBounds = new RectangleF(0f, 0f, 0f, 0f);
			float newHeight;
			float runHeight = 0f;
			float spanLength = 0f;
			bool truncated = false;
			if (m_FormResults == null)
				return;
			nCount = m_FormResults.Count;
			if (nCount == 0)
				return;
			bool resized = false;
			newHeight = 0f;
			// Reset on every call, so lastBottom reflects only this pass.
			lastBottom = -1f;
			bottomIsAbsolute = true;
			for (i = 0; i < nCount; i++)
			{
				run = (SubReportRun) m_FormResults[i];
				if (i != 0)
				{
					prevRun = (SubReportRun) m_FormResults[i - 1];
					if (prevRun != null && prevRun.subReport != null)
						prevBounds = prevRun.subReport.GetBounds();
				}
				else
				{
					prevRun = null;
				}
				renderer = run.GetRenderer();
				// A run without a renderer cannot lay anything out and is marked finished at once.
				if (renderer == null)
				{
					run.isFinished = true;
					continue;
				}
				renderer.SE_SetExecID(rData.jvl, rData.jvm);
				bounds = run.subReport.GetBounds();
				// Parameters are bound once per run: each parameter whose Key names a field in
				// parentReport.igd.Fields takes that field's current value as a string, or an
				// empty string when the value is null; parameters with no matching field are left
				// as they were.
				if (!run.isLaidOut)
				{
					run.isLaidOut = true;
					ParameterCollection parameters = renderer.SE_GetParams() as ParameterCollection;
					if (parameters != null && parameters.Count != 0)
					{
						FieldCollection fields = parentReport.igd.Fields;
						int paramCount = parameters.Count;
						for (int j = 0; j < paramCount; j++)
						{
							Parameter param = parameters[j];
							int fieldPos = fields.cyn(param.Key);
							if (fieldPos != -1)
							{
								if (fields[fieldPos].Value != null)
									param.Value = fields[fieldPos].Value.ToString();
								else
									param.Value = "";
							}
						}
					}
				}
				// Skipped this pass: a control whose top minus rData.jvo is at least the area
				// height, or one starting below the previous subreport while that one is in state
				// 1. Example: jvo 2, area height 3 and top 5.5 give 3.5 ≥ 3, so the renderer only
				// gets RenderPage with flag 16.
				if (bounds.Top - rData.jvo >= rData.jvn.Height ||
					prevRun != null && prevRun.renderState == 1u && bounds.Top > prevBounds.Bottom)
				{
					uint del = 0;
					renderer.RenderPage(rData.jvq, 0, 0, 0, 0, 16u, ref del);
					continue;
				}
				// A visible run already under way counts from its control's top when that is lower
				// than anything recorded so far.
				if (run.subReport.Visible && bounds.Top > lastBottom && run.isStarted)
				{
					lastBottom = bounds.Top;
					bottomIsAbsolute = true;
				}
				// Marks a run whose height is taken as zero or is not measured, so the
				// cached-height caps below are not applied to it.
				bool skipHeightLimit = false;
				if (!run.isStarted)
				{
					run.isStarted = true;
					run.isFinished = false;
					run.SetSpanLength(rData.jvm, 0f);
					SubReport subReport = run.subReport;
					run.canGrowFlag = subReport.CanGrow;
					run.canShrinkFlag = subReport.CanShrink;
					// In page headers and footers subreports neither grow nor shrink, whatever the
					// control's own settings.
					if (sectionType == SectionType.PageHeader || sectionType == SectionType.PageFooter)
					{
						run.canGrowFlag = false;
						run.canShrinkFlag = false;
					}
					// An invisible subreport is finished at once; only a shrinkable one goes on to
					// the resize step.
					if (!run.subReport.Visible)
					{
						run.isFinished = true;
						if (!run.canShrinkFlag)
							continue;
						skipHeightLimit = true;
					}
					else
					{
						run.renderState = 0;
						run.renderedHeight = 0f;
						// The area is the available rectangle moved right to the control's left
						// edge, narrowed to its width and pushed down by how far the control's top
						// lies below rData.jvo. Example: jvn (0,0,8,4), jvo 1 and a control at
						// (2,1.5) of width 3 give area (2,0.5,3,3.5).
						RectangleF area = rData.jvn;
						area.X += bounds.Left;
						area.Width = bounds.Width;
						// Flag 130 for a first render, plus 256 in a page footer and 4 while
						// rData.jvp is still set.
						uint flags = 130u;
						if (sectionType == SectionType.PageFooter)
							flags |= 256u;
						if (rData.jvo < bounds.Top)
						{
							float shift = bounds.Top - rData.jvo;
							area.Y += shift;
							area.Height -= shift;
						}
						if (rData.jvp)
							flags |= 4u;
						// If SE_Initialize fails the run is finished; a non-shrinkable control
						// keeps its size and a shrinkable one collapses to zero height.
						bool initialized = renderer.SE_Initialize(parentReport, area.Left, area.Top, area.Right, area.Bottom);
						if (!initialized)
						{
							run.isFinished = true;
							if (!run.canShrinkFlag)
								continue;
							runHeight = 0f;
							skipHeightLimit = true;
						}
						else
						{
							// The area bottom is widened by CutTolerance. After rendering,
							// SE_QueryPos gives the height placed, and any positive height clears
							// rData.jvp so later subreports render without flag 4.
							renderer.RenderPage(rData.jvq, area.Left, area.Top, area.Right, area.Bottom + CutTolerance, flags, ref run.renderState);
							run.renderedHeight = renderer.SE_QueryPos();
							if (run.renderedHeight > 0f)
								rData.jvp = false;
							// Nothing placed while the state is not 2, 3 or 4: the control's top
							// becomes lastBottom if lower and its bottom becomes newHeight, and
							// the whole loop stops unless this is a Detail with KeepTogether,
							// which falls through to the checks below.
							if (run.renderedHeight == 0f)
							{
								if (run.renderState != 2u && run.renderState != 4u && run.renderState != 3u)
								{
									if (bounds.Top > lastBottom)
									{
										lastBottom = bounds.Top;
										bottomIsAbsolute = true;
										newHeight = bounds.Bottom;
									}
									if (!(this is Detail) || !((Detail)this).KeepTogether)
										break;
								}
								// With nothing placed, state 3 counts as zero height, a control of
								// zero height is simply skipped, and any other control is taken as
								// zero height without caps.
								if (run.renderState == 3u)
								{
									runHeight = 0f;
									skipHeightLimit = true;
								}
								else if (bounds.Height == 0f)
								{
									continue;
								}
								else
								{
									runHeight = 0f;
									skipHeightLimit = true;
								}
							}
							else if (run.renderState == 3u)
							{
								run.isFinished = true;
								continue;
							}
							else if (run.renderState == 1u)
							{
								float offset = 0f;
								if (rData.jvo < bounds.Top && run.accumulatedOffset == 0f)
								{
									float shift = bounds.Top - rData.jvo;
									area.Y += shift;
									area.Height -= shift;
									offset = bounds.Top - rData.jvo;
								}
								spanLength = rData.jvn.Bottom - rData.jvn.Top - offset;
								run.SetSpanLength(rData.jvm, spanLength);
								runHeight = run.accumulatedOffset + spanLength;
							}
							else
							{
								spanLength = run.renderedHeight;
								run.SetSpanLength(rData.jvm, run.renderedHeight);
								runHeight = run.renderedHeight;
							}
						}
					}
				}
				else
				{
					// Continuing runs: finished runs and runs still in state 0 are skipped, and a
					// non-growing run in state 2 whose control ends above rData.jvo is finished
					// without rendering.
					if (run.isFinished || run.renderState == 0u)
						continue;
					if (rData.jvo > bounds.Bottom && run.renderState == 2u && !run.canGrowFlag)
					{
						run.isFinished = true;
						continue;
					}
					// Placed as for a first render, but the area keeps the full available width;
					// when the drop to the control's top is applied it also clears rData.jvp.
					RectangleF area = rData.jvn;
					area.X += bounds.X;
					float offset = 0f;
					if (rData.jvo < bounds.Top && run.accumulatedOffset == 0f)
					{
						float shift = bounds.Top - rData.jvo;
						area.Y += shift;
						area.Height -= shift;
						offset = bounds.Top - rData.jvo;
						rData.jvp = false;
					}
					// State 4 is put back after RenderPage whatever it wrote, so a run in that
					// state stays in it.
					bool keepSuspended = false;
					if (run.renderState == 4u)
						keepSuspended = true;
					// Flag 128 for a continued render, with 256 and 4 added as for a first render.
					uint flags = 128u;
					if (sectionType == SectionType.PageFooter)
						flags |= 256u;
					if (rData.jvp)
						flags |= 4u;
					renderer.RenderPage(rData.jvq, area.Left, area.Top, area.Right, area.Bottom, flags, ref run.renderState);
					run.renderedHeight = renderer.SE_QueryPos();
					if (keepSuspended)
						run.renderState = 4u;
					if (run.renderedHeight > 0f)
						rData.jvp = false;
					// Nothing placed in a state other than 2, 3 or 4: lastBottom is raised to
					// rData.jvo if lower and the loop stops. In state 3 the height is zero;
					// otherwise, since every run here has started, the run is skipped unless it is
					// in state 2 with nothing accumulated, which goes on to be measured.
					if (run.renderedHeight == 0f)
					{
						if (run.renderState != 2u && run.renderState != 4u && run.renderState != 3u)
						{
							if (lastBottom < rData.jvo)
							{
								lastBottom = rData.jvo;
								bottomIsAbsolute = true;
							}
							break;
						}
						if (run.renderState == 3u)
						{
							runHeight = 0f;
							skipHeightLimit = true;
						}
						else if (!run.isStarted || run.renderState != 2u || run.accumulatedOffset != 0f)
						{
							continue;
						}
					}
					// The span for this exec id is the rest of the area in state 1, otherwise the
					// placed height, floored at zero; runHeight is accumulatedOffset plus the
					// total of every span recorded so far.
					if (!skipHeightLimit)
					{
						if (run.renderState == 1u)
							spanLength = rData.jvn.Bottom - rData.jvn.Top - offset;
						else
							spanLength = run.renderedHeight;
						if (spanLength < 0f)
							spanLength = 0f;
						run.SetSpanLength(rData.jvm, spanLength);
						runHeight = run.accumulatedOffset + run.GetTotalSpanLength();
						if (run.renderedHeight > 0f)
							rData.jvp = false;
					}
				}
				// A non-growing subreport whose span reaches its cached height is held to that
				// height, its renderer shut down and its state set to 2. Failing that, in a
				// section that cannot grow, a subreport whose top plus placed height reaches its
				// cached height is held to the span when it can shrink and the span is under the
				// cached height, otherwise to the smaller of span and section height. Example:
				// cached height 2, span 2.6, CanGrow off: span and runHeight become 2.
				if (!skipHeightLimit)
				{
					float cachedHeight = run.subReport.GetCachedHeight();
					if (!run.canGrowFlag && spanLength >= cachedHeight)
					{
						float limited;
						if (run.canShrinkFlag && spanLength < cachedHeight)
							limited = spanLength;
						else
							limited = cachedHeight;
						run.SetSpanLength(rData.jvm, limited);
						runHeight = limited;
						truncated = true;
						run.GetRenderer().SE_Shutdown();
						run.renderState = 2u;
					}
					else if (!m_CanGrow && bounds.Top + run.renderedHeight >= cachedHeight)
					{
						float limited;
						if (run.canShrinkFlag && spanLength < cachedHeight)
							limited = spanLength;
						else
							limited = Math.Min(spanLength, height);
						run.SetSpanLength(rData.jvm, limited);
						runHeight = limited;
						truncated = true;
						run.renderState = 2u;
					}
				}
				// The control is resized when it can shrink and ended up shorter, when it can grow
				// and ended up taller, or when truncated is set; truncated is not reset between
				// runs, so after one cap every later run also takes this step.
				if (run.canShrinkFlag && runHeight < bounds.Height || (run.canGrowFlag && runHeight > bounds.Height || truncated))
				{
					SubReport sub = run.subReport;
					RectangleF subBounds = sub.GetBounds();
					float delta = runHeight - subBounds.Height;
					// jbo changes the control height by delta and moves what lies below its old
					// bottom by the same amount, while newHeight follows the lowest bottom.
					// Example: a subreport 2 high with runHeight 3.2 gets delta 1.2, and a text
					// box below it moves down 1.2.
					jbo(sub, delta, ref newHeight);
					resized = true;
					if (run.subReport.Visible)
					{
						float bottom = bounds.Top + runHeight;
						if (bottom > lastBottom)
						{
							lastBottom = bottom;
							bottomIsAbsolute = false;
						}
					}
					// A bottom border or shadow reaches below the control: the border's inflation
					// of an empty rectangle, divided by 72, gives its depth, a fixed amount is
					// added for a shadow, and both lastBottom and newHeight grow by the total.
					if (run.subReport.Border != null)
					{
						if (run.subReport.Border.BottomStyle != BorderLineStyle.None || run.subReport.Border.Shadow)
						{
							RectangleF inflated = run.subReport.Border.Inflate(new Rectangle(0, 0, 0, 0));
							float extra = 0f;
							extra += -(inflated.Height + inflated.Top) / 72f;
							if (run.subReport.Border.Shadow)
								extra += 0.027777778f;
							lastBottom += extra;
							newHeight += extra;
						}
					}
				}
				// After any resizing, lastBottom follows the visible control's current bottom if
				// that is lower.
				if (run.subReport.Visible)
				{
					RectangleF current = run.subReport.GetBounds();
					if (current.Bottom > lastBottom)
					{
						lastBottom = current.Bottom;
						bottomIsAbsolute = false;
					}
				}
				// A non-growing subreport that has placed at least its laid-out height is put in
				// state 2.
				if (!run.canGrowFlag && run.renderedHeight >= bounds.Height)
					run.renderState = 2u;
			}
			// Controls may have moved or changed size, so the span ranges used by
			// ComputeBreakPosition are rebuilt before the height is set.
			RebuildSpanList();
			// Height changes only if some control was resized. Taller content needs CanGrow;
			// shorter content takes newHeight when CanShrink is set, and otherwise is still
			// applied, but not below minHeight. Example: height 2, newHeight 1.2: with CanShrink,
			// 1.2; without it and minHeight 1.5, 1.5; with minHeight 0, 1.2.
			if (resized)
			{
				if (newHeight > height)
				{
					if (m_CanGrow)
						Height = newHeight;
				}
				else if (m_CanShrink)
				{
					Height = newHeight;
				}
				else if (newHeight < minHeight)
				{
					Height = minHeight;
				}
				else
				{
					Height = newHeight;
				}
			}
		}

		/// <summary>
		/// Resizes ctrl by delta and moves the controls below its old bottom by the same amount;
		/// newHeight becomes at least the lowest control bottom.
		/// </summary>
		internal void jbo(ARControl ctrl, float delta, ref float newHeight, Hashtable pushed = null)
		{
			// oldBottom is taken before resizing, so the push threshold is the previous bottom and
			// a control whose top is exactly there moves too. Lines move only when both endpoints
			// are at or below it, and count toward newHeight even when hidden; other controls
			// count only when visible. Example with pushed: a text box below two subreports
			// growing by 0.5 and 0.8 moves 0.5, then 0.3, ending 0.8 lower rather than 1.3.
			float oldBottom = ctrl.GetBounds().Bottom;
			ctrl.Size = new SizeF(ctrl.Size.Width, ctrl.Size.Height + delta);
			// With pushed (control -> distance moved so far), a control below several growing
			// ones moves by the most any of them pushes it, not by the sum.
			float push = delta + (pushed != null && pushed.Contains(ctrl) ? (float)pushed[ctrl] : 0f);
			for (int j = 0; j < this.Controls.Count; j++)
			{
				ARControl other = this.Controls[j];
				Line ln = other as Line;
				if (ln != null)
				{
					if (Math.Min(ln.Y1, ln.Y2) >= oldBottom)
					{
						float by = Pushed(pushed, ln, push);
						ln.Y1 += by;
						ln.Y2 += by;
					}
					newHeight = Math.Max(newHeight, Math.Max(ln.Y1, ln.Y2));
					continue;
				}
				if (other != ctrl && other.Location.Y >= oldBottom)
					other.Location = new PointF(other.Location.X, other.Location.Y + Pushed(pushed, other, push));
				if (other.Visible)
					newHeight = Math.Max(newHeight, other.GetBounds().Bottom);
			}
		}

		/// <summary>
		/// Returns how much farther c must move so its total push equals the largest requested so
		/// far, and records that total. Without a table the full push is returned, so moves from
		/// separate calls add up. Example: recorded 0.5 and push 0.8 give 0.3 and record 0.8; a
		/// later push of 0.4 gives 0.
		/// </summary>
		private static float Pushed(Hashtable pushed, ARControl c, float push)
		{
			if (pushed == null)
				return push;
			float before = pushed.Contains(c) ? (float)pushed[c] : 0f;
			pushed[c] = pushed.Contains(c) ? Math.Max(before, push) : push;
			return (float)pushed[c] - before;
		}

		/// <summary>
		/// Moves the lower endpoint of each bottom-anchored line to the given height: Y2 when it is
		/// greater than Y1, otherwise Y1, including when the two are equal. Example: Y1 0.2, Y2 1.0
		/// and height 1.5 give Y2 1.5.
		/// </summary>
		internal void AnchorLinesToHeight(float height)
		{
			for (int i = this.Controls.Count, j = 0; j < i; j++)
			{
				ARControl ctrl = this.Controls[j];
				if (ctrl is Line)
				{
					Line ln = (Line) ctrl;
					if (ln.AnchorBottom)
					{
						if (ln.Y2 > ln.Y1)
						{
							ln.Y2 = height;
						}
						else
						{
							ln.Y1 = height;
						}
					}
				}
			}
		}
		/// <summary>
		/// Same as AnchorLinesToHeight with the section's current Height as the target.
		/// </summary>
		internal void AnchorLinesToBottom()
		{
			for (int i = this.Controls.Count, j = 0; j < i; j++)
			{
				ARControl ctrl = this.Controls[j];
				if (ctrl is Line)
				{
					Line ln = (Line) ctrl;
					if (ln.AnchorBottom)
					{
						if (ln.Y2 > ln.Y1)
						{
							ln.Y2 = this.Height;
						}
						else
						{
							ln.Y1 = this.Height;
						}
					}
				}
			}
		}
		/// <summary>
		/// True when a visible subreport is neither finished nor in state 2 or 3; unlike
		/// HasVisibleSubReport, state 2 also counts as done here.
		/// </summary>
		internal bool HasPendingSubReport()
		{
			if (m_FormResults != null)
			{
                int i;
                int nCount = m_FormResults.Count;
                for (i = 0; i < nCount; i++)
                {
                    SubReportRun osFormResult = (SubReportRun) m_FormResults[i];
                    if (!osFormResult.isFinished && osFormResult.renderState != 2u &&
                        osFormResult.renderState != 3u && osFormResult.subReport.Visible)
                    {
                        return true;
                    }
                }
            }
			return false;
		}

		/// <summary>
		/// Handlers run before the section's script entry point; for a section named Header1 the
		/// script name is Header1_BeforePrint. The script host is called only after BindScripts has
		/// set it.
		/// </summary>
		internal void RaiseBeforePrint(ActiveReport3 report)
		{
			if (m_BeforePrintEvent != null)
				m_BeforePrintEvent(this, EventArgs.Empty);
			if (m_scriptHost != null)
				m_scriptHost.isf(string.Format("{0}_BeforePrint", Name));
		}

		/// <summary>
		/// Mirror of RaiseBeforePrint for the AfterPrint handlers and the matching _AfterPrint
		/// script name.
		/// </summary>
		internal void RaiseAfterPrint(ActiveReport3 report)
		{
			if (m_AfterPrintEvent != null)
				m_AfterPrintEvent(this, EventArgs.Empty);
			if (m_scriptHost != null)
				m_scriptHost.isf(string.Format("{0}_AfterPrint", Name));
		}

		/// <summary>
		///		Fires the Format event for the section.
		/// </summary>
		internal void RunFormatPass(ActiveReport3 report)
		{
			// Order matters: renderer exec ids are cleared, calculated control values are applied
			// (except in group footers) so Format handlers see them, Format handlers and then the
			// section's Format script run, and subreport runs are reset last so a report assigned
			// during Format is the one laid out.
			ClearExecIds();
			if	(Type != SectionType.GroupFooter)
				ApplyScriptValues(report);
			OnFormat();
			if (m_scriptHost != null)
				m_scriptHost.isf(string.Format("{0}_Format", Name));
			ResetSubReports();
		}

		#endregion

		#endregion

		#region "#METHODS"

		#region general
		/// <summary>
		///		Adds a bookmark.  The bookmark takes the text and value of the string passed in.
		/// </summary>
		/// <param name="text"></param>
		public void AddBookmark(string text)
		{
			// Null or empty text is ignored; the bookmark is placed at the section's top, position
			// 0.
			if (text == null || text == string.Empty)
				return;
			AddBookmarkAt(text, 0);
		}
		/// <summary>
		/// Reports the count through ctr, creating an empty list first when there is none.
		/// </summary>
		internal void GetBookmarkCount(out int ctr)
		{
			if (bookmarkList == null)
				bookmarkList = new ArrayList();
			ctr = bookmarkList.Count;
			return;
		}

		/// <summary>
		/// sectionPosition is relative to the section top; EmitBookmarks adds the section's page
		/// offset later.
		/// </summary>
		internal void AddBookmarkAt(string text, float sectionPosition)
		{
			BookmarkEntry bmInfo = new BookmarkEntry();
			if (bookmarkList == null)
				bookmarkList = new ArrayList();
			bmInfo.text = text;
			bmInfo.position = sectionPosition;
			bookmarkList.Add(bmInfo);
		}

		/// <summary>
		/// Written after the controls in the snapshot stream: an Int32 count, then each entry's
		/// text as a length-prefixed string and its position as a float.
		/// </summary>
		private void WriteBookmarks(System.IO.BinaryWriter binWriter)
		{
			int nCount = bookmarkList == null ? 0 : bookmarkList.Count;
			binWriter.Write(nCount);
			for (int i = 0; i < nCount; i++) 
			{
				BookmarkEntry bmInfo = (BookmarkEntry) bookmarkList[i];
				binWriter.Write(bmInfo.text);
				binWriter.Write(bmInfo.position);
			}
		}

		/// <summary>
		/// A count of zero leaves bookmarkList null, matching a list that was empty or absent when
		/// written; otherwise the list is emptied and refilled.
		/// </summary>
		private void ReadBookmarks(BinaryReader binReader)
		{
			int nCount = binReader.ReadInt32();
			if (nCount == 0)
			{
				bookmarkList = null;
				return;
			}
			if (bookmarkList != null)
				bookmarkList.Clear();
			else if (nCount != 0)
				bookmarkList = new ArrayList();
			for (int i = 0; i < nCount; i++) 
			{
				BookmarkEntry bmInfo = new BookmarkEntry();
				bmInfo.text = binReader.ReadString();
				bmInfo.position = binReader.ReadSingle();
				bookmarkList.Add(bmInfo);
			}
		}

		/// <summary>
		/// Adds each bookmark to the page at ypos plus its own position, then drops the list so the
		/// same bookmarks are not emitted again. Example: ypos 3 and position 0.25 give 3.25.
		/// </summary>
		internal void EmitBookmarks(DataDynamics.ActiveReports.Document.Page page, float ypos)
		{
			int nCount = bookmarkList == null ? 0 : bookmarkList.Count;
			for (int i = 0; i < nCount; i++) 
			{
				BookmarkEntry bmInfo = (BookmarkEntry) bookmarkList[i];
				page.AddBookmark(bmInfo.text, ypos + bmInfo.position);
			}
			ClearBookmarks();
		}

		internal void ClearBookmarks()
		{
			bookmarkList = null;
		}

		/// <summary>
		/// layoutLocked is set for controls whose top lies strictly below Height and cleared for
		/// the rest; a control starting exactly at Height stays unlocked.
		/// </summary>
		internal void MarkControlsBelowHeight()
		{
			int i;
			ARControl ctrl;
			RectangleF r;
			float height = Height;
			for(i = this.Controls.Count - 1; i >= 0; i--)
			{
				ctrl = this.Controls[i];
				r = ctrl.GetBounds();
				ctrl.layoutLocked = r.Top > height;
			}
		}
		internal bool IsVisible()
		{
			return m_bVisible;
		}
		/// <summary>
		/// Unpacks the render region: rData.jvc is the page, rData.jvb gives the offset and width,
		/// and rData.jvd and rData.jve the range to draw.
		/// </summary>
		internal void DrawSection(DataDynamics.ActiveReports.InternalC.GraphicsCache cache, PageRenderer.RenderRegion rData)
		{
			DrawSectionRange(cache, rData.jvc, rData.jvb.Location, rData.jvb.Width, rData.jvd, rData.jve);
		}

		#endregion

		#region section drawing

		/// <summary>
		/// Renders the section to the specified page.
		/// </summary>
        internal void DrawSectionRange(DataDynamics.ActiveReports.InternalC.GraphicsCache cache, DataDynamics.ActiveReports.Document.Page page, PointF pageOffset,
							float pageWidth, float drawStartPos, float drawEndPos)
		{
			// Draws the part of the section from drawStartPos to drawEndPos, where -1 means its
			// bottom, at pageOffset, bracketed by SectionInfoBegin and SectionInfoEnd. Example:
			// Height 3, start 1, end -1 give secHeight 2; a control at Y 0.6 with height 1 is
			// drawn from 0.4 into itself, and the offset moves up by 1 so section coordinates land
			// on the page.
			page.SectionInfoBegin(Type, Name);
			bool bPageModeOn = false;
			float secHeight;
			if (drawEndPos == -1)
				secHeight = Height - drawStartPos;
			else
				secHeight = drawEndPos - drawStartPos;
			//Modifiy the clipping region to include the section range
			if (drawStartPos != 0 || (drawEndPos != -1 && drawEndPos != Height))
			{
				// Drawing only part of the section needs a clip to that part; bPageModeOn records
				// that one clip is saved, so RestoreClip runs exactly once at the end.
				page.SaveClip();
				bPageModeOn = true;
                page.IntersectClip(pageOffset.X, pageOffset.Y, pageWidth, secHeight);
			}
			//Paint the section back first
			// If there's a background color, fill the section first.
			if ((BackColor != Color.Empty && BackColor != Color.Transparent) && secHeight != 0)
			{					
                // The background is filled only for a real color and a non-zero height;
                // Transparent and Empty leave the page untouched.
                page.BackColor = BackColor;
                page.FillRect(pageOffset.X, pageOffset.Y, pageWidth, secHeight);
			}
			int ictlCount = Controls.Count;
			RectangleF r;
			float drawY;
			float controlHeight;
			ARControl ctrl;
			for(int i = 0; i < ictlCount; i++)
			{
				ctrl = Controls[i];
				r = ctrl.GetBounds();
				// Controls wholly above the start, wholly below the end, starting right of the
				// page width, or starting at or below the section's Height are not drawn.
				if (r.Bottom < drawStartPos)
					continue;
				if (drawEndPos != -1 && r.Top > drawEndPos)
					continue;
				//If it is in render clipping range, totally out of the page range, ignore it
				if (r.Left > pageWidth || r.Top >= this.Height)
					continue;

				//for subreports, clip the area
				if (!bPageModeOn)
				{
					// A full-section draw adds the clip lazily, the first time a control pokes
					// past the page width or the section bottom, with a 1e-05 allowance at the
					// bottom.
					if (r.Right > pageWidth || r.Bottom - 1E-05f > this.Height)
					{
						page.SaveClip();
						page.IntersectClip(pageOffset.X, pageOffset.Y, pageWidth, secHeight);
						bPageModeOn = true;
					}
				}
				drawY = 0;
				controlHeight = ctrl.Size.Height;
				//Get the control draw range
				if (drawStartPos > ctrl.Location.Y)
					drawY = drawStartPos - ctrl.Location.Y;
				if (drawEndPos != -1)
				{
					if (drawEndPos < ctrl.Location.Y + ctrl.Size.Height)
						controlHeight = drawEndPos - ctrl.Location.Y;
				}
				PointF pageOffset1 = pageOffset;
				if (drawStartPos != 0)
					pageOffset1.Y -= drawStartPos;
				// Controls other than pictures are always drawn; a picture is drawn only when it
				// has width and the slice to draw is not empty.
				if (drawY != controlHeight && r.Width > 0 || !(ctrl is Picture))
                    ctrl.RenderControl(cache, page, pageOffset1, drawY, controlHeight);
			}
			if (bPageModeOn)
				page.RestoreClip();

			page.SectionInfoEnd();
		}
		#endregion

        #region Event Evaluation Methods

        /// <summary>
        /// Drops the script host so RaiseBeforePrint, RaiseAfterPrint and RunFormatPass stop
        /// calling scripts.
        /// </summary>
        internal void ReleaseScriptHost()
        {
            m_scriptHost = null;
        }

        /// <summary>
        /// Takes the report's script host, compiles one evaluator for each control whose DataField
        /// is an expression (leading '=') or names a calculated field, then compiles the section's
        /// own DataField. Rebinding starts m_calculatedFieldsList afresh, so ApplyScriptValues sees
        /// only what this call compiled.
        /// </summary>
        internal void BindScripts(ActiveReport3 report)
        {
            m_scriptHost = report.igy;
            m_calculatedFieldsList = null;
            
            int i;
            int nCount = _controls.Count;
            for(i = 0; i < nCount; i++)
            {
                ARControl ctrl = Controls[i];
                if (ctrl != null)
                {
                    string dataField = ctrl.DataField;
                    if (dataField != null)
                    {
                        if (dataField.StartsWith("=") || report.CalculatedFields[dataField] != null)
                        {
                            if (dataField.StartsWith("="))
                                dataField = dataField.Substring(1).Trim();

                            bool isBoundField = false;
                            dataField = ResolveDataField(report, dataField, out isBoundField);

                            // Expressions that resolve to a bound field get no evaluator;
                            // otherwise every 'param:' is removed from the resolved text before
                            // compiling.
                            if (!isBoundField)
                            {
                                if(dataField != null)
                                    dataField = dataField.Replace("param:","");

                                if(dataField != null)
                                {
                                    if(m_calculatedFieldsList == null)
                                    {
                                        m_calculatedFieldsList = new ArrayList();
                                        m_controlFormulaRelations = new ArrayList();
                                    }
                                
                                    // Each evaluator gets the report as context and under the name
                                    // rpt, with ihw and ihx answering named items; a compile error
                                    // is swallowed and the evaluator is still added, keeping the
                                    // two lists aligned by index.
                                    l.ExpressionEvaluator exprEvaluator = new l.ExpressionEvaluator(dataField);
                                    exprEvaluator.duo(report);
                                    exprEvaluator.dup("rpt",report);
                                    exprEvaluator.CheckNamedItem += new l.ExpressionEvaluator.CheckNamedItemHandler(report.ihw);
                                    exprEvaluator.GetNamedValue += new l.ExpressionEvaluator.GetNamedValueHandler(report.ihx);
                                    try
                                    {
                                        exprEvaluator.dtk();
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    m_calculatedFieldsList.Add(exprEvaluator);
                                    m_controlFormulaRelations.Add(ctrl);
                                }
                            }
                        }
                    }
                }
            }
            // The section's DataField is compiled only when it is an expression or names a
            // calculated field, parameter or field of the report; anything else clears
            // m_compiledField. A name that resolves to a bound field returns before compiling.
            if (this.dataField != null)
            {
                string exprDataField = this.dataField;
                if (!(exprDataField.StartsWith("=") ||
                     report.CalculatedFields[exprDataField] != null ||
                     report.Parameters[exprDataField] != null ||
                     report.Fields[exprDataField] != null))
                {
                    m_compiledField = null;
                    return;
                }

                if (exprDataField.StartsWith("="))
                    exprDataField = exprDataField.Substring(1).Trim();

                bool isBoundField = false;
                exprDataField = ResolveDataField(report, exprDataField, out isBoundField);
                if(exprDataField != null)
                    exprDataField = exprDataField.Replace("param:", string.Empty);
                if (exprDataField == null)
                {
                    m_compiledField = null;
                    return;
                }
                if (isBoundField)
                {
                    return;
                }

                l.ExpressionEvaluator compiledField = new l.ExpressionEvaluator(exprDataField);
                compiledField.duo(report);
                compiledField.dup("rpt",report);
                compiledField.CheckNamedItem += 
                                        new l.ExpressionEvaluator.CheckNamedItemHandler(report.ihw);
                compiledField.GetNamedValue += new l.ExpressionEvaluator.GetNamedValueHandler(report.ihx);
                // When dtk fails or throws and report.ExpressionErrorMessage is empty, a
                // ReportScriptException naming the section and its DataField is thrown; the one
                // thrown for a false result is itself caught below and rethrown wrapped in a
                // second. With an error message set, the evaluator is stored anyway.
                try
                {
                    if (!compiledField.dtk())
                    {
                        if ((report.ExpressionErrorMessage == null) || 
                                                                (report.ExpressionErrorMessage.Length == 0))
                        {
                            throw new ReportScriptException(string.Format(Resources2.ReportStrings.ixf("SectionException3", 
								"Section DataField Script failed for section {0} , Source={1}"), m_Name, this.dataField));
                        }
                    }
                }
                catch (Exception ex)
                {
                    if ((report.ExpressionErrorMessage == null) || 
                                                            (report.ExpressionErrorMessage.Length == 0))
                    {
                        throw new ReportScriptException(string.Format(Resources2.ReportStrings.ixf("SectionException3", 
							"Section DataField Script failed for section {0} , Source={1}"), m_Name, this.dataField), ex);
                    }
                }
                m_compiledField = compiledField;
            }
            else
            {
                m_compiledField = null;
            }
        }

        // Resolves calculated fields in the expression down to bound fields,
        // reporting whether the result is a bound field.
        internal string ResolveDataField(ActiveReport3 report,
                                                    string dataField, out bool isBoundField)
        {
            // Turns a field name or expression into an expression over non-calculated names by
            // substituting calculated fields' formulas. A bound field (fieldIndex 0 or more) is
            // returned as is with isBoundField set; fieldIndex -1 is returned as is; a calculated
            // field (fieldIndex -2) returns its cached alias when it has one. Text that names no
            // field is treated as the expression, and null is returned when the expression does
            // not compile.
            isBoundField = false;
            string currentExpression = null;

            FieldCollection allFields = report.AllFields();
			StringCollection usedFields = new StringCollection();
			Field field = allFields[dataField];
			Field addDataField;
            if (field != null)
            {
                if(field.fieldIndex >= 0)
                {
                    isBoundField = true;
                    return dataField;
                }
                else if(field.fieldIndex == -1)
                {
                    return dataField;
                }
                else if(field.fieldIndex == -2)
                {
                    if(field.alias != null) return field.alias;

                    // A calculated field whose formula is exactly the name of a bound field
                    // resolves to that field and counts as bound.
                    addDataField = allFields[field.Formula];
                    if (addDataField != null)
                    {
                        if(addDataField.fieldIndex >= 0)
                        {
                            isBoundField = true;
                            return addDataField.Name;
                        }

                        currentExpression = field.Formula;
                        if (currentExpression == null)
                        {
                            return dataField;
                        }
                    }
                    else
                    {
                        currentExpression = field.Formula;
                        if (currentExpression == null)
                        {
                            return dataField;
                        }
                    }
                }
            }
            else
            {
                currentExpression = dataField;
            }
            
			currentExpression = currentExpression.Trim();
			if (currentExpression.StartsWith("="))
				currentExpression = currentExpression.Substring(1).Trim();

            l.ExpressionEvaluator evaluator;
            // Each pass compiles the current text with dtf set and takes the distinct names listed
            // in evaluator.kmy; the first calculated name not yet substituted is replaced by its
            // formula in parentheses and the pass restarts. Example: A = 'B * 2' and B = 'Price +
            // 1' with Price bound: 'B * 2' becomes '(Price + 1) * 2', whose only name is bound, so
            // it is returned.
            while (true)
            {
                evaluator = new l.ExpressionEvaluator(currentExpression);
                evaluator.dtf = true;
                evaluator.duo(report);
                evaluator.dup("rpt",report);
                evaluator.CheckNamedItem += 
                                    new l.ExpressionEvaluator.CheckNamedItemHandler(report.ihw);
                evaluator.GetNamedValue += new l.ExpressionEvaluator.GetNamedValueHandler(report.ihx);

                try
                {
                    evaluator.dtk();
                }
                catch(Exception )
                {
                    // On a compile failure a calculated field is reset to its DefaultValue and
                    // null is returned, which BindScripts treats as nothing to compile.
                    if (field != null && field.fieldIndex == -2)
                        field.Value = field.DefaultValue;
                    return null;
                }

                int dataFieldCount = evaluator.kmy.Count;
                System.Collections.ArrayList itemList = new System.Collections.ArrayList();
                int i;
                for (i = 0; i < dataFieldCount; i++)
                {
                    string itemName = evaluator.kmy[i] as string;
                    if (itemName != null)
                    {
                        if (!itemList.Contains(itemName))
                            itemList.Add(itemName);
                    }
                }
                dataFieldCount = itemList.Count;

                bool restart = false;
                for (i = 0; i < dataFieldCount; i++)
                {
                    string itemName = itemList[i] as string;
                    if (itemName != null)
                    {
                        Field itemField = allFields[itemName];
                        if (itemField != null && itemField.fieldIndex == -2)
                        {
                            if (!usedFields.Contains(itemName))
                            {
                                usedFields.Add(itemName);
                                string prevDataField = currentExpression;
                                if (itemField.Formula != null)
                                {
                                    string newDataField = itemField.Formula.TrimStart();
                                    if(newDataField.StartsWith("="))
                                        newDataField = newDataField.Substring(1);
                                    // Whole names only, and in parentheses so the formula keeps its
                                    // own precedence.
                                    currentExpression = System.Text.RegularExpressions.Regex.Replace(currentExpression, @"\b" + System.Text.RegularExpressions.Regex.Escape(itemName) + @"\b", m => "(" + newDataField + ")");
                                }
                                if (prevDataField != currentExpression)
                                {
                                    evaluator.CheckNamedItem -= 
                                        new l.ExpressionEvaluator.CheckNamedItemHandler(report.ihw);
                                    evaluator.GetNamedValue -= new l.ExpressionEvaluator.GetNamedValueHandler(report.ihx);
                                    evaluator = null;
                                    restart = true;
                                    break;
                                }
                            }
                            else if(itemField.Formula != null)
                            {
                                // A calculated name met a second time is circular. Example: A = 'B
                                // + 1' and B = 'A + 1' expand to '((B + 1) + 1) + 1', and B,
                                // already substituted, triggers this exception.
                                throw new Exception("Evaluation of field " + dataField + " led to circular field Reference");
                            }
                        }
                    }
                }
                if (!restart)
                    break;
            }
            // The resolved text is cached in the calculated field's alias, so later calls for the
            // same field return it without compiling.
            if ((field != null) && (field.fieldIndex == -2))
                  field.alias = currentExpression;
			
			usedFields.Clear();
			usedFields = null;

			evaluator.CheckNamedItem -= new l.ExpressionEvaluator.CheckNamedItemHandler(report.ihw);
			evaluator.GetNamedValue -= new l.ExpressionEvaluator.GetNamedValueHandler(report.ihx);
			return currentExpression;
		}

		/// <summary>
		/// Only DataField values starting with '=' count; a control bound to a calculated field by
		/// name does not.
		/// </summary>
		internal bool HasScriptFields()
		{
			int i;
			int nCount = this.Controls.Count;
			for(i = 0; i < nCount; i++)
			{
				ARControl ctrl = this.Controls[i];
				if (ctrl.DataField != null && 
                    (ctrl.DataField.StartsWith("=")))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Evaluates the section's compiled DataField with dun, or returns null when BindScripts
		/// compiled nothing.
		/// </summary>
		internal object GetScriptValue()
		{
			if (m_compiledField == null)
                return null;
			return m_compiledField.dun();
		}

        /// <summary>
        /// Evaluates each compiled control expression in the order BindScripts stored them and
        /// hands the result to the control at the same index. When the control's DataField names a
        /// calculated field, the result, or its DefaultValue for null, is first stored in the field
        /// and the field's value is passed on. Page-total text boxes in a page footer receive no
        /// value here, though their field is still updated. Always returns true.
        /// </summary>
        internal bool ApplyScriptValues(ActiveReport3 report)
		{
			if (m_calculatedFieldsList == null)
				return true;

			int nControlCount = m_calculatedFieldsList.Count;
			for(int i = 0; i < nControlCount; i++)
			{
				IDesignableControl tb = m_controlFormulaRelations[i] as IDesignableControl;
				if(tb != null)
				{
					l.ExpressionEvaluator calcFld = (l.ExpressionEvaluator) 
							m_calculatedFieldsList[i];
					try
					{
						object o = calcFld.dun();
						FieldCollection allFields = report.AllFields();
						Field fieldRef = allFields[((ARControl)tb).DataField];
						bool bDefVal = ! (this is PageFooter && tb is TextBox && ((TextBox) tb).SummaryType == SummaryType.PageTotal);
						if (fieldRef != null && fieldRef.fieldIndex == -2)
						{
							if (o == null)
								fieldRef.Value = fieldRef.DefaultValue;
							else
								fieldRef.Value = o;
							if (bDefVal)
							    tb.SetDefaultBoundValue(fieldRef.Value);
						}
						else
						    if (bDefVal)
								tb.SetDefaultBoundValue(o);
					}
					catch (Exception )
					{
						
						// A failing evaluation shows error text in the control instead of a value:
						// the report's ExpressionErrorMessage when set, otherwise a message with
						// the control's name and DataField; this applies to page-total text boxes
						// too.
						if ((report.ExpressionErrorMessage == null) || 
							(report.ExpressionErrorMessage.Length == 0))
						{
							tb.SetDefaultBoundValue(string.Format(Resources2.ReportStrings.ixf("SectionException2", "Control Script failed for control {0} , Source={1}"), 
								(tb as ARControl).Name, (tb as ARControl).DataField));
						}
						else
						{
							tb.SetDefaultBoundValue(report.ExpressionErrorMessage);
						}
					}
				}
			}
			return true;
		}
		#endregion

		#region Tag property

		/// <summary>
		///		Data associated with the control
		/// </summary>
		[
		TypeConverter("System.ComponentModel.StringConverter"),
		DefaultValue(null),
		CategoryAttribute("Data")
		]
		public object Tag
		{
			get
			{
				return m_tag;
			}
			set
			{
				m_tag = value;
			}
		}
		#endregion

		#region XmlSerialization

		/// <summary>
		/// Each property is first reset to its default and then set from its attribute when
		/// present, mostly through property descriptors so property logic and designer
		/// notifications run; a section read twice therefore keeps no values the second XML omits.
		/// Column attributes are read only for Detail sections and grouping attributes only for
		/// GroupHeader sections.
		/// </summary>
		internal void ReadXmlAttributes(XmlNode node)
		{
			PropertyDescriptorCollection coll = TypeDescriptor.GetProperties(this);
			PropertyDescriptor prop;

			XmlNode att;
			bool state = false;

			// Unsited sections take the name directly, bypassing the checks in the Name setter;
			// sited ones go through the descriptor and then the site, and only when the name
			// differs.
			att = node.Attributes.GetNamedItem("Name");
			if (att != null)
				if(this.m_Site == null)
					this.m_Name = att.Value;
				else
					if(m_Site.Name.CompareTo(att.Value)!=0)
					{
						prop = coll["Name"];
						if (prop != null)
							prop.SetValue(this, att.Value);
						if (m_Site.Name.CompareTo(att.Value)!=0)
							m_Site.Name=att.Value;
					}

			this.Visible = true; 
			if (XmlAttributeReader.jnm(node, "Visible", ref state)) 
			{
				prop = coll["Visible"];
				if (prop != null)
					prop.SetValue(this, state);
			}

			printAtBottom = false;
			if (XmlAttributeReader.jnm(node, "PrintAtBottom", ref state)) 
			{
				prop = coll["PrintAtBottom"];
				if (prop != null)
					prop.SetValue(this, state);
			}

			// Height and ColumnSpacing are stored multiplied by 1440 and parsed with the invariant
			// culture, so '2880' gives 2.
			height = DefaultHeight;
			att = node.Attributes.GetNamedItem("Height");
			if (att != null)
			{
				prop = coll["Height"];
				if (prop != null)
					prop.SetValue(this,float.Parse(att.Value, CultureInfo.InvariantCulture) / 1440f);
			}

			if (this.Type == SectionType.Detail)
			{
				columnCount = 1;
				att = node.Attributes.GetNamedItem("ColumnCount");
				if (att != null)
				{
					prop = coll["ColumnCount"];
					if (prop != null)
						prop.SetValue(this, int.Parse(att.Value));
				}
				columnDirection = ColumnDirection.DownAcross;
				att = node.Attributes.GetNamedItem("ColumnDirection");
				if (att != null)
				{
					prop = coll["ColumnDirection"];
					if (prop != null)
						prop.SetValue(this,(ColumnDirection)int.Parse(att.Value));
				}
				columnSpacing = 0;
				att = node.Attributes.GetNamedItem("ColumnSpacing");
				if (att != null)
				{
					prop = coll["ColumnSpacing"];
					if (prop != null)
						prop.SetValue(this,float.Parse(att.Value,CultureInfo.InvariantCulture) / 1440f);
				}
			}

			underlayNext = false;
			if (XmlAttributeReader.jnm(node, "UnderlayNext", ref state)) 
			{
				prop = coll["UnderlayNext"];
				if (prop != null)
					prop.SetValue(this, state);
			}
			
			if (this.Type == SectionType.GroupHeader)
			{
				dataField = null;
				att = node.Attributes.GetNamedItem("DataField");
				if (att != null)
				{
					prop = coll["DataField"];
					if (prop != null)
						prop.SetValue(this, att.Value);
				}
				groupKeepTogether = GroupKeepTogether.None;
				att = node.Attributes.GetNamedItem("GroupKeepTogether");
				if (att != null)
				{
					prop = coll["GroupKeepTogether"];
					if (prop != null)
						prop.SetValue(this, (GroupKeepTogether)int.Parse(att.Value));
				}
				// The mere presence of ColKeepTogether sets ColumnGroupKeepTogether to true
				// whatever its value; ColumnLayout below likewise turns column layout off by
				// presence alone.
				colKeepTogether = false;
				att = node.Attributes.GetNamedItem("ColKeepTogether");
				if (att != null)
				{
					prop = coll["ColumnGroupKeepTogether"];
					if (prop != null)
						prop.SetValue(this, true);
				}
				repeatStyle = RepeatStyle.None;
				att = node.Attributes.GetNamedItem("RepeatStyle");
				if (att != null)
				{
					prop = coll["RepeatStyle"];
					if (prop != null)
						prop.SetValue(this, (RepeatStyle)int.Parse(att.Value));
				}
			}

			columnLayoutEnabled = true;
			att = node.Attributes.GetNamedItem("ColumnLayout");
			if (att != null)
			{
				prop = coll["ColumnLayout"];
				if (prop != null)
					prop.SetValue(this, false);
			}

			// A missing or zero BackStyle makes the section transparent whatever BackColor says; a
			// non-zero one uses BackColor, or White when that attribute is absent.
			att = node.Attributes.GetNamedItem("BackStyle");
			int backStyle = 0;
			if (att != null)
				backStyle = int.Parse(att.Value);
			
			prop = coll["BackColor"];
			if (backStyle == 0)	// Back Style is set to false, make back color transparent
			{
				prop.SetValue(this, Color.Transparent);
			}
			else
			{
				int value = XmlAttributeWriter.iky(Color.White);
				if (XmlAttributeReader.jnn(node, "BackColor", ref value))
				{
					prop.SetValue(this, XmlAttributeWriter.ikx(value));
				}
				else
				{
					prop.SetValue(this, Color.White);
				}
			}
			newPage = NewPage.None;
			att = node.Attributes.GetNamedItem("NewPage");
			if (att != null)
			{
				prop = coll["NewPage"];
				if (prop != null)
					prop.SetValue(this, (NewPage)int.Parse(att.Value));
			}
			newColumn = NewColumn.None;
			att = node.Attributes.GetNamedItem("NewColumn");
			if (att != null)
			{
				prop = coll["NewColumn"];
				if (prop != null)
					prop.SetValue(this, (NewColumn)int.Parse(att.Value));
			}
			keepTogether = false;
			if (XmlAttributeReader.jnm(node, "KeepTogether", ref state)) 
			{
				prop = coll["KeepTogether"];
				if (prop != null)
					prop.SetValue(this, state);
			}
			this.CanShrink = false;
			if (XmlAttributeReader.jnm(node, "CanShrink", ref state)) 
			{
				prop = coll["CanShrink"];
				if (prop != null)
					prop.SetValue(this, state);
			}
			this.CanGrow = true;
			if (XmlAttributeReader.jnm(node, "CanGrow", ref state)) 
			{
				prop = coll["CanGrow"];
				if (prop != null)
					prop.SetValue(this, state);
			}
			// Tag is read as a string and set through its descriptor when there is one, otherwise
			// stored directly.
			string tempStr = null;
			XmlAttributeReader.jnl(node, "Tag", ref tempStr);
			prop = coll["Tag"];
			if (prop == null)
				m_tag = tempStr;
			else
				prop.SetValue(this, tempStr);
		}

		/// <summary>
		/// Writes Type, Name and Height always, and other attributes only when they differ from the
		/// defaults ReadXmlAttributes resets to, then appends the controls. A transparent section
		/// gets no BackStyle but does get a BackColor, which the reader ignores without BackStyle;
		/// a White background gets BackStyle 1 and no BackColor, and the reader restores White.
		/// </summary>
		internal void WriteXmlAttributes(XmlElement sectionNode)
		{
			XmlAttribute att = sectionNode.OwnerDocument.CreateAttribute("Type");
			switch(Type)
			{
				case SectionType.Detail:
					att.Value = "Detail";
					break;
				case SectionType.GroupFooter:
					att.Value = "GroupFooter";
					break;
				case SectionType.GroupHeader:
					att.Value = "GroupHeader";
					break;
				case SectionType.PageFooter:
					att.Value = "PageFooter";
					break;
				case SectionType.PageHeader:
					att.Value = "PageHeader";
					break;
				case SectionType.ReportFooter:
					att.Value = "ReportFooter";
					break;
				case SectionType.ReportHeader:
					att.Value = "ReportHeader";
					break;
			}
			sectionNode.Attributes.Append(att);
			//Write the name
			XmlAttributeWriter.ila(sectionNode, "Name", Name);
			if(!m_bVisible)
				XmlAttributeWriter.ikz(sectionNode, "Visible", m_bVisible);
			if(printAtBottom)
				XmlAttributeWriter.ikz(sectionNode, "PrintAtBottom", printAtBottom);
			// Height is rounded, so 1.25 becomes 1800; ColumnSpacing below is truncated toward
			// zero instead.
			XmlAttributeWriter.ila(sectionNode, "Height", ((int)Math.Round(Height * 1440d)).ToString(CultureInfo.InvariantCulture));

			if(this.Type == SectionType.Detail)
			{
				if(columnCount != 1)
					XmlAttributeWriter.ilb(sectionNode, "ColumnCount", columnCount);
				if(columnDirection != ColumnDirection.DownAcross)
					XmlAttributeWriter.ilb(sectionNode, "ColumnDirection", (int)columnDirection);
				if(columnSpacing != 0)
					XmlAttributeWriter.ilb(sectionNode, "ColumnSpacing", (int)(columnSpacing * 1440f));
			}
			if(underlayNext)
				XmlAttributeWriter.ikz(sectionNode, "UnderlayNext", underlayNext);
			if(this.Type == SectionType.GroupHeader)
			{
				if(dataField != null)
					XmlAttributeWriter.ila(sectionNode, "DataField", dataField);
				if(groupKeepTogether != GroupKeepTogether.None)
					XmlAttributeWriter.ilb(sectionNode, "GroupKeepTogether", (int)groupKeepTogether);
				if(colKeepTogether)
					XmlAttributeWriter.ikz(sectionNode, "ColKeepTogether", true );
				if(repeatStyle != RepeatStyle.None)
				{
					XmlAttributeWriter.ilb(sectionNode, "RepeatStyle", (int)repeatStyle);
				}
			}
			if(this.Type == SectionType.GroupHeader || this.Type == SectionType.GroupFooter)
			{
				if(columnLayoutEnabled != true)
					XmlAttributeWriter.ikz(sectionNode, "ColumnLayout", columnLayoutEnabled );	
			}
			if(this.BackColor != Color.Transparent)
				XmlAttributeWriter.ilb(sectionNode, "BackStyle", 1);
			if(this.BackColor != Color.White)
				XmlAttributeWriter.ilb(sectionNode, "BackColor", XmlAttributeWriter.iky(BackColor));

			if(newPage != NewPage.None)
				XmlAttributeWriter.ilb(sectionNode, "NewPage", (int) newPage);
			if(newColumn != NewColumn.None)
				XmlAttributeWriter.ilb(sectionNode, "NewColumn", (int)newColumn );
			if(keepTogether)
				XmlAttributeWriter.ikz(sectionNode, "KeepTogether", keepTogether);

			if(!this.CanGrow)
				XmlAttributeWriter.ikz(sectionNode, "CanGrow", this.CanGrow);	
			if(this.CanShrink)
				XmlAttributeWriter.ikz(sectionNode, "CanShrink", this.CanShrink);	
			if(m_tag != null)
				XmlAttributeWriter.ild(sectionNode, "Tag", m_tag);
			Controls.SaveControls(sectionNode);
		}
		bool IPersistSection.WriteXml(XmlElement sectionNode)
		{
			WriteXmlAttributes(sectionNode); 
			return true;
		}

		/// <summary>
		/// Attributes are read before the controls, which are then loaded against ownerReport.
		/// </summary>
		bool IPersistSection.ReadXml(XmlNode sectionNode)
		{
			ReadXmlAttributes(sectionNode);
			Controls.LoadControls(sectionNode, ownerReport);
			return true;
		}
		#endregion

		#endregion

		#region Nested Types

		/// <summary>
		/// A vertical range in section coordinates, from the smallest top to the largest bottom of
		/// one group of overlapping controls, that ComputeBreakPosition tries not to cut through.
		/// </summary>
		internal class SpanRange
		{
			public float top = 0f;
			public float bottom = 0f;

			public SpanRange()
			{
			}
		}

		/// <summary>
		/// Tracks one subreport across pages: the render state from RenderPage, started, finished
		/// and laid-out flags, the height placed, and span lengths per exec id that CommitSpans
		/// folds into accumulatedOffset. The id links the run to the report and control parked by
		/// WriteFormResults.
		/// </summary>
		private class SubReportRun
		{
			public SubReport subReport;
			private IReportRenderEngine renderer;
			public bool isLaidOut;
			public bool isStarted;
			public bool isFinished;
			public uint renderState;
			public float renderedHeight;
			public float accumulatedOffset;
			public bool canGrowFlag;
			public bool canShrinkFlag;
			public int id;
			private ArrayList spans = null;

			public SubReportRun(int id)
			{
				renderState = 0;
				isStarted = false;
				isLaidOut = false;
				isFinished = false;
				accumulatedOffset = 0f;
				this.id = id;
			}

			/// <summary>
			/// A report contributes its renderer via iiv(), a renderer is used as is, and anything
			/// else, including null, leaves the run without a renderer, which the layout and render
			/// methods skip.
			/// </summary>
			public void BindRenderer(object obj)
			{
				if (obj is ActiveReport3)
				{
					renderer = ((ActiveReport3)obj).iiv();
					return;
				}
				if (obj is IReportRenderEngine)
				{
					renderer = (IReportRenderEngine)obj;
					return;
				}
				renderer = null;
			}

			public IReportRenderEngine GetRenderer()
			{
				if (renderer != null)
					return renderer;
				return null;
			}

			public int GetSpanCount()
			{
				if (spans != null)
					return spans.Count;
				return 0;
			}

			internal ExecutionSpan GetSpan(int index)
			{
				return (ExecutionSpan)spans[index];
			}

			internal void AddSpan(uint id, float len)
			{
				ExecutionSpan span = new ExecutionSpan();
				span.execId = id;
				span.length = len;
				if (spans == null)
					spans = new ArrayList();
				spans.Add(span);
			}

			/// <summary>
			/// Linear search by exec id; with bCreate set, a zero-length span is appended when none
			/// matches. GetSpanLength also passes true, so reading an unknown id adds an entry.
			/// </summary>
			public ExecutionSpan FindOrAddSpan(uint execid2, bool bCreate)
			{
				int i, nCount;
				ExecutionSpan span;
				if (spans != null)
				{
					for (nCount = spans.Count, i = 0; i < nCount; i++)
					{
						span = (ExecutionSpan)spans[i];
						if (span.execId == execid2)
							return span;
					}
				}
				if (!bCreate)
					return null;
				span = new ExecutionSpan();
				span.execId = execid2;
				if (spans == null)
					spans = new ArrayList();
				spans.Add(span);
				return span;
			}

			private void ClearSpans()
			{
				if (spans != null)
					spans.Clear();
			}

			public void SetSpanLength(uint execid2, float length)
			{
				ExecutionSpan span = FindOrAddSpan(execid2, true);
				if (span != null)
					span.length = length;
			}

			public float GetSpanLength(uint execid2)
			{
				ExecutionSpan span = FindOrAddSpan(execid2, true);
				if (span == null)
					return 0f;
				return span.length;
			}

			public float GetTotalSpanLength()
			{
				int i, nCount;
				ExecutionSpan span;
				float total = 0f;
				if (spans != null)
				{
					for (nCount = spans.Count, i = 0; i < nCount; i++)
					{
						span = (ExecutionSpan)spans[i];
						total += span.length;
					}
				}
				return total;
			}

			/// <summary>
			/// Example: spans 1.2 and 0.8 with accumulatedOffset 0.5 leave accumulatedOffset 2.5
			/// and no spans.
			/// </summary>
			public void CommitSpans()
			{
				if (spans == null)
					return;
				for (int nCount = spans.Count, i = 0; i < nCount; i++)
				{
					ExecutionSpan span = (ExecutionSpan)spans[i];
					accumulatedOffset += span.length;
				}
				ClearSpans();
			}

			internal class ExecutionSpan
			{
				public uint execId;
				public float length;

				public ExecutionSpan()
				{
				}
			}
		}

		/// <summary>
		/// Orders runs by their control's Location.Y, smallest first; ArrayList.Sort is not stable,
		/// so runs at the same Y may come out in any order.
		/// </summary>
		internal class SubReportPositionComparer : IComparer
		{
			int IComparer.Compare(object obj1, object obj2)
			{
				float diff = ((SubReportRun)obj1).subReport.Location.Y - ((SubReportRun)obj2).subReport.Location.Y;
				if (diff < 0f)
					return -1;
				if (diff > 0f)
					return 1;
				return 0;
			}

			public SubReportPositionComparer()
			{
			}
		}

		/// <summary>
		/// Bookmark text and its position relative to the section top, as written by
		/// WriteBookmarks.
		/// </summary>
		private class BookmarkEntry
		{
			public string text = "";
			public float position = 0f;

			public BookmarkEntry()
			{
			}
		}

		#endregion
	}
}
