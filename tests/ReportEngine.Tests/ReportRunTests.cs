/*
 * Runs xunit checks against the ActiveReport3 engine: each check builds a report through shared
 * helpers, calls Run, then reads the laid-out pages back as ordered "Section:text" strings and
 * compares band order, paging, summaries, events, data sources, subreports and columns. Products
 * and ThreeGroups make the rows, Box and Caption place controls, and Banded assembles a
 * seven-section layout with a caption in every section. Texts and Section turn the document into
 * lists that can be compared. Several checks run a report, change one setting and run the same
 * object again, so later assertions depend on what the earlier build or run left behind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.DataSources;
using Xunit;

namespace ReportEngine.Tests
{
	public class ReportRunTests
	{
		// Cat A: 3 rows, B: 2 rows, C: 1 row.
		static DataTable Products(int rows = 6)
		{
			// Row i gets Name "P"+i, Price 1.5*(i+1) and Quantity i+1, so row 2 is A, P2, 4.5, 3;
			// with rows = 0 only the columns exist, and callers add their own rows.
			DataTable t = new DataTable("Products");
			t.Columns.Add("Cat", typeof(string));
			t.Columns.Add("Name", typeof(string));
			t.Columns.Add("Price", typeof(double));
			t.Columns.Add("Quantity", typeof(int));
			// Rows past the sixth fall into category Z, so only the default six rows give the
			// A/B/C split the comment above describes.
			string[] cats = { "A", "A", "A", "B", "B", "C" };
			for (int i = 0; i < rows; i++)
				t.Rows.Add(i < cats.Length ? cats[i] : "Z", "P" + i, 1.5 * (i + 1), i + 1);
			return t;
		}

		/// <summary>
		/// Places a 3" by 0.2" text box at the left edge, top inches down the section, and returns
		/// it so callers can set summaries, sizes or positions.
		/// </summary>
		static TextBox Box(Section s, string name, string dataField, float top = 0f)
		{
			TextBox tb = new TextBox();
			tb.Name = name;
			tb.DataField = dataField;
			tb.Location = new PointF(0f, top);
			tb.Size = new SizeF(3f, 0.2f);
			s.Controls.Add(tb);
			return tb;
		}

		/// <summary>
		/// The label sits 3" across, right of the 3"-wide boxes, so a section's bound text and its
		/// caption share a line without overlapping; Texts orders by left edge within a line, so
		/// "GroupHeader1:A" comes before "GroupHeader1:GroupHeader1".
		/// </summary>
		static Label Caption(Section s, string name, string text)
		{
			Label l = new Label();
			l.Name = name;
			l.Text = text;
			l.Location = new PointF(3f, 0f);
			l.Size = new SizeF(2f, 0.2f);
			s.Controls.Add(l);
			return l;
		}

		// [RH, PH, GroupHeader1, Detail, GroupFooter1, PF, RF], every section 0.25" high with a caption.
		static ActiveReport3 Banded(object data, float detailHeight = 0.25f)
		{
			ActiveReport3 rpt = new ActiveReport3();
			// Insert(1, ...) relies on the report header being at index 0 with its footer after
			// it; the page and group pairs then wrap the detail, giving the order in the comment
			// above.
			rpt.Sections.InsertReportHF();
			rpt.Sections.Insert(1, SectionType.Detail, "Detail");
			rpt.Sections.InsertPageHF();
			rpt.Sections.InsertGroupHF();
			// Every section gets 0.25" and a caption named "lbl" plus its name; the caption text
			// equals the section name, which is how Section later recognises and drops it.
			foreach (Section s in rpt.Sections)
			{
				s.Height = 0.25f;
				Caption(s, "lbl" + s.Name, s.Name);
			}
			// Set after the loop, because the loop would otherwise reset the detail back to 0.25".
			rpt.Sections["Detail"].Height = detailHeight;
			((GroupHeader)rpt.Sections["GroupHeader1"]).DataField = "Cat";
			// The group header binds the group key, so each group prints its category, e.g.
			// "GroupHeader1:B".
			Box(rpt.Sections["GroupHeader1"], "txtCat", "Cat");
			Box(rpt.Sections["Detail"], "txtName", "Name");
			// A null source leaves the report unbound, so rows must come from FetchData handlers.
			rpt.DataSource = data;
			return rpt;
		}

		// The texts drawn on each page, top to bottom, as "Section:text".
		static List<List<string>> Texts(ActiveReport3 rpt)
		{
			List<List<string>> pages = new List<List<string>>();
			// Only Text items are kept, ordered by top then left, giving reading order; a wrapped
			// item's lines are joined with spaces, and an item with null Lines falls back to its
			// Text.
			foreach (Page p in rpt.Document.Pages)
				pages.Add(p.Items.Where(i => i.Kind == PageItemKind.Text)
					.OrderBy(i => i.Bounds.Top).ThenBy(i => i.Bounds.Left)
					.Select(i => i.SectionName + ":" + string.Join(" ", i.Lines ?? new[] { i.Text })).ToList());
			return pages;
		}

		[Fact]
		public void BandedRunPrintsEachBandInOrder()
		{
			ActiveReport3 rpt = Banded(Products());
			rpt.Run();
			List<List<string>> pages = Texts(rpt);
			// Six 0.25" rows in three groups fit on one page; each row is followed by its detail
			// caption, and the report footer prints before the page footer.
			Assert.Single(pages);
			Assert.Equal(new[] {
				"ReportHeader:ReportHeader", "PageHeader:PageHeader",
				"GroupHeader1:A", "GroupHeader1:GroupHeader1", "Detail:P0", "Detail:Detail", "Detail:P1", "Detail:Detail", "Detail:P2", "Detail:Detail", "GroupFooter1:GroupFooter1",
				"GroupHeader1:B", "GroupHeader1:GroupHeader1", "Detail:P3", "Detail:Detail", "Detail:P4", "Detail:Detail", "GroupFooter1:GroupFooter1",
				"GroupHeader1:C", "GroupHeader1:GroupHeader1", "Detail:P5", "Detail:Detail", "GroupFooter1:GroupFooter1",
				"ReportFooter:ReportFooter", "PageFooter:PageFooter" }, pages[0]);
		}

		// 60 rows, 20 a category: page 1 takes RH, PH, group A and ten rows of B; page 2 the rest.
		static DataTable ThreeGroups()
		{
			// "ABC".Substring(i / 20, 1) gives A for rows 0-19, B for 20-39 and C for 40-59; e.g.
			// i = 35 gives 35 / 20 = 1, so B.
			DataTable t = Products(0);
			for (int i = 0; i < 60; i++)
				t.Rows.Add("ABC".Substring(i / 20, 1), "P" + i, 1.5 * (i + 1), i + 1);
			return t;
		}

		static List<string> Section(List<string> page, string name)
		{
			// Keeps one section's entries, drops its caption (text equal to the name) and strips
			// the prefix: "Detail:P3" gives "P3" while "Detail:Detail" is dropped; the colon stops
			// "Page" matching "PageHeader".
			return page.Where(t => t.StartsWith(name + ":") && !t.EndsWith(":" + name)).Select(t => t.Substring(name.Length + 1)).ToList();
		}

		[Fact]
		public void BandedRunOverPagesKeepsBandsAndOrder()
		{
			ActiveReport3 rpt = Banded(ThreeGroups());
			rpt.Run();
			List<List<string>> pages = Texts(rpt);
			// Page 1 body: RH 0.25" + group A's 22 bands at 0.25" (5.5") + B's header and ten rows
			// (2.75") fills it, so the rest spills onto exactly one more page.
			Assert.Equal(2, pages.Count);
			Assert.Equal("ReportHeader:ReportHeader", pages[0][0]);
			foreach (List<string> page in pages)
			{
				Assert.Equal("PageFooter:PageFooter", page.Last());
				Assert.Single(page, "PageHeader:PageHeader");
			}
			// The second page opens with the page header; the report header appears only once, on
			// page 1.
			Assert.Equal("PageHeader:PageHeader", pages[1][0]);
			// Second to last, because the page footer always closes the page.
			Assert.Equal("ReportFooter:ReportFooter", pages[1][pages[1].Count - 2]);
			// Dropping page header and footer entries leaves the report body once, as if on one
			// long page.
			List<string> all = pages.SelectMany(p => p).Where(t => !t.StartsWith("Page")).ToList();
			Assert.Single(all, "ReportHeader:ReportHeader");
			Assert.Single(all, "ReportFooter:ReportFooter");
			Assert.Equal(Enumerable.Range(0, 60).Select(i => "P" + i), Section(all, "Detail"));
			Assert.Equal(new[] { "A", "B", "C" }, Section(all, "GroupHeader1"));
			// After group A's 20 rows, page 1 holds exactly P20 to P29, the ten rows of B the
			// comment on ThreeGroups names.
			Assert.Equal(Enumerable.Range(20, 10).Select(i => "P" + i), Section(pages[0], "Detail").Skip(20));
			// Each group: header, its 20 rows, footer.
			for (int g = 0; g < 3; g++)
			{
				// A header is followed by its caption at h+1 and its first row at h+2; 20 rows
				// with a caption each fill 40 entries, so the footer sits at h+42, e.g. group B
				// has P20 at h+2.
				int h = all.IndexOf("GroupHeader1:" + "ABC"[g]);
				Assert.Equal("Detail:P" + (g * 20), all[h + 2]);
				Assert.Equal("GroupFooter1:GroupFooter1", all[h + 2 + 40]);
			}
		}

		[Fact]
		public void SubtotalsPerGroupAndGrandTotal()
		{
			ActiveReport3 rpt = Banded(Products());
			TextBox sub = Box(rpt.Sections["GroupFooter1"], "txtSub", "Price");
			sub.SummaryType = SummaryType.SubTotal;
			sub.SummaryGroup = "GroupHeader1";
			// Placed 0.25" down so it sorts below the sum; the footer is made 0.5" high to hold
			// both boxes.
			TextBox count = Box(rpt.Sections["GroupFooter1"], "txtCount", "Price", 0.25f);
			count.SummaryType = SummaryType.SubTotal;
			count.SummaryFunc = SummaryFunc.Count;
			count.SummaryGroup = "GroupHeader1";
			rpt.Sections["GroupFooter1"].Height = 0.5f;
			Box(rpt.Sections["ReportFooter"], "txtTotal", "Price").SummaryType = SummaryType.GrandTotal;
			rpt.Run();
			List<string> all = Texts(rpt).SelectMany(p => p).ToList();
			// Sum then count per group: A 1.5+3+4.5 = 9 over 3 rows, B 6+7.5 = 13.5 over 2, C 9
			// over 1; ToString makes the expected text use the current culture's format.
			Assert.Equal(new[] { 9d, 3d, 13.5d, 2d, 9d, 1d }.Select(v => v.ToString()), Section(all, "GroupFooter1"));
			// The grand total runs over every row: 9 + 13.5 + 9 = 31.5.
			Assert.Equal(new[] { 31.5d.ToString() }, Section(all, "ReportFooter"));
			// Retracting the last value gives back the Min and Max from before it.
			SummaryCalculator.SummaryAccumulator acc = new SummaryCalculator.SummaryAccumulator();
			foreach (double v in new[] { 5d, 3d, 4d })
				acc.Accumulate(v);
			acc.Retract(4d);
			Assert.Equal(new[] { 3d, 5d }, new[] { acc.Min, acc.Max });
		}

		[Fact]
		public void PageNumberOfPageCountInPageFooter()
		{
			ActiveReport3 rpt = Banded(ThreeGroups());
			// The tokens in FormatString are replaced per page, so page 1 of two prints "Page 1 of
			// 2".
			ReportInfo info = new ReportInfo();
			info.Name = "riPage";
			info.FormatString = "Page {PageNumber} of {PageCount}";
			info.Size = new SizeF(3f, 0.2f);
			rpt.Sections["PageFooter"].Controls.Add(info);
			// A PageCount summary scoped to the group counts the pages its group spans, printed in
			// the group footer.
			TextBox groupPages = Box(rpt.Sections["GroupFooter1"], "txtPages", "");
			groupPages.SummaryType = SummaryType.PageCount;
			groupPages.SummaryGroup = "GroupHeader1";
			rpt.Run();
			List<List<string>> pages = Texts(rpt);
			Assert.Equal(new[] { "Page 1 of 2" }, Section(pages[0], "PageFooter"));
			Assert.Equal(new[] { "Page 2 of 2" }, Section(pages[1], "PageFooter"));
			// Group A lies on page 1, B on pages 1 and 2, C on page 2.
			Assert.Equal(new[] { "1", "2", "1" }, Section(pages.SelectMany(p => p).ToList(), "GroupFooter1"));

			// A row waiting for the page count is drawn as formatted: a border side set on a later row is not on it.
			rpt = Banded(Products());
			// A page-count box in the detail makes each row wait for the total before it is drawn,
			// so each row's look must be captured when it is formatted.
			Box(rpt.Sections["Detail"], "txtCount", "").SummaryType = SummaryType.PageCount;
			// The caption Banded added to the detail; its left border is solid on every row.
			Label lbl = (Label)rpt.Sections["Detail"].Controls["lblDetail"];
			lbl.Border.LeftStyle = BorderLineStyle.Solid;
			int row = 0;
			// Format runs once per row, and row++ == 5 is true only for the sixth row, P5, so only
			// its label gets a right border; the earlier, deferred rows must still show None.
			rpt.Sections["Detail"].Format += (s, e) => lbl.Border.RightStyle = row++ == 5 ? BorderLineStyle.Solid : BorderLineStyle.None;
			rpt.Run();
			IEnumerable<PageItem> borders = rpt.Document.Pages[0].Items.Where(i => i.Kind == PageItemKind.Border).OrderBy(i => i.Bounds.Top);
			// The expected cast values are 0 for the first five rows and 1 for the last, matching
			// the handler above.
			Assert.Equal(new[] { 0, 0, 0, 0, 0, 1 }, borders.Select(i => (int)i.Border.RightStyle));
		}

		[Fact]
		public void DetailRowIsNeverSplitAndNewPageStartsAPage()
		{
			// 0.6" rows of two boxes with a gap between them: 13 rows fit on a page of 8.5" body.
			ActiveReport3 rpt = Banded(ThreeGroups(), 0.6f);
			// Starts 0.15" below the 0.2"-high name box; with the caption, each 0.6" row has three
			// Detail texts.
			Box(rpt.Sections["Detail"], "txtQty", "Quantity", 0.35f);
			rpt.Run();
			foreach (Page page in rpt.Document.Pages)
			{
				List<PageItem> names = page.Items.Where(i => i.Kind == PageItemKind.Text && i.SectionName == "Detail").ToList();
				// A count not divisible by three would mean a row's texts were split across pages.
				Assert.Equal(0, names.Count % 3);
				// No detail text may end below 9.75"; the 1e-4 absorbs float rounding.
				Assert.True(names.All(i => i.Bounds.Bottom <= 9.75f + 1e-4f));
			}
			List<string> all = Texts(rpt).SelectMany(p => p).ToList();
			// StartsWith("P") drops the quantity numbers, leaving the names to check all 60 rows
			// print once, in order.
			Assert.Equal(Enumerable.Range(0, 60).Select(i => "P" + i), Section(all, "Detail").Where(t => t.StartsWith("P")));

			rpt = Banded(Products());
			((GroupHeader)rpt.Sections["GroupHeader1"]).NewPage = NewPage.Before;
			rpt.Run();
			List<List<string>> pages = Texts(rpt);
			// Three pages, not four: group A still shares page 1 with the report header, so the
			// break before the first group adds no empty page.
			Assert.Equal(3, pages.Count);
			Assert.Equal(new[] { "A", "B", "C" }, pages.Select(p => Section(p, "GroupHeader1").Single()));
			// Page 2 holds group B only, so its details are P3 and P4.
			Assert.Equal(new[] { "P3", "P4" }, Section(pages[1], "Detail"));

			// A repeating group header prints again at the top of the next page while its group goes on.
			rpt = Banded(ThreeGroups());
			((GroupHeader)rpt.Sections["GroupHeader1"]).RepeatStyle = RepeatStyle.OnPage;
			rpt.Run();
			pages = Texts(rpt);
			// B is repeated because its group continues onto page 2; C is a new group there.
			Assert.Equal(new[] { "B", "C" }, Section(pages[1], "GroupHeader1"));
			// The repeated header prints right after the page header, at index 1.
			Assert.Equal("GroupHeader1:B", pages[1][1]);

			// A footer printed at the bottom ends its page; a header kept with its first detail moves on.
			rpt = Banded(Products());
			((GroupFooter)rpt.Sections["GroupFooter1"]).PrintAtBottom = true;
			rpt.Run();
			pages = Texts(rpt);
			// Each group footer is pushed to the bottom and ends its page: three groups give three
			// pages, and the report footer then needs a fourth.
			Assert.Equal(4, pages.Count);
			Assert.Equal(new[] { "GroupFooter1:GroupFooter1", "PageFooter:PageFooter" }, pages[0].Skip(pages[0].Count - 2));
			// Its text lies below 9.5", in the last 0.25" above the page footer.
			Assert.True(rpt.Document.Pages[0].Items.Where(i => i.Kind == PageItemKind.Text && i.SectionName == "GroupFooter1").All(i => i.Bounds.Top > 9.5f));
			// Without a report footer after it, the last footer at the bottom adds no empty page.
			rpt.Sections["ReportFooter"].Visible = false;
			rpt.Run();
			// The same report object is run again with the report footer hidden.
			Assert.Equal(3, rpt.Document.Pages.Count);

			rpt = Banded(ThreeGroups());
			// RH 2.75" + group A 5.5" = 8.25" of an 8.5" body: B's 0.25" header would fit, but its
			// first row would not, so FirstDetail moves the header to page 2.
			rpt.Sections["ReportHeader"].Height = 2.75f;
			((GroupHeader)rpt.Sections["GroupHeader1"]).GroupKeepTogether = GroupKeepTogether.FirstDetail;
			rpt.Run();
			pages = Texts(rpt);
			Assert.Equal(new[] { "A" }, Section(pages[0], "GroupHeader1"));
			Assert.Equal(new[] { "B", "C" }, Section(pages[1], "GroupHeader1"));

			// Landscape paper: 11" x 8.5", so a page holds 5.5" of body and the rows need three pages.
			rpt = Banded(ThreeGroups());
			// The printer setting applies to the next Run.
			rpt.Document.Printer.Landscape = true;
			rpt.Run();
			Assert.Equal(11f, rpt.Document.Pages[0].Width);
			Assert.Equal(3, rpt.Document.Pages.Count);
		}

		[Fact]
		public void GroupKeptTogetherMovesWholeToTheNextPage()
		{
			// Each 5.5" group (header, 20 rows, footer) that does not fit under the one before starts a page.
			ActiveReport3 rpt = Banded(ThreeGroups());
			((GroupHeader)rpt.Sections["GroupHeader1"]).GroupKeepTogether = GroupKeepTogether.All;
			// Group A fits on page 1, but B cannot fit under it, and C cannot fit under B, so each
			// starts its own page.
			rpt.Run();
			List<List<string>> pages = Texts(rpt);
			// Three pages, one per group, with the report footer fitting under C.
			Assert.Equal(3, pages.Count);
			for (int g = 0; g < 3; g++)
			{
				Assert.Equal(new[] { "ABC".Substring(g, 1) }, Section(pages[g], "GroupHeader1"));
				Assert.Equal(Enumerable.Range(g * 20, 20).Select(i => "P" + i), Section(pages[g], "Detail"));
				Assert.Single(pages[g], "GroupFooter1:GroupFooter1");
			}
			Assert.Contains("ReportFooter:ReportFooter", pages[2]);

			// A group taller than a page starts on a fresh page and goes on over the next one.
			DataTable t = Products(0);
			// Group A has 5 rows (P0-P4); group B has 40 rows, 42 bands or 10.5", more than a page
			// body, so it starts page 2 and runs into page 3.
			for (int i = 0; i < 45; i++)
				t.Rows.Add(i < 5 ? "A" : "B", "P" + i, 1.0, i);
			rpt = Banded(t);
			((GroupHeader)rpt.Sections["GroupHeader1"]).GroupKeepTogether = GroupKeepTogether.All;
			rpt.Run();
			pages = Texts(rpt);
			Assert.Equal(3, pages.Count);
			Assert.Equal(Enumerable.Range(0, 5).Select(i => "P" + i), Section(pages[0], "Detail"));
			// B's header follows the page header at index 1, so it was not left at the bottom of
			// page 1.
			Assert.Equal("GroupHeader1:B", pages[1][1]);
			Assert.Equal(Enumerable.Range(0, 45).Select(i => "P" + i), Section(pages.SelectMany(p => p).ToList(), "Detail"));
		}

		[Fact]
		public void EventsInOrderUnboundFetchDataAndNoData()
		{
			// Unbound: fields are declared in DataInitialize and filled in FetchData.
			ActiveReport3 rpt = Banded(null);
			List<string> events = new List<string>();
			int fetched = 0;
			rpt.ReportStart += (s, e) => events.Add("ReportStart");
			rpt.DataInitialize += (s, e) => { events.Add("DataInitialize"); rpt.Fields.Add("Name"); rpt.Fields.Add("Cat"); };
			// Supplies ten rows U0-U9, all in category A, then sets EOF on the eleventh call.
			rpt.FetchData += (s, e) =>
			{
				events.Add("FetchData");
				if (fetched < 10)
				{
					rpt.Fields["Name"].Value = "U" + fetched;
					rpt.Fields["Cat"].Value = "A";
					fetched++;
					e.EOF = false;
				}
				else
					e.EOF = true;
			};
			rpt.PageStart += (s, e) => events.Add("PageStart");
			rpt.PageEnd += (s, e) => events.Add("PageEnd");
			rpt.ReportEnd += (s, e) => events.Add("ReportEnd");
			rpt.NoData += (s, e) => events.Add("NoData");
			int removed = 0;
			// Counts removals, which must stay zero because Clear throws before announcing any.
			rpt.Sections["ReportFooter"].ControlRemoved += (s, e) => removed++;
			// Clearing controls while the report runs throws before any removal is announced.
			rpt.Sections["Detail"].Format += (s, e) => { events.Add("Format"); Assert.Throws<ReportException>(() => rpt.Sections["ReportFooter"].Controls.Clear()); };
			rpt.Run();
			// Checks that the throwing Clear inside Format removed nothing.
			Assert.Equal(0, removed);
			List<string> all = Texts(rpt).SelectMany(p => p).ToList();
			Assert.Equal(Enumerable.Range(0, 10).Select(i => "U" + i), Section(all, "Detail"));
			// Drops an event equal to the one just before it, then compares the first and last
			// five steps: the first FetchData comes before PageStart, and the run ends with the
			// EOF FetchData, PageEnd and ReportEnd, with no NoData.
			List<string> steps = events.Where((e, i) => i == 0 || events[i - 1] != e).ToList();
			Assert.Equal(new[] { "ReportStart", "DataInitialize", "FetchData", "PageStart", "Format", "FetchData", "Format", "FetchData", "PageEnd", "ReportEnd" }, steps.Take(5).Concat(steps.Skip(steps.Count - 5)));

			// An empty table: no detail prints, NoData fires once, yet the report footer still
			// prints.
			rpt = Banded(Products(0));
			int noData = 0;
			rpt.NoData += (s, e) => noData++;
			rpt.Run();
			all = Texts(rpt).SelectMany(p => p).ToList();
			Assert.Equal(1, noData);
			Assert.Empty(Section(all, "Detail"));
			Assert.Contains("ReportFooter:ReportFooter", all);

			// Unbound, a first FetchData that sets EOF leaves the report empty too.
			rpt = Banded(null);
			// The first fetch already ends the data.
			rpt.FetchData += (s, e) => e.EOF = true;
			rpt.NoData += (s, e) => noData++;
			rpt.Run();
			// The counter is shared with the previous report, so two means this run fired NoData
			// once.
			Assert.Equal(2, noData);
			Assert.Empty(Section(Texts(rpt).SelectMany(p => p).ToList(), "Detail"));
		}

		[Fact]
		public void BookmarksAddedInFormatReachThePagesAndTheViewersContents()
		{
			ActiveReport3 rpt = Banded(Products(4));
			Section detail = rpt.Sections["Detail"];
			// Runs once per row, bookmarking each product by name.
			detail.Format += (s, e) =>
			{
				detail.AddBookmark("Product " + rpt.Fields["Name"].Value);
				// P1 also adds an empty-text bookmark, which must reach neither the pages nor the
				// contents list.
				if (rpt.Fields["Name"].Value.Equals("P1"))
					detail.AddBookmark("");
			};
			rpt.Run();
			string[] want = { "Product P0", "Product P1", "Product P2", "Product P3" };
			Assert.Equal(want, rpt.Document.Pages.SelectMany(p => p.Items)
				.Where(i => i.Kind == PageItemKind.Bookmark).Select(i => i.Text));
			// The viewer builds its contents tree from the document's bookmarks; the expected list
			// is the same four names.
			using (DataDynamics.ActiveReports.Viewer.Viewer viewer = new DataDynamics.ActiveReports.Viewer.Viewer())
			{
				viewer.Document = rpt.Document;
				Assert.Equal(want, viewer.TableOfContents.Nodes.Cast<System.Windows.Forms.TreeNode>().Select(n => n.Text));
			}
		}

		/// <summary>
		/// Mirrors the Products columns so a List&lt;Product&gt; offers the same field names as the
		/// table.
		/// </summary>
		public class Product
		{
			public string Cat { get; set; }
			public string Name { get; set; }
			public double Price { get; set; }
			public int Quantity { get; set; }
		}

		[Fact]
		public void DataSourcesGiveTheSameRowsAndExpressionsCompute()
		{
			DataTable table = Products();
			DataSet ds = new DataSet();
			// The first table keeps the name Products and has only 2 rows, so picking the wrong
			// member would show up in the rows.
			ds.Tables.Add(Products(2));
			DataTable second = table.Copy();
			// Renamed because a DataSet does not accept two tables with the same name.
			second.TableName = "Second";
			ds.Tables.Add(second);
			List<Product> list = table.Rows.Cast<DataRow>().Select(r => new Product { Cat = (string)r["Cat"], Name = (string)r["Name"], Price = (double)r["Price"], Quantity = (int)r["Quantity"] }).ToList();
			// The XML records name their fields only as elements, which the expressions must reach too.
			XMLDataSource xml = new XMLDataSource(null, "//Item");
			// Invariant culture keeps prices such as 1.5 written with a point in the XML.
			xml.LoadXML("<Items>" + string.Concat(list.Select(p => string.Format(System.Globalization.CultureInfo.InvariantCulture,
				"<Item><Cat>{0}</Cat><Name>{1}</Name><Price>{2}</Price><Quantity>{3}</Quantity></Item>", p.Cat, p.Name, p.Price, p.Quantity))) + "</Items>");
			// Six kinds of source over the same six rows; the first result becomes the reference
			// for the rest.
			object[] sources = { table, ds, new DataView(table), table.CreateDataReader(), list, xml };
			List<string> expected = null;
			foreach (object source in sources)
			{
				ActiveReport3 rpt = Banded(source);
				// Selects the six-row copy instead of the two-row first table.
				if (source is DataSet)
					rpt.DataMember = "Second";
				// Tall enough for name, amount and title boxes, at 0, 0.25" and 0.5".
				rpt.Sections["Detail"].Height = 0.75f;
				Box(rpt.Sections["Detail"], "txtAmount", "=Price * Quantity", 0.25f);
				// A leading = marks an expression; param:Title reads the parameter, which is
				// joined with the row's name.
				Box(rpt.Sections["Detail"], "txtShop", "=param:Title + \"/\" + Name", 0.5f);
				// Without =, the field names the parameter directly.
				Box(rpt.Sections["ReportHeader"], "txtTitle", "param:Title");
				Parameter title = new Parameter();
				title.Key = "Title";
				title.DefaultValue = "Stock";
				rpt.Parameters.Add(title);
				rpt.Run();
				List<string> all = Texts(rpt).SelectMany(p => p).ToList();
				// The source type name is prefixed on both sides so a failure shows which source
				// broke.
				Assert.Equal(source.GetType().Name + ":Stock", source.GetType().Name + ":" + string.Join(",", Section(all, "ReportHeader")));
				List<string> rows = Section(all, "Detail");
				if (expected == null)
				{
					expected = rows;
					// Row 0: P0, 1.5 * 1 = 1.5, Stock/P0; row 1 starts P1, 3 * 2 = 6; Replace
					// turns a decimal comma into a point.
					Assert.Equal(new[] { "P0", "1.5", "Stock/P0", "P1", "6" }, rows.Take(5).Select(t => t.Replace(',', '.')));
				}
				else
					Assert.Equal(expected, rows);
				// Only the list and the XML source are run a second time.
				if (source is List<Product>)
				{
					// A list is read again from its first item on the next run.
					rpt.Run();
					Assert.Equal(expected, Section(Texts(rpt).SelectMany(p => p).ToList(), "Detail"));
				}
				if (source is XMLDataSource)
				{
					// A new pattern picks its records from the loaded document on the next run.
					xml.RecordsetPattern = "//Item[Cat='B']";
					// The second run must print only the B items, P3 and P4; the filter drops
					// amounts and "Stock/..." entries.
					rpt.Run();
					Assert.Equal(new[] { "P3", "P4" }, Section(Texts(rpt).SelectMany(p => p).ToList(), "Detail").Where(t => t.StartsWith("P")));
				}
			}
		}

		[Fact]
		public void CancelInPageEndAndRunTwice()
		{
			ActiveReport3 rpt = Banded(ThreeGroups());
			// Cancelling at the end of the first page keeps just that page.
			rpt.PageEnd += (s, e) => rpt.Cancel();
			int ends = 0;
			rpt.ReportEnd += (s, e) => ends++;
			rpt.Run();
			Assert.Single(rpt.Document.Pages);
			// ReportEnd still fires once for the cancelled run.
			Assert.Equal(1, ends);
			// Added to the same report, so the next run is cancelled before any page is made.
			rpt.ReportStart += (s, e) => rpt.Cancel();
			rpt.Run();
			Assert.Empty(rpt.Document.Pages);
			// ReportEnd fires for the second cancelled run as well.
			Assert.Equal(2, ends);

			rpt = Banded(ThreeGroups());
			TextBox total = Box(rpt.Sections["ReportFooter"], "txtTotal", "Price");
			total.SummaryType = SummaryType.GrandTotal;
			// A grand total and a growing detail: the second run must yield the same texts as the
			// first, so neither may carry over from the earlier run.
			rpt.Sections["Detail"].CanGrow = true;
			rpt.Run();
			List<List<string>> first = Texts(rpt);
			rpt.Run();
			Assert.Equal(first, Texts(rpt));
		}

		[Fact]
		public void SubReportPrintsItsRowsInsideEachParentRow()
		{
			DataTable lines = new DataTable();
			lines.Columns.Add("Item", typeof(string));
			lines.Rows.Add("x");
			lines.Rows.Add("y");
			ActiveReport3 child = new ActiveReport3();
			// The child has one detail section and no headers or footers.
			child.Sections.Insert(0, SectionType.Detail, "ChildDetail");
			child.Sections["ChildDetail"].Height = 0.25f;
			Box(child.Sections["ChildDetail"], "txtItem", "Item");
			child.DataSource = lines;

			// Three parent rows, each running the two-row child.
			ActiveReport3 rpt = Banded(Products(3));
			SubReport sub = new SubReport();
			sub.Name = "sub";
			sub.Location = new PointF(0f, 0.25f);
			// Placed under txtName with a 0.1" design height; the 0.35" detail holds both.
			sub.Size = new SizeF(4f, 0.1f);
			sub.Report = child;
			rpt.Sections["Detail"].Controls.Add(sub);
			rpt.Sections["Detail"].Height = 0.35f;
			rpt.Run();
			// Detail captions are excluded so the list alternates parent names and child items.
			List<PageItem> texts = rpt.Document.Pages[0].Items.Where(t => t.Kind == PageItemKind.Text && (t.SectionName == "Detail" || t.SectionName == "ChildDetail") && t.Text != "Detail").OrderBy(t => t.Bounds.Top).ToList();
			Assert.Equal(new[] { "P0", "x", "y", "P1", "x", "y", "P2", "x", "y" }, texts.Select(t => t.Text));
			// Each parent row grows by the subreport's two 0.25" rows less its 0.1" design height.
			Assert.Equal(0.25f, texts[1].Bounds.Top - texts[0].Bounds.Top, 3);
			// P1 starts one grown row later: 0.35 + (2 * 0.25 - 0.1) = 0.75.
			Assert.Equal(0.35f + 0.4f, texts[3].Bounds.Top - texts[0].Bounds.Top, 3);

			// 50 subreport rows under each of two parent rows go on over the next pages, each once.
			for (int i = 2; i < 50; i++)
				lines.Rows.Add("L" + i);
			// Reuses the same subreport control and child report, now with 50 rows.
			rpt = Banded(Products(2));
			rpt.Sections["Detail"].Controls.Add(sub);
			rpt.Sections["Detail"].Height = 0.35f;
			rpt.Run();
			List<string> all = Texts(rpt).SelectMany(p => p).ToList();
			// x, y, then L2 to L49: 50 child items per parent row.
			List<string> expected = new[] { "x", "y" }.Concat(Enumerable.Range(2, 48).Select(i => "L" + i)).ToList();
			// Keeps child items and parent names in print order, without prefixes.
			Assert.Equal(new[] { "P0" }.Concat(expected).Concat(new[] { "P1" }).Concat(expected), all.Where(t => t.StartsWith("ChildDetail:") || t.StartsWith("Detail:P")).Select(t => t.Substring(t.IndexOf(':') + 1)));
			// No text on any page ends below 10".
			Assert.True(rpt.Document.Pages.All(p => p.Items.Where(i => i.Kind == PageItemKind.Text).All(i => i.Bounds.Bottom <= 10f + 1e-4f)));
		}

		[Fact]
		public void LayoutRulesGrowthSplitsAndBandsWithoutFooter()
		{
			// A page header without a page footer; a growing text box pushes the box below it down.
			ActiveReport3 rpt = new ActiveReport3();
			rpt.Sections.Insert(0, SectionType.Detail, "Detail");
			rpt.Sections.InsertPageHF();
			// Insert gives [Detail], InsertPageHF gives [PageHeader, Detail, PageFooter], and
			// RemoveAt(2) drops the page footer.
			rpt.Sections.RemoveAt(2);
			rpt.Sections["Detail"].Height = 0.5f;
			TextBox text = Box(rpt.Sections["Detail"], "txtName", "Name");
			// A 0.5"-wide box forces the long name to wrap and grow.
			text.Size = new SizeF(0.5f, 0.2f);
			// 0.1" below the name box, which ends at 0.2".
			Box(rpt.Sections["Detail"], "txtQty", "Quantity", 0.3f);
			// A second growing box beside the first: the box below moves by the larger growth, not the sum.
			TextBox beside = Box(rpt.Sections["Detail"], "txtBeside", "Name");
			beside.Location = new PointF(1f, 0f);
			beside.Size = text.Size;
			DataTable t = Products(1);
			t.Rows[0]["Name"] = "one two three four five six seven eight nine ten";
			rpt.DataSource = t;
			rpt.Run();
			List<PageItem> items = rpt.Document.Pages[0].Items.Where(i => i.Kind == PageItemKind.Control && i.SectionName == "Detail").ToList();
			Assert.True(items[0].Bounds.Height > 0.5f);
			// The quantity box keeps its 0.1" gap below the grown name box.
			Assert.Equal(items[0].Bounds.Bottom + 0.1f, items[1].Bounds.Top, 3);

			// A page footer without a page header shows its bound field from the first page on.
			rpt = Banded(ThreeGroups());
			rpt.Sections.Remove(rpt.Sections["PageHeader"]);
			// Bound to Name, the footer shows the first row's value on page 1.
			Box(rpt.Sections["PageFooter"], "txtFoot", "Name");
			rpt.Run();
			Assert.Equal(new[] { "P0" }, Section(Texts(rpt)[0], "PageFooter"));

			// A report header taller than a page is cut between its controls and goes on over the next pages.
			rpt = Banded(Products(1));
			Section header = rpt.Sections["ReportHeader"];
			// 20" high with a box every inch, more than two page bodies.
			header.Height = 20f;
			for (int i = 0; i < 20; i++)
				Box(header, "txtLine" + i, "Name", i);
			rpt.Run();
			List<List<string>> pages = Texts(rpt);
			Assert.Equal(3, pages.Count);
			// Each of the 20 boxes prints once across the three pages.
			Assert.Equal(20, pages.Sum(p => Section(p, "ReportHeader").Count));
			Assert.True(rpt.Document.Pages.All(p => p.Items.Where(i => i.Kind == PageItemKind.Text && i.SectionName == "ReportHeader").All(i => i.Bounds.Bottom <= 9.75f + 1e-4f)));
			// The one detail row follows the end of the header on page 3.
			Assert.Equal(new[] { "P0" }, Section(pages[2], "Detail"));
			// The last piece is clipped to the rest of the section, not to a negative height.
			Assert.DoesNotContain(rpt.Document.Pages[2].Items, i => i.Kind == PageItemKind.IntersectClip && i.Bounds.Height <= 0);

			// A one-line text box taller than a page draws its line on the first piece only.
			rpt = Banded(Products(1));
			rpt.Sections["ReportHeader"].Height = 14f;
			// A single 14" box: the header spans two pages, but its one line of text prints only
			// once.
			Box(rpt.Sections["ReportHeader"], "txtTall", "Name").Size = new SizeF(3f, 14f);
			rpt.Run();
			Assert.Equal(2, rpt.Document.Pages.Count);
			Assert.Single(Texts(rpt).SelectMany(p => Section(p, "ReportHeader")));
		}

		[Fact]
		public void SubtotalNamingTheGroupFooterResetsPerGroup()
		{
			ActiveReport3 rpt = Banded(Products());
			TextBox sub = Box(rpt.Sections["GroupFooter1"], "txtSub", "Quantity");
			sub.SummaryType = SummaryType.SubTotal;
			// Naming the footer instead of the header still resets per group: A 1+2+3 = 6, B 4+5 =
			// 9, C 6.
			sub.SummaryGroup = "GroupFooter1";
			rpt.Run();
			Assert.Equal(new[] { "6", "9", "6" }, Section(Texts(rpt).SelectMany(p => p).ToList(), "GroupFooter1"));
		}

		[Fact]
		public void ScriptMethodsRunOnSectionAndReportEvents()
		{
			ActiveReport3 rpt = Banded(Products(2));
			// ReportStart sets rows to 100, and each Detail_Format increments it and writes "<S",
			// the count, "/" and the page number into txtName, HTML-encoded.
			rpt.Script = "int rows;\npublic void ActiveReport_ReportStart() { rows = 100; }\n"
				+ "public void Detail_Format() { rows++; ((DataDynamics.ActiveReports.TextBox)Detail.Controls[\"txtName\"]).Text = System.Web.HttpUtility.HtmlEncode(\"<S\" + rows + \"/\" + rpt.PageNumber); }";
			// The script reaches the assemblies the report references.
			rpt.ReferencedObjects.Add(typeof(System.Web.HttpUtility).Assembly);
			rpt.Run();
			// Two rows give 101 and 102 on page 1, with "<" encoded as "&lt;".
			Assert.Equal(new[] { "&lt;S101/1", "&lt;S102/1" }, Section(Texts(rpt)[0], "Detail"));
		}

		[Fact]
		public void DetailColumnsDownAcrossAndAcrossDown()
		{
			foreach (ColumnDirection direction in new[] { ColumnDirection.DownAcross, ColumnDirection.AcrossDown })
			{
				ActiveReport3 rpt = new ActiveReport3();
				rpt.Sections.Insert(0, SectionType.Detail, "Detail");
				rpt.Sections.InsertReportHF();
				Detail detail = (Detail)rpt.Sections["Detail"];
				detail.Height = 0.25f;
				// Two 3" columns 0.5" apart; the name box is 1" wide.
				detail.ColumnCount = 2;
				detail.ColumnSpacing = 0.5f;
				detail.ColumnDirection = direction;
				Box(detail, "txtName", "Name").Size = new SizeF(1f, 0.2f);
				Box(rpt.Sections["ReportFooter"], "txtEnd", "Name");
				// 40 rows: 35 fill a column, so five spill into the second column.
				rpt.DataSource = Products(40);
				rpt.Run();
				// 35 rows fill a column under the 0.25" report header; two 3" columns 0.5" apart.
				List<PageItem> names = rpt.Document.Pages[0].Items.Where(i => i.Kind == PageItemKind.Text && i.SectionName == "Detail").ToList();
				Assert.Equal(40, names.Count);
				for (int row = 0; row < 40; row++)
				{
					int col = direction == ColumnDirection.DownAcross ? row / 35 : row % 2;
					int line = direction == ColumnDirection.DownAcross ? row % 35 : row / 2;
					PageItem name = names.Single(n => n.Text == "P" + row);
					// Left = 1" margin + col * 3.5", so column 1 starts at 4.5".
					Assert.InRange(name.Bounds.Left - (1f + col * 3.5f), 0f, 0.02f);
					// Top = 1" margin + 0.25" report header + line * 0.25"; row 37 down-across
					// sits at 1.75".
					Assert.InRange(name.Bounds.Top - (1.25f + line * 0.25f), 0f, 0.02f);
				}
				// The report footer goes under the lower column.
				PageItem end = rpt.Document.Pages.Last().Items.Single(i => i.Kind == PageItemKind.Text && i.SectionName == "ReportFooter");
				Assert.Equal(direction == ColumnDirection.DownAcross ? 2 : 1, rpt.Document.Pages.Count);
				Assert.InRange(end.Bounds.Top - (direction == ColumnDirection.DownAcross ? 1f : 6.25f), 0f, 0.02f);
			}

			// A group footer with NewColumn.After sends the next group to the next column, then page.
			ActiveReport3 groups = Banded(Products());
			Detail d = (Detail)groups.Sections["Detail"];
			d.ColumnCount = 2;
			d.ColumnSpacing = 0.5f;
			((GroupFooter)groups.Sections["GroupFooter1"]).NewColumn = NewColumn.After;
			groups.Run();
			// A, B and C each want a new column: A and B fill page 1's two columns, so C goes to
			// page 2.
			Assert.Equal(2, groups.Document.Pages.Count);
			PageItem b = groups.Document.Pages[0].Items.Single(i => i.Kind == PageItemKind.Text && i.Text == "B");
			// B starts the second column, at 4.5".
			Assert.InRange(b.Bounds.Left - 4.5f, 0f, 0.02f);
			Assert.Equal(new[] { "C" }, Section(Texts(groups)[1], "GroupHeader1"));
		}

		[Fact]
		public void GroupKeptInOneColumnStartsTheNextColumn()
		{
			// Group A fills 27 of the column's 33 rows; group B (12 rows) goes whole to the second column.
			DataTable t = Products(0);
			// Rows 0-24 are A and 25-34 are B; with header, footer and captions, B's 12 bands fit
			// in one column.
			for (int i = 0; i < 35; i++)
				t.Rows.Add(i < 25 ? "A" : "B", "P" + i, 1.0, i);
			ActiveReport3 rpt = Banded(t);
			Detail detail = (Detail)rpt.Sections["Detail"];
			detail.ColumnCount = 2;
			detail.ColumnSpacing = 0.5f;
			GroupHeader gh = (GroupHeader)rpt.Sections["GroupHeader1"];
			// The group header and footer are laid out in columns; ColumnGroupKeepTogether keeps
			// each group in one column.
			gh.ColumnLayout = true;
			gh.ColumnGroupKeepTogether = true;
			((GroupFooter)rpt.Sections["GroupFooter1"]).ColumnLayout = true;
			rpt.Run();
			Assert.Single(rpt.Document.Pages);
			List<PageItem> texts = rpt.Document.Pages[0].Items.Where(i => i.Kind == PageItemKind.Text).ToList();
			PageItem hb = texts.Single(i => i.Text == "B");
			Assert.InRange(hb.Bounds.Left - 4.5f, 0f, 0.02f);
			// B's header heads the second column at 1" + 0.25" report header + 0.25" page header.
			Assert.InRange(hb.Bounds.Top - 1.5f, 0f, 0.02f);
			// Every detail row from P25 on lies right of 4", in the second column, and every
			// earlier row lies left of it.
			Assert.All(texts.Where(i => i.SectionName == "Detail" && i.Text != "Detail"), i => Assert.Equal(int.Parse(i.Text.Substring(1)) >= 25, i.Bounds.Left > 4f));
		}
	}
}
