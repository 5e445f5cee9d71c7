using System;
using System.Collections;
using System.Drawing;
using System.IO;
using DataDynamics.ActiveReports.Document;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Places formatted sections on the current page: the page header at the top of the body, the
	/// other sections one under the other, the page footer at the bottom. A section that does not
	/// fit is cut where no control is sliced, or moved whole to the next page; the part left over
	/// waits (carry) and is placed under the page header of the next page.
	/// </summary>
	internal class PageRenderer : IDisposable
	{
		#region Nested types

		/// <summary>
		/// Saved state of a section, so it can be drawn later as it was when formatted.
		/// </summary>
		internal class SectionState
		{
			public object jta;
			public bool jtb;
			public bool jtc;
			public Color jtd;
			public bool jte;
			public byte jtf;
			public bool jtg;
			public bool jth;
			public NewPage jti;
			public float jtj;
			public MemoryStream jtl;
		}

		/// <summary>
		/// One piece of a section placed (or waiting to be placed) on a page.
		/// </summary>
		internal class RenderItem
		{
			public bool jtn;
			public SectionState jto;
			public bool jtp;
			public bool jtr;
			public PointF jts;
			public Section jtt;
			public uint jtu;
			public SectionType jtx;
			public RepeatStyle jue;
			public bool jug;
			public int jui;
			public uint jul;
			public float juo;
			public float jup;
			public uint juq = UInt32.MaxValue;
			public bool jur;
			/// <summary>Where the piece goes when it was laid out but not drawn yet.</summary>
			public RenderRegion kept;
			/// <summary>The rest of a section whose subreports go on over the next page.</summary>
			public bool subreportsGoOn;
		}

		/// <summary>
		/// Where a piece of a section is drawn: the target rectangle on the page and the range of
		/// the section (drawEndPos -1 = to the end).
		/// </summary>
		internal class RenderRegion
		{
			public RectangleF jvb;
			public Page jvc;
			public float jvd;
			public float jve = -1f;
		}

		internal class SectionRenderArgs
		{
			public uint jvf;
			public uint jvg;
			public RectangleF jvh;
			public float jvi;
			public bool jvj;
			public Page jvk;
		}

		internal class LayoutContext
		{
			public uint jvl;
			public uint jvm;
			public RectangleF jvn;
			public float jvo;
			public bool jvp;
			public Page jvq;
		}

		#endregion

		private ReportLayout layout;
		private Page page;
		private float areaLeft, areaTop, areaRight, areaBottom;
		private float y;
		private float bottomReserve;
		private bool full;
		private bool bodyEmpty;
		private bool headerDone;
		private int placedDetails;
		private uint nextInstanceId;
		private float printWidth;
		private bool noData;
		private ArrayList items = new ArrayList();
		private ArrayList carry = new ArrayList();
		/// <summary>Group headers to repeat at the top of the next page, by group index.</summary>
		private SectionState[] repeats;
		private bool repeatsPlaced;
		// Multi-column detail: the column in use, where the columns start and how low they reach.
		private bool inColumns;
		private int column;
		private float columnsTop, columnsBottom;
		private float placeX, placeWidth;
		// A group kept whole (GroupKeepTogether.All) begun under other sections: its pieces wait
		// undrawn until its footer, or go together to the next page when the group does not fit;
		// kept in one column (ColumnGroupKeepTogether), they go to the top of the next column.
		private ArrayList held;
		private int heldGroup;
		private float heldTop, heldBottom;
		private bool heldInColumn;

		/// <summary>Top of the parent page: repeated headers may print.</summary>
		internal bool jqj;
		/// <summary>Inside a page footer.</summary>
		internal bool jqk;
		/// <summary>The page is laid out and waits to be drawn (layout-only pass).</summary>
		internal bool jql;

		internal PageRenderer(ReportLayout layout)
		{
			this.layout = layout;
		}

		public void Dispose()
		{
			items.Clear();
			carry.Clear();
			page = null;
		}

		internal void jqm(float width)
		{
			printWidth = width;
		}

		internal void jqn(float reserve)
		{
			bottomReserve = reserve;
		}

		internal void jqo(bool pageLevel)
		{
			if (pageLevel)
				return;
			// The body starts: what waits from the last page goes first.
			headerDone = true;
			BodyStart();
		}

		internal void jqp(bool noData)
		{
			this.noData = noData;
		}

		internal void jqq()
		{
			inColumns = false;
			column = 0;
		}

		internal void jqr()
		{
			items.Clear();
			carry.Clear();
			repeats = null;
			held = null;
			nextInstanceId = 0;
			placedDetails = 0;
			full = false;
			noData = false;
			jql = false;
		}

		internal void jqs()
		{
			items.Clear();
		}

		internal void jqt()
		{
			items.Clear();
		}

		/// <summary>
		/// Finishes the page: running summaries (page numbers) and page totals of the items on it
		/// are resolved and the items are stamped as committed.
		/// </summary>
		internal void jqu()
		{
			if (held != null)
				DrawHeld();
			uint lastId = 0;
			foreach (RenderItem item in items)
			{
				if (item.jtu > lastId)
					lastId = item.jtu;
			}
			layout.ProcessRunningSummary(lastId, -1, true);
			foreach (RenderItem rest in carry)
			{
				if (!rest.subreportsGoOn)
					continue;
				Section section = rest.jtt;
				SectionState live = section.CreateSnapshot();
				section.RestoreSnapshot(rest.jto);
				section.RenderSubReports(rest.jtu, rest.jul, 0f, rest.juo, page);
				rest.jto = section.FillSnapshot(rest.jto);
				section.RestoreSnapshot(live);
			}
			if (!layout.IsPrintingPass())
			{
				layout.ProcessPageTotals();
				layout.SummaryHelper.ResetPageTotals();
			}
			uint stamp = (uint)layout.Report.iit();
			foreach (RenderItem item in items)
			{
				item.jtr = true;
				item.juq = stamp;
			}
			if (layout.NeedsNewPage)
				jql = true;
		}

		internal bool jqv()
		{
			return carry.Count == 0 && !jql;
		}

		internal int jqw()
		{
			return items.Count;
		}

		internal RenderItem jqx(int index)
		{
			return (RenderItem)items[index];
		}

		internal void jqy(RenderItem item)
		{
			items.Add(item);
		}

		internal bool jqz()
		{
			return full;
		}

		internal RectangleF jra()
		{
			return RectangleF.FromLTRB(areaLeft, areaTop, areaRight, areaBottom);
		}

		internal int jrb()
		{
			return placedDetails;
		}

		/// <summary>
		/// Begins drawing on a page. Pieces laid out without drawing (a subreport's layout pass)
		/// are drawn first, moved to the new area.
		/// </summary>
		internal void jrc(Page newPage, float left, float top, float right, float bottom)
		{
			if (jql)
			{
				float dx = left - areaLeft;
				float dy = top - areaTop;
				foreach (RenderItem item in items)
				{
					if (item.kept == null)
						continue;
					item.kept.jvb.Offset(dx, dy);
					item.kept.jvc = newPage;
					DrawKept(item, Draw);
				}
				y += dy;
			}
			jql = false;
			jrd(newPage, left, top, right, bottom);
		}

		internal void jrd(Page newPage, float left, float top, float right, float bottom)
		{
			page = newPage;
			areaLeft = left;
			areaTop = top;
			areaRight = right;
			areaBottom = bottom;
		}

		internal void jre(uint execSubId)
		{
			jql = false;
		}

		internal bool jrf()
		{
			return false;
		}

		internal bool jrg()
		{
			return full;
		}

		internal bool jrh()
		{
			return true;
		}

		internal bool jro()
		{
			return carry.Count != 0;
		}

		/// <summary>
		/// Starts the body of a new page.
		/// </summary>
		internal void jrp()
		{
			y = areaTop;
			full = false;
			bodyEmpty = true;
			repeatsPlaced = false;
			inColumns = false;
			column = 0;
			items.Clear();
			placedDetails = 0;
			Section footer = layout.PageFooterSection;
			bottomReserve = footer != null && footer.IsVisible() && !layout.IsPrintingPass() ? footer.Height : 0f;
			Section header = layout.PageHeaderSection;
			headerDone = header == null || !header.IsVisible() || layout.IsPrintingPass();
		}

		internal void jrq()
		{
			if (headerDone && !full)
				BodyStart();
		}

		/// <summary>
		/// Places a formatted section on the page.
		/// </summary>
		internal void jrx(Section section)
		{
			if (!section.IsVisible())
				return;
			RenderItem item = new RenderItem();
			item.jtt = section;
			item.jtx = section.Type;
			item.jul = layout.CurrentExecSubId;
			item.jue = section.repeatStyle;
			item.jui = (section.anchorFlags & 1) != 0 ? 1 : 0;
			if (item.jtx == SectionType.PageFooter)
			{
				PlaceWhole(item, areaBottom - section.Height);
				return;
			}
			if (item.jtx == SectionType.PageHeader)
			{
				PlaceWhole(item, y);
				y += section.Height;
				bodyEmpty = true;
				headerDone = true;
				BodyStart();
				return;
			}
			if (headerDone)
				BodyStart();
			if (full || ((section.newPage == NewPage.Before || section.newPage == NewPage.BeforeAfter) && !bodyEmpty))
			{
				Carry(item, 0f);
				full = true;
				return;
			}
			Place(item, 0f);
		}

		internal bool jsa()
		{
			return true;
		}

		internal float jsb()
		{
			return areaBottom - bottomReserve - y;
		}

		internal float jsc()
		{
			return (inColumns ? Math.Max(y, columnsBottom) : y) - areaTop;
		}

		internal void jsd(bool all)
		{
			jqr();
		}

		/// <summary>
		/// Saves or restores the placement state; the waiting pieces go into sections.
		/// </summary>
		internal void jse(Stream stream, ArrayList controls, ArrayList sections, bool save)
		{
			if (save)
			{
				BinaryWriter writer = new BinaryWriter(stream);
				writer.Write(y);
				writer.Write(bottomReserve);
				writer.Write(full);
				writer.Write(bodyEmpty);
				writer.Write(headerDone);
				writer.Write(placedDetails);
				writer.Write(nextInstanceId);
				writer.Flush();
				sections.AddRange(carry);
			}
			else
			{
				BinaryReader reader = new BinaryReader(stream);
				y = reader.ReadSingle();
				bottomReserve = reader.ReadSingle();
				full = reader.ReadBoolean();
				bodyEmpty = reader.ReadBoolean();
				headerDone = reader.ReadBoolean();
				placedDetails = reader.ReadInt32();
				nextInstanceId = reader.ReadUInt32();
				carry.Clear();
				carry.AddRange(sections);
			}
		}

		#region Placement

		private float Width
		{
			get { return printWidth > 0f ? printWidth : areaRight - areaLeft; }
		}

		/// <summary>
		/// Top of the body: the headers of the groups still going on repeat (once a page), then
		/// the pieces that wait from the last page.
		/// </summary>
		private void BodyStart()
		{
			if (!repeatsPlaced)
			{
				repeatsPlaced = true;
				for (int g = 0; repeats != null && g < repeats.Length; g++)
				{
					if (repeats[g] == null || full)
						continue;
					RenderItem item = new RenderItem();
					item.jtt = layout.Sections[layout.FirstGroupHeaderIndex + g];
					item.jtx = SectionType.GroupHeader;
					item.jul = layout.CurrentExecSubId;
					item.jue = item.jtt.repeatStyle;
					item.jui = (repeats[g].jtf & 1) != 0 ? 1 : 0;
					item.jug = true;
					item.jto = repeats[g];
					item.jtn = true;
					Place(item, 0f);
				}
			}
			PlaceCarry();
		}

		/// <summary>
		/// Places the pieces that wait from the last page, as long as the page is not full.
		/// </summary>
		private void PlaceCarry()
		{
			if (carry.Count == 0)
				return;
			ArrayList waiting = carry;
			carry = new ArrayList();
			foreach (RenderItem item in waiting)
			{
				if (full)
					carry.Add(item);
				else
					Place(item, item.juo);
			}
		}

		/// <summary>
		/// Keeps the section (from start on) for the next page, as it is now.
		/// </summary>
		private void Carry(RenderItem item, float start)
		{
			Snapshot(item);
			item.juo = start;
			carry.Add(item);
		}

		/// <summary>
		/// Keeps the state of the piece's section as it is now, unless the piece has one already.
		/// </summary>
		private static void Snapshot(RenderItem item)
		{
			if (!item.jtn)
			{
				item.jto = item.jtt.CreateSnapshot();
				item.jtn = true;
			}
		}

		/// <summary>
		/// Keeps the section (from start on) for the next page, which ends this one. The group kept
		/// whole that has begun on this page goes with it, the section then whole.
		/// </summary>
		private void CarryOver(RenderItem item, float start)
		{
			if (held != null)
			{
				foreach (RenderItem done in held)
				{
					items.Remove(done);
					done.kept = null;
					if (done.jtx == SectionType.Detail)
						placedDetails--;
					Carry(done, 0f);
				}
				for (int g = heldGroup; g < repeats.Length; g++)
					repeats[g] = null;
				held = null;
				y = heldTop;
				start = 0f;
			}
			Carry(item, start);
			full = true;
		}

		/// <summary>
		/// The group kept whole fits on this page: its pieces are drawn (or wait for their summaries).
		/// </summary>
		private void DrawHeld()
		{
			ArrayList list = held;
			held = null;
			foreach (RenderItem item in list)
				DrawKept(item, Output);
		}

		/// <summary>
		/// Draws (or outputs) a piece laid out earlier where it was kept, its section as it was then.
		/// </summary>
		private void DrawKept(RenderItem item, Action<RenderItem, RenderRegion> draw)
		{
			RenderRegion region = item.kept;
			item.kept = null;
			Section section = item.jtt;
			SectionState live = section.CreateSnapshot();
			section.RestoreSnapshot(item.jto);
			draw(item, region);
			section.RestoreSnapshot(live);
		}

		private void PlaceWhole(RenderItem item, float top)
		{
			placeX = areaLeft;
			placeWidth = Width;
			item.jtu = ++nextInstanceId;
			RenderRegion region = NewRegion(item, top, 0f, item.jtt.Height, true);
			Output(item, region);
			items.Add(item);
		}

		/// <summary>
		/// Places the section from start on at the current position: whole when it fits, else
		/// cut between controls (or moved whole to the next page when something is above it on
		/// this page), the rest waiting for the next page.
		/// </summary>
		private void Place(RenderItem item, float start)
		{
			Section section = item.jtt;
			SectionState live = null;
			if (item.jtn)
			{
				live = section.CreateSnapshot();
				section.RestoreSnapshot(item.jto);
			}
			try
			{
				// A continued piece keeps its id: it names the subreports' run.
				if (!item.subreportsGoOn)
					item.jtu = ++nextInstanceId;
				bool columnar = layout.HasMultipleColumns() && (item.jtx == SectionType.Detail
					|| (item.jtx == SectionType.GroupHeader || item.jtx == SectionType.GroupFooter) && section.columnLayoutEnabled);
				// A section after the group kept whole ends it: the group fits on this page.
				if (held != null && start == 0f && (item.jtx == SectionType.ReportFooter || item.jtx == SectionType.GroupHeader && !item.jug && section.pageIndex <= heldGroup
					|| item.jtx == SectionType.GroupFooter && section.pageIndex < heldGroup))
					DrawHeld();
				ChooseColumn(columnar, section.Height - start, start == 0f && (section.newColumn == NewColumn.Before || section.newColumn == NewColumn.BeforeAfter));
				float rowTop = y;
				float avail = areaBottom - bottomReserve - y;
				if (start == 0f && section.HasSubReports() || item.subreportsGoOn)
				{
					// The subreports are laid out in the space left; the section grows to hold them.
					if (item.subreportsGoOn)
						section.RenderPendingSubReports(item.jtu, item.jul, page);
					else if (live != null)
					{
						// Moved whole to this page: the subreports start over.
						foreach (ARControl control in section.Controls)
						{
							SubReport sub = control as SubReport;
							if (sub != null && sub.Report != null)
								sub.Report.iiv().SE_Shutdown();
						}
						section.ResetSubReports();
					}
					LayoutContext context = new LayoutContext();
					context.jvl = item.jtu;
					context.jvm = layout.CurrentExecSubId;
					context.jvn = new RectangleF(placeX, y, placeWidth, avail);
					context.jvo = start;
					context.jvp = bodyEmpty;
					context.jvq = page;
					section.LayoutSubReports(layout.Report, context);
				}
				float height = section.Height;
				float end = height;
				bool pageBreak = false;
				// Subreports not done yet go on over the next page: the piece takes the rest of this one.
				bool goOn = section.HasSubReports() && section.HasPendingSubReport();
				if (goOn)
				{
					end = start + avail;
					pageBreak = true;
				}
				else if (start == 0f && !bodyEmpty && item.jtx == SectionType.GroupHeader && section.groupKeepTogether != GroupKeepTogether.None
					&& height + layout.Sections[layout.FirstGroupHeaderIndex + layout.GroupCount].Height > avail)
				{
					// The group header goes to the next page when its first detail would not fit under it.
					CarryOver(item, 0f);
					return;
				}
				if (section.printAtBottom && start == 0f && height <= avail)
				{
					y = areaBottom - bottomReserve - height;
					avail = height;
				}
				if (!goOn && section.breakList != null && section.breakList.Count != 0)
				{
					float pos = section.ComputeBreakPosition(start, avail, ref pageBreak);
					if (pageBreak && (pos > start || !bodyEmpty))
						end = pos;
					else
						pageBreak = false;
				}
				if (!pageBreak && height - start > avail)
				{
					bool unused = false;
					float cut = (section.keepTogether || item.jtx == SectionType.Detail) && start == 0f && !bodyEmpty ? -2f : section.ComputeBreakPosition(start, avail, ref unused);
					if (cut > start)
					{
						float adjusted = section.FindCutPosition(cut);
						if (adjusted > start)
							cut = adjusted;
					}
					if (cut <= start)
					{
						if (!bodyEmpty)
						{
							CarryOver(item, start);
							return;
						}
						// Nothing above on this page: cut anyway so the report goes on.
						cut = start + avail;
						float adjusted = section.FindCutPosition(cut);
						if (adjusted > start)
							cut = adjusted;
					}
					end = Math.Min(cut, height);
				}
				// Only empty space below the cut: nothing is left for the next page.
				bool last = !goOn && (end >= height || end >= ContentBottom(section));
				if (!last && held != null)
				{
					CarryOver(item, 0f);
					return;
				}
				if (item.jtx == SectionType.GroupHeader && start == 0f && !item.jug)
				{
					bool inColumn = section.colKeepTogether && columnar && layout.ColumnLayout == ColumnDirection.DownAcross && y > columnsTop;
					// Not again for a group already moved: taller than the page (or column), it is cut.
					if (held == null && (section.groupKeepTogether == GroupKeepTogether.All && !bodyEmpty || inColumn) && !item.jtn)
					{
						held = new ArrayList();
						heldInColumn = inColumn;
						heldGroup = section.pageIndex;
						heldTop = y;
						heldBottom = columnsBottom;
					}
					if (layout.GroupStartPages == null)
						layout.GroupStartPages = new int[layout.GroupCount];
					layout.GroupStartPages[section.pageIndex] = layout.Report.iit();
					if (repeats == null)
						repeats = new SectionState[layout.GroupCount];
					bool repeat = section.repeatStyle == RepeatStyle.OnPage || section.repeatStyle == RepeatStyle.All || section.repeatStyle == RepeatStyle.OnPageIncludeNoDetail;
					repeats[section.pageIndex] = repeat ? section.CreateSnapshot() : null;
				}
				if (item.jtx == SectionType.GroupFooter && last && repeats != null && section.pageIndex < repeats.Length)
					repeats[section.pageIndex] = null;
				RenderRegion region = NewRegion(item, y, start, end, last);
				Output(item, region);
				items.Add(item);
				if (held != null && item.jtx == SectionType.GroupFooter && last && section.pageIndex == heldGroup)
					DrawHeld();
				if (item.jtx == SectionType.GroupFooter && last)
					layout.ProcessRunningSummary(item.jtu, section.pageIndex, false);
				if ((section.anchorFlags & 2) != 0 && !section.underlayNext)
					y += end - start;
				if (columnar)
				{
					columnsBottom = Math.Max(columnsBottom, y);
					// Across then down: the next section goes beside this one while the row has room.
					if (layout.ColumnLayout == ColumnDirection.AcrossDown)
					{
						if (++column < layout.ColumnCount)
							y = rowTop;
						else
						{
							column = 0;
							y = columnsBottom;
						}
					}
				}
				if (end < height)
					full = true;
				bodyEmpty = false;
				if (last)
				{
					if (item.jtx == SectionType.Detail)
						placedDetails++;
					if (section.newPage == NewPage.After || section.newPage == NewPage.BeforeAfter)
						full = true;
					// A new column after this section: the next one starts the next column, or the next page.
					if (columnar && layout.ColumnLayout == ColumnDirection.DownAcross && (section.newColumn == NewColumn.After || section.newColumn == NewColumn.BeforeAfter))
					{
						if (column < layout.ColumnCount - 1)
						{
							column++;
							y = columnsTop;
						}
						else
							full = true;
					}
				}
				else
				{
					RenderItem rest = new RenderItem();
					rest.jtt = section;
					rest.jtx = item.jtx;
					rest.jul = item.jul;
					rest.jue = item.jue;
					rest.jui = item.jui;
					// A piece whose subreports go on keeps their state as it is now.
					rest.jto = goOn ? null : item.jto;
					rest.jtn = !goOn && item.jtn;
					rest.jtu = item.jtu;
					rest.subreportsGoOn = goOn;
					Carry(rest, end);
					full = true;
				}
			}
			finally
			{
				if (live != null)
					section.RestoreSnapshot(live);
			}
		}

		private RenderRegion NewRegion(RenderItem item, float top, float start, float end, bool last)
		{
			RenderRegion region = new RenderRegion();
			region.jvb = new RectangleF(placeX, top, placeWidth, end - start);
			region.jvc = page;
			region.jvd = start;
			region.jve = end >= item.jtt.Height ? -1f : end;
			item.jts = new PointF(placeX - areaLeft, top - areaTop);
			item.juo = start;
			item.jup = end - start;
			item.jtp = true;
			item.jur = last;
			return region;
		}

		/// <summary>
		/// Picks where the next section goes: the full width under the columns, or a column; down
		/// then across, a section that does not fit at the bottom of a column starts the next one.
		/// </summary>
		private void ChooseColumn(bool columnar, float needed, bool newColumn)
		{
			placeX = areaLeft;
			placeWidth = Width;
			if (!columnar)
			{
				if (inColumns)
					y = Math.Max(y, columnsBottom);
				inColumns = false;
				column = 0;
				return;
			}
			if (!inColumns)
			{
				inColumns = true;
				column = 0;
				columnsTop = y;
				columnsBottom = y;
			}
			else if (layout.ColumnLayout == ColumnDirection.DownAcross && (needed > areaBottom - bottomReserve - y || newColumn && y > columnsTop) && column < layout.ColumnCount - 1)
			{
				column++;
				float top = columnsTop;
				if (held != null && heldInColumn)
				{
					// The group kept in one column starts the new one: its pieces move there.
					float dx = (Width + layout.ColumnWidth) / layout.ColumnCount;
					foreach (RenderItem done in held)
					{
						done.kept.jvb.Offset(dx, columnsTop - heldTop);
						done.jts = new PointF(done.kept.jvb.X - areaLeft, done.kept.jvb.Y - areaTop);
					}
					top += y - heldTop;
					columnsBottom = heldBottom;
					DrawHeld();
				}
				y = top;
			}
			int count = layout.ColumnCount;
			placeWidth = (Width - layout.ColumnWidth * (count - 1)) / count;
			placeX = areaLeft + column * (placeWidth + layout.ColumnWidth);
		}

		/// <summary>
		/// Draws the piece now, or registers it to be drawn once its deferred summaries are known.
		/// </summary>
		private void Output(RenderItem item, RenderRegion region)
		{
			Section section = item.jtt;
			if (held != null && item.jtx != SectionType.PageFooter)
			{
				Snapshot(item);
				item.kept = region;
				held.Add(item);
				return;
			}
			if (section.isMarkedForPrint)
			{
				layout.RegisterSummary(false, item, region);
				return;
			}
			if (layout.NeedsNewPage)
			{
				Snapshot(item);
				item.kept = region;
				return;
			}
			Draw(item, region);
		}

		private void Draw(RenderItem item, RenderRegion region)
		{
			Section section = item.jtt;
			if (item.juo == 0f)
				layout.RenderSectionRegion(section, region);
			if ((item.jui & 1) != 0)
				section.DrawSection(layout.MeasureGraphics, region);
			if (section.HasSubReports())
			{
				SectionRenderArgs args = new SectionRenderArgs();
				args.jvf = item.jtu;
				args.jvg = item.jul;
				args.jvk = region.jvc;
				args.jvi = item.juo;
				args.jvh = new RectangleF(region.jvb.X, region.jvb.Y, region.jvb.Width, item.jup);
				args.jvj = true;
				section.RenderSubReportsClipped(args);
			}
			if (item.jur)
			{
				if (section.HasSubReports())
					section.CleanupSubReports(item.jtu);
				layout.RenderSectionCallback(section, region);
			}
		}

		/// <summary>
		/// Bottom of the lowest visible control of the section.
		/// </summary>
		private static float ContentBottom(Section section)
		{
			float bottom = 0f;
			foreach (ARControl control in section.Controls)
			{
				if (control.Visible)
					bottom = Math.Max(bottom, control.GetBounds().Bottom);
			}
			return bottom;
		}

		#endregion
	}
}
