/*
 * Reads and writes the report's layout as an XML document whose root element is Report. The public
 * load overloads parse a file or stream into an XmlDocument and hand it to the private
 * LoadLayout(XmlDocument), while SaveLayout builds the same elements from the report's current
 * state. Inch values such as print width, margins and paper size are multiplied by 1440 on save
 * and divided by 1440 on load, so a one-inch margin is stored as 1440. Loading finds each
 * top-level element by name, so element order matters only inside the style sheet, and sections
 * are read last. The layout version goes into a static on ARControl, which every report shares.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using DataDynamics.ActiveReports.DataSources;
using DataDynamics.ActiveReports.Document;
using MivoVia;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// Layout files: the report's settings, style sheet, page settings, parameters, calculated
	/// fields, data source, script and sections kept as XML. Lengths are stored in twips (1440 per
	/// inch), as the sections and controls store theirs.
	/// </summary>
	public partial class ActiveReport3
	{
		/// <summary>
		/// Loads a layout from an XML file, replacing the report's sections, controls and settings.
		/// </summary>
		public void LoadLayout(string fileName)
		{
			// XmlDocument.Load throws on a missing file or malformed XML before any of the
			// report's state has been changed.
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			LoadLayout(doc);
		}

		/// <summary>
		/// Loads a layout from a stream that holds the XML.
		/// </summary>
		public void LoadLayout(Stream stream)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(stream);
			LoadLayout(doc);
		}

		/// <summary>
		/// Saves the layout as XML to a file.
		/// </summary>
		public void SaveLayout(string fileName)
		{
			// FileMode.Create truncates an existing file; the using block closes the stream that
			// the Stream overload leaves open.
			using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				SaveLayout(stream);
		}

		/// <summary>
		/// Saves the layout as XML to a stream; the stream is left open.
		/// </summary>
		public void SaveLayout(Stream stream)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("Report");
			doc.AppendChild(root);
			// Written with the invariant culture so that the invariant decimal.Parse in LoadLayout
			// reads it back under any machine locale.
			XmlAttributeWriter.ila(root, "Version", ARControl.ActualLayoutVersion.ToString(CultureInfo.InvariantCulture));
			// A 6.5 inch print width is stored as 9360.
			XmlAttributeWriter.WriteFloat(root, "PrintWidth", PrintWidth * 1440f);
			if (ScriptLanguage != null)
				XmlAttributeWriter.ila(root, "ScriptLang", ScriptLanguage);
			// Written only when true; loading treats a missing attribute as false.
			if (MasterReport)
				XmlAttributeWriter.ikz(root, "MasterReport", true);

			XmlElement node = doc.CreateElement("StyleSheet");
			root.AppendChild(node);
			// Rules are written in the style sheet's own order, and Parent holds the parent rule's
			// class name.
			foreach (StyleSheetRule rule in styleSheet)
			{
				XmlElement style = doc.CreateElement("Style");
				node.AppendChild(style);
				XmlAttributeWriter.ila(style, "Name", rule.ClassName);
				XmlAttributeWriter.ila(style, "Value", rule.Declaration.ToString());
				if (rule.ParentStyleSheetRule != null)
					XmlAttributeWriter.ila(style, "Parent", rule.ParentStyleSheetRule.ClassName);
			}

			node = doc.CreateElement("PageSettings");
			root.AppendChild(node);
			XmlAttributeWriter.WriteFloat(node, "LeftMargin", PageSettings.Margins.Left * 1440f);
			XmlAttributeWriter.WriteFloat(node, "RightMargin", PageSettings.Margins.Right * 1440f);
			XmlAttributeWriter.WriteFloat(node, "TopMargin", PageSettings.Margins.Top * 1440f);
			XmlAttributeWriter.WriteFloat(node, "BottomMargin", PageSettings.Margins.Bottom * 1440f);
			XmlAttributeWriter.WriteFloat(node, "PaperWidth", PageSettings.PaperWidth * 1440f);
			XmlAttributeWriter.WriteFloat(node, "PaperHeight", PageSettings.PaperHeight * 1440f);
			// Portrait is left out, and loading sets Portrait when PageSettings has no Orientation
			// attribute.
			if (PageSettings.Orientation != PageOrientation.Portrait)
				XmlAttributeWriter.ilb(node, "Orientation", (int)PageSettings.Orientation);

			Parameters.WriteLayoutXml(doc);

			node = doc.CreateElement("CalculatedFields");
			root.AppendChild(node);
			foreach (Field field in CalculatedFields)
			{
				XmlElement fieldNode = doc.CreateElement("Field");
				node.AppendChild(fieldNode);
				field.WriteXml(fieldNode);
			}

			node = doc.CreateElement("DataSources");
			// Only these three data source types are written; with any other DataSource, or none,
			// the element stays empty and the HasChildNodes check below leaves it out.
			if (DataSource is OleDBDataSource)
				((OleDBDataSource)DataSource).WriteLayoutXml(doc, node);
			else if (DataSource is SqlDBDataSource)
				((SqlDBDataSource)DataSource).WriteLayoutXml(doc, node);
			else if (DataSource is XMLDataSource)
				((XMLDataSource)DataSource).WriteLayout(doc, node);
			if (node.HasChildNodes)
				root.AppendChild(node);

			// Written only for a non-empty script; the CDATA section keeps characters such as <
			// and & in the code unescaped.
			if (Script != null && Script.Length != 0)
			{
				node = doc.CreateElement("Script");
				root.AppendChild(node);
				node.AppendChild(doc.CreateCDataSection(Script));
			}

			Sections.SaveSections(doc);
			doc.Save(stream);
		}

		private void LoadLayout(XmlDocument doc)
		{
			XmlElement root = doc.DocumentElement;
			string text = null;
			// Reset first so that a layout without Version does not keep the value from an earlier
			// load.
			ARControl.LegacyLayoutVersion = 0;
			if (XmlAttributeReader.jnl(root, "Version", ref text))
				ARControl.LegacyLayoutVersion = decimal.Parse(text, CultureInfo.InvariantCulture);
			float printWidth = 0;
			if (XmlAttributeReader.ReadFloat(root, "PrintWidth", ref printWidth))
				PrintWidth = printWidth / 1440f;
			// Cleared so that a missing ScriptLang sets ScriptLanguage to null instead of the
			// Version text still held in this variable.
			text = null;
			XmlAttributeReader.jnl(root, "ScriptLang", ref text);
			ScriptLanguage = text;
			bool flag = false;
			// Starts false so that a layout without the attribute clears MasterReport.
			XmlAttributeReader.jnm(root, "MasterReport", ref flag);
			MasterReport = flag;

			XmlNode node = root["StyleSheet"];
			if (node != null)
			{
				// Parents come before the rules that name them, as SaveLayout writes them.
				styleSheet.Clear();
				foreach (XmlNode style in node.ChildNodes)
				{
					// A rule without a Parent attribute gets an empty string, not null, as its
					// parent name.
					string name = null, value = null, parent = string.Empty;
					XmlAttributeReader.jnl(style, "Name", ref name);
					XmlAttributeReader.jnl(style, "Value", ref value);
					XmlAttributeReader.jnl(style, "Parent", ref parent);
					styleSheet.Add(new StyleSheetRule(value, name, parent));
				}
			}

			node = root["PageSettings"];
			if (node != null)
			{
				// Absent values keep the report's own (Letter paper, one-inch margins).
				float value = 0;
				if (XmlAttributeReader.ReadFloat(node, "LeftMargin", ref value))
					PageSettings.Margins.Left = value / 1440f;
				if (XmlAttributeReader.ReadFloat(node, "RightMargin", ref value))
					PageSettings.Margins.Right = value / 1440f;
				if (XmlAttributeReader.ReadFloat(node, "TopMargin", ref value))
					PageSettings.Margins.Top = value / 1440f;
				if (XmlAttributeReader.ReadFloat(node, "BottomMargin", ref value))
					PageSettings.Margins.Bottom = value / 1440f;
				if (XmlAttributeReader.ReadFloat(node, "PaperWidth", ref value))
					PageSettings.PaperWidth = value / 1440f;
				if (XmlAttributeReader.ReadFloat(node, "PaperHeight", ref value))
					PageSettings.PaperHeight = value / 1440f;
				// Starting from Portrait mirrors SaveLayout, which leaves Portrait unwritten.
				int orientation = (int)PageOrientation.Portrait;
				XmlAttributeReader.jnn(node, "Orientation", ref orientation);
				PageSettings.Orientation = (PageOrientation)orientation;
			}

			// With no Parameters element, the old parameters are dropped rather than kept, and
			// RaiseLoaded is still called.
			node = root["Parameters"];
			if (node != null)
				Parameters.ReadLayoutXml(node);
			else
			{
				Parameters.Clear();
				Parameters.RaiseLoaded();
			}

			// Cleared even when the layout has no CalculatedFields element; a field whose ReadXml
			// returns false is skipped.
			CalculatedFields.Clear();
			node = root["CalculatedFields"];
			if (node != null)
			{
				foreach (XmlNode fieldNode in node.ChildNodes)
				{
					Field field = new Field();
					if (field.ReadXml(fieldNode))
						CalculatedFields.Add(field);
				}
			}

			node = root["DataSources"];
			// Only the first child is read; an unknown element name, an empty element or no
			// element at all keeps the current DataSource.
			if (node != null && node.FirstChild != null)
			{
				XmlNode child = node.FirstChild;
				if (child.Name == "OleDbDataSource")
				{
					OleDBDataSource ds = new OleDBDataSource();
					ds.ReadLayoutXml(child);
					DataSource = ds;
				}
				else if (child.Name == "SqlDbDataSource")
				{
					SqlDBDataSource ds = new SqlDBDataSource();
					ds.ReadLayoutXml(child);
					DataSource = ds;
				}
				else if (child.Name == "XmlDataSource")
				{
					XMLDataSource ds = new XMLDataSource();
					ds.ReadLayout(child);
					DataSource = ds;
				}
			}

			node = root["Script"];
			// A layout without a Script element sets Script to null.
			Script = node != null ? node.InnerText : null;

			// Last, so that an AR.XML or AR.DataControl entry inside a section sets the data source.
			node = root["Sections"];
			if (node != null)
				Sections.LoadSections(node);
			// Every control in every section whose name SanitizeName changes is renamed; the
			// comparison avoids assigning names that are already unchanged.
			if (ARControl.NeedsNameCheck)
			{
				foreach (Section section in Sections)
					foreach (ARControl control in section.Controls)
					{
						string name = ARControl.SanitizeName(control.Name);
						if (control.Name != name)
							control.Name = name;
					}
			}
		}
	}
}
