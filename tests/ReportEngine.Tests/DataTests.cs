/*
 * Unit tests for the expression evaluator, the value formatter, the XML attribute writer and
 * reader, and the hex and Base64 encoders, each called directly without running a report.
 * Expression tests go through Compile, whose field lookups read a dictionary at evaluation time,
 * so a test can change a field after compiling and evaluate again. Attribute tests write each kind
 * of value onto one element, clone it into a document, then read each value back and check both
 * the parsed value and, for some, the raw attribute text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using DataDynamics.ActiveReports;
using l;
using ValueFormatting;
using Xunit;

// libgdiplus under Mono is not safe for GDI+ and Windows Forms calls from several test classes at once:
// run in parallel the test host now and then dies with "free(): invalid pointer".
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ReportEngine.Tests
{
	public class DataTests
	{
		/// <summary>
		/// Target for member lookups in the name test, which reads "Sales", 20 and 7 from it.
		/// </summary>
		public class Holder
		{
			public string Title { get { return "Sales"; } }
			public int[] Items = { 10, 20, 30 };
			public Dictionary<string, int> Totals = new Dictionary<string, int> { { "UK", 7 } };
		}

		// An evaluator whose named items are the given fields, as the report answers them; like
		// the sections, it is given the text after the leading "=".
		private static ExpressionEvaluator Compile(string expression, Dictionary<string, object> fields)
		{
			var evaluator = new ExpressionEvaluator(expression.TrimStart('='));
			// GetNamedValue indexes the dictionary on every call, so changing a field after dtk
			// changes what the next dun returns.
			evaluator.CheckNamedItem += fields.ContainsKey;
			evaluator.GetNamedValue += name => fields[name];
			// dtk runs before the evaluator is returned, so syntax errors surface here as
			// ReportScriptException.
			evaluator.dtk();
			return evaluator;
		}

		/// <summary>
		/// With no fields the dictionary is empty, so any bare name is unknown.
		/// </summary>
		private static object Eval(string expression, Dictionary<string, object> fields = null)
		{
			return Compile(expression, fields ?? new Dictionary<string, object>()).dun();
		}

		/// <summary>
		/// Price * Quantity is 2.5 × 4 = 10.0, a double because one operand is. A string plus an
		/// int concatenates to "Order 10248". The branch is compiled once and evaluated twice, and
		/// the field change between the two calls switches it from "big" to "small".
		/// </summary>
		[Fact]
		public void ExpressionsComputeConcatenateBranchAndReportSyntaxErrors()
		{
			var fields = new Dictionary<string, object> { { "Price", 2.5 }, { "Quantity", 4 }, { "OrderID", 10248 } };
			Assert.Equal(10.0, Eval("=Price * Quantity", fields));
			Assert.Equal("Order 10248", Eval("=\"Order \" + OrderID", fields));
			var branch = Compile("=Quantity > 3 ? \"big\" : \"small\"", fields);
			Assert.Equal("big", branch.dun());
			fields["Quantity"] = 2;
			Assert.Equal("small", branch.dun());

			// "Price *" is seven characters long, so the missing right operand is reported at
			// position 7, the end of the text; dun on the same evaluator also throws instead of
			// giving a value.
			var broken = new ExpressionEvaluator("Price *");
			var error = Assert.Throws<ReportScriptException>(() => broken.dtk());
			Assert.Contains("position 7", error.Message);
			Assert.Throws<ReportScriptException>(() => broken.dun());
		}

		/// <summary>
		/// The four sections cover positive, negative, zero and null values. -3.5 takes the
		/// parenthesised second section with no minus sign, and both null and DBNull take "Null".
		/// </summary>
		[Fact]
		public void FormatterUsesTheSectionsAndTheNullSection()
		{
			var culture = CultureInfo.InvariantCulture;
			const string format = "#,##0.00;(#,##0.00);Zero;Null";
			Assert.Equal("(3.50)", Formatter.Format(-3.5, format, culture));
			Assert.Equal("1,234.50", Formatter.Format(1234.5, format, culture));
			Assert.Equal("Zero", Formatter.Format(0, format, culture));
			Assert.Equal("Null", Formatter.Format(null, format, culture));
			Assert.Equal("Null", Formatter.Format(DBNull.Value, format, culture));
			// Without a fourth section null is empty; a quoted ';' does not start a section.
			Assert.Equal("", Formatter.Format(null, "0.00", culture));
			// The second section is the quoted text 'minus;', so -1 prints it whole; null still
			// reaches the fourth section "none", which proves the quoted ';' did not split the
			// sections.
			Assert.Equal("minus;", Formatter.Format(-1, "0;'minus;';zero;none", culture));
			Assert.Equal("none", Formatter.Format(null, "0;'minus;';zero;none", culture));
			Assert.Equal("1,5", Formatter.Format(1.5, "0.0", new CultureInfo("de-DE")));
			Assert.Equal("text", Formatter.Format("text", "0.00", culture));
		}

		/// <summary>
		/// Each reader returns true when its attribute is present and writes the parsed value
		/// through ref.
		/// </summary>
		[Fact]
		public void EachAttributeKindReadsBackAsWritten()
		{
			var doc = new XmlDocument();
			XmlElement node = doc.CreateElement("Control");
			var font = new Font("Arial", 9.75f, FontStyle.Bold | FontStyle.Italic);
			XmlAttributeWriter.ila(node, "S", "Caption \"x\"");
			XmlAttributeWriter.ilb(node, "I", -42);
			XmlAttributeWriter.WriteFloat(node, "F", 0.75f);
			XmlAttributeWriter.ikz(node, "T", true);
			XmlAttributeWriter.ikz(node, "B", false);
			XmlAttributeWriter.ilb(node, "C", XmlAttributeWriter.iky(Color.Yellow));
			XmlAttributeWriter.WriteColor(node, "A", Color.FromArgb(128, 1, 2, 3));
			XmlAttributeWriter.WriteFont(node, font);
			XmlAttributeWriter.ilg(node, new PointF(2f, 0.5f), new SizeF(1.25f, 0.2f));

			node = (XmlElement)doc.AppendChild(node).CloneNode(true);
			string s = null;
			int i = 0, c = 0, a = 0;
			float f = 0, left = 0, top = 0, width = 0, height = 0;
			bool t = false, b = true;
			Font read = null;
			Assert.True(XmlAttributeReader.jnl(node, "S", ref s));
			Assert.True(XmlAttributeReader.jnn(node, "I", ref i));
			Assert.True(XmlAttributeReader.ReadFloat(node, "F", ref f));
			Assert.True(XmlAttributeReader.jnm(node, "T", ref t));
			Assert.True(XmlAttributeReader.jnm(node, "B", ref b));
			Assert.True(XmlAttributeReader.jnn(node, "C", ref c));
			Assert.True(XmlAttributeReader.jnn(node, "A", ref a));
			Assert.True(XmlAttributeWriter.ReadFont(node, ref read));
			XmlAttributeReader.ReadFloat(node, "Left", ref left);
			XmlAttributeReader.ReadFloat(node, "Top", ref top);
			XmlAttributeReader.ReadFloat(node, "Width", ref width);
			XmlAttributeReader.ReadFloat(node, "Height", ref height);

			Assert.Equal("Caption \"x\"", s);
			Assert.Equal(-42, i);
			Assert.Equal(0.75f, f);
			Assert.True(t);
			Assert.False(b);
			// 65535 is 255 + 255 × 256: yellow's red is in the low byte, green in the next and
			// blue is zero. This is not Color.ToArgb's value, so ikx is used to turn it back.
			Assert.Equal("65535", node.GetAttribute("C"));
			Assert.Equal(Color.Yellow.ToArgb(), XmlAttributeWriter.ikx(c).ToArgb());
			Assert.Equal(Color.FromArgb(128, 1, 2, 3), XmlAttributeWriter.ConvertFromARGB(a));
			Assert.Equal(font.Name, read.Name);
			Assert.Equal(font.SizeInPoints, read.SizeInPoints);
			Assert.Equal(font.Style, read.Style);
			// Location and size are stored as Left, Top, Width and Height in twips, 1440 per inch,
			// so dividing by 1440 restores inches: for example 0.5 in → 720 → 0.5.
			Assert.Equal(new RectangleF(2f, 0.5f, 1.25f, 0.2f), new RectangleF(left / 1440f, top / 1440f, width / 1440f, height / 1440f));
			Assert.False(XmlAttributeWriter.ReadFont(doc.CreateElement("X"), ref read));
		}

		/// <summary>
		/// de-DE uses a comma as its decimal separator, yet 1.5 is still written "1.5". Likewise
		/// 0.5 in and 0.1 in become the whole twip counts 720 and 144.
		/// </summary>
		[Fact]
		public void NumbersAreWrittenInvariantAndReadOnAnyCulture()
		{
			// Restored in finally so a failing assertion does not leave de-DE on the thread.
			var saved = CultureInfo.CurrentCulture;
			try
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				XmlElement node = new XmlDocument().CreateElement("Control");
				XmlAttributeWriter.WriteAttribute(node, "F", 1.5f);
				XmlAttributeWriter.ilg(node, new PointF(0.5f, 0), new SizeF(0.1f, 0));
				Assert.Equal("1.5", node.GetAttribute("F"));
				Assert.Equal("720", node.GetAttribute("Left"));
				Assert.Equal("144", node.GetAttribute("Width"));
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = saved;
			}
		}

		/// <summary>
		/// Each byte becomes two upper-case hex digits in order, so six bytes give twelve
		/// characters, and ConvertToStream parses them back to the same bytes.
		/// </summary>
		[Fact]
		public void BinaryTextEncodingsRoundTrip()
		{
			byte[] bytes = { 0x0D, 0x0D, 0x00, 0x04, 0xFF, 0x7A };
			char[] hex = XmlAttributeWriter.Util.Read(new MemoryStream(bytes), -1);
			Assert.Equal("0D0D0004FF7A", new string(hex));
			var stream = XmlAttributeWriter.Util.ConvertToStream(new string(hex));
			var back = new byte[stream.Length];
			stream.Read(back, 0, back.Length);
			Assert.Equal(bytes, back);

			// The verbatim string @"{\r" is the three characters '{', '\' and 'r', with code
			// points 0x7B, 0x5C and 0x72, so decoding the hex gives a three-byte stream.
			Assert.Equal("7B5C72", new string(XmlAttributeWriter.Helper.GetCharArrayFromString(@"{\r", -1L)));
			Assert.Equal(3, XmlAttributeWriter.Helper.GetStreamFromEncodingString("7B5C72").Length);
			Assert.Equal(bytes, XmlAttributeWriter.Base64.Decode(new string(XmlAttributeWriter.Base64.Encode(bytes))));
		}

		/// <summary>
		/// Integer arithmetic gives long: 7 % 4 - 2 * 2 is 3 - 4 = -1. Division gives a double, 7 /
		/// 2 = 3.5, and a decimal field keeps decimal, 1.10 × 3 = 3.30m.
		/// </summary>
		[Fact]
		public void OperatorsFollowPrecedenceAndNumericPromotion()
		{
			var fields = new Dictionary<string, object> { { "Amount", 1.10m }, { "Missing", DBNull.Value }, { "Country", "UK" } };
			Assert.Equal(7L, Eval("1 + 2 * 3"));
			Assert.Equal(9L, Eval("(1 + 2) * 3"));
			Assert.Equal(-1L, Eval("7 % 4 - 2 * 2"));
			Assert.Equal(3.5, Eval("7 / 2"));
			Assert.Equal(3.30m, Eval("Amount * 3", fields));
			Assert.Equal(-2.5, Eval("-2.5"));
			// A DBNull operand makes arithmetic null, yet it counts as empty text in
			// concatenation, which gives "Order ".
			Assert.Null(Eval("Missing * 2", fields));
			Assert.Equal("Order ", Eval("\"Order \" + Missing", fields));
			Assert.Equal(true, Eval("Country == \"UK\" && !(1 > 2) || Missing", fields));
			Assert.Equal(false, Eval("Missing < 3 || 2 <= 1 || 1 != 1", fields));
			// Mixed numeric types compare by value. The nested ?: groups to the right, so 1 < 2
			// selects the inner 2 < 3 ? "x" : "y", which is "x".
			Assert.Equal(true, Eval("Amount >= 1.1 && 2 == 2.0", fields));
			Assert.Equal("x", Eval("1 < 2 ? 2 < 3 ? \"x\" : \"y\" : \"z\""));
		}

		/// <summary>
		/// The result builds left to right. Items[1] is 20 and "TEA".Length is 3, so 20 + 3 = 23
		/// stays numeric. Adding "Sales".Substring(1, 2) = "al" turns it into "23al", and
		/// Totals["UK"] appends 7.
		/// </summary>
		[Fact]
		public void NamesResolveToObjectsItemsAndGlobalMembers()
		{
			var fields = new Dictionary<string, object> { { "Product", "tea" } };
			var evaluator = new ExpressionEvaluator("rpt.Items[1] + Product.ToUpper().Length + Title.Substring(1, 2) + rpt.Totals[\"UK\"]");
			evaluator.duo(new Holder());
			evaluator.dup("rpt", new Holder());
			evaluator.CheckNamedItem += fields.ContainsKey;
			evaluator.GetNamedValue += name => fields[name];
			evaluator.dtk();
			// kmy lists the referenced names in order of appearance and keeps the repeated "rpt".
			Assert.Equal(new[] { "rpt", "Product", "Title", "rpt" }, evaluator.kmy.ToArray());
			Assert.Equal("23al7", evaluator.dun());

			// An unknown name passes dtk and fails only in dun. The four malformed texts below
			// fail in dtk: an unclosed parenthesis, an unclosed string, a ?: without ':' and two
			// operands with no operator.
			var unknown = new ExpressionEvaluator("Nothing + 1");
			unknown.dtk();
			Assert.Throws<ReportScriptException>(() => unknown.dun());
			var noMember = new ExpressionEvaluator("rpt.Nothing");
			noMember.dup("rpt", new Holder());
			Assert.Throws<ReportScriptException>(() => noMember.dun());
			Assert.Throws<ReportScriptException>(() => new ExpressionEvaluator("(1 + 2").dtk());
			Assert.Throws<ReportScriptException>(() => new ExpressionEvaluator("\"open").dtk());
			Assert.Throws<ReportScriptException>(() => new ExpressionEvaluator("1 ? 2").dtk());
			Assert.Throws<ReportScriptException>(() => new ExpressionEvaluator("1 2").dtk());
		}
	}
}
