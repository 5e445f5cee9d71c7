/*
 * Reads report settings out of XML attributes. The constants supply attribute names, and four
 * static readers look up a named attribute on a node and convert its text to a string, bool, int
 * or float. Each reader writes its ref argument only when the attribute exists and returns whether
 * it did, so a caller seeds val with a default first and keeps that default when the attribute is
 * absent. Parse errors are not caught and reach the caller as exceptions. The remaining static
 * methods pass their arguments straight to one of those four readers.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Globalization;

namespace DataDynamics.ActiveReports
{
	internal class XmlAttributeReader
	{
		/// <summary>
		/// Instances carry no state. Every other member is a constant or a static method, so
		/// callers never need an instance to use them.
		/// </summary>
		public XmlAttributeReader()
		{
		}

		/// <summary>
		/// These first four values are upper case, unlike most names below. XML attribute names are
		/// case-sensitive, so a lookup only matches an attribute spelled with exactly this casing.
		/// </summary>
		public const string	Mod			= "MOD";
		public const string	GuidLib			= "GUIDLIB";
		public const string GuidRep			= "GUIDREP";
		public const string License			= "LICENSE";

		public const string	PrintWidth			= "PrintWidth";
		public const string MaxPages			= "MaxPages";
		public const string DocumentName			= "DocumentName";
		public const string TOCVisible			= "TOCVisible";
		public const string TOCEnabled			= "TOCEnabled";
		public const string TOCWidth			= "TOCWidth";
		public const string	PageSettings			= "PageSettings";
		public const string Sections			= "Sections";
		public const string StyleSheet			= "StyleSheet";

		public const string LeftMargin			= "LeftMargin";
		public const string RightMargin			= "RightMargin";
		public const string TopMargin			= "TopMargin";
		public const string BottomMargin			= "BottomMargin";
		public const string GutterMargin			= "GutterMargin";
		public const string MirrorMargins			= "MirrorMargins";
		public const string GutterDirection			= "GutterDirection";
		public const string PageVertAlignment			= "PageVertAlignment";

		public const string PaperName			= "PaperName";
		public const string	PaperSize			= "PaperSize";
		public const string PaperWidth			= "PaperWidth";
		public const string PaperHeight			= "PaperHeight";
		public const string Orientation			= "Orientation";
		public const string PaperBin			= "PaperBin";
		public const string PaperBinName			= "PaperBinName";
		public const string Duplex			= "Duplex";
		public const string Collate			= "Collate";
		

		public const string Name			= "Name";
		public const string Description			= "Description";
		public const string Title			= "Title";
		public const string Visible			= "Visible";

		/// <summary>
		/// BandHeight and Height hold the same text, "Height", so reading with either constant
		/// returns the same attribute.
		/// </summary>
		public const string BandHeight			= "Height";
		public const string ColumnCount			= "ColumnCount";
		public const string ColumnDirection			= "ColumnDirection";
		public const string ColumnSpacing			= "ColumnSpacing";

		public const string UnderlayNext			= "UnderlayNext";

		public const string DataSource			= "DataSource";
		public const string DataSources			= "DataSources";
		public const string DataField			= "DataField";
		public const string GroupKeepTogether			= "GroupKeepTogether";
		public const string ColKeepTogether			= "ColKeepTogether";
		public const string RepeatStyle			= "RepeatStyle";
		public const string ColumnLayout			= "ColumnLayout";

		public const string BackStyle			= "BackStyle";
		public const string BackColor			= "BackColor";
		public const string NewPage			= "NewPage";
		public const string NewColumn			= "NewColumn";
		public const string KeepTogether			= "KeepTogether";
		public const string CanGrow			= "CanGrow";
		public const string CanShrink			= "CanShrink";
		public const string RightToLeft			= "RightToLeft";
		public const string PrintAtBottom			= "PrintAtBottom";

		public const string ContentAlign			= "ContentAlign";

		public const string ExprError			= "ExprError";
		public const string AutoReplaceFields			= "AutoReplaceFields";

		public const string DataType			= "DataType";

		public const string Alignment			= "Alignment";
		public const string BarWidth 		= "BarWidth";
		public const string BarStyle			= "BarStyle";
		public const string Checksum			= "Checksum";
		public const string CaptionPos			= "CaptionPos";

		public const string Direction			= "Direction";
		public const string Font			= "Font";
		public const string FontSize			= "FontSize";
		public const string FontStyle			= "FontStyle";

		public const string Version			= "Version";

		public const string X1			= "X1";
		public const string X2			= "X2";
		public const string Y1			= "Y1";
		public const string Y2			= "Y2";
		public const string Left			= "Left";
		public const string Top			= "Top";
		public const string Width			= "Width";
		public const string Height			= "Height";

		public const string BorderTopStyle			= "BorderTopStyle";
		public const string BorderTopColor			= "BorderTopColor";
		public const string BorderLeftStyle			= "BorderLeftStyle";
		public const string BorderLeftColor			= "BorderLeftColor";
		public const string BorderRightStyle			= "BorderRightStyle";
		public const string BorderRightColor			= "BorderRightColor";
		public const string BorderBottomStyle			= "BorderBottomStyle";
		public const string BorderBottomColor			= "BorderBottomColor";
		public const string BorderShadow			= "BorderShadow";

		public const string Type			= "Type";
		/// <summary>
		/// The constant is named ClassId but its text is "CLSID", so the attribute in the XML must
		/// use that upper-case spelling.
		/// </summary>
		public const string	ClassId			= "CLSID";
		public const string HyperLink			= "HyperLink";
		public const string Caption			= "Caption";
		public const string Multiline			= "Multiline";
		public const string Angle			= "Angle";
		public const string ClassName			= "ClassName";
		public const string Style			= "Style";

		public const string CountNullValues			= "CountNullValues";

		public const string Text			= "Text";
		public const string OutputFormat			= "OutputFormat";
		public const string SummaryType			= "SummaryType";
		public const string SummaryFunc			= "SummaryFunc";
		public const string SummaryRunning			= "SummaryRunning";
		public const string SummaryGroup			= "SummaryGroup";
		public const string SummaryDistinct			= "SummaryDistinct";

		public const string Value			= "Value";
		public const string ForeColor			= "ForeColor";

		public const string SizeMode			= "SizeMode";
		public const string PictureAlignment			= "PictureAlignment";

		public const string LineStyle			= "LineStyle";
		public const string LineColor			= "LineColor";
		public const string LineWeight			= "LineWeight";

		public const string Data			= "Data";
		public const string Shape			= "Shape";
		public const string MaxLength			= "MaxLength";

		public const string ReportName			= "ReportName";
		public const string Enabled			= "Enabled";
		public const string ClassAttribute			= "Class";
		public const string Provider			= "Provider";
		public const string DataSourceName			= "DataSourceName";
		public const string ConnectionString			= "ConnectionString";
		public const string RecordSource			= "RecordSource";
		/// <summary>
		/// UserId holds the text "UserID", while Username further down holds "Username". The two
		/// constants therefore address different attributes.
		/// </summary>
		public const string UserId			= "UserID";
		public const string Password			= "Password";
		public const string DefaultDatabase			= "DefaultDatabase";
		public const string CommandTimeout			= "CommandTimeout";
		public const string ConnectionTimeout			= "ConnectionTimeout";
		public const string ConnectMode			= "ConnectMode";
		public const string LockType			= "LockType";
		public const string IsolationLevel			= "IsolationLevel";
		public const string MaxRows			= "MaxRows";
		public const string Dsn			= "DSN";
		public const string Connect			= "Connect";
		public const string Sql			= "SQL";
		public const string LoginTimeout			= "LoginTimeout";
		public const string QueryTimeout			= "QueryTimeout";
		public const string RowsetSize			= "RowsetSize";
		public const string ResultsetType			= "ResultsetType";
		public const string LogMessages			= "LogMessages";
		public const string KeySetSize			= "KeySetSize";
		public const string Options			= "Options";
		public const string CursorDriver			= "CursorDriver";
		public const string ErrorThreshold			= "ErrorThreshold";
		public const string Prompt			= "Prompt";
		public const string Username			= "Username";
		public const string FileUrl			= "FileURL";
		public const string RecordsetPattern			= "RecordsetPattern";
		public const string DatabaseName			= "DatabaseName";
		public const string SystemDb			= "SystemDB";
		public const string DefaultCursorType			= "DefaultCursorType";
		public const string DefaultType			= "DefaultType";
		public const string Exclusive			= "Exclusive";
		public const string RecordsetType			= "RecordsetType";

		public const string Script			= "Script";
		public const string ScriptLang			= "ScriptLang";
		public const string Tag			= "Tag";
		public const string ToolbarVisible			= "ToolbarVisible";
		public const string Id			= "ID";
		public const string UserData			= "UserData";

		public const string ShowParamUi			= "ShowParamUI";

		public const string Watermark3			= "Watermark3";
		public const string MasterReport			= "MasterReport";
		public const string WatermarkAlignment			= "WatermarkAlignment";
		public const string WatermarkPrintOnPages			= "WatermarkPrintOnPages";
		/// <summary>
		/// Both Alt constants repeat the text of the two constants above them, so each pair names
		/// one and the same attribute.
		/// </summary>
		public const string WatermarkAlignmentAlt			= "WatermarkAlignment";
		public const string WatermarkPrintOnPagesAlt			= "WatermarkPrintOnPages";
		public const string RulerVisible			= "RulerVisible";
		public const string Zoom			= "Zoom";
		public const string CloseBorder			= "CloseBorder";
		/// <summary>
		/// RectTag is a bare name, but the next two constants include angle brackets. Those two are
		/// literal tag text, not names that the attribute readers can look up.
		/// </summary>
		public const string RectTag			= "rect";
		public const string RectOpenTag			= "<rect>";
		public const string RectCloseTag			= "</rect>";
		public const string AutoSize			= "AutoSize";

		public const string QrCode			= "QRCode";
		public const string Pdf417			= "PDF417";
		public const string Code49			= "CODE49";
		public const string AnchorB			= "ANCHORB";

		public const string CalculatedFields			= "CalculatedFields";
		public const string Formula			= "Formula";
		public const string FieldType			= "FieldType";
		public const string DefaultValue			= "DefaultValue";
		public const string Key			= "Key";

		public const string Date			= "Date";

		public const string FormatString			= "FormatString";

		public const string QueryCreated			= "QueryCreated";
		public const string PromptUser			= "PromptUser";

		public const string Code128			= "CODE128";
		public const string CharacterSpacing			= "CharacterSpacing";
		public const string LineSpacing			= "LineSpacing";
		public const string ReportComponentTray			= "ReportComponentTray";
		public const string Parameters			= "Parameters";

		public const string RoundingRadius			= "RoundingRadius";

		/// <summary>
		/// Returns the attribute text unchanged. An attribute that is present but empty still
		/// yields true, with val set to an empty string.
		/// </summary>
		public static bool TryGetStringAttribute(XmlNode node,string attribName,ref string val)
		{
			// Reassigning the node parameter only changes the local copy, and the caller's
			// reference is untouched. The node must carry an attribute collection, as an element
			// does, because XmlNode.Attributes is null for other node types and this call then
			// throws.
			node = node.Attributes.GetNamedItem(attribName);
			if (node == null)
				return false;
			val = node.Value;
			return true;
		}

		/// <summary>
		/// Only the exact lowercase words "true" and "false" are matched as words. Any other text
		/// goes through int.Parse: zero maps to false and every other integer to true. For example,
		/// "0" gives false, "2" and "-1" give true, and "True", "yes" or an empty value throw
		/// FormatException.
		/// </summary>
		public static bool TryGetBoolAttribute(XmlNode node,string attribName,ref bool val)
		{
			node = node.Attributes.GetNamedItem(attribName);
			if (node == null)
				return false;
			if (node.Value == "true")
				val = true;
			else if (node.Value == "false")
				val = false;
			else
				val = Convert.ToBoolean(int.Parse(node.Value));
			// Reaching this line means val was assigned. If int.Parse throws, the assignment never
			// runs, so val keeps whatever value the caller put in it.
			return true;
		}
		
		/// <summary>
		/// Uses int.Parse with the current thread culture, unlike the float reader, which is fixed
		/// to the invariant culture. Surrounding whitespace and a leading sign are accepted.
		/// </summary>
		public static bool TryGetIntAttribute(XmlNode node,string attribName,ref int val)
		{
			node = node.Attributes.GetNamedItem(attribName);
			if (node == null)
				return false;
			// Non-numeric or empty text throws FormatException. A value outside the Int32 range,
			// such as "3000000000", throws OverflowException. In both cases val is left unchanged.
			val = int.Parse(node.Value);
			return true;
		}

		/// <summary>
		/// Parses with the invariant culture, so the decimal separator is always a dot. For
		/// example, "1.5" reads as 1.5 even on a machine whose culture writes decimals with a
		/// comma, while "1,5" does not give 1.5 there.
		/// </summary>
		public static bool TryGetFloatAttribute(XmlNode node,string attribName,ref float val)
		{
			node = node.Attributes.GetNamedItem(attribName);
			if (node == null)
				return false;
			// Text that is not a number, including an empty value, throws FormatException before
			// val is assigned.
			val = float.Parse(node.Value,CultureInfo.InvariantCulture);
			return true;
		}
		
		// Other names callers use for the readers above.
		public static bool jnl(XmlNode node, string name, ref string val) { return TryGetStringAttribute(node, name, ref val); }
		/// <summary>
		/// Each one-line method here and below forwards its arguments unchanged. The present or
		/// absent result, the ref handling and the exceptions are exactly those of the reader it
		/// calls.
		/// </summary>
		public static bool jnm(XmlNode node, string name, ref bool val) { return TryGetBoolAttribute(node, name, ref val); }
		public static bool jnn(XmlNode node, string name, ref int val) { return TryGetIntAttribute(node, name, ref val); }
		public static bool ReadString(XmlNode node, string name, ref string val) { return TryGetStringAttribute(node, name, ref val); }
		public static bool GetStrAttribute(XmlNode node, string name, ref string val) { return TryGetStringAttribute(node, name, ref val); }
		public static bool GetNodeAttrStr(XmlNode node, string name, ref string val) { return TryGetStringAttribute(node, name, ref val); }
		/// <summary>
		/// GetAttribute and ReadAttribute are overload sets chosen by the compile-time type of the
		/// ref argument. GetAttribute has string, bool and int versions only, so a float argument
		/// does not compile with it. ReadAttribute also has a float version.
		/// </summary>
		public static bool GetAttribute(XmlNode node, string name, ref string val) { return TryGetStringAttribute(node, name, ref val); }
		public static bool ReadAttribute(XmlNode node, string name, ref string val) { return TryGetStringAttribute(node, name, ref val); }
		public static bool ReadBool(XmlNode node, string name, ref bool val) { return TryGetBoolAttribute(node, name, ref val); }
		public static bool TryReadBoolean(XmlNode node, string name, ref bool val) { return TryGetBoolAttribute(node, name, ref val); }
		public static bool ReadAttributeBool(XmlNode node, string name, ref bool val) { return TryGetBoolAttribute(node, name, ref val); }
		public static bool GetNodeAttrBool(XmlNode node, string name, ref bool val) { return TryGetBoolAttribute(node, name, ref val); }
		public static bool GetAttribute(XmlNode node, string name, ref bool val) { return TryGetBoolAttribute(node, name, ref val); }
		public static bool ReadAttribute(XmlNode node, string name, ref bool val) { return TryGetBoolAttribute(node, name, ref val); }
		/// <summary>
		/// The int forwards all inherit the current-culture parsing of TryGetIntAttribute. Their
		/// result can therefore depend on the thread culture, while the float forwards below
		/// cannot.
		/// </summary>
		public static bool TryReadInt32(XmlNode node, string name, ref int val) { return TryGetIntAttribute(node, name, ref val); }
		public static bool ReadInt(XmlNode node, string name, ref int val) { return TryGetIntAttribute(node, name, ref val); }
		public static bool GetIntAttribute(XmlNode node, string name, ref int val) { return TryGetIntAttribute(node, name, ref val); }
		public static bool GetNodeAttrInt(XmlNode node, string name, ref int val) { return TryGetIntAttribute(node, name, ref val); }
		public static bool GetAttribute(XmlNode node, string name, ref int val) { return TryGetIntAttribute(node, name, ref val); }
		public static bool ReadAttribute(XmlNode node, string name, ref int val) { return TryGetIntAttribute(node, name, ref val); }
		/// <summary>
		/// These three forwards are the only routes to the float reader. All of them parse with the
		/// invariant culture, whatever culture the calling thread runs under.
		/// </summary>
		public static bool ReadFloat(XmlNode node, string name, ref float val) { return TryGetFloatAttribute(node, name, ref val); }
		public static bool GetNodeAttrFloat(XmlNode node, string name, ref float val) { return TryGetFloatAttribute(node, name, ref val); }
		public static bool ReadAttribute(XmlNode node, string name, ref float val) { return TryGetFloatAttribute(node, name, ref val); }
	}
}
