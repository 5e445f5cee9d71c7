using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using Xunit;

namespace ReportEngine.Tests
{
	public class ReportRunTests
	{
		// Cat A: 3 rows, B: 2 rows, C: 1 row.
		static DataTable Products(int rows = 6)
		{
			DataTable t = new DataTable("Products");
			t.Columns.Add("Cat", typeof(string));
			t.Columns.Add("Name", typeof(string));
			t.Columns.Add("Price", typeof(double));
			t.Columns.Add("Quantity", typeof(int));
			string[] cats = { "A", "A", "A", "B", "B", "C" };
			for (int i = 0; i < rows; i++)
				t.Rows.Add(i < cats.Length ? cats[i] : "Z", "P" + i, 1.5 * (i + 1), i + 1);
			return t;
		}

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
			rpt.Sections.InsertReportHF();
			rpt.Sections.Insert(1, SectionType.Detail, "Detail");
			rpt.Sections.InsertPageHF();
			rpt.Sections.InsertGroupHF();
			foreach (Section s in rpt.Sections)
			{
				s.Height = 0.25f;
				Caption(s, "lbl" + s.Name, s.Name);
			}
			rpt.Sections["Detail"].Height = detailHeight;
			((GroupHeader)rpt.Sections["GroupHeader1"]).DataField = "Cat";
			Box(rpt.Sections["GroupHeader1"], "txtCat", "Cat");
			Box(rpt.Sections["Detail"], "txtName", "Name");
			rpt.DataSource = data;
			return rpt;
		}

		// The texts drawn on each page, top to bottom, as "Section:text".
		static List<List<string>> Texts(ActiveReport3 rpt)
		{
			List<List<string>> pages = new List<List<string>>();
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
			Assert.Single(pages);
			Assert.Equal(new[] {
				"ReportHeader:ReportHeader", "PageHeader:PageHeader",
				"GroupHeader1:A", "GroupHeader1:GroupHeader1", "Detail:P0", "Detail:Detail", "Detail:P1", "Detail:Detail", "Detail:P2", "Detail:Detail", "GroupFooter1:GroupFooter1",
				"GroupHeader1:B", "GroupHeader1:GroupHeader1", "Detail:P3", "Detail:Detail", "Detail:P4", "Detail:Detail", "GroupFooter1:GroupFooter1",
				"GroupHeader1:C", "GroupHeader1:GroupHeader1", "Detail:P5", "Detail:Detail", "GroupFooter1:GroupFooter1",
				"ReportFooter:ReportFooter", "PageFooter:PageFooter" }, pages[0]);
		}
	}
}
