/*
 * Unit tests for parsing CSS style text into style rules, for writing it back as text, and for
 * building rules into a sheet. Each test builds rules from style strings, reads typed properties,
 * the `Font` or single declaration values back, and often compares the text written back exactly,
 * including its trailing "; ". The default sheet from `new StyleSheet(true)` supplies the Normal
 * and Heading rules that class lookup and inheritance are checked against. One test switches the
 * thread culture to check number formatting and restores it afterwards.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using MivoVia;
using Xunit;

namespace ReportEngine.Tests
{
	public class StyleSheetTests
	{
		/// <summary>
		/// Gives every rule built by this helper the fixed class name "Test", so a test only
		/// supplies the style text.
		/// </summary>
		static StyleSheetRule Rule(string css)
		{
			return new StyleSheetRule(css, "Test");
		}

		[Fact]
		public void ParsesStyleTextAndReadsValuesBack()
		{
			var r = new StyleSheetRule("font-family: Arial; font-size: 12pt; font-weight: bold; color: #ff0000; text-align: center", "MyStyle");
			Assert.Equal("Arial", r.FontFamily);
			Assert.Equal(12f, r.FontSize);
			Assert.Equal(ddFontWeightTypes.Bold, r.FontWeight);
			Assert.Equal(Color.Red.ToArgb(), r.ForeColor.ToArgb());
			Assert.Equal(ddTextAlignTypes.Center, r.TextAlign);
			// `Font` is built from the same declarations, so its size and boldness must agree with
			// the typed properties above.
			Assert.Equal(12f, r.Font.SizeInPoints);
			Assert.True(r.Font.Bold);
			CSSValue size = r.Declaration.GetValue(eCSSProperty.Font_size);
			Assert.Equal(eCSSUnit.Point, size.Unit);
			Assert.Equal(12f, size.GetFloatValue());

			// The `font` shorthand has to split into the same weight, size and family as the
			// separate properties above.
			r = Rule("font: bold 12pt Arial");
			Assert.Equal(ddFontWeightTypes.Bold, r.FontWeight);
			Assert.Equal(12f, r.FontSize);
			Assert.Equal("Arial", r.FontFamily);

			r = Rule("border: 1px solid black");
			CSSDeclaration d = r.Declaration;
			// A single `border` shorthand must fill all four sides with the same 1px width.
			foreach (var side in new[] { eCSSProperty.Border_top_width, eCSSProperty.Border_right_width, eCSSProperty.Border_bottom_width, eCSSProperty.Border_left_width })
			{
				Assert.Equal(new CSSValue(1f, eCSSUnit.Pixel), d.GetValue(side));
			}
			Assert.Contains("border-left-style: solid; ", r.CSSText);
			Assert.Equal(Color.Black.ToArgb(), d.GetValue(eCSSProperty.Border_bottom_color).GetColorValue().ToArgb());

			var sheet = new StyleSheet(true);
			// Casting to object selects the `Add` overload that takes an object. The third
			// argument names Normal as the parent, so 150% resolves against Normal's 10pt to 15pt.
			sheet.Add((object)new StyleSheetRule("font-size: 150%", "Big", "Normal"));
			Assert.Equal(15f, sheet.GetRuleByClassName("Big").FontSize);

			// Percent channels scale 255, so 50% becomes 127 as the expected value shows.
			// Out-of-range channels clamp: 300 becomes 255 and -5 becomes 0.
			r = Rule("color: rgb(50%,0,0); background-color: rgb(300, -5, 100%)");
			Assert.Equal(Color.FromArgb(127, 0, 0), r.ForeColor);
			Assert.Equal(Color.FromArgb(255, 0, 255), r.BackColor);
			Assert.Equal("color: rgb(127,0,0); background-color: rgb(255,0,255); ", r.CSSText);

			// 450 is not one of the keyword weights, so the value is rejected and leaves no text,
			// while 400 maps to `dd400`.
			r = Rule("font-weight: 450");
			Assert.Equal(eCSSUnit.Null, r.Declaration.GetValue(eCSSProperty.Font_weight).Unit);
			Assert.Equal("", r.CSSText);
			Assert.Equal(ddFontWeightTypes.dd400, Rule("font-weight: 400").FontWeight);
		}

		[Fact]
		public void WritesCssTextBackInOrder()
		{
			var r = Rule("font-family: Arial; font-size: 12pt; color: #ff0000; text-align: center");
			Assert.Equal("font-family: Arial; font-size: 12pt; color: #ff0000; text-align: center; ", r.CSSText);
			// Properties set after parsing are appended after the parsed ones, and a named colour
			// is written back by its name.
			r.FontWeight = ddFontWeightTypes.Bold;
			r.BackColor = Color.Yellow;
			Assert.Equal("font-family: Arial; font-size: 12pt; color: #ff0000; text-align: center; font-weight: bold; background-color: Yellow; ", r.CSSText);
			// Reparsing the rule's own output must give back the same values, so the text form has
			// to round-trip.
			r.CSSText = r.CSSText;
			Assert.Equal(Color.Yellow.ToArgb(), r.BackColor.ToArgb());
			Assert.Equal(ddFontWeightTypes.Bold, r.FontWeight);

			// An unknown property is kept verbatim, including several values and a function call.
			r = Rule("foo-bar: 1 2 3; color: red");
			Assert.Equal("foo-bar: 1 2 3; color: red; ", r.CSSText);
			r.CSSText = r.CSSText;
			Assert.Equal("foo-bar: 1 2 3; color: red; ", r.CSSText);
			Assert.Equal("foo: f(x); ", Rule("foo: f(x)").CSSText);

			var d = new CSSDeclaration();
			d.AppendValue(eCSSProperty.Counter_reset, new CSSValue("section", eCSSUnit.String));
			// The counter-reset value is set through the field, so the declaration holds both a
			// name and a count. The output shows both written as "section 3".
			d.m_pContent.m_cdCounterReset.m_vValue = new CSSValue(3, eCSSUnit.Integer);
			d.AppendValue(eCSSProperty.Font_size, new CSSValue(2f, eCSSUnit.EN));
			Assert.Equal("counter-reset: section 3; font-size: 2en; ", d.ToString());
		}

		[Fact]
		public void DefaultSheetRulesInheritFromTheirParent()
		{
			var sheet = new StyleSheet(true);
			Assert.Equal(new[] { "Normal", "Heading1", "Heading2", "Heading3" }, new[] { sheet[0].ClassName, sheet[1].ClassName, sheet[2].ClassName, sheet[3].ClassName });
			// Class lookup ignores case, and the rule it returns is the same instance as the one
			// at that position.
			StyleSheetRule h2 = sheet.GetRuleByClassName("heading2");
			Assert.Same(sheet[2], h2);
			Assert.Equal("font-family: Times New Roman; font-size: 14pt; font-weight: bold; font-style: italic; ", h2.CSSText);
			// Heading2's own text has no colour, so the black must come from its parent.
			Assert.Equal(Color.Black.ToArgb(), h2.ForeColor.ToArgb());
			Assert.Equal(FontStyle.Bold | FontStyle.Italic, h2.Font.Style);
			Assert.Equal(14f, h2.Font.SizeInPoints);

			StyleSheetRule h1 = sheet.GetRuleByClassName("HEADING1");
			Assert.Equal("Arial", h1.FontFamily);
			Assert.Equal(ddTextDecorationTypes.None, h1.TextDecoration);
			Assert.Equal(FontStyle.Bold, h1.Font.Style);
			// With `InheritsFontSize` set, Heading1 takes Normal's 10pt instead of its own size.
			h1.InheritsFontSize = true;
			Assert.Equal(10f, h1.Font.SizeInPoints);
			// Adding a name that differs only in case returns 1, the position Heading1 already
			// holds.
			Assert.Equal(1, sheet.Add((object)new StyleSheetRule("", "heading1")));

			sheet.Add((object)new StyleSheetRule("color: red", "Red", "Normal"));
			StyleSheetRule red = sheet.GetRuleByClassName("red");
			Assert.Equal(10f, red.FontSize);
			Assert.Equal(Color.Red.ToArgb(), red.ForeColor.ToArgb());
			Assert.Null(sheet.GetRuleByClassName("Missing"));

			// A rule taken out by position frees its name for a new rule.
			sheet.RemoveAt(sheet.IndexOf(red));
			Assert.Null(sheet.GetRuleByClassName("Red"));
			// `Add(name, text)` returns the rule it created, which is then the one found under
			// that name.
			Assert.Same(sheet.Add("Red", "color: blue"), sheet.GetRuleByClassName("Red"));
		}

		[Fact]
		public void KeywordNumbersAgreeWithTheRuleEnums()
		{
			var r = Rule("text-decoration: underline line-through; vertical-align: middle; white-space: nowrap; font-style: oblique; text-align: justify");
			Assert.Equal(ddTextDecorationTypes.Linethrough_Underline, r.TextDecoration);
			Assert.Equal(ddVerticalAlignTypes.Middle, r.VerticalAlign);
			Assert.Equal(ddWhiteSpaceTypes.NoWrap, r.WhiteSpace);
			Assert.Equal(ddFontStyleTypes.Oblique, r.FontStyle);
			Assert.Equal(ddTextAlignTypes.Justify, r.TextAlign);
			// Only the underline and strikeout bits are compared, because the font's style also
			// carries other flags.
			Assert.Equal(FontStyle.Underline | FontStyle.Strikeout, r.Font.Style & (FontStyle.Underline | FontStyle.Strikeout));

			r = Rule("");
			r.TextDecoration = ddTextDecorationTypes.Blink_Overline;
			r.VerticalAlign = ddVerticalAlignTypes.TextBottom;
			r.WhiteSpace = ddWhiteSpaceTypes.Pre;
			r.TextAlign = ddTextAlignTypes.Right;
			// Combined enum values are written back as their separate keywords, for example
			// `Blink_Overline` as "overline blink".
			Assert.Equal("text-decoration: overline blink; vertical-align: text-bottom; white-space: pre; text-align: right; ", r.CSSText);
			r.TextDecoration = ddTextDecorationTypes.None;
			// Setting `None` moves text-decoration to the end of the written text instead of
			// leaving it in its old place.
			Assert.Equal("vertical-align: text-bottom; white-space: pre; text-align: right; text-decoration: none; ", r.CSSText);
		}

		[Fact]
		public void RejectsBadValuesAndKeepsTheRest()
		{
			// Two colours, a negative size, an unknown display keyword and an unknown alignment
			// are each dropped. The valid margin loses its !important when written back.
			var r = Rule("color: red blue; font-size: -2pt; display: marker; margin-top: 2pt !important; text-align: middle; font-style: italic");
			Assert.Equal("margin-top: 2pt; font-style: italic; ", r.CSSText);
			Assert.Equal(ddTextAlignTypes.Inherit, r.TextAlign);
			// With no valid size stored, `FontSize` throws, while `Font` falls back to 10pt.
			Assert.Throws<ApplicationException>(() => r.FontSize);
			Assert.Equal(10f, r.Font.SizeInPoints);
		}

		[Fact]
		public void ShorthandsFillTheirDefaults()
		{
			// A border side given only a style gets the width keyword "medium" filled in.
			Assert.Equal("border-top-width: medium; border-top-style: dashed; ", Rule("border-top: dashed").CSSText);
			var r = Rule("background: url(a.png)");
			// The background shorthand fills colour, repeat and attachment defaults around the
			// given image. The filled colour reads back as `Transparent`.
			Assert.StartsWith("background-color: transparent; background-image: url(a.png); background-repeat: repeat; background-attachment: scroll; ", r.CSSText);
			Assert.Equal(Color.Transparent, r.BackColor);
			r = Rule("background: left top");
			// The keywords left and top read back as the integer 0 while keeping their keyword
			// text.
			Assert.Equal(0, r.Declaration.GetValue(eCSSProperty.Background_x_position).GetIntValue());
			Assert.Equal(0, r.Declaration.GetValue(eCSSProperty.Background_y_position).GetIntValue());
			Assert.EndsWith("background-x-position: left; background-y-position: top; ", r.CSSText);
			r = Rule("margin: 1pt 2pt 3pt");
			// With three margin values the fourth, the left margin, copies the second, the right
			// margin.
			Assert.Equal("margin-top: 1pt; margin-right: 2pt; margin-bottom: 3pt; margin-left: 2pt; ", r.CSSText);
			// An `inherit` mixed with other values rejects the whole shorthand.
			Assert.Equal("", Rule("margin: 1pt inherit").CSSText);
		}

		[Fact]
		public void FamilyNamesLoseTheirQuotesAndKeepTheirWords()
		{
			Assert.Equal("Times New Roman", Rule("font-family: 'Times New Roman', serif").FontFamily);
			// Runs of spaces inside an unquoted family name collapse to one space. A quoted name
			// loses its quotes, and only the first family in a list is kept.
			Assert.Equal("Arial Black", Rule("font-family: Arial  Black").FontFamily);
			Assert.Equal("3of9 Barcode", Rule("font-family: \"3of9 Barcode\"").FontFamily);
			Assert.Equal("3of9 Barcode", Rule("font-family: 3of9 Barcode").FontFamily);
			var r = Rule("font: italic small-caps 10pt/1.5 'Courier New', monospace");
			Assert.Equal("Courier New", r.FontFamily);
			Assert.Equal(ddFontStyleTypes.Italic, r.FontStyle);
			// The number after the slash in the `font` shorthand becomes a unitless line-height of
			// 1.5.
			Assert.Equal(new CSSValue(1.5f, eCSSUnit.Number), r.Declaration.GetValue(eCSSProperty.Line_height));
		}

		[Fact]
		public void NumbersAreWrittenTheSameInEveryCulture()
		{
			CultureInfo before = Thread.CurrentThread.CurrentCulture;
			// German formatting uses a comma as the decimal mark, so this checks that parsing and
			// writing always use a period.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				// "foo" is an unknown property, so its values are checked on the verbatim path as
				// well as on parsed ones.
				var r = Rule("margin-top: 1.5pt; width: 12.5%; foo: 2.5pt 50%; font-size: 10.5pt");
				Assert.Equal("margin-top: 1.5pt; width: 12.5%; foo: 2.5pt 50%; font-size: 10.5pt; ", r.CSSText);
				Assert.Equal(10.5f, r.FontSize);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = before;
			}
		}

		[Fact]
		public void ControlStyleTakesClassAndOwnText()
		{
			var sheet = new StyleSheet(true);
			var style = new CssRuleStyle();
			// The class name is set before a sheet is attached. Attaching then rewrites it to the
			// sheet's own casing.
			style.ClassName2 = "heading1";
			style.AttachStyleSheet(sheet);
			Assert.Equal("Heading1", style.ClassName2);
			style.CssText = "color: green; text-align: center; font-size: 150%; foo: a b";
			IStyleSheetRule rule = style;
			// The expected 24pt is 150% of the size that the Heading1 class rule supplies.
			Assert.Equal(24f, rule.Font.SizeInPoints);
			Assert.True(rule.Font.Bold);
			Assert.Equal(Color.Green.ToArgb(), style.ForeColor2.ToArgb());
			Assert.Equal(ddTextAlignTypes.Center, style.TextAlign2);

			// Underline in the font must come back as text-decoration in the CSS text, read here
			// through a new rule.
			rule.Font = new Font(rule.Font, FontStyle.Bold | FontStyle.Underline);
			style.WhiteSpace2 = ddWhiteSpaceTypes.NoWrap;
			var back = new StyleSheetRule(rule.CSSText, "Back");
			Assert.Equal(Color.Green.ToArgb(), back.ForeColor.ToArgb());
			Assert.Equal(24f, back.FontSize);
			Assert.Equal(ddTextDecorationTypes.Underline, back.TextDecoration);
			Assert.Equal(ddWhiteSpaceTypes.NoWrap, back.WhiteSpace);
			Assert.Contains("foo: a b; ", rule.CSSText);

			style.ClassName2 = "NoSuchClass";
			// An unknown class name falls back to Normal.
			Assert.Equal("Normal", style.ClassName2);

			style = new CssRuleStyle();
			style.CssText = "text-decoration: inherit; ddo-char-set: 2";
			// Clearing the charset property removes its declaration, while the explicit `inherit`
			// value stays in the text.
			style.DdCharset2 = "";
			Assert.Equal("text-decoration: inherit; ", style.CssText);
		}
	}
}
