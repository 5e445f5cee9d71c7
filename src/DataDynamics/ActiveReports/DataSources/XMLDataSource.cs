using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Data;
using System.Drawing.Design;
using System.Web;
using System.ComponentModel;

namespace DataDynamics.ActiveReports.DataSources {
	/// <summary>
	/// Provides access to XML data
	/// </summary>
	/// <remarks>
	/// Documentation on pattern syntax can be found at:
	/// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpguide/html/cpconxmlsubsetfornavigation.asp
	/// </remarks>
	[TypeConverter("DataDynamics.ActiveReports.Design.XMLDataSourceTypeConverter, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff")]
	public class XMLDataSource:IDataSourceNamed
	{
		#region Private Fields
		string FileName;
		string patternForRecords;
		XmlDocument doc;
		XmlNode current;
		XmlNodeList docList;
		bool validate = false;
		int currPos = 0;
		int recCount = 0;
		bool isBOF = true;
		bool isEOF = false;

		XmlNamespaceManager nsMgr=null;
		#endregion

		#region Constructor

		/// <summary>
		/// Construct a new instance of an XMLDataSource using a URL and
		/// an XPath to an XMLNodeCollection 
		/// </summary>
		/// <param name="fileUrl">URL to the file</param>
		/// <param name="recordsetPattern">XPath path to the fields in the file</param>
		public XMLDataSource (string fileUrl, string recordsetPattern)
		{
			this.FileName = fileUrl;
			this.patternForRecords = recordsetPattern;
		}

		/// <summary>
		/// Construct a new, empty instance of an XMLDataSource.
		/// </summary>
		public XMLDataSource()
		{
		}
		#endregion

		#region Layout

		internal void WriteLayout(XmlDocument layoutDoc, XmlElement node)
		{
			XmlElement el = layoutDoc.CreateElement("XmlDataSource");
			node.AppendChild(el);

			XmlAttribute attr = layoutDoc.CreateAttribute("FileURL");
			attr.Value = this.FileURL;
			el.Attributes.Append(attr);

			attr = layoutDoc.CreateAttribute("Pattern");
			attr.Value = this.RecordsetPattern;
			el.Attributes.Append(attr);
		}

		internal void ReadLayout(XmlNode node)
		{
			XmlAttribute attr = node.Attributes["FileURL"];
			if(attr!=null)
			{
				this.FileURL = attr.Value; 
			}

			attr = node.Attributes["Pattern"];
			if(attr!=null)
			{
				this.RecordsetPattern = attr.Value;
			}
		}

		#endregion
		#region Properties

		string IDataSourceNamed.DataSourceName
		{
			get {return this.patternForRecords;}	
		}

		/// <summary>
		/// Name of file or URL to an XML file to open
		/// </summary>
		public string FileURL
		{
			get {return this.FileName;}
			set 
			{
				if(value!=this.FileName)
				{
					this.doc = null;
					this.docList = null;
					this.current = null;
				}
				this.FileName = value;
				RaiseChangeEvent();
			}
		}

		/// <summary>
		/// XPath to the nodelist to iterate through 
		/// </summary>
		public string RecordsetPattern 
		{
			get {return this.patternForRecords;}
			set
			{ 
				this.patternForRecords = value; 
				// The list is rebuilt from the loaded document whenever the pattern changes,
				// and the cursor returns to the first record.
				if(this.doc!=null)
				{
					this.current = null;
					ResetCursors();
					NodeListFrom(this.doc, this.RecordsetPattern, out this.docList);
					if(this.docList!=null)
					{
						this.recCount = this.docList.Count;
					}
					this.isEOF = this.recCount==0;
				}
				RaiseChangeEvent();
			}
		}

		void ResetCursors()
		{
			this.recCount=0;
			this.currPos=0;
			this.isBOF = true;
			this.isEOF = false;
		}

		/// <summary>
		/// Position at the start of the NodeList
		/// </summary>
		public void MoveFirst()
		{
			// make sure that the doc has been parsed
			ParseDocIfDataIn();

			// BOF stays true on the first record; only MoveNext clears it.
			this.currPos=0;
			this.isBOF=true;
			
			// if count =0 , the no records to process
			isEOF = this.recCount==0;
		
			// Guards against an empty list, where docList[0] would throw.
			if(this.currPos<this.recCount)
			{
				// move to first node
				this.current = this.docList[this.currPos];
			}
		}

		/// <summary>
		/// Parses FileURL into the document and rebuilds the record list, leaving the cursor before
		/// the first record. Any earlier list and current node are dropped first, so nothing from
		/// the previous document survives a reload.
		/// </summary>
		void ReloadDoc()
		{
			if(this.FileURL==null || this.FileURL.Length==0)
			{
				throw new ReportDataException(Resources2.ReportStrings.GetString("DataSourcesException1", "FileURL not set or empty"));
			}

			if(this.doc==null)
			{
				this.doc = new XmlDocument();
			}

			if(this.docList!=null) 
			{
				this.docList = null;
			}

			if(this.current!=null) 
			{
				this.current = null;
			}

			XmlReader parser;
			// External resolution is turned off on both readers, so DTDs and other external
			// entities are never fetched while parsing.
			XmlTextReader tr = new XmlTextReader(this.FileURL);
			tr.XmlResolver = null;

			if(this.validate)
			{
				XmlValidatingReader vr = new XmlValidatingReader(tr);
				vr.XmlResolver = null;
				parser = vr;
			}
			else
			{
				parser = tr;
			}

			try
			{
				doc.Load(parser);
				parser.Close();
				if(parser is IDisposable) ((IDisposable)parser).Dispose();

				if(this.validate)
				{
					// When validating, the validating reader wraps this text reader, so the inner
					// reader is closed as well.
					tr.Close();							
				}
			}
			catch(Exception e)
			{
				if(tr!=null)
				{
					tr.Close();
					tr = null;
				}
				// Rethrowing the caught variable resets the stack trace to this line.
				throw e;
			}

			// set up the namespace manager with its default [which is the 
			//empty string]
			this.nsMgr = new XmlNamespaceManager(this.doc.NameTable);
			// Every xmlns:prefix attribute on the root is registered, so record patterns can use
			// the document's own prefixes. Declarations on deeper elements are not picked up.
			try
			{
				if(this.doc.DocumentElement!=null && this.doc.DocumentElement.Attributes!=null)
				{
					int attrCount;
					XmlAttributeCollection attrs = this.doc.DocumentElement.Attributes;

					attrCount = attrs.Count;
					for(int i=0;i<attrCount;i++)
					{
						XmlAttribute attr = attrs[i];
						if(attr.Prefix=="xmlns")
						{
							this.nsMgr.AddNamespace(attr.LocalName, attr.Value);
						}
					}
				}
			}
			catch(Exception)
			{
				// just in case the userdoc has invalid attribs(!)
			}

			// get it through the xpath filter:
			NodeListFrom(this.doc, this.RecordsetPattern, out this.docList );

			// A pattern that selects nothing still yields an empty list rather than null, so an
			// empty result gives EOF at once.
			this.recCount = this.docList.Count;
			this.currPos=0;
			this.isBOF=true;
			this.isEOF = this.recCount==0;

		}

		/// <summary>
		/// Load an XML document from the passed in XML Fragment
		/// </summary>
		/// <param name="xmlFragment"></param>
		public void LoadXML(string xmlFragment)
		{
			if(this.doc==null)
			{
				this.doc = new XmlDocument();
			}

			if(this.docList!=null) 
			{
				this.docList = null;
			}

			if(this.current!=null) 
			{
				this.current = null;
			}

			XmlReader parser; 
			if(this.validate)
			{
				XmlTextReader txtStream = new XmlTextReader(new StringReader(xmlFragment));
				txtStream.XmlResolver = null;
				XmlValidatingReader vr = new XmlValidatingReader(txtStream);
				vr.XmlResolver = null;
				parser = vr;
				try
				{
					doc.Load(parser);
					parser.Close();
					if(parser is IDisposable) ((IDisposable)parser).Dispose();

					txtStream.Close();
					if(txtStream is IDisposable) ((IDisposable)txtStream).Dispose();
				}
				catch(Exception e)
				{
					if(txtStream!=null)
					{
						txtStream.Close();
						txtStream = null;
					}
					throw e;
				}
			}
			else
			{
				doc.XmlResolver = null;
				doc.LoadXml(xmlFragment);
			}
			
			// set up the namespace manager with its default [which is the 
			//empty string]
			this.nsMgr = new XmlNamespaceManager(this.doc.NameTable);
			try
			{
				if(this.doc.DocumentElement!=null && this.doc.DocumentElement.Attributes!=null)
				{
					int attrCount;
					XmlAttributeCollection attrs = this.doc.DocumentElement.Attributes;

					attrCount = attrs.Count;
					for(int i=0;i<attrCount;i++)
					{
						XmlAttribute attr = attrs[i];
						if(attr.Prefix=="xmlns")
						{
							this.nsMgr.AddNamespace(attr.LocalName, attr.Value);
						}
					}
				}
			}
			catch(Exception)
			{
				// just in case the userdoc has invalid attribs(!)
			}

			// With no pattern the list stays null and the count is zero, unlike ReloadDoc, which
			// falls back to the root's children.
			if(RecordsetPattern!=null && RecordsetPattern.Length>0)
			{
				// get it through the xpath filter:
				NodeListFrom(this.doc, this.RecordsetPattern, out this.docList );
			}

			if(this.docList!=null)
			{
				this.recCount = this.docList.Count;
			}
			else
			{
				this.recCount=0;
			}

			this.currPos=0;
			this.isBOF=true;
			this.isEOF = this.recCount==0;

		}

		/// <summary>
		/// Gets/sets whether to use the XMLValidatingReader when opening the file.
		/// </summary>
		/// <value>Returns true if we are validating, false otherwise.</value>
		public bool ValidateOnParse
		{
			get{return this.validate;}
			set
			{
				this.validate=value;
				RaiseChangeEvent();
			}
		}

		/// <summary>
		/// Gets the underlying XmlDocument
		/// </summary>
		/// <remarks>
		/// Use this to access elements of your document which you wish to use as additional sources of data.
		/// Do not write to this document.
		/// </remarks>
		public XmlDocument Document
		{
			get 
			{
				ParseDocIfDataIn();
				return doc;
			}
		}

		void NodeListFrom(XmlDocument doc, string pattern, out XmlNodeList nl)
		{
			if(pattern==null || pattern.Length==0 )
			{
				XmlElement de = doc.DocumentElement;

				if(de==null)
				{
					throw new ReportDataException(Resources2.ReportStrings.GetString("DataSourcesException2", "Can't read XML data. DocumentElement not found"));
				}

				nl = de.ChildNodes;
				return;
			}

			string localPattern = pattern;						

			try
			{
				if(this.nsMgr!=null)
				{
					nl = doc.SelectNodes(localPattern, this.nsMgr);
				}
				else
				{
					nl = doc.SelectNodes(localPattern);
				}
			}
			catch( Exception e)
			{
				try
				{
					// just in case: added this because datanav may be passing in a bare element name as the pattern

					if(this.nsMgr!=null)
					{
						if(localPattern.EndsWith("/") || localPattern.EndsWith("\\"))
						{
							nl = doc.SelectNodes(localPattern+"*", this.nsMgr);		
						}
						else
						{
							nl = doc.SelectNodes(localPattern+"/*", this.nsMgr);		
						}
					}
					else
					{
						if(localPattern.EndsWith("/") || localPattern.EndsWith("\\"))
						{
							nl = doc.SelectNodes(localPattern+"*");		
						}
						else
						{
							nl = doc.SelectNodes(localPattern+"/*");		
						}
					}
				}
				catch(Exception)
				{
					throw e;
				}
		}
		}

		/// <summary>
		/// Builds the record list on first access and does nothing once a list exists. The FileURL
		/// check comes after the pattern lookup, so a document loaded by LoadXML with no FileURL
		/// still throws here when the list could not be built.
		/// </summary>
		bool ParseDocIfDataIn()
		{
			// Once a list exists this returns at once, so the cursor state set here is applied
			// only when the list is first built.
			if(this.docList!=null) return true;

			if(this.doc==null)
			{
				ReloadDoc();
			}
			if(RecordsetPattern!=null && RecordsetPattern.Length>0)
			{				
				// break out and reload
				if(this.docList!=null) 
				{
					this.docList = null;
				}
						
				NodeListFrom(this.doc, this.RecordsetPattern, out this.docList );

			}

			if(this.FileURL == null || this.FileURL.Length==0 )
			{
				throw new ReportDataException(Resources2.ReportStrings.GetString("DataSourcesException3", "FileURL is empty"));
			}

			if(this.patternForRecords == null || this.patternForRecords.Length==0 )
			{
				throw new ReportDataException(Resources2.ReportStrings.GetString("DataSourcesException4", "RecordsetPattern empty"));
			}

			if(this.docList==null)
			{
				throw new ReportDataException(Resources2.ReportStrings.GetString("DataSourcesException5", "Invalid RecordsetPattern"));
			}

			this.recCount = this.docList.Count;
			this.currPos=0;
			this.isBOF=true;
			this.isEOF = this.recCount==0;
			return true;
		}

		private event EventHandler _changed;
		/// <summary>
		/// Fired when our FileURL or RecordsetPattern properties are changed.
		/// </summary>
		public event EventHandler Changed
		{
			// Subscriptions lock on this instance. Raising reads the field without that lock.
			add{lock(this) _changed += value;}
			remove{lock(this) _changed -= value;}
		}
		void RaiseChangeEvent()
		{
			if(_changed!=null)_changed(this, null);
		}

		/// <summary>
		/// Gets/sets the parsed NodeList from which to extract values.
		/// </summary>
		/// <remarks>A NodeList can be set in situations where you have done other XHTML document parsing
		/// and have created a NodeList of your own		
		/// </remarks>
		public XmlNodeList NodeList
		{
			get 
			{
				ParseDocIfDataIn();
				return this.docList;
			}
			set
			{
				// Replacing the list does not change doc or nsMgr, so field lookups still use the
				// namespace prefixes of the last loaded document.
				this.docList = value;
				this.current=null;

				if(this.docList==null)
				{
					this.recCount=0;
				}
				else
				{
					this.recCount = this.docList.Count;
				}
				this.currPos=0;
				this.isBOF=true;
				this.isEOF = this.recCount==0;
				RaiseChangeEvent();
			}
		}

		/// <summary>
		/// Count of records in the NodeList
		/// </summary>
		public int Count
		{
			get 
			{
				ParseDocIfDataIn();
				return recCount;
			}
		}

		/// <summary>
		/// The current NodeList element
		/// </summary>
		public int CurrentPosition 
		{
			get 
			{
				ParseDocIfDataIn();
				return currPos;
			}
		}
		
		/// <summary>
		/// returns true if we are at the end of the NodeList
		/// </summary>
		public bool EOF
		{
			get {return this.isEOF;}
		}


		/// <summary>
		/// returns true if we at at the start of the NodeList
		/// </summary>
		public bool BOF
		{
			get {return this.isBOF;}
		}

		/// <summary>
		/// Moves to the next element in the NodeList and
		/// records the new state. 
		/// Sets EOF/BOF
		/// </summary>
		public void MoveNext()
		{
			ParseDocIfDataIn();
			if(this.isEOF) return;

			this.currPos++;
			// After the first MoveNext currPos is at least 1, so BOF is false from then on.
			this.isBOF = this.currPos<=0;

			this.isEOF = this.currPos>=this.recCount;
			// When currPos reaches recCount, current keeps the last record, so Field still reads
			// that record while EOF is true.
			if(this.docList==null) return;

			if(this.currPos<this.recCount)
			{
				this.current = this.docList[currPos];
			}
		}

		/// <summary>
		/// Returns the data of the element identified by name
		/// </summary>
		/// <param name="name">Name of element in the NodeList</param>
		/// <param name="asNodeList">True if the result of the "name" xpath is expected to be a node list</param>
		/// <returns>string or NodeList</returns>
		public object Field(string name, bool asNodeList)
		{
			return Field(name, asNodeList, true);
		}


		/// <summary>
		/// Returns the data of the element identified by name
		/// </summary>
		/// <param name="name">Name of element in the NodeList</param>
		/// <param name="asNodeList">True if the result of the "name" xpath is expected to be a node list</param>
		/// <param name="isOutputformatNull">When true the text is returned as is; otherwise it is converted to a number or a date where possible</param>
		/// <returns>string or NodeList</returns>
		public object Field(string name, bool asNodeList, bool isOutputformatNull)
		{
			ParseDocIfDataIn();
			if(this.docList==null) return null;

			// Field can be read before MoveFirst. Current is then filled from currPos, which is 0
			// after a load.
			if(this.current==null) 
			{
				if(this.docList.Count==0) return null;
				this.current = this.docList[this.currPos];
			}

			if(asNodeList)
			{
				XmlNodeList nodeList;
				if(this.nsMgr!=null)
				{
					nodeList = this.current.SelectNodes(name, this.nsMgr);
				}
				else
				{
					nodeList = this.current.SelectNodes(name);
				}
				return nodeList;
			}

			// move forward to the field field identified by name
			XmlNode found = null;

			// if this is an expression, we should not to a regular XPath lookup on it.  We need to return the actual expression.
			// We evaluate expressions when there is a field to evaluate against, like a tablix or something.  This is mostly used in datanavigation.
			if(!name.StartsWith("="))
			{
				if(this.nsMgr!=null)
				{
					found = this.current.SelectSingleNode(name, this.nsMgr);
				}
				else
				{
					found = this.current.SelectSingleNode(name);
				}
			}

			if(found!=null)
			{
				string dataType = null;
				if(found.Attributes!=null) 
				{
					XmlAttribute attr = found.Attributes["DataType"];
					if(attr!=null && attr.Value!=null)
					{
						// The DataType attribute on the field element takes priority over
						// isOutputformatNull. Unknown types return the raw text.
						dataType = attr.Value.ToLower();				
					}
				}
				if(dataType!=null)
				{
					return TextConvert(dataType, found.InnerText);
				}

				// By default (ie. unspecified output format), the text is returned as is
				if(isOutputformatNull)
				{
					return found.InnerText;
				}
				
				// try double
				double tmp = 0;
				// Numbers are tried before dates, so "2024" becomes the double 2024.0, never a
				// date.
				if(double.TryParse(found.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out tmp))
				{
					return tmp;
				}

				// try date
				try
				{
					DateTime tmp2 = DateTime.Parse(found.InnerText, CultureInfo.InvariantCulture);
					return tmp2;
				}
				catch(Exception ){}
				
				// default to string
				return found.InnerText;
			}

			// search for the node through child nodes:
			XmlNodeList nl = this.current.ChildNodes;

			if(nl!=null && nl.Count!=0)
			{
				int nlTot = nl.Count;
				for(int i=0;i<nlTot;i++)
				{
					if(nl[i].Name==name)
					{
						// if multiple records named name are found within the record, return the first one
						return nl[i].InnerText;
					}
				}
			}


			return null;
		}

		/// <summary>
		/// Checks whether the element identified by name exists
		/// </summary>
		/// <param name="name">Name of element in the NodeList</param>
		/// <returns>If the specified field exists with in the current node then returns true, otherwise return false.</returns>
		internal bool HasField(string name)
		{
			ParseDocIfDataIn();
			if(this.docList==null) return false;

			if(this.current==null) 
			{
				if(this.docList.Count==0) return false;
				this.current = this.docList[this.currPos];
			}

			// move forward to the field field identified by name
			XmlNode found = null;

			// if this is an expression, we should not to a regular XPath lookup on it.  We need to return the actual expression.
			// We evaluate expressions when there is a field to evaluate against, like a tablix or something.  This is mostly used in datanavigation.
			if(!name.StartsWith("="))
			{
				if(this.nsMgr!=null)
				{
					found = this.current.SelectSingleNode(name, this.nsMgr);
				}
				else
				{
					found = this.current.SelectSingleNode(name);
				}
			}

			if(found!=null)
			{
				return true;
			}

			// search for the node through child nodes:
			XmlNodeList nl = this.current.ChildNodes;

			if(nl!=null && nl.Count!=0)
			{
				int nlTot = nl.Count;
				for(int i=0;i<nlTot;i++)
				{
					if(nl[i].Name==name)
					{
						return true;
					}
				}
			}


			return false;
		}

		/// <summary>
		/// Parse failures fall back to the original text, so a bad value is returned as a string
		/// instead of throwing.
		/// </summary>
		object TextConvert(string typeName, string text)
		{
			switch(typeName)
			{
				case "string":
					return text;
				case "datetime":
					try
					{
						DateTime tmp = DateTime.Parse(text, CultureInfo.InvariantCulture);
						return tmp;
					}
					catch(Exception)
					{
						return text;
					}
				case "double":
					try
					{
						double tmp = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
						return tmp;
					}
					catch(Exception)
					{
						return text;
					}
			}
			return text;
		}
		#endregion

	}
}
