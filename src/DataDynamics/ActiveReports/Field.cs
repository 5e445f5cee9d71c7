/*
 * Holds one report field's value, either unbound or bound to a data layer, and persists its
 * settings as XML attributes. An unbound field (index -2) keeps whatever is assigned, coerced
 * through FieldType, with DefaultValue standing in for null or DBNull. A bound field fetches its
 * value from the data layer on first read and caches it until isValueLoaded is cleared. The name
 * is kept in step with the designer site, and ReadXml goes through the Name setter, so loading a
 * layout can raise a duplicate-name error.
 */
using System;
using System.Globalization;
using System.Xml;
using DataDynamics.ActiveReports.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// A report field holding a bound or unbound value.
	/// </summary>
	[Designer("DataDynamics.ActiveReports.Design.FieldDesigner, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[ToolboxItem(false)]
	public class Field:DataDynamics.ActiveReports.Design.IPersistControl, System.ComponentModel.IComponent, IDisposable
	{
		#region Private Fields
		///<summary>
		///Index of, or origin of, Field in dataLayer
		///</summary>
		internal int fieldIndex;
		internal string fieldName;
		//Collection of fields containing this Field
		internal FieldCollection owner = null;
		private System.ComponentModel.ISite site;
		private DataDynamics.ActiveReports.DataLayer dataLayer;
		private object fieldValue;
		private bool disposed=false;
		private System.EventHandler eventDispose;
		private object tag = null;
		/// <summary>
		/// Once true, the Value getter returns the cached fieldValue without asking the data layer
		/// again, so a fresh value is fetched only after this is set back to false.
		/// </summary>
		internal bool isValueLoaded = false;
		private string formula;

		internal string alias=null;
		private FieldTypeEnum fieldType=FieldTypeEnum.None;
		private string defaultValue;
		#endregion

		#region Constructors
		public Field()
		{
			this.dataLayer=null;
			// -2 marks an unbound field: the Value getter returns the stored value and the setter
			// coerces through FieldType.
			this.fieldIndex=-2;
		}

		internal Field(DataLayer dataLayer, string name)
		{
			this.fieldName = name;
			this.dataLayer = dataLayer;

			// -1 marks a bound field with no column index yet; while it stays -1 the Value getter
			// skips the data layer lookup and returns whatever fieldValue holds.
			this.fieldIndex = -1;
		}
		#endregion

		#region Events

		public event System.EventHandler Disposed
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {this.eventDispose+=value;}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove{this.eventDispose-=value;}
		}
		#endregion

		#region IDisposable Members

		System.ComponentModel.ISite System.ComponentModel.IComponent.Site
		{
			get {return this.site;}
			set {this.site = value;}
		}

		public void Dispose() 
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool bdisposing)
		{
			// The disposed flag makes repeat calls do nothing, so the Disposed event is raised at
			// most once.
			if(!this.disposed)
			{
				this.dataLayer=null;								
				
				if(this.eventDispose!=null)
				{
					this.eventDispose(this, EventArgs.Empty);
				}
			}
			this.disposed=true;
		}

		#endregion

		#region Properties

		[Browsable(false)]
		public string Name
		{
			get 
			{ 
				// get it from the containing collection
				// name provided by VS.NET designer					
				if(this.site!=null)
				{
					// When sited, the site's name wins over the stored name, so a rename made
					// through the designer is picked up on the next read.
					this.fieldName = this.site.Name;
				}
				return fieldName; 
			}
			set
			{ 
				// don't rename unless needed
				if(this.fieldName != value)
				{ 
					// More defenite check for already existing name
					if(this.site != null)
					{
						// Only other sited components in the same container are checked, with a
						// case-sensitive comparison; the throw happens before fieldName changes,
						// so a rejected rename leaves the field untouched.
						foreach(System.ComponentModel.IComponent o in site.Container.Components)
						{
							if(o != this && o.Site != null && o.Site.Name == value)
							{
								throw new ReportException("Invalid Field Name: "+value+".  Report component already exists with that name.");
							}
						}
					}
					 
					this.fieldName = value;
					// Skips the site assignment when the names already match.
					if(this.site != null && this.site.Name != this.fieldName)
					{ 
						this.site.Name = this.fieldName;
					}
				}
			
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object Value
		{
			get
			{
				if(this.fieldIndex == -2)
				{
					// UnBoundFeild
					return this.fieldValue;
				}
				
				if (! this.isValueLoaded)
				{
					// NormalFeild
					if(fieldIndex!=-1)
					{
						this.fieldValue=this.dataLayer.GetFieldValue(fieldIndex);
					}
					this.isValueLoaded=true;
				}
				return this.fieldValue;
			}
			set
			{
				if(this.fieldIndex == -2)
				{
					this.isValueLoaded = true;
					// Null or DBNull falls back to DefaultValue, coerced the same way; for example
					// FieldType Int32 with DefaultValue "0" stores the integer 0, and a null
					// DefaultValue stores null.
					if(value == null || value is System.DBNull)
					{
						// Set the fieldValue based on the FieldType if the databind value is not given
						this.fieldValue = CoerceValue(DefaultValue);
					}
					else
					{
						// Set the fieldValue based on the FieldType
						this.fieldValue = CoerceValue(value);
					}
				}
				else
				{
					// Bound fields store the value as given, with no coercion, and marking it
					// loaded stops the getter from overwriting it from the data layer.
					this.isValueLoaded = true;
					this.fieldValue = value;
				}
			}
		}

		[Browsable(false)]
		public object Tag
		{
			get
			{
				return this.tag;
			}
			set
			{
				this.tag = value;
			}
		}

		public string Formula
		{
			get {return this.formula;}
			set {this.formula=value;}
		}

		public FieldTypeEnum FieldType
		{
			get {return this.fieldType;}
			set {this.fieldType=value;}
		}

		/// <summary>
		///  Provide the default value for a field if the user does not set the value to the field.
		///  It uses the FieldType to cast the value to the specified type
		/// </summary>
		public string DefaultValue
		{
			get {return this.defaultValue;}
			set {this.defaultValue=value;}
		}
		#endregion

		public override string ToString() 
		{
			return string.Format("Name: {0}, FieldValue {1}, FieldType {2}, DefaultValue {3}", this.fieldName, this.fieldValue, this.fieldType, 
																												this.defaultValue);
		}

		public bool WriteXml(XmlElement controlNode)
		{
			XmlAttributeWriter.AddAttribute(controlNode, "Name", this.fieldName);
			// Name and FieldType are always written; Formula and DefaultValue only when non-empty.
			if(this.formula!=null && this.formula.Length>0)
			{
				XmlAttributeWriter.AddAttribute(controlNode, "Formula", this.formula);
			}
			XmlAttributeWriter.AddAttribute(controlNode, "FieldType", this.FieldType.ToString());
			if(this.defaultValue!=null && this.defaultValue.Length>0)
			{
				XmlAttributeWriter.AddAttribute(controlNode, "DefaultValue", this.defaultValue);
			}
			return true;
		}

		public bool ReadXml(XmlNode controlNode)
		{
			XmlNode namedNode = controlNode.Attributes.GetNamedItem("Name");
			
			// Without a Name attribute nothing else is read and the caller gets false.
			if (namedNode==null) 
				return false;
			// Goes through the Name property, so the duplicate-name check and site update run here
			// and may throw.
			this.Name=namedNode.Value;

			namedNode = controlNode.Attributes.GetNamedItem("Formula");
			if (namedNode!=null)
			{
				this.formula = namedNode.Value;
			}

			namedNode = controlNode.Attributes.GetNamedItem("FieldType");
			if(namedNode!=null)
			{
				this.FieldType = ParseFieldType(namedNode.Value);
			}	
			namedNode = controlNode.Attributes.GetNamedItem("DefaultValue");
			if(namedNode!=null)
			{
				this.DefaultValue = namedNode.Value;
			}	
			return true;
		}

		/// <summary>
		/// Names are matched without regard to case. "int" and "int32" map to Int32, and anything
		/// unrecognised becomes None.
		/// </summary>
		internal FieldTypeEnum ParseFieldType(string val)
		{
			val = val.ToLower(CultureInfo.InvariantCulture);
			switch(val)
			{
				case "none":
					return FieldTypeEnum.None;
				case "string":
					return FieldTypeEnum.String;
				case "date":
					return FieldTypeEnum.Date;
				case "int":
				case "int32":
					return FieldTypeEnum.Int32;
				case "float":
					return FieldTypeEnum.Float;
				case "double":
					return FieldTypeEnum.Double;
				case "boolean":
					return FieldTypeEnum.Boolean;
			}
			return FieldTypeEnum.None;
		}
		/// <summary>
		/// Set the fieldValue based on the FieldType
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		internal object CoerceValue(object value)
		{
			if(value == null)
				return null;

			string tmpVal = String.Empty;
			try
			{
				// Formats with the invariant culture so the parsers below, also invariant, read it
				// back consistently; a double 1.5 becomes "1.5" whatever the current culture. Any
				// formatting failure falls back to ToString.
				tmpVal = String.Format(CultureInfo.InvariantCulture, "{0}", value);
			}
			catch(Exception )
			{
				tmpVal = value.ToString();
			}

			switch(this.FieldType)
			{
				// None passes the value through unchanged; String uses ToString, not the invariant
				// text.
				case FieldTypeEnum.None:
					return value;
				case FieldTypeEnum.String:
					return value.ToString();
				case FieldTypeEnum.Date:
					try
					{
						return DateTime.Parse(tmpVal, System.Globalization.CultureInfo.InvariantCulture);
					}
					catch(Exception )
					{
						// On a parse failure the raw DefaultValue string is returned, not
						// converted, so a Date field can end up holding a string.
						return this.DefaultValue;
					}

				case FieldTypeEnum.Int32:
					try
					{
						// Int32.Parse rejects decimals, so "1.5" fails here and yields
						// DefaultValue; a Int32 field with "abc" and DefaultValue "0" gets the
						// string "0".
						return Int32.Parse(tmpVal, System.Globalization.CultureInfo.InvariantCulture);
					}
					catch(Exception )
					{
						return this.DefaultValue;
					}

				case FieldTypeEnum.Float:
					try
					{
						return Single.Parse(tmpVal, System.Globalization.CultureInfo.InvariantCulture);
					}
					catch(Exception )
					{
						return this.DefaultValue;
					}
				case FieldTypeEnum.Double:
					try
					{
						return Double.Parse(tmpVal, System.Globalization.CultureInfo.InvariantCulture);
					}
					catch(Exception )
					{
						return this.DefaultValue;
					}
				case FieldTypeEnum.Boolean:
					try
					{
						// Boolean.Parse accepts only "true" or "false" in any case, after
						// trimming; "1" or "yes" fails and yields DefaultValue.
						return Boolean.Parse(value.ToString());
					}
					catch(Exception )
					{
						return this.DefaultValue;
					}
				default:
					return this.DefaultValue;
			}			
		}
	}

}
