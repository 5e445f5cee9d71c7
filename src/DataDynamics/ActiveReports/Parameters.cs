using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using System.Drawing.Design;
using System.Collections;
using System.Globalization;
using System.Runtime.CompilerServices;
using DataDynamics.ActiveReports.Design;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// A named value that is passed to a report.
	/// </summary>
	[DesignerAttribute("DataDynamics.ActiveReports.Design.ParameterDesigner, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.ComponentModel.Design.IDesigner))]
	[DefaultProperty("Value")]
	[TypeConverterAttribute(typeof(ParameterTypeConverter ))]
	[ToolboxItem(false)]
	public class Parameter : System.ComponentModel.IComponent, IDisposable, DataDynamics.ActiveReports.Design.IPersistControl
	{
		///<summary>
		/// Defines the data type for a Parameter, default is String.
		///</summary>
		public enum DataType : int
		{
			/// <summary>
			/// String parameter type
			/// </summary>
			String, 
			/// <summary>
			/// Date parameter type
			/// </summary>
			Date, 
			/// <summary>
			/// Boolean parameter type
			/// </summary>
			Boolean
		}

		private bool			disposed = false;
		private ISite			mSite;
		private string			mName	= null;
		private string			mPrompt	= null;
		private DataType		mType	= DataType.String;
		private object			mTag	= null;
		private string			mValue	= string.Empty;
		private string			mDefaultValue	= string.Empty;
		private bool			mQueryCreated	= false;
		private bool			mPromptUser		= true;
		private EventHandler _Disposed;

		/// <summary>
		/// Used when components are removed from the Components collection.
		/// </summary>
		public event EventHandler Disposed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_Disposed += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_Disposed -= value;
			}

		}

		#region IComponent Members

		ISite System.ComponentModel.IComponent.Site 
		{
			get 
			{
				return this.mSite;
			}
			set 
			{
				this.mSite = value;
			}

		}

		/// <summary>
		/// Dispose this object and the subobjects.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	
		/// <summary>
		/// Protected way to dispose this object.
		/// </summary>
		/// <param name="bdisposing">true if function call from Dispose.</param>
		protected virtual void Dispose(bool bdisposing)
		{
			// Disposed is raised at most once, even when Dispose is called repeatedly.
			if ( disposed == false )
			{
				if ( _Disposed != null )
				{
					_Disposed(this, EventArgs.Empty );
				}
			}

			disposed = true;		
		}

		#endregion
				
		#region Properties
		/// <summary>
		/// Gets or sets the key name of the parameter.
		/// </summary>
		[Category("Data"), Browsable(false)]
		public string Key
		{
			get
			{
				// Inside a designer the site name takes precedence over the stored name and
				// overwrites it on every read.
				if ( mSite != null )
				{
					mName = mSite.Name;
				}
				return mName;
			}
			set
			{
				if ( mSite != null )
				{
					// Keys must be unique across all components in the container, not just among
					// parameters.
					foreach ( IComponent comp in mSite.Container.Components )
					{
						if ( comp != this && comp.Site != null && comp.Site.Name == value )
						{
							throw new ReportException("Invalid Parameter Name: " + value + ".  Report component already exists with that name.");
						}
					}

					// The site name is assigned only when it differs, because renaming a site can
					// raise change notifications in the designer.
					if ( mSite.Name == null || mSite.Name.CompareTo(value) != 0 )
					{
						mSite.Name = value;
					}
				}
					
				mName = value;
			}
		}


		/// <summary>
		/// Gets or sets the data type of the parameter.
		/// </summary>
		[Category("Data")]
		public DataType Type
		{
			get
			{
				return mType;
			}
			set
			{
				mType = value;
			}
		}

		/// <summary>
		/// Gets or sets the prompt text of the parameter.
		/// </summary>
		[Category("Behavior")]
		public string Prompt
		{
			get
			{
				return mPrompt;
			}
			set
			{
				mPrompt = value;
			}
		}

		/// <summary>
		/// Gets or sets if the preview window prompts the user for the value.
		/// </summary>
		[Category("Behavior")]
		public bool PromptUser
		{
			get
			{
				return this.mPromptUser;
			}
			set
			{
				this.mPromptUser = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string Value
		{
			get
			{
				return this.mValue;
			}
			set
			{
				this.mValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the default value of the parameter.
		/// </summary>
		[Category("Data")]
		public string DefaultValue
		{
			get
			{
				return this.mDefaultValue;
			}
			set
			{
				this.mDefaultValue = value;
				// Setting the default also resets the current value, so the default must be
				// assigned before any specific value.
				this.mValue = value;
			}
		}

		/// <summary>
		/// Assigned an arbitrary object to the parameter.
		/// </summary>
		[BrowsableAttribute(false)] 
		public object Tag
		{
			get
			{
				return mTag;
			}
			set
			{
				mTag = value;
			}
		}
		/// <summary>
		/// Gets or sets whether the parameter was created from a query.
		/// Query created parameters are not saved in the layout.  Default is false.
		/// </summary>
		[Browsable(false)]
		public bool QueryCreated
		{
			get		
			{
				return this.mQueryCreated;
			}
			set
			{
				this.mQueryCreated = value;
			}
		}
			
		#endregion

		#region Methods

		/// <summary>
		/// Clone this object.
		/// </summary>
		/// <returns>The cloned object.</returns>
		public Parameter Clone()
		{
			// The clone has no site, and the tag object is shared with the original.
			Parameter newParm = new Parameter();

			newParm.mType = this.mType;
			newParm.mDefaultValue = this.mDefaultValue;
			newParm.mName = this.mName;
			newParm.mPrompt = this.mPrompt;
			newParm.mTag = this.mTag;
			newParm.mValue = this.mValue;
			newParm.mQueryCreated = this.mQueryCreated;
			newParm.mPromptUser = this.mPromptUser;

			return newParm;
		}
				
		/// <summary>
		/// Write XML information for the layout file.
		/// </summary>
		public bool WriteXml(XmlElement baseNode)
		{
			XmlAttributeWriter.ila(baseNode, "Key", this.mName);

			if ( this.mPrompt != null && this.mPrompt.Length > 0 )
			{
				XmlAttributeWriter.ila(baseNode, "Prompt", this.mPrompt);
			}
			// DefaultValue is written even when it is empty. After ParseQuery it can be null, and
			// then it is left out.
			if ( this.mDefaultValue != null )
			{
				XmlAttributeWriter.ila(baseNode, "DefaultValue", this.mDefaultValue.ToString());
			}
			if ( this.mType != DataType.String )
			{
				XmlAttributeWriter.ilb(baseNode, "DataType", (int)this.mType);
			}
			if ( this.mQueryCreated )
			{
				XmlAttributeWriter.ikz(baseNode, "QueryCreated", this.mQueryCreated);
			}
			// PromptUser is written only when true. ReadXml starts it at false, so a missing
			// attribute reads back as false.
			if ( this.mPromptUser )
			{
				XmlAttributeWriter.ikz(baseNode, "PromptUser", this.mPromptUser);
			}
			return true;
		}	

		/// <summary>
		/// Read XML information from the layout file.
		/// </summary>
		public bool ReadXml(XmlNode baseNode)
		{
			this.mName = string.Empty;
			XmlAttributeReader.jnl(baseNode, "Key", ref mName);
			if ( this.mName.Length == 0 )
			{
				return false;
			}

			this.mPrompt = string.Empty;
			XmlAttributeReader.jnl(baseNode, "Prompt", ref mPrompt);

			// DefaultValue and Value are both set from the same attribute, so a loaded parameter
			// always starts at its default.
			this.mDefaultValue = null;
			string strValue = string.Empty;
			XmlAttributeReader.jnl(baseNode, "DefaultValue", ref strValue);
			this.mDefaultValue = strValue;
			this.mValue = strValue;
			this.mType = DataType.String;
			int intType = 0;
			XmlAttributeReader.jnn(baseNode, "DataType", ref intType);
			// The integer is cast without a range check, so an unknown number becomes an undefined
			// DataType value.
			this.mType  = (DataType)intType;
			this.mQueryCreated = false;
			XmlAttributeReader.jnm(baseNode, "QueryCreated", ref this.mQueryCreated);
			this.mPromptUser = false;
			XmlAttributeReader.jnm(baseNode, "PromptUser", ref this.mPromptUser);
			return true;
		}

		/// <summary>
		/// Return the key name of the parameter.
		/// </summary>
		/// <returns>The key name.</returns>
		public override string ToString()
		{
			return this.mName;
		}
		#endregion
		
	}

	/// <summary>
	/// Provides a collection for the parameters in an report.
	/// </summary>
	public class ParameterCollection : CollectionBase, IDisposable
	{
		/// <summary>
		/// ParseResultCode
		/// </summary>
		public enum ParseResultCode : int
		{
			/// <summary>
			/// Success
			/// </summary>
			Success = 0,
			/// <summary>
			/// MissingCloseParam
			/// </summary>
			MissingCloseParam = 1,
			/// <summary>
			/// MissingParamName
			/// </summary>
			MissingParamName = 2
		}

		private IComponent	mOwner				= null;
		private EventHandler modified = null;
		private EventHandler loaded = null;
		private EventHandler cleared = null;
		private ParseResultCode mParseResult;
		internal bool isLoaded;
		internal bool needsPrompt = true;
		private bool disposed = false;

		/// <summary>
		/// Used to cross notify when this collection is changed.
		/// </summary>
		public event EventHandler Modified
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				modified += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				modified -= value;
			}
		}

		/// <summary>
		/// Used to cross notify when this collection is loaded.
		/// </summary>
		public event EventHandler Loaded
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				loaded += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				loaded -= value;
			}
		}

		/// <summary>
		/// Used to cross notify when this collection is cleared.
		/// </summary>
		public event EventHandler Cleared
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				cleared += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				cleared -= value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the ParameterCollection class with a specified owner.
		/// </summary>
		public ParameterCollection(IComponent parent)
		{
			this.mOwner = parent;
			this.mParseResult = ParseResultCode.Success;
			this.isLoaded = false;
		}

		/// <summary>
		/// Gets the result of the last query parse.
		/// </summary>
		public ParseResultCode ParseResult
		{
			get		
			{
				return this.mParseResult;
			}
		}

		/// <summary>
		/// Gets the report Parameter at a specified position.
		/// </summary>
		public  Parameter this[int index]
		{
			get
			{
				return List[index] as Parameter;
			}
		}

		/// <summary>
		/// Gets the Parameter with the specified key name.
		/// </summary>
		public Parameter this[string key]
		{
			get
			{
				int cnt = this.List.Count;
				Parameter parm;
				for (int i=0; i<cnt; i++)
				{
					parm = this.List[i] as Parameter;
					if ( parm.Key != null && parm.Key.CompareTo(key) == 0 )
					{
						return parm;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Adds a Parameter to the end of the collection.
		/// </summary>
		public int Add(Parameter parameter)
		{
			return List.Add(parameter);
		}

		/// <summary>
		/// Removes a specific Parameter from the ParameterCollection.
		/// </summary>
		public new void Remove(Parameter parameter)
		{
			// Query-created parameters can only leave the collection through ClearQueryCreated or
			// ParseQuery. Both call List directly and bypass this check.
			if ( parameter.QueryCreated == true )
			{
				throw new System.ApplicationException(Resources2.ReportStrings.ixf("QueryCreateParameterCannotRemove", "Query created parameters cannot be removed."));
			}
			List.Remove(parameter);
		}
		/// <summary>
		/// Insert a specific parameter.
		/// </summary>
		/// <param name="index">Index of the parameter to insert.</param>
		/// <param name="parameter">The parameter to insert.</param>
		public new void Insert(int index, Parameter parameter)
		{
			List.Insert(index, parameter);
		}
		
		/// <summary>
		/// Determines whether a specified Parameter is in the ParameterCollection.
		/// </summary>
		public bool Contains(Parameter parameter)
		{
			return List.Contains(parameter);
		}

		/// <summary>
		/// Retrieves the index of a specified Parameter object in the collection.
		/// </summary>
		public int IndexOf(Parameter parameter)
		{
			return List.IndexOf(parameter);
		}

		/// <summary>
		/// Removes all query created parameters.
		/// </summary>
		public void ClearQueryCreated()
		{
			Parameter parm;
			int cnt = this.List.Count;
			// Iterating from the end keeps the indexes of unvisited items valid while RemoveAt
			// shifts the later ones.
			for (int i=cnt-1; i>-1; i--)
			{
				parm = this.List[i] as Parameter;
				if ( parm.QueryCreated == true )
				{
					List.RemoveAt(i);
				}
			}
			if ( this.modified != null )
			{
				modified(this, EventArgs.Empty);
			}
		}

		#region Internal Methods

		internal void ApplySectionParameters(Section section)
		{
			Parameter parm;

			foreach ( ARControl control in section.Controls)
			{
				TextBox textBox = control as TextBox;
				// A field reads "param:Key". A key that contains ':' splits into more than two
				// parts and is skipped.
				if ( textBox != null && textBox.DataField != null && textBox.DataField.StartsWith("param:") )
				{
					string[] split = textBox.DataField.Split(':');
					if ( split.Length == 2 )
					{
						parm = this[split[1]];
						if ( parm != null )
						{
							textBox.Value = parm.Value;
						}
					}
				}
			}
		}

		
		#region "High-level queries and expressions"

		internal void ParseQuery(string query)
		{
			this.mParseResult = ParseResultCode.Success;
			if ( query == null )
				return;
			if ( query.Length == 0 )
				return;

			int paramStart;
			int paramEnd;
			string paramString;
			string key;
			string prompt;
			string defavlt;
			Parameter parameter;
			int cnt = this.Count;

			// table of Parameters we know are in the Query
			Hashtable found  = new Hashtable();
			
			// build table of existing (unattached) QueryCreated Parameters
			for (int i=0; i<cnt; i++)          
			{
				parameter = this[i];
				// found.Add throws on a duplicate key, so two query-created parameters with the
				// same key make parsing fail here.
				if ( parameter.QueryCreated == true )
					found.Add(parameter.Key, parameter);
			}

			// Each pass cuts the query past the marker it consumed, so the search always restarts
			// at the next "<%". A marker reads key|prompt|default|type|promptUser, and every part
			// after the key is optional.
			while ( true ) {
				paramStart = query.IndexOf("<%");
				if ( paramStart == -1 )
					break;
				query = query.Substring(paramStart+2);
				paramEnd = query.IndexOf("%>");
				if ( paramEnd == -1 )
				{
					this.mParseResult = ParseResultCode.MissingCloseParam;
					// Returning here skips the removal of stale query-created parameters and the
					// final reset of ParseResult, so the error code stays readable through
					// ParseResult.
					return ; // missing %>  error!!!
				}
				paramString = query.Substring(0, paramEnd);
				query = query.Substring(paramEnd+2);

				key = null;
				prompt = null;
				defavlt = null;

				int separator = paramString.IndexOf('|');
				// A marker that starts with '|' has no key. Parsing stops here, so any markers
				// after it are not read.
				if ( separator == 0 )
				{
					this.mParseResult = ParseResultCode.MissingParamName;
					return; // missing key error!!!
				}
				
				Parameter newParm = new Parameter();
				if ( separator == -1 ) // no prompt or datatype
				{
					key = paramString;
				}
				else // there are more than just the key name
				{
					key = paramString.Substring(0, separator);
					paramString = paramString.Substring(separator+1);
					separator = paramString.IndexOf('|'); // second string value
					if ( separator == -1 ) //  no dataType attribute
					{
						prompt = paramString;
					}
					else
					{
						prompt = paramString.Substring(0, separator);
						paramString = paramString.Substring(separator+1);
						separator = paramString.IndexOf('|'); // first a third string value	
						if ( separator == -1 ) // no datatype attribute
						{
							defavlt = paramString;						}
						else
						{
							defavlt = paramString.Substring(0, separator);
							paramString = paramString.Substring(separator+1);
							newParm.Type = Parameter.DataType.String;
							// Only the first letter of the type part is checked: "d" or "D" gives
							// Date, "b" or "B" gives Boolean, and anything else, including an
							// empty part, stays String.
							if ( paramString.Length > 0 )
							{
								if ( paramString[0] == 'd' || paramString[0] == 'D' )
								{
									newParm.Type = Parameter.DataType.Date;
								}
								else if ( paramString[0] == 'b' || paramString[0] == 'B' )
								{
									newParm.Type = Parameter.DataType.Boolean;
								}
							}
							separator = paramString.IndexOf('|'); // first a third string value
							if ( separator != -1 )
							{
								paramString = paramString.Substring(separator+1);
								paramString = paramString.Trim();
								if ( paramString.Length > 0 )
								{
									try
									{
										// A fifth part that bool.Parse rejects (for example "yes")
										// is ignored, and PromptUser keeps its default of true.
										newParm.PromptUser = bool.Parse(paramString);
									}catch ( Exception )
									{
									}
								}
							}
						}
					}
				}

				newParm.Key = key;
				newParm.Prompt = prompt;
				// DefaultValue also sets Value, so the next line repeats that assignment. When the
				// marker has fewer than three parts, both default and value become null.
				newParm.DefaultValue = defavlt;
				newParm.Value = defavlt;
				// An existing key keeps its own Type, PromptUser and QueryCreated flag. Only its
				// prompt, default and value are replaced from the marker.
				if ( this[key] == null )
				{
					newParm.QueryCreated = true;
					Add(newParm);
				}
				else
				{
					Parameter existing = this[key];
					existing.Prompt = prompt;
					existing.DefaultValue = defavlt;
					existing.Value = defavlt;
					// A key seen in the query is removed from the table, so whatever remains in
					// the table names query-created parameters that no marker has matched so far.
					if ( found.ContainsKey(key) )
					{
						found.Remove(key);
					}
				}
			}
			// Once every marker is read, query-created parameters that no marker named are removed.
			if ( found.Count > 0 )
			{
				IDictionaryEnumerator enumerator = found.GetEnumerator();
				while ( enumerator.MoveNext() )
				{
					if ( List.Contains(enumerator.Value) )
					{
						List.Remove(enumerator.Value);
					}		
				}
				if ( this.modified != null )
				{
					modified(this, EventArgs.Empty);
				}
			}
			this.mParseResult = ParseResultCode.Success;	
		}

		#endregion

		#endregion

		/// <summary>
		/// OnRemoveComplete
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete (index, value);
			if ( this.modified != null )
			{
				modified(this, EventArgs.Empty);
			}
			// Query-created parameters are not destroyed in the designer host. Every other removal
			// destroys the component, which the host may then remove from its container.
			Parameter p = value as Parameter;
			if (p != null && p.QueryCreated) 
				return;

			if ( this.mOwner != null && this.mOwner.Site != null)
			{
				IDesignerHost host = this.mOwner.Site.GetService(typeof(IDesignerHost)) as  IDesignerHost;
				if ( host != null )
				{
					host.DestroyComponent(value as IComponent);
				}
			}
		}

		/// <summary>
		/// OnInsertComplete
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete (index, value);
			if ( this.modified != null )
			{
				modified(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// OnClearComplete
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete ();
			if ( this.cleared != null )
			{
				cleared(this, EventArgs.Empty);
			}
		}

		#region Internal Methods

		internal bool WriteLayoutXml(XmlDocument layoutDoc)
		{
			XmlElement parametersNode = layoutDoc.CreateElement("Parameters");
			layoutDoc.DocumentElement.AppendChild(parametersNode);
			int cnt = this.List.Count;
			XmlElement baseNode;
			ActiveReport3 report = this.mOwner as ActiveReport3;
			Parameter parm;
			for (int i=0; i<cnt; i++)
			{
				parm = this.List[i] as Parameter;
				// Query-created parameters are rebuilt from the query, so only user-defined ones
				// are written to the layout.
				if ( parm.QueryCreated == false )
				{
					// report is null if the owner is not an ActiveReport3, and this call would
					// then throw for the first saved parameter.
					report.ihz(parm);
					baseNode = layoutDoc.CreateElement("Parameter");
					parametersNode.AppendChild(baseNode);
					parm.WriteXml(baseNode);
				}
			}
			return true;
		}

		internal void RaiseLoaded()
		{
			if ( this.loaded != null )
			{
				loaded(this, EventArgs.Empty);
			}
		}

		internal bool ReadLayoutXml(XmlNode parametersNode)
		{
			IDesignerHost host = null;
			if ( this.mOwner != null &&  this.mOwner.Site != null )
			{
				host = this.mOwner.Site.GetService(typeof(IDesignerHost)) as  IDesignerHost; 
			}

			// The collection is cleared before loading, so the layout replaces existing parameters
			// instead of merging with them. Clearing also raises Cleared.
			this.List.Clear();

			int cnt = parametersNode.ChildNodes.Count;
			XmlNode baseNode;
			Parameter parm;

			for (int i=0; i<cnt; i++)
			{
				baseNode = parametersNode.ChildNodes[i];
				string name = null;
				XmlAttributeReader.jnl(baseNode, "Key", ref name);
				if ( host != null )
				{
					// The host names the component after the stored key. Creating it with a name
					// that is already taken can throw.
					if ( name == null ) // <Parameter ...> tag has no "Key" attribute
					{
						parm = host.CreateComponent(typeof(Parameter)) as Parameter;
					}
					else
					{
						parm = host.CreateComponent(typeof(Parameter), name) as Parameter;
					}
				}
				else
				{
					parm = new Parameter();
				}
	
				// The return value is ignored, so a node without a Key is still added, with an
				// empty key.
				parm.ReadXml(baseNode);
				List.Add(parm);
			}
				
			if ( this.loaded != null )
			{
				loaded(this, EventArgs.Empty);
			}
			return true;
		}

		/// <summary>
		/// Returns true if at least one parameter prompts the user.
		/// </summary>
		public bool AtLeastOneNeedsPrompt()
		{
			foreach ( Parameter parameter in this.List )
			{
				if ( parameter.PromptUser )
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true if at least one parameter was created from a query.
		/// </summary>
		public bool AtLeastOneQueryCreated()
		{
			foreach ( Parameter parameter in this.List )
			{
				if ( parameter.QueryCreated )
					return true;
			}
			return false;
		}
		#endregion
		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
		}
		/// <summary>
		/// Clears the collection when disposing.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			if ( disposing && !disposed )
			{
				List.Clear();

				disposed = true;
			}
		}

		internal void DestroyComponents()
		{
			int cnt = this.List.Count;
			if ( cnt == 0 )
				return;
			if ( this.mOwner == null || this.mOwner.Site == null )
				return;
			IDesignerHost host = this.mOwner.Site.GetService(typeof(IDesignerHost)) as  IDesignerHost; 
			if ( host == null )
				return;

			// Components are destroyed from the end of the list, in case the host removes them
			// from this collection while the loop runs.
			for (int i=cnt-1; i>-1; i--)
			{
				host.DestroyComponent(this.List[i] as Parameter);
			}
		}

		internal bool NeedsPrompt
		{
			get{ return this.needsPrompt;}
			set{this.needsPrompt = value;}
		}
		
	}

	/// <summary>
	/// ParameterTypeConverter
	/// </summary>
	public class ParameterTypeConverter : TypeConverter 
	{
		/// <summary>
		/// CanConvertTo
		/// </summary>
		/// <param name="context"></param>
		/// <param name="destinationType"></param>
		/// <returns></returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) 
		{
			if ( destinationType == typeof(string))
			{
				return true;
			}
			
			return base.CanConvertTo (context, destinationType);
		}

		/// <summary>
		/// ConvertTo
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <param name="destinationType"></param>
		/// <returns></returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if ( destinationType == typeof(string))
			{
                Parameter param = value as Parameter;
				// This throws if the value is not a Parameter.
				return param.Key;
			}
			
			return base.ConvertTo (context, culture, value, destinationType);
		}
	}

}
