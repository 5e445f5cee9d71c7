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
			const string sql = "SELECT * FROM Orders WHERE Country='<%Country|Which country?|UK%>'";
			var parameters = new ParameterCollection(null);
			parameters.ParseQuery(sql);
			parameters["Country"].Value = "France";
			Assert.Equal("SELECT * FROM Orders WHERE Country='France'", ParamQuery.Build(null, parameters, sql, false));
			Assert.Equal("SELECT * FROM Orders WHERE Country='UK'", ParamQuery.Build(null, new ParameterCollection(null), sql, false));

			// Every marker is replaced; a key alone has no default; an open marker stays.
			parameters["Country"].Value = null;
			Assert.Equal("a='' b= c=<%d|x|y", ParamQuery.Build(null, parameters, "a='<%Country%>' b=<%Other%> c=<%d|x|y", false));
		}

		[Fact]
		public void FieldsKeepPositionsAndReloadOnEachRecord()
		{
			var fields = new FieldCollection();
			int bound = fields.Add("Qty", true);
			int byName = fields.Add("Customer.Name", true);
			int unbound = fields.Add("Total");
			Assert.Equal(new[] { 0, 1, 2 }, new[] { bound, byName, unbound });
			Assert.Equal(1, fields.IndexOf("customer.name"));
			Assert.Same(fields[2], fields["TOTAL"]);
			Assert.Null(fields["Nothing"]);
			Assert.False(fields.Contains("Nothing"));

			fields[bound].fieldIndex = 0;
			fields[bound].Value = 5;
			fields[byName].Value = "Ann";
			fields[unbound].Value = 12;
			fields.IncrementIndex();
			fields.IncrementIndex();
			Assert.False(fields[bound].isValueLoaded);
			Assert.Null(fields[byName].Value);
			Assert.Equal(12, fields[unbound].Value);
		}

		[Fact]
		public void FieldTypesReadBackFromLayoutXml()
		{
			foreach (FieldTypeEnum type in new[] { FieldTypeEnum.Int32, FieldTypeEnum.Boolean, FieldTypeEnum.Date, FieldTypeEnum.Double })
			{
				XmlElement node = new XmlDocument().CreateElement("Field");
				new Field { Name = "Total", Formula = "=Qty * Price", FieldType = type, DefaultValue = "0" }.WriteXml(node);
				var back = new Field();
				Assert.True(back.ReadXml(node));
				Assert.Equal(type, back.FieldType);
				Assert.Equal("=Qty * Price", back.Formula);
				Assert.Equal("0", back.DefaultValue);
			}
		}
	}
}
