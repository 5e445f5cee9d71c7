using System;
using System.Collections;
using System.Drawing;
using System.IO;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.InternalC;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Lays out the report sections onto pages.
	/// </summary>
	internal partial class ReportLayout : IReportRenderEngine
	{
		#region Static variables

		/// <summary>
		/// Shared by every ReportLayout in the process: the constructor and each SE_Initialize take
		/// its current value and then increment it, so run IDs keep rising across instances and
		/// runs.
		/// </summary>
		static private uint nextRunId = 0;

		#endregion

		#region Public member variables

        //Public Constants For Flags
		public const int FlagNone = 0x0000;
		/// <summary>
		/// Status and flag values for RenderPage. Some names share a value (FlagKeepTogether and
		/// FlagPageBreak are 2, FlagDetailEnd and FlagRepeat are 4, FlagZero and FlagNone are 0),
		/// so a comparison against one also matches the other.
		/// </summary>
		public const int FlagStart = 0x0001;
		/// <summary>
		/// Status returned in state 6 when renderer.jqv() is true and renderer.jrg() is false.
		/// </summary>
		public const int FlagPageBreak = 0x0002;
		/// <summary>
		/// Status returned when renderState is 99; its value 3 equals FlagStart and FlagPageBreak
		/// combined.
		/// </summary>
		public const int FlagFlush = 0x0003;
		/// <summary>
		/// Tested as a bit of the incoming flags; when set, renderer.jqj is turned on before
		/// ProcessPage runs.
		/// </summary>
		public const int FlagRepeat = 0x0004;
		public const int FlagKeepTogether = 0x0002;
		public const int FlagDetailEnd = 0x0004;
		/// <summary>
		/// FlagBit8, FlagBit16 and FlagBit32 are matched by equality, not as bits, so they select
		/// the begin-document, end-document and preprocess branches only when passed alone; flags
		/// 0x48, for example, skips the begin-document branch and is handled as a preview because
		/// bit 0x40 is set.
		/// </summary>
		public const int FlagBit8 = 0x0008;
		public const int FlagBit16 = 0x0010;
		public const int FlagBit32 = 0x0020;
		public const int FlagZero = 0x0000;
		/// <summary>
		/// Tested as a bit: any flags value containing it takes the preview path in RenderPage and
		/// returns without calling ProcessPage, so renderState does not advance.
		/// </summary>
		public const int FlagBit64 = 0x0040;
		/// <summary>
		/// When set, NeedsNewPage becomes true and RenderPage skips the jqu call and the page-state
		/// update that normally follow layout.
		/// </summary>
		public const int FlagBit128 = 0x0080;
		/// <summary>
		/// When set, renderer.jqk is turned on before ProcessPage runs.
		/// </summary>
		public const int FlagBit256 = 0x0100;

		public bool HasPendingPage = false;
		/// <summary>
		/// Written only by UpdatePageState from renderer.jqz(), and saved and restored with each
		/// execution environment in SwapEnvironment.
		/// </summary>
		public bool IsPageFull = false;
		public bool IsSubreportRunning = false;
        /// <summary>
        /// With CurrentExecSubId, names the execution environment and state currently loaded;
        /// SE_SetExecID compares incoming IDs with these to decide what to save and what to load.
        /// </summary>
        public uint CurrentExecSubId = 0; //Execution ID 2
        public uint CurrentExecId = 0; //Execution ID
		/// <summary>
		/// Supplies the sections, the record source igd, the binding object ige (BindControls,
		/// UpdateSectionValue, totals), the events and the document pages this class drives; every
		/// processing method assumes it is non-null.
		/// </summary>
		internal ActiveReport3 Report = null;
        /// <summary>
        /// Computes and holds summary values; ReleaseResources releases it and sets it to null,
        /// after which SE_Initialize and ProcessPage would find no helper.
        /// </summary>
        internal SummaryCalculator SummaryHelper = null;
        /// <summary>
        /// Wraps a Graphics for the screen created in the constructor; GrowSection and DrawSection
        /// measure with it and ReleaseResources disposes the Graphics.
        /// </summary>
        internal GraphicsCache MeasureGraphics = null;
		/// <summary>
		/// Only the constructor sets this false, so Report.ijr runs on the first printing-pass
		/// SE_Initialize of this instance and not on later ones.
		/// </summary>
		internal bool ReportStarted = false;
		/// <summary>
		/// When true, SE_Initialize takes CachedRecordAvailable as the answer to whether a first
		/// record exists instead of calling GetNextRecord; the printing pass clears
		/// CachedRecordAvailable just before that test, so hasData is false there.
		/// </summary>
		internal bool IsRecordCached = false;
		internal bool CachedRecordAvailable = false;
		internal int DetailCounter = 0;
		/// <summary>
		/// Set from Report.Sections by InitializeSections; SplitSections reads section types
		/// through it, while sectionList is taken from Report.Sections directly.
		/// </summary>
		internal SectionCollection Sections = null;

		/// <summary>
		/// Backing value for PrintWidth; UpdatePageOrientation and SwapEnvironment assign it
		/// directly, which does not pass the width on to renderer.jqm.
		/// </summary>
		public float CurrentPrintWidth = 0;

        #endregion

		#region Private member variables

        private int pageHeaderIndex; //The index of the page header section
        private int pageFooterIndex; //The index of the page footer section
        private int reportHeaderIndex; //The index of the report header section
        private int reportFooterIndex; //The index of the report footer section
        private int detailIndex; //The index of the detail section
        /// <summary>
        /// Cursor of the state-3 loop in ProcessPage: it walks forward from a group header through
        /// the detail and the group footers and is set back to a header when a group ends but data
        /// remains; SplitSections resets it and SwapEnvironment saves and restores it.
        /// </summary>
        private int currentSectionIndex; //The index of the section being processed
        /// <summary>
        /// GroupCount headers start here, then the detail, then the footers; the loops address
        /// group level n's header as FirstGroupHeaderIndex + n, with level 0 the first and
        /// outermost.
        /// </summary>
        internal int FirstGroupHeaderIndex; //The index of the first group header
        internal int GroupCount; //The number of groups
        /// <summary>
        /// Footers run in reverse group order: the footer at FirstGroupFooterIndex + k closes level
        /// GroupCount − k − 1, so with two groups the first footer closes level 1 and the second
        /// closes level 0.
        /// </summary>
        internal int FirstGroupFooterIndex; //The index of the first group footer
        /// <summary>
        /// Copied from the detail section in SplitSections together with ColumnLayout and
        /// ColumnWidth; HasMultipleColumns reports whether it exceeds one.
        /// </summary>
        internal int ColumnCount; //Columns number
        internal Section PageHeaderSection = null; //The page header section
        internal Section PageFooterSection = null; //The page footer section
        internal Section ReportHeaderSection = null; //The report header section
        internal Section ReportFooterSection = null; //The report footer section
        internal float ColumnWidth = 0; //Columns spacing
        internal ColumnDirection ColumnLayout; //Columns order
        private SectionCollection sectionList = null;
        /// <summary>
        /// Start value per group level; ApplyPageCountValues subtracts GroupStartPages[GroupIndex]
        /// from Report.iit(), so it needs one entry per group. SE_Initialize sets it to null and
        /// SplitSections allocates it again when groups exist.
        /// </summary>
        internal int[] GroupStartPages = null;
        private PageRenderer renderer = null;
        /// <summary>
        /// Report passed to SE_Initialize; in the printing pass RegisterSummary and
        /// RenderPendingSummary send iui and iuj to its iey instead of this report's, which
        /// requires it to be an ActiveReport3.
        /// </summary>
        public object ParentReport = null;
        /// <summary>
        /// Set once the data runs out, in SE_Initialize or in state 5 of ProcessPage; the state-5
        /// check keeps Report.ijv from being raised twice in one run.
        /// </summary>
        internal bool IsEndOfReport = false;
        /// <summary>
        /// Guards Report.ijo so it fires at most once per run; SE_Initialize clears it and
        /// SwapEnvironment saves and restores it.
        /// </summary>
        private bool lastPageNotified = false;
        /// <summary>
        /// Assigned from nextRunId by the constructor and by each SE_Initialize; initialRunId keeps
        /// the constructor's value so SE_Initialize can tell whether it has run before.
        /// </summary>
        internal uint CurrentRunId; //Processor ID
        /// <summary>
        /// State of the page machine described in the opening comment; RenderPage maps 99 to
        /// FlagFlush and 6 to FlagStart or FlagPageBreak.
        /// </summary>
        private int renderState;
        private uint initialRunId; //Processor ID
        /// <summary>
        /// Mirrors bit FlagBit128 of the last RenderPage call that laid out a page.
        /// </summary>
        internal bool NeedsNewPage;
        private bool subreportInitFailed = false;
        /// <summary>
        /// Field caches for the page header and footer, built on the first ProcessPage of a run
        /// (state 1), reloaded after each placed detail, and used with BindControlsFromCache to
        /// rebind those sections.
        /// </summary>
        private DataFieldCache pageHeaderFields;
        private DataFieldCache pageFooterFields;
        /// <summary>
        /// Saved control bounds for all sections back to back, read by InitElementsPosition;
        /// sectionHeights holds one height per section index and ProcessPage rewrites an entry when
        /// the page header or footer height changes.
        /// </summary>
        private RectangleF[] elementBounds = null;
        private float[] sectionHeights = null;
        /// <summary>
        /// Per-section size caches managed by EnsureSectionCache, indexed like sectionList.
        /// </summary>
        private SectionCache[] sectionCaches = null;
        /// <summary>
        /// Queue of PendingSummary entries, created lazily by RegisterSummary; the flush methods
        /// remove an entry once IsEmpty reports every mask and flag cleared, and FinalizeSummaries
        /// removes every entry it visits.
        /// </summary>
        private ArrayList pendingSummaries = null;
        /// <summary>
        /// One ExecutionEnvironment per execution ID, looked up linearly by GetEnvironment.
        /// </summary>
        private ArrayList executionEnvironments = new ArrayList();

		#endregion

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="report">The class that exports.</param>
        public ReportLayout(ActiveReport3 report)
        {
            // Takes a fresh run ID and remembers it; SE_Initialize compares CurrentRunId with
            // initialRunId to detect a rerun.
            CurrentRunId = nextRunId++; //Processor ID
            initialRunId = CurrentRunId;
            Report = report;
            renderer = new PageRenderer(this);
            SummaryHelper = new SummaryCalculator(Report, this);

            // The record cache flags start cleared, so the first SE_Initialize reads its first
            // record from the record source.
            DetailCounter = 0;
            ReportStarted = false;
            IsRecordCached = false;
            CachedRecordAvailable = false;

            // Measuring Graphics for the screen (window handle zero), kept for the life of the
            // instance.
            MeasureGraphics = new GraphicsCache(Graphics.FromHwnd(IntPtr.Zero));
        }

        #region Report Processor Entry/Termination Point

        /// <summary>
        /// Clean Up
        /// </summary>
        public void ReleaseResources()
        {
            // The renderer and summary helper are released and set to null, so a second call skips
            // them; after this, the PrintWidth setter and SE_Initialize would meet null
            // references.
            if (null != renderer) renderer.Dispose();
            if (null != SummaryHelper) SummaryHelper.Release();
            renderer = null;
            SummaryHelper = null;
            if (MeasureGraphics != null && MeasureGraphics.Graphics != null)
                MeasureGraphics.Graphics.Dispose();
        }

		#endregion

		#region Elements Position Methods

		/// <summary>
		/// MaxPageWidth Setting
		/// </summary>
        public float PrintWidth
		{
			get 
			{
				return CurrentPrintWidth;
			}
			set
			{
				// Stores the width and passes it to renderer.jqm; needs a live renderer, which
				// ReleaseResources removes.
				CurrentPrintWidth = value;
				renderer.jqm( CurrentPrintWidth );
			}
		}

		#endregion

		#region Section Processing

		/// <summary>
		/// Split section to the lost insance collections (g,d,f...) 
		/// </summary>
		internal void InitializeSections()
		{
			// Clears the document's pages before the sections are split, so a rerun starts with an
			// empty page list; ApplyScreenDpi then refreshes the DPI factors.
			Report.Document.Pages.Clear();
			Sections = Report.Sections;
			SplitSections();
			ApplyScreenDpi();
		}

        /// <summary>
        /// Writes the screen's horizontal and vertical DPI into the static
        /// ActiveReport3.ScaleFactors, so the values are shared by every report in the process; the
        /// temporary Graphics is disposed right after.
        /// </summary>
        internal static void ApplyScreenDpi()
        {
            Graphics w = Graphics.FromHwnd( IntPtr.Zero );
            ActiveReport3.ScaleFactors.ikh = w.DpiX;
            ActiveReport3.ScaleFactors.iki = w.DpiY;
            w.Dispose();
        }

		/// <summary>
		/// Explodes the sections into their separate arrays for easier access and returns if the sections are intact or not
		/// </summary>
		/// <returns></returns>
		private bool SplitSections()
		{
			// Returns true once a detail section exists and false when none is found; every index
			// starts at -1, so an absent section type stays -1 and its Section field null.
			bool bRet = true;
			pageHeaderIndex = -1;
			pageFooterIndex = -1;
			reportHeaderIndex = -1;
			reportFooterIndex = -1;
			detailIndex = -1;
			FirstGroupHeaderIndex = -1;
			FirstGroupFooterIndex = -1;
			GroupCount = 0;
			//Initialize Sections...
			sectionList = Report.Sections;
			// Single pass over the sections: for repeated types the last report header, report
			// footer, page header, page footer or detail wins, while group headers and footers
			// keep the first index and headers are counted. Types [ReportHeader, PageHeader,
			// GroupHeader, GroupHeader, Detail, GroupFooter, GroupFooter, PageFooter,
			// ReportFooter] give FirstGroupHeaderIndex 2, GroupCount 2, detailIndex 4 and
			// FirstGroupFooterIndex 5.
			for (int i = 0; i < Sections.Count; i++)
			{
                Section d = Sections[i];
				switch (d.Type)
				{
					case SectionType.ReportHeader: { reportHeaderIndex = i; break; }
					case SectionType.ReportFooter: { reportFooterIndex = i; break; }
					case SectionType.PageHeader: { pageHeaderIndex = i; break; }
					case SectionType.PageFooter: { pageFooterIndex = i; break; }
					case SectionType.GroupHeader:
					{
						if (FirstGroupHeaderIndex == -1) FirstGroupHeaderIndex = i;
						GroupCount++; 
						break;
					}
					case SectionType.GroupFooter:
					{
						if (FirstGroupFooterIndex == -1) FirstGroupFooterIndex = i;
						break;
					}
					case SectionType.Detail: { detailIndex= i; break; }
				}
			}
			PageHeaderSection = this.pageHeaderIndex==-1 ? null : Sections[this.pageHeaderIndex]; //page header
			PageFooterSection = this.pageFooterIndex==-1 ? null : Sections[this.pageFooterIndex]; //page footer
			ReportHeaderSection = this.reportHeaderIndex==-1 ? null : Sections[this.reportHeaderIndex]; //report header
			ReportFooterSection = this.reportFooterIndex==-1 ? null : Sections[this.reportFooterIndex]; //report footer
			// Without a detail section the method stops here, leaving ColumnCount, ColumnLayout,
			// ColumnWidth and currentSectionIndex as they were.
			if (detailIndex == -1) return false;
			if (GroupCount != 0)
			{
				// A new array per group level, zero-filled on allocation.
				GroupStartPages = new int[GroupCount];
				for (int i=0; i<GroupCount; i++)
				{
					GroupStartPages[0] = 0;
				}
			}
			Section sDetail = Sections[detailIndex];
			ColumnCount = sDetail.columnCount;
			ColumnLayout = sDetail.columnDirection;
			ColumnWidth = sDetail.columnSpacing;
			// Processing starts at the outermost group header, or at the detail when there are no
			// groups.
			if (this.FirstGroupHeaderIndex == -1)
				this.currentSectionIndex = this.detailIndex;
			else
				this.currentSectionIndex = this.FirstGroupHeaderIndex;

			return bRet;
		}

		/// <summary>
		/// Cancellation is signalled through Report.igg; ProcessPage polls it between steps and
		/// jumps to Finish, and SE_Initialize returns false.
		/// </summary>
		private bool IsCancelRequested()
		{
			return Report.igg;
		}

        /// <summary>
        /// Clears the cancel flag so a request left from earlier does not stop the steps that
        /// follow.
        /// </summary>
        private void ResetCancel()
        {
            Report.igg = false;
        }
		#endregion

		#region Export method
		#region Render state
        /// <summary>
        /// Prepares a run and returns false when cancellation is seen during setup. In the printing
        /// pass (Report.iip()) it rebuilds the sections, raises the start events and, on reruns,
        /// restores saved control positions; on every pass it re-splits the sections, reads the
        /// first record, builds subreport lists, binds the group headers and the detail, applies
        /// section parameters and leaves renderState at 1 for the first ProcessPage.
        /// </summary>
        bool IReportRenderEngine.SE_Initialize( object parentReport, float left, float top, float right, float bottom )
        {
            int i;
            RectangleF rf;
            bool bFirstExec = false;
            Sections.reportInitialized = false;

            // True on every call after the first: the constructor leaves CurrentRunId equal to
            // initialRunId and the assignment below replaces it. With the constructor taking 5 for
            // both, the first call sees 5 == 5 (false) and moves CurrentRunId on; the second sees
            // a difference (true). A SwapEnvironment load can also change CurrentRunId.
            bFirstExec = !( CurrentRunId == initialRunId );

            ParentReport = parentReport;
            IsEndOfReport = false;
            CurrentRunId = nextRunId++; //Processor ID
            GroupStartPages = null;
            // Clearing renderer.jql sends the next real page through the ProcessPage branch of
            // RenderPage.
            renderer.jql = false; //Processor page correction
            renderer.jqq();
            lastPageNotified = false;

            rf = new RectangleF( );
            rf.X = left;
            rf.Y = top;
            rf.Width = right - left;
            rf.Height = bottom - right;

            if( Report.iip() )
            {
                // Printing pass: the cached-record answer is discarded and the report is marked
                // InProgress, which RenderSection and ProcessPage check before running format
                // passes and events.
                CachedRecordAvailable = false;
                Report.igq = ActiveReport3.ReportState.InProgress;

                InitializeSections();
                ResetCancel();
                Report.ijj( false );
                Report.ijl();
                // Raise the Start Event
                Report.ijm();

                Report.iio();

                // InitElementsPosition reads sectionHeights and elementBounds, so it is called
                // only on reruns (bFirstExec true).
                if (bFirstExec) InitElementsPosition();

                // Event handlers raised above can request cancellation; a request here returns
                // false with the rest of the setup skipped.
                if (IsCancelRequested()) return false;
                if (!ReportStarted)
                {
                    ReportStarted = true;
                    Report.ijr();
                }
                if (IsCancelRequested()) return false;
                Report.ijz(true);
                Report.ijk();
                // Force detail sections to re-initialize columns data
                GroupStartPages = null;
            }

            // Initialize the dynamic section lists
            SplitSections();

            //---Set document god width for print with,if it set in settings
            PrintWidth = Report.PrintWidth;

            // By now SplitSections has run on every path, rewinding currentSectionIndex to the
            // first group header or the detail, and PrintWidth has been passed to the renderer;
            // the cancel flag is cleared again, discarding any request raised since the earlier
            // reset.
            ResetCancel();

            // Positions are saved and every section's summaries processed before the first record
            // is read.
            SaveElementsPosition();
            SummaryHelper.ProcessAllSections();

            bool hasData;
			// The first record decides whether anything is printed; with no record the
			// end-of-report event is raised now and renderer.jqp(true) is called, while
			// renderState still goes on to 1 below.
			if (!IsRecordCached)
                hasData = Report.igd.GetNextRecord();
            else
                hasData = CachedRecordAvailable;
            if (!hasData)
            {
                Report.ijv();
                IsEndOfReport = true;
                if (IsCancelRequested()) return false;

                renderer.jqp(true);
            }

            // A cancel raised by the end-of-report handling stops setup before subreport lists and
            // bindings are built.
            if (IsCancelRequested()) return false;

			// Build the subreport lists of the sections
			BuildSubReportLists();

            // Clear temporary variables
			ResetSummaryState();

            // Initialize sorting variables
			for (i=0; i<sectionList.Count; i++)
			{
                // Clearing isDirty makes ProcessPage format each section afresh the first time it
                // reaches it.
                Section d = sectionList[i];
				d.isDirty = false;
			}
			// Each group header gets pageIndex equal to its level and its group value is updated
			// and committed from the first record, before HasSectionChanged is consulted for the
			// first detail.
			for (i=0; i<GroupCount; i++)
			{
                Section g = sectionList[FirstGroupHeaderIndex + i];
				g.pageIndex = i;
				Report.ige.UpdateSectionValue( FirstGroupHeaderIndex + i );
				Report.ige.CommitSectionValue( FirstGroupHeaderIndex + i );
				Report.ige.BindControls( g );
			}
			// Gives each group footer the pageIndex of the header it closes, with the footers
			// right after the detail. With GroupCount 2, offsets 3 and 4 from
			// FirstGroupHeaderIndex get 2 + (2 − 3) = 1 and 2 + (2 − 4) = 0, matching headers 1
			// and 0.
			for (i=GroupCount+1; i<=GroupCount*2; i++)
			{
				sectionList[FirstGroupHeaderIndex + i].pageIndex = GroupCount + (GroupCount - i);
			}

            // The detail's controls are bound once here; group footers are bound later as records
            // advance.
            Section sDetail = sectionList[detailIndex];
			Report.ige.BindControls( sDetail );

            // Initialize parameter lists per section
			for (i = 0; i < sectionList.Count; i++)
			{
                // Report parameters are applied to every section, including page and report
                // sections.
                Section section = sectionList[i];
                Report.Parameters.ApplySectionParameters( section );
			}

			// State 1 makes the first ProcessPage build the page header and footer field caches.
			renderState = 1;
            renderer.jqr();
            
            return true;
        }
        
        // Query the bottom max margin = max pos from all collections
        float IReportRenderEngine.SE_QueryPos()
        {
            return renderer.jsc();
        }

        void IReportRenderEngine.SE_Shutdown()
        {
            // Ends a run: drops the group start values, closes the record source and calls
            // Report.ijz(false), the same call made after the final page in the printing pass.
            GroupStartPages = null;
            Report.igd.Close();
            Report.ijz( false );
        }


        void IReportRenderEngine.SE_SetExecID( uint execID, uint execID2 )
        {
            // UInt32.MaxValue marks that no ID has been loaded yet, so the incoming IDs are
            // adopted without saving anything.
            if( CurrentExecId == UInt32.MaxValue ) //Report beginning
            {
                CurrentExecId = execID;
                CurrentExecSubId = execID2;
            }
            else
            {
                // Same IDs: nothing to swap.
                if( CurrentExecId == execID && CurrentExecSubId == execID2 ) return;
                if (CurrentExecId != execID)
                {
                    // Switching execution ID: the layout fields and render items go into the
                    // current ID's environment and the section and summary data into its sub-ID
                    // state, before the target is loaded.
                    ExecutionEnvironment pEnv = GetEnvironment(CurrentExecId, true);
                    SwapEnvironment(pEnv, true);
                    SaveExecutionState(CurrentExecId, CurrentExecSubId);
                    // For execID 0xFFFFFF the current state is saved but nothing is loaded and
                    // CurrentExecId keeps its old value.
                    if (execID != 0xFFFFFF)
                    {
                        // A known environment is swapped back in; an unknown one starts from a
                        // reset renderer (jqq, then jqs). GetEnvironment with creation then
                        // registers the ID, so the next switch away can save it.
                        pEnv = GetEnvironment(execID, false);
                        if (pEnv != null) SwapEnvironment(pEnv, false);
                        else { renderer.jqq(); renderer.jqs(); }
                        pEnv = GetEnvironment(execID, true);
                        RestoreExecutionState(execID, execID2);
                        CurrentExecSubId = execID2;
                        CurrentExecId = execID;
                    }
                }
                else
                {
                    // Same execution ID, different sub-ID: only the per-sub-ID section and summary
                    // data is swapped; the layout fields and render items stay as they are.
                    SaveExecutionState(CurrentExecId, CurrentExecSubId);
                    RestoreExecutionState(CurrentExecId, execID2);
                    CurrentExecSubId = execID2;
                }
            }
        }

        void IReportRenderEngine.SE_Cleanup( uint execid )
        {
            
        }

        void IReportRenderEngine.SE_SetRecordSource( object rs )
        {
        	
        }

		#endregion

        object IReportRenderEngine.SE_GetParams()
        {
            return Report.Parameters;
        }

		/// <summary>
		/// Restores every section's height and control bounds from the saved arrays.
		/// </summary>
		internal void InitElementsPosition()
		{
			int iCount = sectionList.Count;
            
            for( int i = 0; i < iCount; i++ )
            {
                InitElementsPosition( sectionList[ i ] );
            }
		}

        /// <summary>
        /// With section null every section is restored, otherwise only the matching one.
        /// elementIndex advances past each section's controls whether or not it matched, because
        /// elementBounds stores all sections' controls back to back: if section 0 has 3 controls
        /// and section 1 has 2, section 1 uses entries 3 and 4.
        /// </summary>
        private void InitElementsPosition( Section section )
        {
            int elementIndex = 0;
			int iCount = sectionList.Count;
            
            for( int i = 0; i < iCount; i++ )
            {
                if( section == null || sectionList[ i ] == section )
                {
                    sectionList[ i ].Height = sectionHeights[i];
                    ControlCollection cc = sectionList[ i ].Controls;
                    int cCount = cc.Count;
                    for( int j = 0; j < cCount; j ++ )
                    {
                        ARControl a = cc[ j ];
                        //---Use Line Property
                        if( a is Line )
                        {
                            // For lines the stored rectangle carries the start point in Left/Top
                            // and the end point in the Width/Height slots, not a size.
                            Line ln = ( Line ) a;
                            ln.X1 = elementBounds[ elementIndex + j ].Left;
                            ln.Y1 = elementBounds[ elementIndex + j ].Top;
                            ln.X2 = elementBounds[ elementIndex + j ].Width;
                            ln.Y2 = elementBounds[ elementIndex + j ].Height;
                        }
                        else
                            a.SetBounds( elementBounds[ elementIndex + j ] );
                    }
				}
				elementIndex += sectionList[i].Controls.Count;
			}
		}

		#endregion

        /// <summary>
        /// Makes sure sectionCaches[sectionIndex] exists and holds at least amount entries. An
        /// array shorter than the section count is replaced whole, dropping every cached entry, and
        /// the three per-section arrays are reallocated together without copying, so cached sizes
        /// are lost whenever amount grows.
        /// </summary>
        private void EnsureSectionCache( int sectionIndex, int amount )
        {
            if( sectionCaches == null || sectionCaches.Length < sectionList.Count )
                sectionCaches = new SectionCache[ sectionList.Count ];

            SectionCache puref = sectionCaches[ sectionIndex ];
            if( puref == null )
            {
                puref = new SectionCache( );
                sectionCaches[ sectionIndex ] = puref;
            }
            if( puref.SectionSizes == null || amount > puref.SectionSizes.Length )
            {
                puref.SectionSizes = new SizeF[ amount ];
                puref.SectionSizeSet = new bool[ amount ];
                puref.SectionHeightCache = new float[ amount ];
            }
        }

        /// <summary>
        /// Printing pass as reported by Report.iip(); page header and footer rendering and
        /// orientation updates are skipped in it, and summary notifications go to ParentReport.
        /// </summary>
        internal bool IsPrintingPass()
        {
            return Report.iip();
        }

        /// <summary>
        /// Starts NotSet; UpdatePageOrientation maps portrait to NotSet as well, so only a change
        /// to or from landscape rebuilds the top-level page.
        /// </summary>
        PageOrientation currentOrientation = PageOrientation.Orientation_NotSet;

        /// <summary>
        /// The begin-document, end-document and preprocess values are handled alone and return;
        /// preview pages are laid out without ProcessPage; any other call lays the page out through
        /// ProcessPage when renderer.jql is false, or passes it to renderer.jrd when true. status
        /// is then set from renderState.
        /// </summary>
        void IReportRenderEngine.RenderPage( Page newPage, float left, float top, float right, float bottom, uint flags, ref uint status )
        {
            if( flags == FlagBit8 ) //Begin document
            {
                renderer.jql = false; //Clear the internal Refresh flag to track first page
                renderer.jqt();
                return;
            }
            else if( flags == FlagBit16 ) //End document
            {
                renderer.jre( CurrentExecSubId );
                return;
            }
            else if( flags == FlagBit32 ) //Should preprocess
            {
                if( !renderer.jql )
                {
                    renderer.jqu( );
                }
                return;                
            }
            else if( ( flags & FlagBit64 ) != 0  ) //Preview page
            {
                if( !renderer.jql )
                {
                    renderer.jqu();
                }

                // Preview pages get the renderer and page-state update but never run ProcessPage;
                // the ijo notification can still fire once when the run is in state 6.
                renderer.jrc( newPage, left, top, right, bottom );

                UpdatePageState();

                if( renderState == 6 && IsPrintingPass() && lastPageNotified == false && renderer.jqv() )
                {
                    Report.ijo();
                    lastPageNotified = true;
                }

                return;
            }

            if( subreportInitFailed )
            {
                // Throws a ReportException with the localized message when subreportInitFailed is
                // set, before anything is laid out.
                throw new ReportException( Resources2.ReportStrings.ixf( "ProcessReportException1", "Subreport initialization failed" ) );
            }

            // Report.ijb receives the page before any layout decision.
            Report.ijb( newPage );

            if (!renderer.jql)
            {
                renderer.jqo(true);

                renderer.jrc(newPage, left, top, right, bottom);

                // The flag bits are copied into NeedsNewPage, renderer.jqj and renderer.jqk before
                // ProcessPage, which reads the page from the renderer.
                NeedsNewPage = ((flags & FlagBit128) != 0);
                renderer.jqj = false;
                if ((flags & FlagRepeat) != 0)
                    renderer.jqj = true;
                else
                    renderer.jqj = false;
                renderer.jqk = ((flags & FlagBit256) != 0);

				ProcessPage();

				// After layout, render items whose jtr is false get juq set to UInt32.MaxValue.
				for ( int i = 0, count = renderer.jqw();	i < count; i++ )
				{
					if ( !renderer.jqx( i ).jtr )
						renderer.jqx( i ).juq = UInt32.MaxValue;
				}
            }
            else
            {
                // With renderer.jql set, ProcessPage is skipped and renderState keeps its value.
                renderer.jrd(newPage, left, top, right, bottom);
            }

            if ((flags & FlagBit128) == 0) //Do Not Render Page preview
            {
                if (!renderer.jql)
                {
                    renderer.jqu();
                }

                UpdatePageState();
            }

            // Status mapping: 99 gives FlagFlush; 6 gives FlagStart unless renderer.jqv() holds
            // and renderer.jrg() does not, which gives FlagPageBreak; any other state gives
            // FlagStart.
            switch (renderState)
            {
                case 99:
                    status = FlagFlush;
                    return;
                case 6:
                    if (!renderer.jqv() || renderer.jrg())
                        status = FlagStart;
                    else
                    {
                        status = FlagPageBreak;

                        // Report.ijo is raised once per run, guarded by lastPageNotified, and only
                        // in the printing pass.
                        if (renderState == 6 && IsPrintingPass() && lastPageNotified == false)
                        {
                            if ((flags & FlagBit64) != 0 || renderer.jqv())
                            {
                                Report.ijo();
                                lastPageNotified = true;
                            }
                        }
                    }
                    break;
                default:
                    status = FlagStart;
                    break;
            }
        }


        /// <summary>
        /// When the renderer reports jrf and not jrh, jql is cleared and the page is not marked
        /// full; otherwise IsPageFull follows renderer.jqz(). Report.ijq is called in both cases.
        /// </summary>
        private void UpdatePageState()
        {
            if (renderer.jrf() && !renderer.jrh())
            {
                renderer.jql = false;
                IsPageFull = false;
            }
            else
            {
                IsPageFull = renderer.jqz();
            }

            IsPrintingPass();
            Report.ijq();
        }

		/// <summary>
		/// Checks if multycolumn layout is activated
		/// </summary>
		/// <returns></returns>
		internal bool HasMultipleColumns()
        {
            // True only with two or more columns, as copied from the detail section.
            return ( ColumnCount > 1 );
        }

        /// <summary>
        /// Each section rebuilds its subreport list; SE_Initialize calls this after the first
        /// record has been read.
        /// </summary>
        private void BuildSubReportLists()
        {
            SectionCollection pSections = Report.Sections;

            int iCount = Report.Sections.Count;
            for( int i = 0; i < iCount; i++ )
            {
                pSections[ i ].BuildSubReportList();
            }
        }

        private void ResetSummaryState()
        {
            Report.ige.Build();
        }

        //--- rendering current section to the specified page cordinates

        internal void RenderSectionRegion(Section section, PageRenderer.RenderRegion data)
        {
			// Pre-draw step used by RenderPendingSummary for items whose juo is 0: lines are
			// anchored to the bottom, the report's current section and Report.iit() value are set,
			// bookmarks are emitted at the region top, and BeforePrint is raised only while the
			// report is InProgress.
			section.AnchorLinesToBottom();
			Report.iiz(	section );
            Report.ija( Report.iit() );
			section.EmitBookmarks( data.jvc, data.jvb.Top );
            if( Report.State == ActiveReport3.ReportState.InProgress )
                section.RaiseBeforePrint(Report);
        }

		internal void RenderSectionCallback(Section section, PageRenderer.RenderRegion data)
		{
			// Post-draw counterpart used when item.jur is set: AfterPrint and bookmarks happen
			// only while InProgress, whereas RenderSectionRegion emits bookmarks in every state.
			Report.iiz( section );
            Report.ija( Report.iit() );
			if (Report.State == ActiveReport3.ReportState.InProgress)
			{
				section.RaiseAfterPrint(Report);
				section.EmitBookmarks( data.jvc, data.jvb.Top );
			}
		}

		internal void RenderSection( Section section )
		{
			// Report.igr is set to 7 before the format pass and its value afterwards is copied
			// into anchorFlags; ProcessPage later tests bit 4 of igr to decide whether to read the
			// next record after a detail.
			Report.igr = 7;
			section.isMarkedForPrint = section.pageBreakEnabled;
            // Bookmarks are kept when keepLayout is set; the state-3 loop clears keepLayout before
            // each section it formats.
            if( !section.keepLayout )
            {
				section.ClearBookmarks();
            }

            // The report is told which section and Report.iit() value are current; page footers
            // then keep their control positions, while every other section is reset from the saved
            // bounds before formatting.
            Report.iiz(	section );
            Report.ija( Report.iit() );
            // Set col width to section width
            if (section.sectionType != SectionType.PageFooter)
                InitElementsPosition( section );
            if (Report.State == ActiveReport3.ReportState.InProgress)
            {
                // Format events and growth run only while the report is InProgress; otherwise the
                // section is only reset.
                section.RunFormatPass(Report);    // Run any selected events on the section
				section.MarkControlsBelowHeight();
				
				section.anchorFlags = Report.igr;
                if( section.IsVisible( ) )
                {
                    if( section.sectionType == SectionType.PageFooter )
                    {
                        // The page footer is measured with GrowSection but its height is put back
                        // afterwards; only other visible sections keep the grown height.
                        float oldHeight = section.Height;
                        GrowSection( MeasureGraphics, Sections.IndexOf( section ) );
                        section.Height = oldHeight;
                    }
                    else
                        GrowSection( MeasureGraphics, Sections.IndexOf( section ) );
                }
				// Visibility is checked again after growth; for visible sections the spans are
				// marked dirty and the break list rebuilt.
				if( section.IsVisible( ) )
				{
                    section.spansDirty = true;
					section.RebuildBreakList( );
				}
            }
		}

        private void ProcessPage()
        {
            Section pSection;
            SectionType sectionType;
            bool bTopOfDetail = false;

			// First call of a run (state 1): moves to state 2 and builds the page header and
			// footer field caches from the current record; later calls rebind the page footer from
			// its cache instead.
			if ( renderState == 1 )
			{
				renderState = 2;

                // Initialize master header/footer support
                if (PageHeaderSection != null)
                {
                    // First set up to collect summary function information
                    Report.ige.BindControls( PageHeaderSection );
                    pageHeaderFields = new DataFieldCache();
                    pageHeaderFields.CollectDataFields( PageHeaderSection );
                    pageHeaderFields.LoadFieldValues(Report);
                }

                if (PageFooterSection != null)
                {
                    Report.ige.BindControls( PageFooterSection );
                    pageFooterFields = new DataFieldCache();
                    pageFooterFields.CollectDataFields( PageFooterSection );
                    pageFooterFields.LoadFieldValues(Report);
                }
			}
            else if (PageFooterSection!=null && Report.ige != null)
            {
                // Only reached after state 1 has passed, so pageFooterFields already exists when a
                // page footer is present.
                Report.ige.BindControlsFromCache( PageFooterSection, pageFooterFields );
            }

            float pageHdrHeight = 0;
            float pageFdrHeight = 0;

			// Save the original height of the page {header/footer}. They may change and
			// we need to record that.
            if( PageHeaderSection != null ) pageHdrHeight = PageHeaderSection.Height;
            if( PageFooterSection != null ) pageFdrHeight = PageFooterSection.Height;

            // Report.ijp can change the page header or footer height; a changed height is written
            // into sectionHeights so later InitElementsPosition calls restore the new value.
            Report.ijp( );

            if( PageHeaderSection != null && pageHdrHeight != PageHeaderSection.Height )
            {
                sectionHeights[ Sections.IndexOf( PageHeaderSection ) ] = PageHeaderSection.Height;
            }
            
            if( PageFooterSection != null && pageFdrHeight != PageFooterSection.Height )
            {
                sectionHeights[ Sections.IndexOf( PageFooterSection ) ] = PageFooterSection.Height;
            }

            // If we need to quit, jump right to the end because the cleanup running the
            // aggregate functions will resolve...
            if( !IsCancelRequested() )
            {
                UpdatePageOrientation();
                
                // Each group header gets its script values on every page; a hidden header with a
                // repeat style still runs its format pass.
                for ( int i = 0; i < GroupCount; i++ )
                {
                    pSection = Sections[FirstGroupHeaderIndex + i];
                    pSection.ApplyScriptValues(Report);
                    if (!pSection.IsVisible() && pSection.repeatStyle != RepeatStyle.None)
                    {
                        pSection.RunFormatPass(Report);    // Run any selected events on the section
                    }
                }

                renderer.jrp( );
                renderer.jrq( );

                // If renderer.jrg() holds already, only the page header and footer are placed; the
                // method returns unless a cancel was requested, in which case it falls through to
                // Finish.
                if (renderer.jrg())
                {
                    if ( CanRenderPageSections( ) )
                    {
                        RenderPageHeader(false);
                    }
                    if( renderer.jsa() && CanRenderPageSections() )
                        RenderPageFooter(false);
                    renderer.jrq();
                    if (!IsCancelRequested())
                        return;
                }
                else
                {
                    //do Report Header
                    if( renderState == 2 )
                    {
                        // State 2: without a report header go straight to state 3; otherwise the
                        // header is formatted and placed with isDirty true only while jrx runs,
                        // then state 3 is set. If the page is full after it, the call returns and
                        // the next call continues from state 3.
                        if ( ReportHeaderSection == null )
                        {
                            renderState = 3;
                        }
                        else
                        {
                            ReportHeaderSection.UpdateIdentities();
                            Report.ige.BindControls( ReportHeaderSection );
                            RenderSection( ReportHeaderSection);
                            ReportHeaderSection.isDirty = true;
                            if ( IsCancelRequested() ) goto Finish;
                            renderer.jrx( ReportHeaderSection );
                            ReportHeaderSection.isDirty = false;
                            if ( IsCancelRequested() ) goto Finish;
                            renderState = 3;
                            
                            if ( renderer.jrg() )
								return;

						}
					}

                    if ( CanRenderPageSections() )
                    {
						// The page header is placed with growth allowed, then its field cache is
						// reloaded from the current record and rebound.
						RenderPageHeader( true );
                        if ( PageHeaderSection != null )
                        {
                            pageHeaderFields.LoadFieldValues(Report);
                            if( Report.ige != null )
                                Report.ige.BindControlsFromCache( PageHeaderSection, pageHeaderFields );
                        }
                    }
                    
                    // Now execute the Detail Section if we still did not find our spot on the page...

					if ( IsCancelRequested() )
					{
						goto Finish;
					} 
                    // A report that is no longer InProgress skips the detail loop and exits
                    // through Cleanup.
                    if ( Report.State != ActiveReport3.ReportState.InProgress )
                    	goto Cleanup;
                    //Detail / group header

                    Section pLastGroup;
                    if( renderState == 3 )
                    {
                        // State 3 loop: renderer.jqo(false), then sections are taken at
                        // currentSectionIndex until renderer.jrg() holds.
                        renderer.jqo( false );

                        while ( !renderer.jrg() )
                        {
                            bool bGroupChanged = false;
                            int lGroupChanged = 0;
                            pSection = Sections[currentSectionIndex];
                            pSection.UpdateIdentities();
                            sectionType = pSection.sectionType;
                            // A section that is not dirty is bound, summarised and formatted; a
                            // dirty one was formatted on an earlier pass and is only placed.
                            if( !pSection.isDirty )
                            {
                                // Prepare for the aggregate functions...
                                if( sectionType != SectionType.GroupFooter
                                		&& sectionType != SectionType.PageHeader )
                                	Report.ige.BindControls( pSection );
                                // Before a detail is formatted, any group whose value changed
                                // sends control to the footers (currentSectionIndex + 1 is the
                                // first footer) without printing the detail. With two groups, a
                                // change at level 0 gives lGroupChanged 0 and the loop moves to
                                // the footers.
                                if( sectionType == SectionType.Detail )
								{
									lGroupChanged = 0;
									for( ; lGroupChanged < GroupCount; lGroupChanged++ )
									{
										if( Report.ige.HasSectionChanged( FirstGroupHeaderIndex + lGroupChanged ))
										{
											break;
										}
									}
									if( lGroupChanged != GroupCount )
									{
										currentSectionIndex ++;
										continue;
									}
									// Detail totals are accumulated only when the record source is
									// not empty.
									if( !Report.igd.IsEmpty )
										Report.ige.AccumulateTotals( pSection, SummaryHelper.Summaries );
									Sections.reportInitialized = false;
								}
                                // Section summaries are updated before formatting so the format
                                // pass sees them; keepLayout is cleared so bookmarks are rebuilt.
                                SummaryHelper.UpdateSectionSummaries( currentSectionIndex );
                                pSection.keepLayout = false;
                                // Prepare for the aggregate functions...
                                if( sectionType != SectionType.GroupFooter )
	                                Report.ige.BindSubReports( pSection );

                                // Do normal section
                                RenderSection( pSection );
                                // Render it
                                if( sectionType != SectionType.GroupFooter )
	                                Report.ige.BindSubReports( pSection );

                                pSection.isDirty = true;
                                // After formatting, a change found now means the record belongs to
                                // a new group: its totals are retracted, isInitialized set,
                                // summary values set unless this is the level found before
                                // formatting, and control moves to the footers. The detail stays
                                // dirty, so when the loop returns it is placed without formatting
                                // again and its totals are accumulated back.
                                if( sectionType == SectionType.Detail )
                                {
                                    for( int lGroup = 0; lGroup < GroupCount; lGroup++ )
                                    {
									    if( Report.ige.HasSectionChanged( FirstGroupHeaderIndex + lGroup ))
                                        {
                                        	if( !Report.igd.IsEmpty )
                                        	{
											    Report.ige.RetractTotals( pSection, SummaryHelper.Summaries );
                                            	pSection.isInitialized = true;
											}
                                        	if( lGroupChanged != lGroup )
                                            {
                                                SummaryHelper.SetSummaryValues( currentSectionIndex, lGroup );
                                            }
                                            currentSectionIndex ++;
                                            bGroupChanged = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            else if( sectionType == SectionType.Detail && pSection.isInitialized )
                            {
                                pSection.isInitialized = false;
								Report.ige.AccumulateTotals( pSection, SummaryHelper.Summaries );
                            }
                            
                            if( bGroupChanged )
                            {
                                continue;
                            }

							// A detail reached with no more records: without groups the loop ends;
							// with groups every footer is bound and given script values, and the
							// loop moves to the first footer.
							if( sectionType == SectionType.Detail  
								&& Report.igd.EOF && !Sections.reportInitialized )
							{
								if( GroupCount == 0 )
									break;
								//The group footer for the processing
								for( lGroupChanged = 0; lGroupChanged < GroupCount; lGroupChanged ++ )
								{
									pLastGroup = Sections[FirstGroupFooterIndex + lGroupChanged];
									Report.ige.BindControls( pLastGroup );
									Report.ige.BindSubReports( pLastGroup );
									pLastGroup.ApplyScriptValues(Report);
								}
								currentSectionIndex ++;
							}
							else
                            {
                                if( IsCancelRequested() )
                                {
                                    goto Finish;
                                }
                                // The formatted section is placed and isDirty cleared; a cancel
                                // goes to Finish and a report no longer InProgress goes to
                                // Cleanup.
                                renderer.jrx( pSection );
                                pSection.isDirty = false;
                                if( IsCancelRequested() )
                                {
                                    goto Finish;
                                }
                                if ( Report.State != ActiveReport3.ReportState.InProgress )
                                	goto Cleanup;

                                switch( sectionType )
                                {
                                    case SectionType.GroupHeader: //Group Header

                                        // After a group header is placed its value is committed,
                                        // and the next header or the detail follows.
                                        Report.ige.CommitSectionValue( currentSectionIndex );

                                        currentSectionIndex ++;
                                        break;
                                    case SectionType.Detail: //Detail
                                        // After a detail is placed, every group footer and both
                                        // page field caches are refreshed from the current record,
                                        // then the next record is read when bit 4 of Report.igr is
                                        // set.
                                        lGroupChanged = 0;
                                        for (; lGroupChanged < GroupCount; lGroupChanged++)
                                        {
                                            pLastGroup = Sections[FirstGroupFooterIndex + lGroupChanged];
                                            Report.ige.BindControls(pLastGroup);
                                            Report.ige.BindSubReports(pLastGroup);
                                            pLastGroup.ApplyScriptValues(Report);
                                        }
                                        if (null != pageHeaderFields)
                                            pageHeaderFields.LoadFieldValues(Report);
                                        if (null != pageFooterFields)
                                            pageFooterFields.LoadFieldValues(Report);

                                        if ((Report.igr & 4) != 0)
                                        {
                                            bool hasData = Report.igd.GetNextRecord();
											// No next record: if reportInitialized is set the
											// switch ends and the loop returns to this detail;
											// with no groups processing jumps to Master_Footer;
											// otherwise it moves to the first footer. When a
											// record is read, every group value is updated for the
											// next change check.
											if( !hasData )
											{
												if( Sections.reportInitialized )
													break;
												if( GroupCount == 0 )
													goto Master_Footer;
												else
													currentSectionIndex ++;
											}
                                            else
                                            {
												// Clear the syncronized flag.
                                                for (lGroupChanged = 0; lGroupChanged < GroupCount; lGroupChanged++)
                                                    Report.ige.UpdateSectionValue(FirstGroupHeaderIndex + lGroupChanged);
                                            }
                                        }
                                        break;
                                    case SectionType.GroupFooter: //Group Footer
                                        // Footer offset k closes level GroupCount − k − 1; pending
                                        // subtotals for that level are drawn before anything is
                                        // reset.
                                        lGroupChanged = GroupCount - ( currentSectionIndex - FirstGroupFooterIndex ) - 1;

                                        FlushGroupSummaries( lGroupChanged );

                                        // The last footer (level 0) at the end of data sets state
                                        // 4 and jumps to Master_Footer.
                                        if( currentSectionIndex - FirstGroupFooterIndex == GroupCount - 1 )
                                        {
                                            if( Report.igd.EOF && !Sections.reportInitialized )
                                            {
                                                bTopOfDetail = true;
                                                renderState = 4;
                                            }
                                        }
                                        if( 4 == renderState )
                                        	goto Master_Footer;
                                        // The level's subtotals are reset, then any outer group
                                        // that also changed keeps control in the footers. The
                                        // bound GroupCount − (currentSectionIndex − detailIndex −
                                        // 1) − 1 counts the outer levels: with two groups, the
                                        // first footer (offset 0) checks level 0 only.
                                        SummaryHelper.ResetGroupSummaries( lGroupChanged );
                                        for( int i = 0; i < GroupCount - ( currentSectionIndex - detailIndex - 1 ) - 1; i ++ )
                                        {
                                            if( Report.ige.HasSectionChanged( FirstGroupHeaderIndex + i ) )
                                            {
                                            	currentSectionIndex ++;
                                                goto CONTINUE_RUNNING;
                                            }
                                        }
                                        // With no outer change, the end of data steps on to the
                                        // next footer; otherwise control returns to the header of
                                        // the level just closed, such as header 1 after the first
                                        // footer of two groups.
                                        if (Report.igd.EOF && !Sections.reportInitialized)
                                        {
                                            currentSectionIndex++;
                                        }
                                        else
										{
                                            currentSectionIndex = FirstGroupHeaderIndex + lGroupChanged;
										}
                                        break;
                                }
                            }
                            CONTINUE_RUNNING: ;
                        } // while( !IsFull ) 
                        
 
                        Master_Footer:
                        
                        // Go on to the master page footer
                        if (Report.igd.EOF && !Sections.reportInitialized == true)
                        {
                            // At the end of data, state 4 is set when the last footer was reached
                            // or there are no groups, and a page with room goes straight on to the
                            // report footer.
                            if ( bTopOfDetail || GroupCount == 0 )
                            {
                                renderState = 4;

                                if( !renderer.jrg() )
                                {
                                    goto Page_Footer;
                                }
                            }
                        }


						// After this, we are done for the page
                        if( renderer.jrg() )
                        {
                            // A full page gets its page footer and the call ends; the loop resumes
                            // at currentSectionIndex on the next page.
                            RenderPageFooter(false);
                            if( IsCancelRequested() )
                            {
                                goto Finish;
                            }
                            return;
                        }


                    }
                    
                    Page_Footer:
                        
                    if( renderState == 4 )
                    {
                        // State 4: the report footer is bound, summarised with reportFooterIndex,
                        // formatted and placed, then state 5; without a report footer the state
                        // moves straight to 5.
                        if ( ReportFooterSection == null )
                        {
                            renderState = 5;
                        }
                        else
                        {
                            ReportFooterSection.UpdateIdentities( );
                            Report.ige.BindControls( ReportFooterSection );
                            SummaryHelper.UpdateSectionSummaries( reportFooterIndex );
                            
                            RenderSection( ReportFooterSection);
                            if( IsCancelRequested() ) goto Finish;
                            renderer.jrx( ReportFooterSection );
                            if( IsCancelRequested() ) goto Finish;
                            renderState = 5;
                        }
                    }
                    if( renderState == 5 )
                    {
                        // State 5. When renderer.jrh() is false the end-of-report event is raised
                        // at most once and control falls through to Finish, so renderState becomes
                        // 99.
                        if( renderer.jro() )
                        {
                            renderer.jrq();
                        }
                        if (!renderer.jrh())
                        {
                            if (!IsEndOfReport)
                            {
                                Report.ijv();
                                IsEndOfReport = true;
                            }
                        }
                        else
                        {
                            // When jrh holds: in the printing pass page totals and all remaining
                            // summaries are resolved before the last page footer and the record
                            // source is closed; then every level's subtotals are flushed and state
                            // 6 ends the run.
                            if ( IsCancelRequested() )
                                goto Finish;
                            if(IsPrintingPass())
                            {

                                ProcessPageTotals();

                                SummaryHelper.ResetPageTotals();
                                FinalizeSummaries();
                                Report.ijz( false );
                            }

                            if (CanRenderPageSections())
                            {
                                RenderPageFooter(false);
                            }
							if(IsPrintingPass())
							{
								Report.igd.Close();
								Report.ijz( false );
							}

                            if (!IsCancelRequested())
                            {
                                for (int i = 0; i < GroupCount; i++)
                                {
                                    FlushGroupSummaries(i);
                                }
                                renderState = 6;
                                return;
                            }
                        }
                    }
                    else
                    {
						// After this, we are done for the page
                        if( CanRenderPageSections() )
                        {
                            // Any other state here: the page footer closes this page and the next
                            // call resumes in the same state.
                            RenderPageFooter( false );
                        }
                        if( IsCancelRequested() )
                        {
                            goto Finish;
                        }
                        return;
                    }
                }
            }


			// Both exits set 99, which RenderPage reports as FlagFlush.
			Finish:
			{
                renderState = 99;
				return;
			}
			Cleanup:
			{
                renderState = 99;
                return;
			}
		}

         
		/// <summary>
		/// Outside the printing pass, a change in the printer's landscape setting resets the print
		/// width, makes a new top-level page (Report.igu), passes it to renderer.jrd and refreshes
		/// its orientation, size and margins.
		/// </summary>
		private void UpdatePageOrientation()
		{
            if (IsPrintingPass())
                return;

            PageOrientation po = PageOrientation.Orientation_NotSet;
            if(Report.Document.Printer.Landscape)
                po = PageOrientation.Landscape;

            if( currentOrientation != po )
            {
                // Reset max render width
                CurrentPrintWidth = Report.PrintWidth;
                // Create new top level renderpage so we keep the right width
                Report.ijd();
                // Width reaches whichever is farther right, the page's right edge or left plus
                // CurrentPrintWidth: Left 1, Right 7.5 and width 8 give max(7.5, 9) − 1 = 8.
                RectangleF m_SEPageRect = Report.PageRect;
                // Keep canvas width
                m_SEPageRect.Width = Math.Max( Report.PageRect.Right, Report.PageRect.Left + CurrentPrintWidth ) - m_SEPageRect.Left;
                renderer.jrd(Report.igu, m_SEPageRect.Left, m_SEPageRect.Top, m_SEPageRect.Right, m_SEPageRect.Bottom);
                Report.igu.Orientation = po;
                Report.igu.Width = Report.CanvasSize.Width;
                Report.igu.Height = Report.CanvasSize.Height;
                Margins newMargin = Report.iix();
                Report.igu.Margins.Left = newMargin.Left;
                Report.igu.Margins.Right = newMargin.Right;
                Report.igu.Margins.Top = newMargin.Top;
                Report.igu.Margins.Bottom = newMargin.Bottom;

                currentOrientation = po;
            }
		}
        /// <summary>
        /// Returns true, so every call site renders its page section.
        /// </summary>
        private bool CanRenderPageSections()
        {
            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="bAllowGrowth">  allow growth</param>
        private void RenderPageHeader(bool bAllowGrowth)
        {
            // Skipped in the printing pass. Footer (grown only with bAllowGrowth) and header
            // heights are summed first: a footer of 1.0 and header of 0.8 give 1.8, which throws
            // if renderer.jra() is only 1.5 high.
            if (IsPrintingPass()) return;
            float pageHeight = 0;

            if (PageFooterSection != null && PageFooterSection.IsVisible())
            {
                InitElementsPosition(PageFooterSection);
                if (bAllowGrowth)
                {
                    GrowSection( MeasureGraphics, pageFooterIndex );
                }

                pageHeight += PageFooterSection.Height;
            }
            if (PageHeaderSection != null && PageHeaderSection.IsVisible())
            {
                GrowSection( MeasureGraphics, pageHeaderIndex );
                pageHeight += PageHeaderSection.Height;
            }
            if (pageHeight > renderer.jra().Height)
                throw new ReportException(Resources2.ReportStrings.ixf("ProcessReportException2", "Page header/footer too large. Increase paper size or reduce header/footer height"));
            if( renderer.jsa( ) )
            {
                // The header is placed only when renderer.jsa() holds and either there is no
                // report header, renderState is past 2, or renderer.jsb() exceeds the combined
                // height.
                if (ReportHeaderSection == null || renderState > 2 || renderer.jsb() > pageHeight)
                {
                    // Do page header
                    if ( null != PageHeaderSection ) 
                    {
                        PageHeaderSection.UpdateIdentities();
                        // At the end of data the header is not rebound to the record source.
                        if ( !Report.igd.EOF )
                             Report.ige.BindControls( PageHeaderSection );
                        SummaryHelper.UpdateSectionSummaries( pageHeaderIndex );
                        RenderSection( PageHeaderSection );
                        if( bAllowGrowth )
                        {
	                        GrowSection( MeasureGraphics, pageHeaderIndex );
                        }
                        PageHeaderSection.isDirty = true;
                        if( IsCancelRequested() )
                        {
                            // On cancel renderer.jqn gets 0; otherwise, after the header is
                            // placed, it gets the footer height when the footer is visible and 0
                            // when hidden.
                            renderer.jqn(0f);
                            return;
                        }

                        renderer.jqq();

                        renderer.jrx(PageHeaderSection);
                        PageHeaderSection.isDirty = false;
                        if( IsCancelRequested() )
                        {
                            renderer.jqn(0f);
                            return;
                        }
                        if(PageFooterSection!=null)
                            renderer.jqn(PageFooterSection.IsVisible()?PageFooterSection.Height:0);

                    }
                }
            }
        }

		private void RenderPageFooter(bool bAllowGrowth)
        {
            // Skipped without a footer or in the printing pass, and skipped when a page footer
            // item is already in the renderer's list, so a page gets one footer.
            if( PageFooterSection == null || IsPrintingPass() )
                return;

            for( int i = renderer.jqw() - 1; i >= 0; i -- )
            {
                PageRenderer.RenderItem pGroupFooter_ = renderer.jqx( i );
                if( pGroupFooter_.jtx == SectionType.PageFooter )
                    return;
            }
            
            PageFooterSection.UpdateIdentities();

            // Deferred values from renderer.jrb() are applied before the footer's summaries are
            // updated and it is formatted.
            SummaryHelper.ApplyDeferredValues( renderer.jrb() );
            SummaryHelper.UpdateSectionSummaries( pageFooterIndex );
            
            RenderSection( PageFooterSection );

            // Growth is measured; without bAllowGrowth the original height is restored.
            // renderer.jqn then receives the height only when the footer is visible.
            float oldHeight = PageFooterSection.Height;
	        GrowSection( MeasureGraphics, pageFooterIndex );

            if( !bAllowGrowth )
                PageFooterSection.Height = oldHeight;

            if( IsCancelRequested() )
                return;
            
            renderer.jrx( PageFooterSection );

            if( PageFooterSection.IsVisible() )
                renderer.jqn( PageFooterSection.Height );
		}

        #region Summary processing

        /// <summary>
        /// Queues a section instance whose summary controls are not final. A non-temporary call for
        /// an item already queued promotes that entry and updates its region. A new entry records
        /// which totals it waits for from the section's renderSnapshots, and one section snapshot
        /// is taken per item (jtn marks it). Non-temporary registrations call iui with the region
        /// key, on ParentReport in the printing pass; RenderPendingSummary later calls iuj with the
        /// same key.
        /// </summary>
        internal PendingSummary RegisterSummary( bool bTemp, PageRenderer.RenderItem pItem, PageRenderer.RenderRegion pRegion )
        {
            if( pendingSummaries == null )
                pendingSummaries = new ArrayList();

            PendingSummary pending;
            int i, count;

            if( !bTemp )
            {
                count = pendingSummaries.Count;
                for( i = 0; i < count; i++ )
                {
                    if( pItem == ( ( PendingSummary ) pendingSummaries[ i ] ).Item )
                        break;
                }
                if( i != count )
                {
                    pending = ( PendingSummary ) pendingSummaries[ i ];
                    pending.IsTemporary = false;
                    pending.Region = pRegion;
                    if( IsPrintingPass() )
                        ( ( ActiveReport3 ) ParentReport ).iey.iui( pRegion.jvc );
                    else
                        Report.iey.iui( pRegion.jvc );
                    return pending;
                }
            }

            int sectionIndex = Sections.IndexOf( pItem.jtt );
            pending = new PendingSummary();
            pending.IsTemporary = bTemp;
            pending.SubTotalMask = 0;
            pending.PageCountMask = 0;
            pending.PageCountFlag = 0;
            pending.PageTotalFlag = 0;
            pending.GrandTotalFlag = 0;
            pending.Item = pItem;
            pending.Region = pRegion;
            pending.SectionIndex = sectionIndex;

            Section section = pItem.jtt;
            if( !pItem.jtn )
            {
                pItem.jto = section.CreateSnapshot();
                pItem.jtn = true;
            }
            if( section.renderSnapshots == null )
                section.renderSnapshots = new ArrayList();

            count = section.renderSnapshots.Count;
            for( i = 0; i < count; i++ )
            {
                SummaryCalculator.SummaryAccumulator summary = ( SummaryCalculator.SummaryAccumulator ) section.renderSnapshots[ i ];
                SummaryType kind = summary.GetSummaryKind();
                if( kind == SummaryType.GrandTotal )
                    pending.GrandTotalFlag = 1;
                if( kind == SummaryType.SubTotal )
                {
                    // One bit per group level: level 2 sets 0b100; level 0, and any negative
                    // level, set bit 0.
                    if( summary.GroupIndex > 0 )
                        pending.SubTotalMask |= 1u << summary.GroupIndex;
                    else
                        pending.SubTotalMask |= 1u;
                }
                else if( kind == SummaryType.PageTotal )
                {
                    pending.PageTotalFlag = 1;
                }
                else if( kind == SummaryType.PageCount )
                {
                    // Running page counts wait only for items whose juo is 0 or -1; grouped page
                    // counts use the mask; an ungrouped page count waits for FinalizeSummaries
                    // through GrandTotalFlag.
                    if( summary.GetRunning() != SummaryRunning.None )
                    {
                        if( pItem.juo == 0f || pItem.juo == -1f )
                            pending.PageCountFlag = 1;
                    }
                    else if( summary.GroupIndex != -1 )
                    {
                        if( summary.GroupIndex > 0 )
                            pending.PageCountMask |= 1u << summary.GroupIndex;
                        else
                            pending.PageCountMask |= 1u;
                    }
                    else
                    {
                        pending.GrandTotalFlag = 1;
                    }
                }
            }

            if( !bTemp )
            {
                if( IsPrintingPass() )
                    ( ( ActiveReport3 ) ParentReport ).iey.iui( pRegion.jvc );
                else
                    Report.iey.iui( pRegion.jvc );
            }
            pendingSummaries.Add( pending );
            return pending;
        }

        /// <summary>
        /// Resolves page counts for queued items whose jtr or jtp is set and whose jtu is at most
        /// instanceID, or for any such item in state 6 or of page footer type. bRunning selects
        /// running page counts, otherwise the level's page-count bit. The item's snapshot is
        /// swapped into the section, values applied, the snapshot refreshed, and the section's own
        /// state restored afterwards.
        /// </summary>
        public void ProcessRunningSummary( uint instanceID, int groupIndex, bool bRunning )
        {
            if( pendingSummaries == null )
                return;

            Graphics g = null;
            int count = pendingSummaries.Count;
            for( int i = 0; i < count; i++ )
            {
                PendingSummary pending = ( PendingSummary ) pendingSummaries[ i ];
                if( !pending.Item.jtr && !pending.Item.jtp )
                    continue;

                Section section = Sections[ pending.SectionIndex ];
                if( pending.PageCountFlag != 0 && bRunning )
                {
                    if( pending.Item.jtu <= instanceID || renderState == 6 || pending.Item.jtx == SectionType.PageFooter )
                    {
                        PageRenderer.SectionState saved = section.CreateSnapshot();
                        section.RestoreSnapshot( pending.Item.jto );
                        if( section.isMarkedForPrint && pending.PageCountFlag != 0 )
                            ApplyPageCountValues( section.renderSnapshots, true );
                        pending.PageCountFlag = 0;
                        // An entry with nothing left is stored with isMarkedForPrint cleared when
                        // temporary, or drawn otherwise, and then removed.
                        if( pending.IsEmpty() )
                        {
                            if( pending.IsTemporary )
                            {
                                section.isMarkedForPrint = false;
                                pending.Item.jto = section.FillSnapshot( pending.Item.jto );
                            }
                            else
                            {
                                if( g == null )
                                    g = Graphics.FromHwnd( IntPtr.Zero );
                                RenderPendingSummary( g, pending );
                            }
                            // Removing shifts later entries down, so count and i step back to
                            // visit the next entry.
                            pendingSummaries.RemoveAt( i );
                            count--;
                            i--;
                        }
                        else
                        {
                            pending.Item.jto = section.FillSnapshot( pending.Item.jto );
                        }
                        section.RestoreSnapshot( saved );
                    }
                }

                if( !bRunning )
                {
                    // groupIndex 3 gives mask 8; 0 or -1 give 1.
                    uint mask = 1;
                    if( groupIndex > 0 )
                        mask <<= groupIndex;
                    if( ( pending.PageCountMask & mask ) != 0 )
                    {
                        if( pending.Item.jtu <= instanceID || renderState == 6 || pending.Item.jtx == SectionType.PageFooter )
                        {
                            PageRenderer.SectionState saved = section.CreateSnapshot();
                            section.RestoreSnapshot( pending.Item.jto );
                            if( section.isMarkedForPrint && ( pending.PageCountMask & mask ) != 0 )
                                ApplyPageCountValues( section.renderSnapshots, false );
                            pending.PageCountMask &= ~mask;
                            if( pending.IsEmpty() )
                            {
                                if( pending.IsTemporary )
                                {
                                    section.isMarkedForPrint = false;
                                    pending.Item.jto = section.FillSnapshot( pending.Item.jto );
                                }
                                else
                                {
                                    if( g == null )
                                        g = Graphics.FromHwnd( IntPtr.Zero );
                                    RenderPendingSummary( g, pending );
                                }
                                pendingSummaries.RemoveAt( i );
                                count--;
                                i--;
                            }
                            else
                            {
                                pending.Item.jto = section.FillSnapshot( pending.Item.jto );
                            }
                            section.RestoreSnapshot( saved );
                        }
                    }
                }
            }
            if( g != null )
                g.Dispose();
        }

        /// <summary>
        /// Applies subtotals for one level to every queued item waiting on that bit. With jug set
        /// and repeat style OnPageIncludeNoDetail, values are not applied when the renderer holds
        /// another instance of a group header at the same level, but the bit is still cleared. An
        /// entry with nothing left is drawn or stored and removed; a drawn item without jur keeps
        /// its updated snapshot.
        /// </summary>
        public void FlushGroupSummaries( int groupIndex )
        {
            Graphics g = null;
            if( pendingSummaries == null )
                return;

            uint mask = 1;
            if( groupIndex > 0 )
                mask <<= groupIndex;

            int count = pendingSummaries.Count;
            for( int i = 0; i < count; i++ )
            {
                PendingSummary pending = ( PendingSummary ) pendingSummaries[ i ];
                if( ( pending.SubTotalMask & mask ) == 0 )
                    continue;

                Section section = Sections[ pending.SectionIndex ];
                PageRenderer.SectionState saved = section.CreateSnapshot();
                section.RestoreSnapshot( pending.Item.jto );

                bool bSkip = false;
                if( pending.Item.jug && pending.Item.jue == RepeatStyle.OnPageIncludeNoDetail )
                {
                    int itemCount = renderer.jqw();
                    int j = 0;
                    for( ; j < itemCount; j++ )
                    {
                        PageRenderer.RenderItem item = renderer.jqx( j );
                        if( item.jtx == SectionType.GroupHeader && item.jtu != pending.Item.jtu
                            && item.jtt.pageIndex == pending.Item.jtt.pageIndex )
                            break;
                    }
                    bSkip = ( j != itemCount );
                }
                if( !bSkip )
                    ApplySummaryValues( section.renderSnapshots, SummaryType.SubTotal, groupIndex );

                pending.SubTotalMask &= ~mask;
                if( pending.IsEmpty() )
                {
                    if( pending.IsTemporary )
                    {
                        section.isMarkedForPrint = false;
                        pending.Item.jto = section.FillSnapshot( pending.Item.jto );
                    }
                    else
                    {
                        if( g == null )
                            g = Graphics.FromHwnd( IntPtr.Zero );
                        RenderPendingSummary( g, pending );
                        if( !pending.Item.jur )
                            pending.Item.jto = section.FillSnapshot( pending.Item.jto );
                    }
                    pendingSummaries.RemoveAt( i );
                    count--;
                    i--;
                }
                else
                {
                    pending.Item.jto = section.FillSnapshot( pending.Item.jto );
                }
                section.RestoreSnapshot( saved );
            }
            if( g != null )
                g.Dispose();
        }

        /// <summary>
        /// Resolves everything still queued: it takes the head entry as many times as the queue
        /// held at entry, applies page counts and grand totals whatever its flags, then draws or
        /// stores it. The section's own state is not saved and restored around the snapshot swap,
        /// unlike the other flush methods.
        /// </summary>
        public void FinalizeSummaries()
        {
            if( pendingSummaries == null )
                return;

            Graphics g = null;
            for( int count = pendingSummaries.Count; count > 0; count-- )
            {
                PendingSummary pending = ( PendingSummary ) pendingSummaries[ 0 ];
                Section section = Sections[ pending.SectionIndex ];
                if( pending.Item.jto != null )
                    section.RestoreSnapshot( pending.Item.jto );
                ApplySummaryValues( section.renderSnapshots, SummaryType.PageCount );
                ApplySummaryValues( section.renderSnapshots, SummaryType.GrandTotal );
                if( pending.IsTemporary )
                {
                    section.isMarkedForPrint = false;
                    pending.Item.jto = section.FillSnapshot( pending.Item.jto );
                }
                else
                {
                    if( g == null )
                        g = Graphics.FromHwnd( IntPtr.Zero );
                    RenderPendingSummary( g, pending );
                }
                pendingSummaries.RemoveAt( 0 );
            }
            if( g != null )
                g.Dispose();
        }

        /// <summary>
        /// Draws a queued item only when bit 0 of jui is set and it is not temporary. Subreports
        /// get a clip rectangle from renderer.jra() with X and Width from the region, Y shifted by
        /// item.jts.Y and Height item.jup.
        /// </summary>
        private void RenderPendingSummary( Graphics gRef, PendingSummary ptr )
        {
            PageRenderer.RenderItem item = ptr.Item;
            if( ( item.jui & 1 ) == 0 )
                return;
            if( ptr.IsTemporary )
                return;

            Section section = item.jtt;
            Report.iiz( section );
            if( item.juo == 0f )
                RenderSectionRegion( section, ptr.Region );
            section.DrawSection( MeasureGraphics, ptr.Region );
            if( section.HasSubReports() )
            {
                PageRenderer.SectionRenderArgs args = new PageRenderer.SectionRenderArgs();
                args.jvf = item.jtu;
                args.jvg = item.jul;
                args.jvk = ptr.Region.jvc;
                args.jvi = item.juo;
                args.jvh = renderer.jra();
                args.jvh.X = ptr.Region.jvb.X;
                args.jvh.Width = ptr.Region.jvb.Width;
                args.jvh.Y += item.jts.Y;
                args.jvh.Height = item.jup;
                args.jvj = true;
                section.RenderSubReportsClipped( args );
            }
            // Items with jur get subreport cleanup and the AfterPrint callback after drawing.
            if( item.jur )
            {
                if( section.HasSubReports() )
                    section.CleanupSubReports( item.jtu );
                RenderSectionCallback( section, ptr.Region );
            }
            if( IsPrintingPass() )
                ( ( ActiveReport3 ) ParentReport ).iey.iuj( ptr.Region.jvc );
            else
                Report.iey.iuj( ptr.Region.jvc );
        }

        /// <summary>
        /// Same swap, apply and restore pattern for entries with PageTotalFlag; ProcessPage calls
        /// it in state 5 of the printing pass, before FinalizeSummaries.
        /// </summary>
        public void ProcessPageTotals()
        {
            if( pendingSummaries == null )
                return;

            Graphics g = null;
            int count = pendingSummaries.Count;
            for( int i = 0; i < count; i++ )
            {
                PendingSummary pending = ( PendingSummary ) pendingSummaries[ i ];
                if( pending.PageTotalFlag == 0 )
                    continue;

                Section section = Sections[ pending.SectionIndex ];
                PageRenderer.SectionState saved = section.CreateSnapshot();
                section.RestoreSnapshot( pending.Item.jto );
                ApplySummaryValues( section.renderSnapshots, SummaryType.PageTotal );
                pending.PageTotalFlag = 0;
                if( pending.IsEmpty() )
                {
                    if( pending.IsTemporary )
                    {
                        section.isMarkedForPrint = false;
                        pending.Item.jto = section.FillSnapshot( pending.Item.jto );
                    }
                    else
                    {
                        if( g == null )
                            g = Graphics.FromHwnd( IntPtr.Zero );
                        RenderPendingSummary( g, pending );
                    }
                    pendingSummaries.RemoveAt( i );
                    count--;
                    i--;
                }
                else
                {
                    pending.Item.jto = section.FillSnapshot( pending.Item.jto );
                }
                section.RestoreSnapshot( saved );
            }
            if( g != null )
                g.Dispose();
        }

        /// <summary>
        /// Writes page counts into PageCount controls. Grouped: Report.iit() −
        /// GroupStartPages[GroupIndex] + 1, so 7 with the group starting at 5 gives 3; running
        /// controls are updated when bRunning, the others when not. Ungrouped: Report.iit() + 1 in
        /// either mode, through axw for ReportInfo controls.
        /// </summary>
        private void ApplyPageCountValues( ArrayList totalArray, bool bRunning )
        {
            if( totalArray == null )
                return;

            int count = totalArray.Count;
            for( int i = 0; i < count; i++ )
            {
                SummaryCalculator.SummaryAccumulator summary = ( SummaryCalculator.SummaryAccumulator ) totalArray[ i ];
                if( summary.GetSummaryKind() != SummaryType.PageCount )
                    continue;

                if( summary.GroupIndex != -1 )
                {
                    if( bRunning && summary.GetRunning() != SummaryRunning.None )
                    {
                        double pages = ( double ) Report.iit() - ( double ) GroupStartPages[ summary.GroupIndex ] + 1d;
                        ( ( IDesignableControl ) summary.Control ).SetDefaultBoundValue( pages );
                    }
                    else if( !bRunning && summary.GetRunning() == SummaryRunning.None )
                    {
                        double pages = ( double ) Report.iit() - ( double ) GroupStartPages[ summary.GroupIndex ] + 1d;
                        if( summary.Control is ReportInfo )
                            ( ( ReportInfo ) summary.Control ).axv( pages );
                        else
                            ( ( IDesignableControl ) summary.Control ).SetDefaultBoundValue( pages );
                    }
                }
                else if( summary.Control is ReportInfo )
                {
                    double pages = Report.iit() + 1d;
                    ( ( ReportInfo ) summary.Control ).axw( pages );
                }
                else
                {
                    double pages = Report.iit() + 1d;
                    ( ( IDesignableControl ) summary.Control ).SetDefaultBoundValue( pages );
                }
            }
        }

        private void ApplySummaryValues( ArrayList totalArray, SummaryType type )
        {
            ApplySummaryValues( totalArray, type, -1 );
        }

        /// <summary>
        /// Writes final values of the given type. SubTotal matches only the requested level;
        /// GrandTotal also picks up ungrouped page counts (Report.iit() + 1). The function comes
        /// from the text or info control, defaulting to Sum.
        /// </summary>
        private void ApplySummaryValues( ArrayList totalArray, SummaryType type, int gIndex )
        {
            if( totalArray == null )
                return;

            int count = totalArray.Count;
            for( int i = 0; i < count; i++ )
            {
                SummaryCalculator.SummaryAccumulator summary = ( SummaryCalculator.SummaryAccumulator ) totalArray[ i ];
                if( type == SummaryType.SubTotal && gIndex != summary.GroupIndex )
                    continue;

                SummaryType kind = summary.GetSummaryKind();
                if( kind != type && !( kind == SummaryType.PageCount && type == SummaryType.GrandTotal ) )
                    continue;

                double value = 0d;
                if( kind == SummaryType.PageCount )
                {
                    if( summary.GroupIndex != -1 )
                        continue;
                    // Group page counts are skipped here and left to ApplyPageCountValues.
                    value = Report.iit() + 1d;
                }
                else
                {
                    SummaryFunc func;
                    if( summary.TextControl != null )
                        func = summary.TextControl.SummaryFunc;
                    else if( summary.InfoControl != null )
                        func = summary.InfoControl.SummaryFunc;
                    else
                        func = SummaryFunc.Sum;

                    switch( func )
                    {
                        case SummaryFunc.Sum:
                            value = summary.Sum;
                            break;
                        case SummaryFunc.Avg:
                            // A Count of 0 makes the double division NaN, or infinity with a
                            // nonzero Sum; DAvg behaves the same with the distinct values.
                            value = summary.Sum / summary.Count;
                            break;
                        case SummaryFunc.Count:
                            value = summary.Count;
                            break;
                        case SummaryFunc.Min:
                            value = summary.Min;
                            break;
                        case SummaryFunc.Max:
                            value = summary.Max;
                            break;
                        case SummaryFunc.Var:
                            // Sample variance from running sums: (n·Σx² − (Σx)²) / (n(n − 1)).
                            // Values 2 and 4 give n 2, Σx 6, Σx² 20, so (40 − 36) / 2 = 2; VarP
                            // divides by n² instead, giving 1, and the StdDev forms take square
                            // roots.
                            if( summary.Count <= 1d )
                                value = 0d;
                            else
                                value = ( summary.Count * summary.SumOfSquares - summary.Sum * summary.Sum ) / ( summary.Count * ( summary.Count - 1d ) );
                            break;
                        case SummaryFunc.VarP:
                            if( summary.Count <= 0d )
                                value = 0d;
                            else
                                value = ( summary.Count * summary.SumOfSquares - summary.Sum * summary.Sum ) / ( summary.Count * summary.Count );
                            break;
                        case SummaryFunc.StdDev:
                            if( summary.Count <= 1d )
                                value = 0d;
                            else
                                value = Math.Sqrt( ( summary.Count * summary.SumOfSquares - summary.Sum * summary.Sum ) / ( summary.Count * ( summary.Count - 1d ) ) );
                            break;
                        case SummaryFunc.StdDevP:
                            if( summary.Count <= 0d )
                                value = 0d;
                            else
                                value = Math.Sqrt( ( summary.Count * summary.SumOfSquares - summary.Sum * summary.Sum ) / ( summary.Count * summary.Count ) );
                            break;
                        // The distinct forms repeat the same formulas over the distinct sums and
                        // counts.
                        case SummaryFunc.DSum:
                            value = summary.DistinctSum;
                            break;
                        case SummaryFunc.DAvg:
                            value = summary.DistinctSum / summary.DistinctCount;
                            break;
                        case SummaryFunc.DCount:
                            value = summary.DistinctCount;
                            break;
                        case SummaryFunc.DVar:
                            if( summary.DistinctCount <= 1d )
                                value = 0d;
                            else
                                value = ( summary.DistinctCount * summary.DistinctSumOfSquares - summary.DistinctSum * summary.DistinctSum ) / ( summary.DistinctCount * ( summary.DistinctCount - 1d ) );
                            break;
                        case SummaryFunc.DVarP:
                            if( summary.DistinctCount <= 0d )
                                value = 0d;
                            else
                                value = ( summary.DistinctCount * summary.DistinctSumOfSquares - summary.DistinctSum * summary.DistinctSum ) / ( summary.DistinctCount * summary.DistinctCount );
                            break;
                        case SummaryFunc.DStdDev:
                            if( summary.DistinctCount <= 1d )
                                value = 0d;
                            else
                                value = Math.Sqrt( ( summary.DistinctCount * summary.DistinctSumOfSquares - summary.DistinctSum * summary.DistinctSum ) / ( summary.DistinctCount * ( summary.DistinctCount - 1d ) ) );
                            break;
                        case SummaryFunc.DStdDevP:
                            if( summary.DistinctCount <= 0d )
                                value = 0d;
                            else
                                value = Math.Sqrt( ( summary.DistinctCount * summary.DistinctSumOfSquares - summary.DistinctSum * summary.DistinctSum ) / ( summary.DistinctCount * summary.DistinctCount ) );
                            break;
                        default:
                            value = 0d;
                            break;
                    }
                }

                // ReportInfo controls receive the value through axv, others through
                // SetDefaultBoundValue.
                if( summary.Control is ReportInfo )
                    ( ( ReportInfo ) summary.Control ).axv( value );
                else
                    ( ( IDesignableControl ) summary.Control ).SetDefaultBoundValue( value );
            }
        }

        #endregion

        #region Execution environments

        /// <summary>
        /// Writes the current layout into the state for (execid, execid2): Reset drops the previous
        /// stream and lists, the renderer writes first through jse, then the section count, then
        /// each section's controls followed by its summary data.
        /// </summary>
        private void SaveExecutionState( uint execid, uint execid2 )
        {
            ExecutionEnvironment env = GetEnvironment( execid, true );
            if( env == null )
                return;

            ExecutionState state = env.GetExecState( execid2, true );
            state.Reset();
            state.SavedStream = new MemoryStream();
            renderer.jse( state.SavedStream, state.SavedControls, state.SavedSections, true );

            int count = Sections.Count;
            BinaryWriter writer = new BinaryWriter( state.SavedStream );
            writer.Write( count );
            for( int i = 0; i < count; i++ )
            {
                Sections[ i ].SaveControls( state.SavedStream );
                SummaryHelper.WriteSection( writer, i );
            }
            if( SummaryHelper.Summaries != null )
            {
                count = SummaryHelper.Summaries.Count;
                for( int i = 0; i < count; i++ )
                {
                    state.SavedSummaries.Add( SummaryHelper.Summaries[ i ] );
                }
            }
        }

        /// <summary>
        /// Reads back in the order SaveExecutionState wrote. The stored count is read and
        /// discarded, so the section list must have the same length as when saved. A missing state
        /// runs renderer.jsd(true) instead; an unknown environment leaves everything as is. The
        /// stream is dropped after reading, so each save can be loaded once.
        /// </summary>
        private void RestoreExecutionState( uint execID, uint execID2 )
        {
            ExecutionEnvironment env = GetEnvironment( execID, false );
            if( env == null )
                return;

            ExecutionState state = env.GetExecState( execID2, false );
            if( state == null )
            {
                renderer.jsd( true );
                return;
            }
            if( state.SavedStream != null )
            {
                state.SavedStream.Seek( 0, SeekOrigin.Begin );
                BinaryReader reader = new BinaryReader( state.SavedStream );
                renderer.jse( state.SavedStream, state.SavedControls, state.SavedSections, false );
                reader.ReadInt32();
                int count = Sections.Count;
                for( int i = 0; i < count; i++ )
                {
                    Sections[ i ].LoadControls( state.SavedStream );
                    SummaryHelper.ReadSection( reader, i );
                }
                state.SavedStream = null;
                // The summary list is replaced by the saved entries, in their saved order.
                SummaryHelper.ClearSummaries();
                count = state.SavedSummaries.Count;
                for( int i = 0; i < count; i++ )
                {
                    SummaryHelper.Summaries.Add( state.SavedSummaries[ i ] );
                }
            }
        }

        /// <summary>
        /// Moves the layout fields, Report.igd and the renderer's item list between this instance
        /// and an environment. Loading clears the renderer's list with jqs and re-adds the saved
        /// items in order; saving replaces the environment's list. Any exception is caught and
        /// discarded, leaving whatever was already copied.
        /// </summary>
        private void SwapEnvironment( ExecutionEnvironment pEnv, bool save )
        {
            try
            {
                if( save )
                {
                    pEnv.SavedRenderState = renderState;
                    pEnv.SavedPrintWidth = CurrentPrintWidth;
                    pEnv.SavedPageFull = IsPageFull;
                    pEnv.SavedRunId = CurrentRunId;
                    pEnv.SavedSectionIndex = currentSectionIndex;
                    pEnv.SavedFooterRendered = lastPageNotified;
                    pEnv.SavedDataSource = Report.igd;
                }
                else
                {
                    renderState = pEnv.SavedRenderState;
                    CurrentPrintWidth = pEnv.SavedPrintWidth;
                    IsPageFull = pEnv.SavedPageFull;
                    CurrentRunId = pEnv.SavedRunId;
                    currentSectionIndex = pEnv.SavedSectionIndex;
                    lastPageNotified = pEnv.SavedFooterRendered;
                    Report.igd = pEnv.SavedDataSource;
                }

                if( !save )
                    renderer.jqs();
                else
                    pEnv.ClearSavedItems();

                int count;
                if( save )
                    count = renderer.jqw();
                else
                    count = pEnv.SavedItems.Count;

                for( int i = 0; i < count; i++ )
                {
                    if( save )
                    {
                        pEnv.SavedItems.Add( renderer.jqx( i ) );
                    }
                    else
                    {
                        renderer.jqy( ( PageRenderer.RenderItem ) pEnv.SavedItems[ i ] );
                    }
                }
            }
            catch( Exception )
            {
            }
        }

        /// <summary>
        /// Linear search by ExecId; returns null for an unknown ID unless bCreate, which appends a
        /// new environment.
        /// </summary>
        private ExecutionEnvironment GetEnvironment( uint execid1, bool bCreate )
        {
            int i, count;
            ExecutionEnvironment env = null;

            count = executionEnvironments.Count;
            for( i = 0; i < count; i++ )
            {
                env = ( ExecutionEnvironment ) executionEnvironments[ i ];
                if( env.ExecId == execid1 )
                    break;
            }
            if( i == count )
            {
                if( !bCreate )
                    return null;
                env = new ExecutionEnvironment();
                env.ExecId = execid1;
                executionEnvironments.Add( env );
            }
            return env;
        }

        /// <summary>
        /// Removes the first environment with execID; execID2 takes no part in the match.
        /// </summary>
        private void RemoveEnvironment( uint execID, uint execID2 )
        {
            int count = executionEnvironments.Count;
            int i = 0;
            for( ; i < count; i++ )
            {
                if( ( ( ExecutionEnvironment ) executionEnvironments[ i ] ).ExecId == execID )
                    break;
            }
            if( i != count )
                executionEnvironments.RemoveAt( i );
        }

        #endregion

        #region LineEngine State

        /// <summary>
        /// Orders boxed floats by the sign of their difference; a NaN difference compares as equal.
        /// </summary>
        internal class RowFloatComparer : IComparer
        {
            #region IComparer Members

            int IComparer.Compare( object obj1, object obj2 )
            {
                float diff = ( float ) obj1 - ( float ) obj2;
                if( diff < 0 )
                    return - 1;
                else if( diff > 0 )
                    return 1;
                return 0;
            }

            #endregion
        }
        /// <summary>
        /// Orders controls by the Y of their location, top first, with the same sign rule.
        /// </summary>
        internal class ControlTopComparer : IComparer
        {
            #region IComparer Members

            int IComparer.Compare( object obj1, object obj2 )
            {
                float diff = ( ( ARControl ) obj1 ).Location.Y - ( ( ARControl ) obj2 ).Location.Y;
                if( diff < 0 )
                    return - 1;
                else if( diff > 0 )
                    return 1;
                return 0;
            }

            #endregion
        }

        /// <summary>
        /// Per-section size caches; EnsureSectionCache allocates the three arrays together with the
        /// same length.
        /// </summary>
        private class SectionCache
        {
            public SizeF[] SectionSizes = null;
            public bool[] SectionSizeSet = null;
            public float[] SectionHeightCache = null;
            public ArrayList CachedSummaries = null;
        }

        /// <summary>
        /// A queued summary item stays queued until IsEmpty, meaning no subtotal bit, page-count
        /// bit or flag remains; temporary entries are never drawn, only snapshotted with
        /// isMarkedForPrint cleared.
        /// </summary>
        internal class PendingSummary
        {
            public PageRenderer.RenderRegion Region = null;
            public int SectionIndex = 0;
            public PageRenderer.RenderItem Item = null;
            public bool IsTemporary = false;
            //Time Of TOTAL
            public uint SubTotalMask = 0;
            /// <summary>
            /// Bit n waits for level n's page count; GrandTotalFlag also covers ungrouped page
            /// counts, resolved by FinalizeSummaries.
            /// </summary>
            public uint PageCountMask = 0;
            public byte GrandTotalFlag = 0;
            public byte PageTotalFlag = 0;
            public byte PageCountFlag = 0;
            public PendingSummary( )
            {
                Item = null;
                IsTemporary = false;
            }
            public bool IsEmpty()
            {
                return ( PageCountMask == 0 && PageCountFlag == 0 && SubTotalMask == 0 && GrandTotalFlag == 0 && PageTotalFlag == 0 );
            }
        }

        /// <summary>
        /// Saved layout for one execution ID: layout fields, record source and render items here,
        /// section and summary data per sub-ID in ExecStates.
        /// </summary>
        private class ExecutionEnvironment
        {
            public uint ExecId = 0;
            public int SavedRenderState = 0;
            public float SavedPrintWidth = 0;
            public bool SavedPageFull = false;
            public uint SavedRunId = 0;
            public int SavedSectionIndex = 0;
            public bool SavedFooterRendered = false;
            public DataLayer SavedDataSource = null;
            public ArrayList SavedItems = null;
            public ArrayList ExecStates = null;
            public ExecutionEnvironment( )
            {
                SavedItems = new ArrayList();
                ExecStates = new ArrayList();
            }

            public void ReleaseAll()
            {
                ClearSavedItems();
                ClearExecStates();
            }

            /// <summary>
            /// Linear search by sub-ID; a missing state is created and appended only when bCreate.
            /// </summary>
            public ExecutionState GetExecState( uint execid2, bool bCreate )
            {
                int c, cnt;
                ExecutionState ptr = null;
			
                cnt = ExecStates.Count;
                for( c = 0; c < cnt; c++ )
                {
                    ptr = (ExecutionState)ExecStates[c];
                    if( ptr.ExecSubId == execid2 )
                        break;
                }
                if( c== cnt )
                {
                    if( !bCreate )
                        return null;
                    ptr = ExecutionState.Create( );
                    ptr.ExecSubId = execid2;
                    ExecStates.Add( ptr );
                }
                return ptr;
            }

            public void ClearSavedItems()
            {
                SavedItems.Clear();
            }

            private void ClearExecStates()
            {
                ExecStates.Clear();
            }
        }

        private class ExecutionState
        {
            public uint ExecSubId = 0;
            public static ExecutionState Create()
            {
                return new ExecutionState();
            }

            /// <summary>
            /// Disposes the stream and clears the lists before a new save; the field still refers
            /// to the disposed stream until SaveExecutionState assigns a new one.
            /// </summary>
            public void Reset()
            {
                if( SavedStream != null )
                {
                    SavedStream.Dispose();
                }
                SavedControls.Clear();
                SavedSections.Clear();
                SavedSummaries.Clear();
            }
            public System.IO.Stream SavedStream = null;
            public ArrayList SavedControls = new ArrayList();
            public ArrayList SavedSections = new ArrayList();
            public ArrayList SavedSummaries = new ArrayList();
        }
		#endregion
	}
}
