/*
 * Builds a report in code, saves its layout to XML and loads it into a new report. It then checks
 * that sections, controls, parameters, calculated fields and data source settings survive, that
 * saving again gives identical XML, and that both reports print the same page text. Other tests
 * load hand-written layouts to check legacy name repair, data source entries inside sections and
 * layout errors. The last test opens the example program's form and pages its viewer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.DataSources;
using DataDynamics.ActiveReports.Document;
using Xunit;
using Label = DataDynamics.ActiveReports.Label;
using TextBox = DataDynamics.ActiveReports.TextBox;

namespace ReportEngine.Tests
{
	public class LayoutTests
	{
		/// <summary>
		/// Starts at the test assembly's folder, from its CodeBase URI, and goes five levels up to
		/// the examples folder.
		/// </summary>
		static readonly string ExampleDir = Path.Combine(Path.GetDirectoryName(new Uri(typeof(LayoutTests).Assembly.CodeBase).LocalPath), "..", "..", "..", "..", "..", "examples", "OrdersPreview");
		static readonly string ExampleLayout = Path.GetFullPath(Path.Combine(ExampleDir, "Orders.rpx"));

		/// <summary>
		/// Three rows in two countries. France's totals are 3 × 12.5 = 37.5 and 2 × 9.75 = 19.5, so
		/// its subtotal is 57; Italy's total is 6 × 2.25 = 13.5.
		/// </summary>
		static DataTable Orders()
		{
			DataTable t = new DataTable("Orders");
			t.Columns.Add("Country", typeof(string));
			t.Columns.Add("Product", typeof(string));
			t.Columns.Add("Qty", typeof(int));
			t.Columns.Add("Price", typeof(double));
			t.Rows.Add("France", "Brie", 3, 12.5);
			t.Rows.Add("France", "Camembert", 2, 9.75);
			t.Rows.Add("Italy", "Pasta", 6, 2.25);
			return t;
		}

		/// <summary>
		/// A text box bound to dataField, 1.5 × 0.2 in, at the given left and top 0.
		/// </summary>
		static TextBox Field(string name, string dataField, float left)
		{
			TextBox t = new TextBox();
			t.Name = name;
			t.DataField = dataField;
			t.Location = new System.Drawing.PointF(left, 0f);
			t.Size = new System.Drawing.SizeF(1.5f, 0.2f);
			return t;
		}

		static ActiveReport3 BuildInCode()
		{
			// Sections are added in print order. Country groups the rows, each detail row shows
			// Product and the calculated Total, the group footer sums Total per ghCountry as
			// "0.00", and the page footer shows the Title parameter's default without prompting.
			ActiveReport3 rpt = new ActiveReport3();
			rpt.Sections.Add(SectionType.PageHeader, "PageHeader");
			Section gh = rpt.Sections.Add(SectionType.GroupHeader, "ghCountry");
			Section detail = rpt.Sections.Add(SectionType.Detail, "Detail");
			Section gf = rpt.Sections.Add(SectionType.GroupFooter, "gfCountry");
			rpt.Sections.Add(SectionType.PageFooter, "PageFooter");
			Label title = new Label();
			title.Name = "lblTitle";
			title.Text = "Orders";
			title.Size = new System.Drawing.SizeF(3f, 0.3f);
			rpt.Sections["PageHeader"].Controls.Add(title);
			Line line = new Line();
			line.Name = "lineTop";
			line.X1 = 0f; line.Y1 = 0.3f; line.X2 = 6f; line.Y2 = 0.3f;
			rpt.Sections["PageHeader"].Controls.Add(line);
			((GroupHeader)gh).DataField = "Country";
			gh.Controls.Add(Field("txtCountry", "Country", 0f));
			detail.Controls.Add(Field("txtProduct", "Product", 0f));
			detail.Controls.Add(Field("txtTotal", "Total", 2f));
			TextBox sum = Field("txtSum", "Total", 2f);
			sum.SummaryType = SummaryType.SubTotal;
			sum.SummaryGroup = "ghCountry";
			sum.OutputFormat = "0.00";
			gf.Controls.Add(sum);
			rpt.Sections["PageFooter"].Controls.Add(Field("txtTitle", "param:Title", 0f));
			ReportInfo info = new ReportInfo();
			info.Name = "riNew";
			rpt.Sections["PageFooter"].Controls.Add(info);
			Parameter p = new Parameter();
			p.Key = "Title";
			p.DefaultValue = "Orders";
			p.PromptUser = false;
			rpt.Parameters.Add(p);
			Field total = new Field();
			total.Name = "Total";
			total.Formula = "=Qty * Price";
			total.FieldType = FieldTypeEnum.Double;
			rpt.CalculatedFields.Add(total);
			// This data source is only saved and loaded; both reports get a DataTable before
			// running.
			rpt.DataSource = new OleDBDataSource("Provider=x;Data Source=y", "select * from Orders", 30);
			return rpt;
		}

		static string Save(ActiveReport3 rpt)
		{
			MemoryStream ms = new MemoryStream();
			rpt.SaveLayout(ms);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		static ActiveReport3 Load(string xml)
		{
			ActiveReport3 rpt = new ActiveReport3();
			rpt.LoadLayout(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
			return rpt;
		}

		static string Text(PageItem item)
		{
			// Gives the item's Text, else its Lines joined by spaces, else null; Pages skips items
			// whose text is null.
			return item.Text ?? (item.Lines != null ? string.Join(" ", item.Lines) : null);
		}

		/// <summary>Each page as "control=text" entries in drawing order.</summary>
		static List<string> Pages(ActiveReport3 rpt)
		{
			return rpt.Document.Pages.Select(pg => string.Join("|", pg.Items.Where(i => Text(i) != null).Select(i => i.ControlName + "=" + Text(i)))).ToList();
		}

		[Fact]
		public void RoundTripKeepsSectionsControlsSettingsAndPages()
		{
			ActiveReport3 first = BuildInCode();
			string xml = Save(first);
			// The connection string is saved under ConnectE and is not found as plain text in the
			// XML, yet the loaded data source returns it unchanged.
			Assert.Contains("ConnectE=", xml);
			Assert.DoesNotContain("Data Source=y", xml);

			ActiveReport3 second = Load(xml);
			// Saving the loaded report again must give identical XML.
			Assert.Equal(xml, Save(second));
			Assert.Equal(new[] { "PageHeader", "ghCountry", "Detail", "gfCountry", "PageFooter" }, Enumerable.Range(0, second.Sections.Count).Select(i => second.Sections[i].Name));
			Assert.Equal("Country", ((GroupHeader)second.Sections["ghCountry"]).DataField);
			TextBox sum = (TextBox)second.Sections["gfCountry"].Controls["txtSum"];
			Assert.Equal(SummaryType.SubTotal, sum.SummaryType);
			Assert.Equal("ghCountry", sum.SummaryGroup);
			Assert.IsType<Line>(second.Sections["PageHeader"].Controls["lineTop"]);
			// A new ReportInfo is multiline by default, so nothing is written for it.
			Assert.True(((ReportInfo)second.Sections["PageFooter"].Controls["riNew"]).MultiLine);
			Assert.Equal("Orders", second.Parameters["Title"].DefaultValue);
			Assert.Equal("=Qty * Price", second.CalculatedFields["Total"].Formula);
			OleDBDataSource ds = (OleDBDataSource)second.DataSource;
			Assert.Equal("Provider=x;Data Source=y", ds.ConnectionString);
			Assert.Equal("select * from Orders", ds.SQL);

			// Both reports run on the same table so their pages can be compared; Brie's total is
			// 37.5 and France's subtotal prints as 57.00.
			first.DataSource = Orders();
			second.DataSource = Orders();
			first.Run();
			second.Run();
			List<string> pages = Pages(first);
			Assert.Equal(pages, Pages(second));
			Assert.Contains("txtTotal=37.5", pages[0]);
			Assert.Contains("txtSum=57.00", pages[0]);

			// A white section, its height in twips and a default rounded rectangle come back as they were.
			ActiveReport3 white = Load("<Report><Sections><Section Type=\"Detail\" Name=\"Detail\" Height=\"1008\" BackStyle=\"1\">"
				+ "<Control Type=\"AR.Shape\" Name=\"sh\" Left=\"0\" Top=\"0\" Width=\"1440\" Height=\"1440\" Shape=\"2\" /></Section></Sections></Report>");
			// 1008 twips is 0.7 in; the colour is checked on the loaded section before it is saved
			// again.
			Assert.Equal(System.Drawing.Color.White, white.Sections[0].BackColor);
			xml = Save(white);
			Assert.Contains("Height=\"1008\" BackStyle=\"1\">", xml);
			Assert.DoesNotContain("RoundingRadius", xml);
		}

		[Fact]
		public void LegacyLayoutMendsControlNames()
		{
			// Without a Version the layout is legacy: control names are made valid identifiers.
			string label = "<Control Type=\"AR.Label\" Name=\"lbl-1\" Left=\"0\" Top=\"0\" Width=\"720\" Height=\"240\" />";
			string layout = "<Report{0}><Sections><Section Type=\"Detail\" Name=\"Detail\" Height=\"300\">" + label + "</Section></Sections></Report>";
			Assert.Equal("lbl_1", Load(string.Format(layout, "")).Sections["Detail"].Controls[0].Name);
			Assert.Equal("lbl-1", Load(string.Format(layout, " Version=\"3.1\"")).Sections["Detail"].Controls[0].Name);
			// The older OLE and ActiveX entries load as an OLE object.
			Assert.IsType<OleObject>(Load(string.Format(layout.Replace("AR.Label", "AR.OLE"), "")).Sections["Detail"].Controls[0]);
		}

		[Fact]
		public void LayoutMistakesGiveTheirOwnErrors()
		{
			// The AR.XML entry inside the section becomes the report's XML data source, not a
			// control, so the section keeps only txtProduct. With no file set, Run fails with the
			// data source's message.
			string xml = "<Report><Sections><Section Type=\"Detail\" Name=\"Detail\" Height=\"300\">"
				+ "<Control Type=\"AR.XML\" RecordsetPattern=\"//Order\" />"
				+ "<Control Type=\"AR.Field\" Name=\"txtProduct\" DataField=\"Product\" Left=\"0\" Top=\"0\" Width=\"1440\" Height=\"280\" />"
				+ "</Section></Sections></Report>";
			ActiveReport3 rpt = Load(xml);
			Assert.Single(rpt.Sections["Detail"].Controls);
			Assert.Equal("//Order", ((XMLDataSource)rpt.DataSource).RecordsetPattern);
			ReportDataException e = Assert.Throws<ReportDataException>(() => rpt.Run());
			Assert.Equal("FileURL not set or empty", e.Message);

			// A group header without its footer is refused with the sections' own error.
			ReportException bad = Assert.Throws<ReportException>(() => Load("<Report><Sections><Section Type=\"GroupHeader\" Name=\"gh\" /><Section Type=\"Detail\" Name=\"Detail\" /></Sections></Report>"));
			Assert.Contains("Invalid Report Layout Structure", bad.Message);
			// Loaded into a report holding only a report header and footer, the detail goes between them.
			rpt = new ActiveReport3();
			rpt.Sections.InsertReportHF();
			rpt.LoadLayout(new MemoryStream(Encoding.UTF8.GetBytes("<Report><Sections><Section Type=\"ReportHeader\" Name=\"RH\" />"
				+ "<Section Type=\"Detail\" Name=\"Det\" /><Section Type=\"ReportFooter\" Name=\"RF\" /></Sections></Report>")));
			Assert.Equal(SectionType.Detail, rpt.Sections["Det"].Type);
		}

		[Fact]
		public void ExampleProgramPreviewsPageOneThenTwo()
		{
			// DoEvents lets the form finish showing before the viewer is read. The three-page
			// document starts at index 0, shown as "1 / 3", and clicking the ">" item moves to
			// index 1 and "2 / 3". The form is closed in finally so a failed check does not leave
			// it open.
			Form form = OrdersPreview.Program.Open(ExampleLayout);
			try
			{
				Application.DoEvents();
				Assert.True(form.Visible);
				DataDynamics.ActiveReports.Viewer.Viewer viewer = form.Controls.OfType<DataDynamics.ActiveReports.Viewer.Viewer>().Single();
				Assert.Equal(3, viewer.Document.Pages.Count);
				ToolStripLabel pageLabel = viewer.Toolbar.Items.OfType<ToolStripLabel>().Single();
				Assert.Equal(0, viewer.ReportViewer.CurrentPage);
				Assert.Equal("1 / 3", pageLabel.Text);
				viewer.Toolbar.Items.Cast<ToolStripItem>().Single(i => i.Text == ">").PerformClick();
				Application.DoEvents();
				Assert.Equal(1, viewer.ReportViewer.CurrentPage);
				Assert.Equal("2 / 3", pageLabel.Text);
			}
			finally
			{
				form.Close();
			}
		}
	}
}
