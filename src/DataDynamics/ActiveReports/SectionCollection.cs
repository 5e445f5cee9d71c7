/*
 * Keeps a report's ordered list of sections in a nested layout: report header, page header, group
 * headers, detail, group footers, page footer, report footer, with each header's footer placed at
 * the mirror position around the detail. Sections are added directly, or, while the report is
 * initializing, held in a pending list that ApplySectionLayout later merges into their ordered
 * slots. When the report is sited in a designer, sections are created through the designer host,
 * and structural edits are wrapped in component-change notifications on the report's "Sections"
 * property. LoadSections and SaveSections read and write the sections as XML, and LockShape makes
 * every guarded mutator throw while the report runs. Inserts and RemoveAt calls on the underlying
 * list also raise the report's section events and Changed.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using System.ComponentModel;
using System.ComponentModel.Design;

using System.Xml;

using System.Resources;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// encapsulates report section collection
	/// </summary>
	/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/sectioncollection/*'/>
	public class SectionCollection : System.Collections.CollectionBase, IDisposable, System.Collections.IEnumerable
	{
		#region Private Data Members
		internal const float DefaultPaddingX = 0.25f;
		internal const float DefaultPaddingY = 0.25f;
		internal const float DefaultPaddingZ = 0.25f;
		//define parent report
		internal ActiveReport3 report;
		//define Changed event
		private EventHandler changedHandler; 
		//define default name
		private string defaultPageHeaderName = "PageHeader";
		private string defaultPageFooterName = "PageFooter";
		private string defaultReportHeaderName = "ReportHeader";
		private string defaultReportFooterName = "ReportFooter";
		private string defaultGroupHeaderName = "GroupHeader";
		private string defaultGroupFooterName = "GroupFooter";

		/// <summary>
		/// Set once Dispose(true) has disposed the sections, so later calls do nothing.
		/// </summary>
		private bool disposed = false;

		/// <summary>
		/// Holds sections passed to Add(Section) while the report is initializing.
		/// ApplySectionLayout merges them into the list, and ResetPendingSections replaces this
		/// list with an empty one.
		/// </summary>
		private ArrayList pendingSections = new ArrayList();

		/// <summary>
		/// Fetched lazily through the InheritanceService property. It stays null while the report
		/// has no site or the site offers no such service.
		/// </summary>
		private InheritanceService inheritSvc = null;

		internal bool reportInitialized = false;

		/// <summary>
		/// While true, EnsureNotLocked throws, so adding, inserting or removing sections fails. It
		/// is set through LockShape.
		/// </summary>
		private bool lockShape = false;

	#endregion

		#region Constructors

		internal SectionCollection(ActiveReport3 report)
		{
			// Each default section name is replaced by the string resource for its key. The
			// English name is passed as the second argument.
			this.report = report;
			defaultPageHeaderName = Resources2.ReportStrings.GetString("DEFAULT_PAGEHEADER_NAME",
				"PageHeader");
			defaultPageFooterName = Resources2.ReportStrings.GetString("DEFAULT_PAGEFOOTER_NAME",
				"PageFooter");
			defaultReportHeaderName = Resources2.ReportStrings.GetString("DEFAULT_REPORTHEADER_NAME",
				"ReportHeader");
			defaultReportFooterName = Resources2.ReportStrings.GetString("DEFAULT_REPORTFOOTER_NAME",
				"ReportFooter");
			defaultGroupHeaderName = Resources2.ReportStrings.GetString("DEFAULT_GROUPHEADER_NAME",
				"GroupHeader");
			defaultGroupFooterName = Resources2.ReportStrings.GetString("DEFAULT_GROUPFOOTER_NAME",
				"GroupFooter");
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// implements IDisposable.Dispose method
		/// </summary>
		public void Dispose()
		{
			Dispose(true);

			// Take yourself off of the FinalizationQueue 
			// to prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// implements IDisposable.Dispose method
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			// If disposing equals false, the method has been called
			// by the runtime from inside the finalizer and you should not
			// reference other objects. Only unmanaged resources can be disposed.

			// If disposing equals true, the method has been called by your
			// code and you can dispose unmanaged and managed resources.

			if (disposing && (!disposed))
			{
				//Dispoing sections
				int n = this.Count;
				// Each section is disposed but left in the list.
				for (int i = 0 ; i < n ; ++i)
				{
					((Section)this.List[i]).Dispose();
				}
				disposed = true;
			}
		}

		#endregion

		#region Designer Events

		//These events are provided by the ActiveReports Designer.
		/// <summary>
		/// <para>Occurs whenever a SectionCollection property value is changed.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/Changed/*'/>
		public event System.EventHandler Changed
		{
			// Synchronized accessors lock on this instance while combining delegates, so
			// concurrent subscribe and unsubscribe calls cannot drop each other's handlers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				changedHandler += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				changedHandler -= value;
			}
		}

		#endregion

		#region Collecting Section Processing

		internal void ResetPendingSections()
		{
			// Replaces the pending list with a new empty one and discards any sections parked
			// during initialization.
			pendingSections = new ArrayList();
		}

		/// <summary>
		/// Merges the parked sections into the live list while keeping the nested order. It first
		/// scans the live list to learn which single-instance sections exist and where the detail
		/// sits, optionally removes the local detail, then places each pending section by type,
		/// skipping a header or footer type that may appear only once and already exists. The
		/// pending list is not cleared here.
		/// </summary>
		internal void ApplySectionLayout(bool useLocalReportDetail)
		{
			if(pendingSections == null || (pendingSections != null && pendingSections.Count == 0))
				return;

			int detailIndex = -1;
			int insertIndex = -1;

			bool detailExists = false, reportHeaderExists = false, reportFooterExists = false;

			bool pageHeaderExists = false, pageFooterExists = false;

			for(int i = 0; i < this.Count; i++)
			{
				switch(this[i].Type)
				{
					case SectionType.ReportHeader : reportHeaderExists = true;
						break;
					case SectionType.PageHeader : pageHeaderExists = true;
						break;
					case SectionType.Detail : 
						detailIndex = i;
						detailExists = true;
						break;
					case SectionType.PageFooter: pageFooterExists = true;
						break;
					case SectionType.ReportFooter : reportFooterExists = true;
						break;
				}

				// When a footer appears before any detail, its position becomes detailIndex,
				// marking where group headers and a detail belong.
				if(this[i].Type == SectionType.GroupFooter ||
					this[i].Type == SectionType.PageFooter ||
					this[i].Type == SectionType.ReportFooter)
				{
					if(detailIndex == -1)
					{
						if(i > 0)
							detailIndex = i;
						else
							detailIndex = 0;
					}
				}
			}

			// With neither a detail nor a footer, insertion goes at the end. For example,
			// [ReportHeader, PageHeader] gives detailIndex 2, and an empty list gives 0.
			if(detailIndex == -1 && this.Count > 0)
				detailIndex = this.Count;
			else if(detailIndex == -1 && this.Count == 0)
				detailIndex = 0;

			//if this report has the master report, should remove this detail section
			if(detailExists == true)
			{
				if(useLocalReportDetail)
				{
					// After removal, detailIndex points at the section that followed the old
					// detail, which is where a pending detail will go.
					this.List.RemoveAt(detailIndex);
					detailExists = false;
				}
			}

			int pendingCount = pendingSections.Count;
			// Pending sections are processed in the order they were added, so group headers keep
			// that order among themselves, and so do group footers.
			for(int i = 0; i < pendingCount; i++)
			{
				Section sect = pendingSections[i] as Section;

				switch(sect.Type)
				{
					case SectionType.ReportHeader:
						if(reportHeaderExists)
							continue;
						// The report header always goes first. Every later position shifts by one,
						// so detailIndex is moved along with it.
						this.Insert(0, sect);
						detailIndex++;
						reportHeaderExists = true;
						break;

					case SectionType.PageHeader:
						if(pageHeaderExists)
							continue;
						// The page header goes directly after the report header, or first when
						// there is none.
						if(reportHeaderExists)
							this.Insert(1, sect);
						else
							this.Insert(0, sect);
						detailIndex++;
						pageHeaderExists = true;
						break;

					case SectionType.GroupHeader:
						// Group headers stack directly before the detail slot. With detailIndex 2,
						// pending headers G1 and G2 land at 2 and 3, and the detail slot becomes
						// 4.
						this.Insert(detailIndex, sect);
						detailIndex++;
						break;

					case SectionType.Detail:
						if(detailExists)
							continue;
						this.Insert(detailIndex, sect);
						detailExists = true;
						// Group footers placed later start directly after the new detail.
						insertIndex = detailIndex + 1;
						break;

					case SectionType.GroupFooter:
						// When no detail was inserted from the pending list, footers go at
						// detailIndex if no detail exists at all, or directly after a detail that
						// remained. For [PageHeader, Detail, PageFooter] kept as is, detailIndex
						// is 1, so the first group footer goes to 2.
						if(insertIndex == -1 && !detailExists)
							insertIndex = detailIndex;
						if(insertIndex == -1)
						{
							if(detailExists)
								insertIndex = detailIndex + 1;
						}

						this.Insert(insertIndex, sect);
						insertIndex++;
						break;

					case SectionType.PageFooter:
						if(pageFooterExists)
							continue;
						// The page footer goes just before the last section when a report footer
						// exists, otherwise at the end.
						if(reportFooterExists)
							this.Insert(this.Count-1, sect);
						else
							this.Add(sect);
						pageFooterExists = true;
						break;

					case SectionType.ReportFooter:
						if(reportFooterExists)
							continue;
						// The report footer always goes last.
						this.Add(sect);
						reportFooterExists = true;
						break;
				}
			}
		}

		internal InheritanceService InheritanceService
		{
			get
			{
				// The service is queried only once the report has a site. A non-null result is
				// cached, and a null result is queried again on the next access. Callers treat a
				// null service as meaning every section is local.
				if((inheritSvc == null) && (report.Site != null))
				{
					inheritSvc = (InheritanceService)report.Site.GetService(typeof(InheritanceService));
				}
				return inheritSvc;
			}
		}

		/// <summary>
		/// Builds the section order used during serialization. Only sections found in
		/// localComponents and not inherited are kept. They are rearranged into the nested order by
		/// the same type-based placement rules as ApplySectionLayout. The live list itself is not
		/// changed.
		/// </summary>
		internal ICollection GetSerializableSections(ICollection localComponents)
		{
			int detailIndex = -1;
			int insertIndex = -1;

			bool detailExists = false, reportHeaderExists = false, reportFooterExists = false;

			bool pageHeaderExists = false, pageFooterExists = false;

			// newCollection starts empty, so group headers and the detail begin at position 0 and
			// move back as headers are placed in front of them.
			detailIndex = 0;
			Section sect = null;
			bool foundThisSection = false;

			ArrayList newCollection = new ArrayList();

			for(int i = 0; i < this.Count; i++)
			{
				sect = this.List[i] as Section;
				foundThisSection = false;

				foreach(IComponent comp in localComponents)
				{
					if(sect == (comp as Section))
					{
						// A section matches only if it is the same object as a local component and
						// is not inherited, or if no inheritance service is available.
						if((InheritanceService == null) || (InheritanceService.GetInheritanceAttribute(comp).InheritanceLevel == InheritanceLevel.NotInherited))
						{
							foundThisSection = true;
							break;
						}
					}
					// For a detail section in a report that is not a master report, the first
					// detail component met in localComponents is used in its place. That component
					// may be a different object from the listed detail.
					if(sect.Type == SectionType.Detail && comp is Section && (comp as Section).Type == SectionType.Detail && !report.MasterReport)
					{
						sect = comp as Section;
						foundThisSection = true;
						break;
					}
				}

				// Sections that are not local, or that are inherited, are left out of the
				// serialized order.
				if(!foundThisSection)
					continue;

				switch(sect.Type)
				{
					case SectionType.ReportHeader:
						if(reportHeaderExists)
							continue;
						newCollection.Insert(0, sect);
						detailIndex++;
						reportHeaderExists = true;
						break;

					case SectionType.PageHeader:
						if(pageHeaderExists)
							continue;
						if(reportHeaderExists)
							newCollection.Insert(1, sect);
						else
							newCollection.Insert(0, sect);
						detailIndex++;
						pageHeaderExists = true;
						break;

					case SectionType.GroupHeader:
						newCollection.Insert(detailIndex, sect);
						detailIndex++;
						break;

					case SectionType.Detail:
						if(detailExists)
							continue;
						newCollection.Insert(detailIndex, sect);
						detailExists = true;
						insertIndex = detailIndex + 1;
						break;

					case SectionType.GroupFooter:
						// With no detail placed yet, group footers start at detailIndex. Once a
						// detail is placed, insertIndex already points just after it.
						if(insertIndex == -1 && !detailExists)
							insertIndex = detailIndex;

						newCollection.Insert(insertIndex, sect);
						insertIndex++;
						break;

					case SectionType.PageFooter:
						if(pageFooterExists)
							continue;
						// As in ApplySectionLayout, the page footer goes before an existing report
						// footer, which is always the last element.
						if(reportFooterExists)
							newCollection.Insert(newCollection.Count - 1, sect);
						else
							newCollection.Add(sect);
						pageFooterExists = true;
						break;

					case SectionType.ReportFooter:
						if(reportFooterExists)
							continue;
						newCollection.Add(sect);
						reportFooterExists = true;
						break;
				}
			}

			return newCollection;
		}

		#endregion

		#region Adding new Sections

		/// <summary>
		/// <para>Adds a new section to the end of the collection.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/Add1/*'/>
        public Section Add(SectionType type, string name)
        {
			// Creates the section through Insert at the end of the list. Insert also checks the
			// lock, inserts the section and raises Changed.
			EnsureNotLocked();
			Section section = this.Insert(this.Count, type, name);
			section.StyleSheet = report.styleSheet;
			return section;
        }

		/// <summary>
		/// <para>Adds the specified section to the end of the collection.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/Add1/*'/>
		public int Add(Section section)
		{
			// Appends the section without reordering. While the report is initializing, the
			// section is parked in pendingSections instead and -1 is returned, so
			// ApplySectionLayout can place it later.
			EnsureNotLocked();
			section.StyleSheet = report.styleSheet;
			int index = -1;
			if(!report.Initializing)
				index = this.List.Add(section);
			else
				pendingSections.Add(section);
			// The owner and control links are set in both cases, so a parked section is already
			// tied to the report before it enters the list.
			section.ownerReport = this.report;
			section.Controls.UpdateReportLinks();
			return index;
		}

		/// <summary>
		/// <para>inserts the specified section  into the collection at the specified index.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/Insert2/*'/>
		public void Insert(int index, Section section)
		{
			section.ownerReport = this.report;

			EnsureNotLocked();

			// A section that is already present is moved rather than duplicated. The target index
			// applies after its removal: for [A, B, C], Insert(2, A) removes A to give [B, C],
			// then inserts it to give [B, C, A].
			if(this.List.Contains(section))
			{
				int index2 = this.List.IndexOf(section);
				if(index2 != index)
				{
					object tmp = this.List[index2];

					this.List.RemoveAt(index2);
					this.List.Insert(index, section);
				}
			}
			else
			{
				// Only a newly added section is given the style sheet here. OnInsertComplete
				// applies it again in either case.
				section.StyleSheet = report.styleSheet;
				this.List.Insert(index, section);
			}
			// This fires in addition to the Changed raised by OnInsertComplete and OnRemove, so
			// handlers may receive several Changed events for one call.
			OnSectionsChanged();
			section.Controls.UpdateReportLinks();
		}

		/// <summary>
		/// <para>inserts a new section to the collection at the specified index.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/Insert2/*'/>
		public Section Insert(int index, SectionType type, string name)
		{
			// Creates a section of the requested type. When the report is sited, the designer host
			// creates it so the designer tracks the component, and a null name lets the host
			// choose one. Otherwise the section is constructed directly.
			EnsureNotLocked();

			IDesignerHost host = null;
			System.ComponentModel.IComponent comp = report;

			if(comp != null && comp.Site != null)
			{
				host = (IDesignerHost)comp.Site.GetService(typeof(IDesignerHost));
			}

			Section section = null;
			switch(type)
			{
				case SectionType.Detail:
					if(host != null)
					{
						if(name != null)
							section = host.CreateComponent(typeof(Detail), name) as Section;
						else
							section = host.CreateComponent(typeof(Detail)) as Section;
					}
					else
						section = new Detail();
					break;
				case SectionType.GroupFooter:
					if(host != null)
					{
						if(name != null)
							section = host.CreateComponent(typeof(GroupFooter), name) as Section;
						else
							section = host.CreateComponent(typeof(GroupFooter)) as Section;
					}
					else
						section = new GroupFooter();
					break;
				case SectionType.GroupHeader:
					// At most 32 group headers are allowed. Adding the 33rd throws before any
					// section is created.
					int groupHeaderCount = 0;
					int count = this.Count;
					for(int i = 0; i < count; i++)
					{
						if(this.List[i] is GroupHeader)
							groupHeaderCount++;
					}

					if(groupHeaderCount >= 32)
						throw new ReportException(Resources2.ReportStrings.GetString("SectionException5", "Too many groups. ActiveReports supports a maximum of 32 groups"));

					if(host != null)
					{
						if(name != null)
							section = host.CreateComponent(typeof(GroupHeader), name) as Section;
						else
							section = host.CreateComponent(typeof(GroupHeader)) as Section;
					}
					else
						section = new GroupHeader();
					break;
				case SectionType.PageFooter:
					if(host != null)
					{
						if(name != null)
							section = host.CreateComponent(typeof(PageFooter), name) as Section;
						else
							section = host.CreateComponent(typeof(PageFooter)) as Section;
					}
					else
						section = new PageFooter();
					break;
				case SectionType.PageHeader:
					if(host != null)
					{
						if(name != null)
							section = host.CreateComponent(typeof(PageHeader), name) as Section;
						else
							section = host.CreateComponent(typeof(PageHeader)) as Section;
					}
					else
						section = new PageHeader();
					break;
				case SectionType.ReportFooter:
					if(host != null)
					{
						if(name != null)
							section = host.CreateComponent(typeof(ReportFooter), name) as Section;
						else
							section = host.CreateComponent(typeof(ReportFooter)) as Section;
					}
					else
						section = new ReportFooter();
					break;
				case SectionType.ReportHeader:
					if(host != null)
					{
						if(name != null)
							section = host.CreateComponent(typeof(ReportHeader), name) as Section;
						else
							section = host.CreateComponent(typeof(ReportHeader)) as Section;
					}
					else
						section = new ReportHeader();
					break;
				// Any value that is not one of the seven section types is rejected before anything
				// is inserted.
				default:
					throw new ReportException(Resources2.ReportStrings.GetString("SectionException6", "Invalid section type"));
			}
			// Type, name, owner, control links and style sheet are all set before the list insert,
			// so OnInsertComplete and event handlers see a fully set up section.
			section.sectionType = type;

			section.Name = name;
			section.ownerReport = this.report;
			section.Controls.UpdateReportLinks();
			section.StyleSheet = report.styleSheet;
			this.List.Insert(index, section);
			OnSectionsChanged();

			return section;
		}

		internal void OnSectionsChanged()
		{
			// Raises Changed with null event arguments, and only when at least one handler is
			// attached.
			if(changedHandler != null)
				changedHandler(this, null);
		}

		/// <summary>
		/// <para>Represents the entry at the specified index of the SectionCollection.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/Item/*'/>
		public Section this[int index]
		{
			get
			{
				return (Section)List[index];
			}
		}

		/// <summary>
		/// <para>Represents the entry at the specified index of the SectionCollection.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/Item/*'/>
		public Section this[string name]
		{
			get
			{
				// Linear search for the first section whose Name equals the argument with an
				// ordinal, case-sensitive comparison. It returns null when none matches.
				int n = this.Count;
				for(int i = 0; i < n; ++i)
				{
					Section section = (Section) this.List[i];
					if(section.Name == name)
						return section;
				}
				return null;
			}
		}

		/// <summary>
		/// Reports whether any section in the list has the given type.
		/// </summary>
		private bool HasSectionType(SectionType type)
		{
			int n = this.Count;
			for(int i = 0; i < n; ++i)
			{
				if(((Section)this.List[i]).Type == type)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Adds a report header at index 0 and a report footer at the end as one designer change.
		/// It returns early if a report header already exists, even when no report footer does.
		/// Outside a designer the default names are used and the name arguments are ignored.
		/// </summary>
		internal void InsertReportHeaderFooter(string reportHeaderName, string reportFooterName)
		{
			EnsureNotLocked();
			if(HasSectionType(SectionType.ReportHeader))
				return;

			IDesignerHost host = null;

			Section section;
			System.ComponentModel.IComponent comp = report;
			if(comp != null)
			{
				ISite site = comp.Site;
				if(site != null)
				{
					host = (IDesignerHost)site.GetService(typeof(IDesignerHost));
				}
			}

			IComponentChangeService changeSvc = null;
			// Change notifications name the report's Sections property. If the descriptor is not
			// found, no notification is sent.
			PropertyDescriptor prop = TypeDescriptor.GetProperties(report)["Sections"];

			if(host != null)
			{
				if(reportHeaderName != null)
					section = host.CreateComponent(typeof(ReportHeader), reportHeaderName) as Section;
				else
					section = host.CreateComponent(typeof(ReportHeader)) as Section;

				changeSvc = (IComponentChangeService)host.GetService(typeof(IComponentChangeService));
			}
			else
			{
				section = new ReportHeader();
				section.Name = defaultReportHeaderName;
			}
			section.ownerReport = this.report;
			section.StyleSheet = report.styleSheet;
			if(changeSvc != null && prop != null)
			{
				// Changing is raised before the first list edit and Changed after the last, so the
				// designer sees both inserts as a single change to Sections.
				changeSvc.OnComponentChanging(report, prop);
			}
			this.List.Insert(0, section);
			
			if(host != null)
			{
				if(reportFooterName != null)
					section = host.CreateComponent(typeof(ReportFooter), reportFooterName) as Section;
				else
					section = host.CreateComponent(typeof(ReportFooter)) as Section;
			}
			else
			{
				section = new ReportFooter();
				section.Name = defaultReportFooterName;
			}
			section.ownerReport = this.report;
			section.StyleSheet = report.styleSheet;
			this.List.Add(section);

			if(changeSvc != null && prop != null)
			{
				changeSvc.OnComponentChanged(report, prop, null, null);
			}
			OnSectionsChanged();
		}

		/// <summary>
		/// <para>Inserts a report header and footer section to the collection.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/InsertReportHF2/*'/>
		public void InsertReportHF()
		{
			InsertReportHeaderFooter(null, null);
		}

		/// <summary>
		/// <para>Inserts a page header and footer section to the collection.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/InsertPageHF2/*'/>
		public void InsertPageHF()
		{
			InsertPageHeaderFooter(null, null);
		}

		/// <summary>
		/// Adds a page header and page footer as one designer change, and does nothing if a page
		/// header already exists. Both sections are fully created before the list is touched.
		/// </summary>
		internal void InsertPageHeaderFooter(string pageHeaderName, string pageFooterName)
		{
			EnsureNotLocked();
			if(HasSectionType(SectionType.PageHeader))
				return;

			IDesignerHost host = null;

			System.ComponentModel.IComponent comp = report;

			if(comp != null)
			{
				ISite site = comp.Site;
				if(site != null)
				{
					host = (IDesignerHost)site.GetService(typeof(IDesignerHost));
				}
			}

			IComponentChangeService changeSvc = null;
			PropertyDescriptor prop = TypeDescriptor.GetProperties(report)["Sections"];

			Section section = null;
			if(host != null)
			{
				if(pageHeaderName != null)
					section = host.CreateComponent(typeof(PageHeader), pageHeaderName) as PageHeader;
				else
					section = host.CreateComponent(typeof(PageHeader)) as PageHeader;

				changeSvc = (IComponentChangeService)host.GetService(typeof(IComponentChangeService));
			}
			else
			{
				section = new PageHeader();
				section.Name = defaultPageHeaderName;
			}
			section.ownerReport = this.report;
			section.StyleSheet = report.styleSheet;
			Section footer;
			if(host != null)
			{
				if(pageFooterName != null)
					footer = host.CreateComponent(typeof(PageFooter), pageFooterName) as PageFooter;
				else
					footer = host.CreateComponent(typeof(PageFooter)) as PageFooter;
			}
			else
			{
				footer = new PageFooter();
				footer.Name = defaultPageFooterName;
			}
			footer.ownerReport = this.report;
			footer.StyleSheet = report.styleSheet;

			if(changeSvc != null && prop != null)
			{
				changeSvc.OnComponentChanging(report, prop);
			}

			// With a report header present, the page header goes at 1 and the page footer just
			// before the last section. For example, [ReportHeader, Detail, ReportFooter] becomes
			// [ReportHeader, PageHeader, Detail, PageFooter, ReportFooter].
			if(HasSectionType(SectionType.ReportHeader))
			{
				this.List.Insert(1, section);
				this.List.Insert(this.List.Count - 1, footer);
			}
			else
			{
				this.List.Insert(0, section);
				this.List.Add(footer);
			}

			if(changeSvc != null && prop != null)
			{
				changeSvc.OnComponentChanged(report, prop, null, null);
			}
			OnSectionsChanged();
		}

		/// <summary>
		/// <para>Inserts a group header and footer section to the collection.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/InsertGroupHF1/*'/>
		public void InsertGroupHF()
		{
			InsertGroupHF(null, null);
		}

		/// <summary>
		/// <para>Inserts a group header and footer section to the collection.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/InsertGroupHF/*'/>
		public void InsertGroupHF(string grHeaderName, string grFooterName)
		{
			// The new pair becomes the innermost group: the header goes at the first detail or
			// footer position, and the footer goes directly after the detail. [PageHeader, GH1,
			// Detail, GF1, PageFooter] gives position 2, so the result is [PageHeader, GH1, GH2,
			// Detail, GF2, GF1, PageFooter].
			EnsureNotLocked();
			bool detailExists = false;
			int insertIndex = GetGroupInsertIndex(out detailExists);
			//get count
			int groupHeaderCount = 0;
			int count = this.Count;
			for(int i = 0; i < count; i++)
			{
				if(this.List[i] is GroupHeader)
					groupHeaderCount++;
			}

			// The same 32-group limit as Insert applies, checked before any section is created.
			if(groupHeaderCount >= 32)
				throw new ReportException(Resources2.ReportStrings.GetString("SectionException8", "Too many groups. ActiveReports supports a maximum of 32 groups"));

			IDesignerHost host = null;
			System.ComponentModel.IComponent comp = report;

			if(comp != null)
			{
				ISite site = comp.Site;
				if(site != null)
				{
					host = (IDesignerHost)site.GetService(typeof(IDesignerHost));
				}
			}

			IComponentChangeService changeSvc = null;
			PropertyDescriptor prop = TypeDescriptor.GetProperties(report)["Sections"];

			GroupHeader header;
			if(host != null)
			{
				if(grHeaderName != null)
					header = host.CreateComponent(typeof(GroupHeader), grHeaderName) as GroupHeader;
				else
					header = host.CreateComponent(typeof(GroupHeader)) as GroupHeader;
				
				changeSvc = (IComponentChangeService)host.GetService(typeof(IComponentChangeService));
			}
			else
			{
				header = new GroupHeader();
				// Outside a designer, an unnamed section gets the default prefix plus the next
				// free number from MakeUniqueName.
				if(grHeaderName != null)
					header.Name = grHeaderName;
				else
					header.Name = MakeUniqueName(defaultGroupHeaderName);
			}
			header.ownerReport = this.report;
			header.StyleSheet = report.styleSheet;

			GroupFooter footer;
			if(host != null)
			{
				if(grFooterName != null)
					footer = host.CreateComponent(typeof(GroupFooter), grFooterName) as GroupFooter;
				else
					footer = host.CreateComponent(typeof(GroupFooter)) as GroupFooter;
			}
			else
			{
				footer = new GroupFooter();
				if(grFooterName != null)
					footer.Name = grFooterName;
				else
					footer.Name = MakeUniqueName(defaultGroupFooterName);
			}
			footer.ownerReport = this.report;
			footer.StyleSheet = report.styleSheet;

			if(changeSvc != null && prop != null)
			{
				changeSvc.OnComponentChanging(report, prop);
			}

			this.List.Insert(insertIndex, header);
			// Without a detail, the footer goes directly after the new header. For [PageHeader,
			// PageFooter], position 1 yields [PageHeader, GroupHeader, GroupFooter, PageFooter].
			if(detailExists)
				this.List.Insert(insertIndex + 2, footer);
			else
				this.List.Insert(insertIndex + 1, footer);

			if(changeSvc != null && prop != null)
			{
				changeSvc.OnComponentChanged(report, prop, null, null);
			}

			OnSectionsChanged();
		}
		
		/// <summary>
		/// Returns the position of the first detail or footer of any kind, and 0 when there is
		/// none. detailExists is true only when that first match is the detail itself, because the
		/// loop stops there.
		/// </summary>
		private int GetGroupInsertIndex(out bool detailExists)
		{
			int n = this.Count;
			detailExists = false;
			for(int i = 0; i < n; ++i)
			{
				if(((Section)this.List[i]).Type == SectionType.Detail)
					detailExists = true;

				if(((Section)this.List[i]).Type == SectionType.Detail ||
					((Section)this.List[i]).Type == SectionType.GroupFooter ||
					((Section)this.List[i]).Type == SectionType.PageFooter ||
					((Section)this.List[i]).Type == SectionType.ReportFooter)
					return i;
			}
			return 0;
		}

		/// <summary>
		/// <para>Returns the index of a specified section.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/IndexOf/*'/>
		public int IndexOf(Section section)
		{
			return List.IndexOf(section);
		}

		/// <summary>
		/// <para>Copies the current entire SectionCollection to a one-dimensional Array, starting at the specified index of the target array.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/CopyTo/*'/>
		public void CopyTo(Section[] sections, int index)
		{
			List.CopyTo(sections, index);
		}

		/// <summary>
		/// The level is the named section's position in the whole section list, or -1 if no section
		/// has that name.
		/// </summary>
		internal int GetGroupFooterLevel(string name)
		{
			return IndexOfName(name);
		}

		internal int IndexOfName(string name)
		{
			int i = 0, n = List.Count;
			Section section = null;
			for(; i < n; i++)
			{
				section = List[i] as Section;
				if(section.Name == name)
					return i;
			}

			return -1;
		}

		/// <summary>
		/// Looks at the names that start with the prefix, reads the rest of each name as an
		/// integer, and returns the prefix followed by one more than the largest. With GroupHeader1
		/// and GroupHeader3 present it returns GroupHeader4, and with none it returns GroupHeader1.
		/// </summary>
		private string MakeUniqueName(string prefix)
		{
			// Find last index
			int index = 0;
			for(int i = 0; i < Count; ++i)
			{
				if(this[i].Name.StartsWith(prefix))
				{
					string s = this[i].Name.Substring(prefix.Length);
					int n = index;
					try
					{
						// Convert.ToInt32 throws on non-numeric text. The empty catch leaves n at
						// the current maximum, so such names do not affect the result.
						n = Convert.ToInt32(s);
					}
					catch(Exception) {}
					if(n > index)
						index = n;
				}
			}
			// Go to the next position...
			++index;

			return prefix + index.ToString();
		}

		/// <summary>
		/// <para>Gets a new section name.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/GetNewSectionName/*'/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Obsolete("This method is for internal use only. It is not intended to be called by your code, and may be removed in a future version.", false)]
		public string GetNewSectionName(SectionType sectionType)
		{
			// Group sections get numbered unique names, and header and footer types that appear
			// once get their fixed default name. Detail matches no case, so the initial value is
			// returned for it.
			string sectionName = "";
			switch(sectionType)
			{
				case SectionType.GroupHeader :
					sectionName = MakeUniqueName(defaultGroupHeaderName);
					break;
				case SectionType.GroupFooter :
					sectionName = MakeUniqueName(defaultGroupFooterName);
					break;
				case SectionType.PageHeader :
					sectionName = defaultPageHeaderName;
					break;
				case SectionType.PageFooter :
					sectionName = defaultPageFooterName;
					break;
				case SectionType.ReportHeader :
					sectionName = defaultReportHeaderName;
					break;
				case SectionType.ReportFooter :
					sectionName = defaultReportFooterName;
					break;
			}

			return sectionName;
		}

		#endregion

		#region Removing Sections

		/// <summary>
		/// <para>Removes the first occurrence of the specified section.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/Remove1/*'/>
		public void Remove(Section section)
		{
			// Sections are compared by reference, and only the first match is removed. A section
			// that is not in the list is ignored without error.
			EnsureNotLocked();
			int n = 0;
			for(; n < this.Count; ++n)
			{
				if(this.List[n] == section)
					break;
			}
			if(n != this.Count)
				RemoveSectionAt(n);
		}

		/// <summary>
		/// <para>Removes the  section at the specified position.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/Remove2/*'/>
		public void Remove(int index)
		{
			// The lock check happens inside RemoveSectionAt. An index out of range throws from the
			// underlying list.
			RemoveSectionAt(index);
		}

		internal void RemoveSectionAt(int index)
		{
			EnsureNotLocked();
			object tmp = this.List[index];
			// RemoveAt goes through OnRemove, which raises the report's removed event and Changed,
			// and Changed is then raised once more.
			this.List.RemoveAt(index);
			OnSectionsChanged();
		}

		/// <summary>
		/// <para>Removes all  sections.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/Clear/*'/>
		public void Clear()
		{
			// Walks backwards so each removal leaves the positions still to be visited unchanged.
			// Inherited sections are kept: [ReportHeader (inherited), Detail, ReportFooter] leaves
			// [ReportHeader].
			int n = this.Count;
			for(int i = n - 1; i >= 0; i--)
			{
				if((InheritanceService == null) || (InheritanceService.GetInheritanceAttribute(this.List[i] as IComponent).InheritanceLevel == InheritanceLevel.NotInherited))
					RemoveSectionAt(i);
			}
		}

		/// <summary>
		/// <para>Determines whether a section is in the collection.</para>
		/// </summary>
		/// <include file='../Doc/SectionCollection.xml' path='docs/class[@name="SectionCollection"]/Contains/*'/>
		public bool Contains(Section section)
		{
			return List.Contains(section);
		}

		#endregion

		internal bool LockShape
		{
			get{ return lockShape; }
			// Stores the flag and copies the same value into each section's isSelected and, when a
			// section has controls, into their reportRunning.
			set
			{
				lockShape = value;
				Section section;
				int n = this.Count;
				for(int i = 0; i < n; i++)
				{
					section = this.List[i] as Section;
					section.isSelected = value;

					ControlCollection controls = section.Controls;
					if(controls != null)
					{
						controls.reportRunning = value;
					}
				}
			}
		}

		private void EnsureNotLocked()
		{
			// Guards every structural change except Clear. Callers run it before touching the
			// list, so a locked collection is never partly modified.
			if(lockShape)
				throw new ReportException(Resources2.ReportStrings.GetString("SectionException9", "Sections can't be added or removed after report starts running. Please modify your SectionCollection in the ReportStart event"));
		}

		#region List Control

		/// <summary>
		/// override the OnInsertComplete method to raise Changed event
		/// </summary>
		protected override void OnInsertComplete(
			int index,
			object value)
		{
			// CollectionBase calls this after every insert or add made through List, including
			// those from Insert, Add, the layout loaders and the header/footer helpers. It
			// reapplies the report's style sheet, then notifies the report and Changed handlers.
			base.OnInsertComplete(index, value);

			Section section = value as Section;
			section.StyleSheet = report.styleSheet;

			if(this.report != null)
				this.report.RaiseSectionInserted(new SectionEventArgs(value as Section, index));
			OnSectionsChanged();
		}

		/// <summary>
		/// override the OnRemove method to raise Changed event
		/// </summary>
		protected override void OnRemove(int index, object value)
		{
			// CollectionBase calls OnRemove before the item leaves the list, so handlers of the
			// report's removed event still find the section at index.
			base.OnRemove(index, value);

			if(this.report != null)
				this.report.RaiseSectionRemoved(new SectionEventArgs(value as Section, index));

			OnSectionsChanged();
		}

		#endregion

		#region XML Serialization

		/// <summary>
		/// Rebuilds the sections from a Sections XML node. Its children must follow the nested
		/// order (ReportHeader, PageHeader, n GroupHeaders, Detail, n GroupFooters, PageFooter,
		/// ReportFooter), with each optional pair given in full or not at all, or the load throws.
		/// The live list is then reshaped to match by creating missing pairs and removing surplus
		/// ones, and node i is read into section i. Inherited sections are left untouched
		/// throughout.
		/// </summary>
		internal void LoadSections(System.Xml.XmlNode sectionsNode)
		{
			int orgSectionCount = this.Count;
			IDesignerHost host = null;
			System.ComponentModel.IComponent comp = report;
			
			IComponentChangeService changeSvc = null;
			PropertyDescriptor prop = null;
			
			if(comp != null && comp.Site != null)
			{
				host = (IDesignerHost)comp.Site.GetService(typeof(IDesignerHost));

				changeSvc = (IComponentChangeService)comp.Site.GetService(typeof(IComponentChangeService));
				prop = TypeDescriptor.GetProperties(report)["Sections"];
			}

			int nGroupFooterCount = 0;
			bool reportHeaderExists = false, pageHeaderExists = false;
			
			int cnt = sectionsNode.ChildNodes.Count;
			// An empty node resets the report to a single Detail plus a page header and page
			// footer, all inside one designer change.
			if(cnt == 0)
			{
				if(changeSvc != null && prop != null)
				{
					changeSvc.OnComponentChanging(report, prop);
				}

				this.List.Clear();
				this.Add(SectionType.Detail, "Detail");
				this.InsertPageHF();
				
				if(changeSvc != null && prop != null)
				{
					changeSvc.OnComponentChanged(report, prop, null, null);
				}
				
				return;
			}
			
			ArrayList indexes = new ArrayList(cnt);
			SectionType[] types = new SectionType[cnt];
			ArrayList names = new ArrayList(cnt);
			// The first pass records each child's node, parsed Type and Name attribute.
			// GetNamedItem returns null for a missing attribute, so a child without Name or Type
			// makes this pass throw.
			for(int i = 0 ; i < cnt; ++i)
			{
				XmlNode node = sectionsNode.ChildNodes[i];
				string strName = node.Attributes.GetNamedItem("Name").InnerXml;
				SectionType type = Section.ParseSectionType(node.Attributes.GetNamedItem("Type").InnerXml);
				indexes.Add(node);
				types[i] = type;
				names.Add(strName);
			}

			int j = 0;
			// The validation walk consumes optional headers from the front, as in [ReportHeader,
			// PageHeader, GroupHeader, Detail, GroupFooter, PageFooter, ReportFooter]: j reaches 3
			// at Detail and ends at 7, which equals cnt.
			if(types[j] == SectionType.ReportHeader)
			{
				reportHeaderExists = true;
				j++;
			}

			if(j < cnt && types[j] == SectionType.PageHeader)
			{
				pageHeaderExists = true;
				j++;
			}

			// Each group header counted here must be matched by a group footer after the detail.
			while(j < cnt && types[j] == SectionType.GroupHeader)
			{
				nGroupFooterCount++;
				j++;
			}
			// A detail is required at this point. Without it, or with nodes left over after the
			// last expected footer, control falls through to the throw at the end.
			if(types[j] == SectionType.Detail)
			{
				j++;
				if(nGroupFooterCount > 0)
				{
					for(int k = 0; k < nGroupFooterCount; k++)
					{
						if(j >= cnt || types[j] != SectionType.GroupFooter)
							throw new ReportException(Resources2.ReportStrings.GetString("ARException3", "Can't load XML file. Invalid Report Layout Structure."));
						j++;
					}
				}
				if(pageHeaderExists)
				{
					if(j >= cnt || types[j] != SectionType.PageFooter)
						throw new ReportException(Resources2.ReportStrings.GetString("ARException3", "Can't load XML file. Invalid Report Layout Structure."));
					j++;
				}
				if(reportHeaderExists)
				{
					if(j >= cnt || types[j] != SectionType.ReportFooter)
						throw new ReportException(Resources2.ReportStrings.GetString("ARException3", "Can't load XML file. Invalid Report Layout Structure."));
					j++;
				}
				if(j == cnt)
				{
					// Surveys the live list so the code below can add or remove sections until the
					// live structure matches the XML.
					bool detailExists = false, reportHeader = false, pageHeader = false;
					int nGroupHeaderCount = 0;
					int detailIndex = 0;
					
					cnt = this.List.Count;
					for(int i = 0; i < cnt; i++)
					{
						switch(this[i].Type)
						{
							case SectionType.ReportHeader:
								reportHeader = true;
								break;
							case SectionType.PageHeader:
								pageHeader = true;
								break;
							case SectionType.GroupHeader :
								nGroupHeaderCount++;
								break;
							case SectionType.Detail : 
								detailExists = true;
								detailIndex = i;
								break;

							case SectionType.GroupFooter :
							case SectionType.PageFooter :
							case SectionType.ReportFooter :

								// Footers record their position only while detailIndex is still 0,
								// so with no detail the first footer's position is kept. A detail
								// always overwrites it.
								if(detailIndex == 0)
									detailIndex = i;
								break;
						}
					}

					// Because the XML sections sit symmetrically around the detail, the middle
					// node is the Detail. With 7 nodes, 7 / 2 gives 3.
					int idx = 0;
					if(indexes.Count == 1)
						idx = 0;
					else
						idx = indexes.Count / 2;

					if(changeSvc != null && prop != null)
					{
						changeSvc.OnComponentChanging(report, prop);
					}

					//insert Detail when original report does not have a detail
					if(!detailExists)
					{
						string detailName = names[idx] as string;

						// A detailIndex of 0 means no detail or footer was found after the first
						// position, so the new detail is appended.
						if(detailIndex != 0)
							this.Insert(detailIndex, SectionType.Detail, detailName);
						else
							this.Add(SectionType.Detail, detailName);
					}

					// add report header footer when original report does not have both
					if(reportHeaderExists && !reportHeader)
					{
						// Header and footer names are taken from the XML, so the created sections
						// carry the names of the nodes they will read.
						int k = types.Length;
						string reportHeaderName = null, reportFooterName = null;
						for(int i = 0; i < k; ++i)
						{
							switch(types[i])
							{
								case SectionType.ReportHeader :
									reportHeaderName = names[i] as string;
									break;
								case SectionType.ReportFooter :
									reportFooterName = names[i] as string;
									break;
							}
						}
						this.InsertReportHeaderFooter(reportHeaderName, reportFooterName);
					}
					//remove exiting report header and footer when layout does not have it
					if(!reportHeaderExists)
					{
						if(reportHeader)
						{
							// Runs backwards so removals don't shift positions still to be
							// checked. Removed sections are also destroyed in the designer, and
							// inherited ones are kept.
							for(int i = this.Count - 1; i >= 0; --i)
							{
								Section section = this[i];
								if((InheritanceService == null) || (InheritanceService.GetInheritanceAttribute(section).InheritanceLevel == InheritanceLevel.NotInherited))
								{
									if(section.Type == SectionType.ReportHeader ||
										section.Type == SectionType.ReportFooter)
									{
										this.Remove(section);
										if(host != null)
											host.DestroyComponent(section);
									}
								}
							}
						}
					}
					
					// add page header footer when original report does not have both
					if(pageHeaderExists && !pageHeader)
					{
						int k = types.Length;
						string pageHeaderName = null, pageFooterName = null;
						for(int i = 0; i < k; ++i)
						{
							switch(types[i])
							{
								case SectionType.PageHeader :
									pageHeaderName = names[i] as string;
									break;
								case SectionType.PageFooter :
									pageFooterName = names[i] as string;
									break;
							}
						}
						this.InsertPageHeaderFooter(pageHeaderName, pageFooterName);
					}
					//remove exiting page header and footer when layout does not have it
					if(!pageHeaderExists)
					{
						if(pageHeader)
						{
							for(int i = this.Count - 1; i >= 0; --i)
							{
								Section section = this[i];
								if((InheritanceService == null) || (InheritanceService.GetInheritanceAttribute(section).InheritanceLevel == InheritanceLevel.NotInherited))
								{
									if(section.Type == SectionType.PageHeader ||
										section.Type == SectionType.PageFooter)
									{
										this.Remove(section);
										if(host != null)
											host.DestroyComponent(section);
									}
								}
							}
						}
					}
					
					//add or remove group header/footer
					if(nGroupHeaderCount < nGroupFooterCount)
					{
						// Missing groups are created using names from the XML. Headers are taken
						// outer to inner, starting after the report and page header nodes, and
						// each footer name comes from the mirror position from the end. With a
						// report header, a page header and 9 nodes, idx1 is 2, so the first new
						// pair uses names[2] and names[6].
						int idx1 = 0;
						if(reportHeaderExists == true && pageHeaderExists != false)
							idx1 = 2;
						else if(reportHeaderExists == true || pageHeaderExists != false)
							idx1 = 1;
						else 
							idx1 = 0;
						int nLastIndex = indexes.Count - 1;

						for(int i = 0 ; i < (nGroupFooterCount - nGroupHeaderCount); ++i)
						{
							string grHeaderName = null, grFooterName = null;
							grHeaderName = names[idx1 + i] as string;
							grFooterName = names[nLastIndex - (idx1 + i)] as string;
							this.InsertGroupHF(grHeaderName, grFooterName);
						}
					}

					else if(nGroupHeaderCount > nGroupFooterCount)
					{
						// Surplus groups are removed from the inside out: first the section after
						// the detail, then the one before it, after which the detail's position
						// moves back by one. [GH1, GH2, Detail, GF2, GF1] with start 2 becomes
						// [GH1, Detail, GF1]. The header is removed only if its footer was.
						int start;
						for(start = 0; start < this.Count; ++start)
						{
							if(this[start].Type == SectionType.Detail)
								break;
						}

						for(int i = 0 ; i < (nGroupHeaderCount - nGroupFooterCount) ; ++i)
						{
							// may be footer
							Section section = this.List[start + 1] as Section;
							if((InheritanceService == null) || (InheritanceService.GetInheritanceAttribute(section).InheritanceLevel == InheritanceLevel.NotInherited))
							{
								this.Remove(start + 1);
								if(host != null)
								{
									host.DestroyComponent(section);
								}
								section = this.List[start  - 1] as Section;
								if((InheritanceService == null) || (InheritanceService.GetInheritanceAttribute(section).InheritanceLevel == InheritanceLevel.NotInherited))
								{
									this.Remove(start - 1);
									if(host != null)
									{
										host.DestroyComponent(section);
									}
									start--;
								}
							}
						}
					}
					
					//insert section and load section now from XML_Document
					cnt = indexes.Count;

					// When a designer reloads over existing sections, each of the first cnt local
					// sections is first renamed to "section" plus a shared random number and its
					// index. Both its Name property and its site name are updated.
					if(host != null  && orgSectionCount > 0)
					{
						Random rand = new Random();
						string rnd = rand.Next().ToString();
						for(int i = 0 ; i < cnt ; ++i)
						{
							string name = string.Format("section{0}{1}", rnd, i);
							Section oldSection = this[i];
							if((InheritanceService == null) || (InheritanceService.GetInheritanceAttribute(oldSection).InheritanceLevel == InheritanceLevel.NotInherited))
							{
								PropertyDescriptor propName = TypeDescriptor.GetProperties(this[i])["Name"];
								if(propName != null)
									propName.SetValue(oldSection, name);
								if(oldSection.Site != null && oldSection.Site.Name.CompareTo(name) != 0)
									oldSection.Site.Name = name;
							}
						}
					}

					if(changeSvc != null && prop != null)
					{
						changeSvc.OnComponentChanged(report, prop, null, null);
					}

					// Node i is read into section i, so the reshaped list must line up one to one
					// with the XML order.
					for (int i = 0 ; i < cnt ; ++i)
					{
						XmlNode node = indexes[i] as XmlNode;
						if((InheritanceService == null) || (InheritanceService.GetInheritanceAttribute(this[i]).InheritanceLevel == InheritanceLevel.NotInherited))
							this[i].ReadXmlAttributes(node);
					}

					cnt = indexes.Count;
					// Controls are loaded in a separate pass, after every section has read its
					// attributes.
					for (int i = 0 ; i < cnt ; ++i)
					{
						if((InheritanceService == null) || (InheritanceService.GetInheritanceAttribute(this[i]).InheritanceLevel == InheritanceLevel.NotInherited))
						{
							XmlNode node = indexes[i] as XmlNode;
							this[i].Controls.StyleSheet = report.styleSheet;
							this[i].Controls.LoadControls(node, report);
						}
					}
					OnSectionsChanged();

					// Layout is re-enabled only after all local sections have their attributes and
					// controls loaded.
					for (int i = 0 ; i < this.Count ; ++i)
					{
						if((InheritanceService == null) || (InheritanceService.GetInheritanceAttribute(this[i]).InheritanceLevel == InheritanceLevel.NotInherited))
							this[i].SetSuppressLayout(false);
					}
					return;
				}
			}
			// Reached only when the node order fails validation.
			throw new ReportException(Resources2.ReportStrings.GetString("ARException3", "Can't load XML file. Invalid Report Layout Structure."));
		}

		internal void SaveSections(System.Xml.XmlDocument layoutDoc)
		{
			// Appends a Sections element under the document root with one Section child per
			// section, in list order, which is the order LoadSections validates. The report
			// prepares each section before its attributes are written.
			System.Xml.XmlElement sectionsNode = layoutDoc.CreateElement("Sections");
			layoutDoc.DocumentElement.AppendChild(sectionsNode);

			int n = this.Count; 
			for(int i = 0; i < n; ++i)
			{
				Section section = this.List[i] as Section;
				report.PrepareSectionForSave(section);
				XmlElement node = layoutDoc.CreateElement("Section");
				sectionsNode.AppendChild(node);
				section.WriteXmlAttributes(node);
			}
		}

		/// <summary>
		/// Only inside a designer: destroys the controls of every local section through the host.
		/// Inherited sections keep their controls.
		/// </summary>
		internal void DetachControlsFromHost()
		{
			IDesignerHost host = null;
			System.ComponentModel.IComponent comp = report;

			if(comp != null && comp.Site != null)
			{
				host = (IDesignerHost)(comp.Site.GetService(typeof(IDesignerHost)));
				if(host != null)
				{
					int count = this.List.Count;
					for(int i = 0; i < count; i++)
					{
						if((InheritanceService == null) || (InheritanceService.GetInheritanceAttribute(this[i]).InheritanceLevel == InheritanceLevel.NotInherited))
							this[i].Controls.DestroyAll(host);
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// returns an enumerator over the sections
		/// </summary>
		public new IEnumerator GetEnumerator()
		{
			// While the report serializes inside a designer, enumeration yields the reordered
			// local set from GetSerializableSections. Otherwise it yields a copied array, so
			// changing the collection during a foreach does not disturb the enumeration.
			if(report.IsSerializing && report != null && report.Site != null && report.Site.Container != null)
			{
				return GetSerializableSections(report.Site.Container.Components).GetEnumerator();
			}
			Section[] sections = new Section[this.List.Count];
			this.List.CopyTo(sections, 0);
			return sections.GetEnumerator();
		}
	}
}
