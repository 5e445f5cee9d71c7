/*
 * Checks the data side of the report engine: query markers filled from a ParameterCollection,
 * Field settings surviving a write and read of layout XML, and ActiveReport3 runs whose detail
 * text boxes bind to list properties, dotted paths, expressions and calculated fields. Rows adds
 * the detail section and boxes, records the box texts on each Format event and runs the report.
 * Each report test therefore sets only its data source and calculated fields before calling it.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml;
using DataDynamics.ActiveReports;
using Xunit;

namespace ReportEngine.Tests
{
	// Tests of the data types that compile only with the report class.
	public class DataReportTests
	{
		[Fact]
		public void QueryMarkersTakeParameterValuesOrTheirDefault()
		{
			// The marker holds a key, a prompt and a default separated by bars, and ParseQuery
			// creates the Country parameter from it.
			const string sql = "SELECT * FROM Orders WHERE Country='<%Country|Which country?|UK%>'";
			var parameters = new ParameterCollection(null);
			parameters.ParseQuery(sql);
			parameters["Country"].Value = "France";
			Assert.Equal("SELECT * FROM Orders WHERE Country='France'", ParamQuery.Build(null, parameters, sql, false));
			// A fresh collection has no Country value, so the default UK fills the marker.
			Assert.Equal("SELECT * FROM Orders WHERE Country='UK'", ParamQuery.Build(null, new ParameterCollection(null), sql, false));

			// Every marker is replaced; a key alone has no default; an open marker stays.
			parameters["Country"].Value = null;
			Assert.Equal("a='' b= c=<%d|x|y", ParamQuery.Build(null, parameters, "a='<%Country%>' b=<%Other%> c=<%d|x|y", false));

			// A new query drops the query-created parameters it no longer names.
			parameters.ParseQuery("SELECT * FROM Orders WHERE City='<%City%>' AND Country='<%Country%>'");
			parameters.ParseQuery("SELECT * FROM Orders WHERE City='<%City%>'");
			Assert.Equal(1, parameters.Count);
			Assert.Equal("City", parameters[0].Key);
		}

		[Fact]
		public void FieldTypesReadBackFromLayoutXml()
		{
			foreach (FieldTypeEnum type in new[] { FieldTypeEnum.Int32, FieldTypeEnum.Boolean, FieldTypeEnum.Date, FieldTypeEnum.Double })
			{
				XmlElement node = new XmlDocument().CreateElement("Field");
				// Each type is written into a new Field element and read into an empty Field;
				// ReadXml must return true and restore the type, formula and default.
				new Field { Name = "Total", Formula = "=Qty * Price", FieldType = type, DefaultValue = "0" }.WriteXml(node);
				var back = new Field();
				Assert.True(back.ReadXml(node));
				Assert.Equal(type, back.FieldType);
				Assert.Equal("=Qty * Price", back.Formula);
				Assert.Equal("0", back.DefaultValue);
			}
		}

		public class Customer
		{
			public string Name { get; set; }
		}

		public class Order
		{
			public string Product { get; set; }
			public int Qty { get; set; }
			public double Price { get; set; }
			public Customer Customer { get; set; }
		}

		// Runs the report with one detail text box a data field and gives the texts of each record.
		private static string[] Rows(ActiveReport3 rpt, params string[] dataFields)
		{
			Section detail = rpt.Sections.Add(SectionType.Detail, "Detail");
			var boxes = new List<TextBox>();
			foreach (string dataField in dataFields)
			{
				var box = new TextBox { Name = "t" + boxes.Count, DataField = dataField };
				detail.Controls.Add(box);
				boxes.Add(box);
			}
			var rows = new List<string>();
			// Format fires for each detail record, so each entry holds one record's box texts in
			// box order, joined by bars.
			detail.Format += (s, e) => rows.Add(string.Join("|", boxes.ConvertAll(b => b.Text)));
			rpt.Run();
			return rows.ToArray();
		}

		[Fact]
		public void ReportOverAListShowsPropertiesPathsExpressionsAndCalculatedFields()
		{
			var rpt = new ActiveReport3();
			// Q is a calculated field whose name is also the start of Qty.
			rpt.CalculatedFields.Add(new Field { Name = "Q", Formula = "=Qty + 1" });
			rpt.DataSource = new List<Order>
			{
				new Order { Product = "Tea", Qty = 2, Price = 1.5, Customer = new Customer { Name = "Ann" } },
				new Order { Product = "Jam", Qty = 3, Price = 2 }
			};
			// Traced: Tea gives 2*1.5 = 3, then Q = 3 and 3*2+2 = 8; Jam gives 3*2 = 6, then Q = 4
			// and 4*2+3 = 11. The null Customer gives an empty Customer.Name. Q must not be
			// matched inside Qty.
			Assert.Equal(new[] { "Tea|Ann|3|8", "Jam||6|11" }, Rows(rpt, "Product", "Customer.Name", "=Qty * Price", "=Q * 2 + Qty"));
		}

		[Fact]
		public void ANewDataSourceReplacesTheOldOne()
		{
			var table = new DataTable();
			table.Columns.Add("P", typeof(string));
			table.Rows.Add("a");
			table.Rows.Add("c");
			table.Rows.Add("b");
			var rpt = new ActiveReport3();
			rpt.DataSource = new DataView(table, "", "P DESC", DataViewRowState.CurrentRows);
			// The DataView sorted by P DESC would give c, b, a, so rows in table order a, c, b
			// show that the view no longer applies.
			rpt.DataSource = table;
			Assert.Equal(new[] { "a", "c", "b" }, Rows(rpt, "P"));
		}
	}
}
