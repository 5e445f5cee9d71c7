/*
 * Stores QR code generation settings: model, error correction level, version, mask, and connection
 * mode with its number. It converts them to and from a compact comma-separated text form such as
 * "Ver=5,Con=3". Every property setter raises the Changed event, so a listener sees each
 * individual assignment. ToString writes only the values that differ from their defaults, and the
 * string constructor reads them back. QRCodeConverter uses that constructor to turn design-time
 * text into an instance and also rebuilds instances from property dictionaries. ISerializable
 * support stores the same six values under fixed keys.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Runtime.Serialization;

namespace DataDynamics.ActiveReports.Options
{
	public class QRCodeOptions : ISerializable
	{
		#region Members

		/// <summary>
		/// Public delegate field invoked by OnChanged after any property assignment; null means no
		/// listener.
		/// </summary>
		public EventHandler Changed;

		private QRCodeErrorLevel _errorLevel = QRCodeErrorLevel.L;
		
		/// <summary>
		/// -1 means no version is set; ToString omits Ver= while the field holds -1.
		/// </summary>
		private int _version = -1;

		private bool _connection = false;
		
		private int _connectionNumber = 0;

		private QRCodeMask _mask = QRCodeMask.Auto;

		private QRCodeModel _model = QRCodeModel.Model2;
		

		#endregion

		#region Ctor

		public QRCodeOptions()
		{
		}

		protected QRCodeOptions(SerializationInfo info, StreamingContext context)
		{
			Model = (QRCodeModel) info.GetValue("Model", typeof(QRCodeModel));
			ErrorLevel = (QRCodeErrorLevel) info.GetValue("ErrorLevel", typeof(QRCodeErrorLevel));
			Version = (int) info.GetValue("Version", typeof(int));
			Mask = (QRCodeMask) info.GetValue("Mask", typeof(QRCodeMask));
			Connection = (bool) info.GetValue("Connection", typeof(bool));
			ConnectionNumber = (int) info.GetValue("ConnectionNo", typeof(int));
		}

		/// <summary>
		/// Each comma-separated pair is matched by a case-insensitive prefix, and pairs that match
		/// no prefix are ignored, so an empty string yields all defaults. Numbers are parsed with
		/// the current culture, and a malformed number throws. A mask pair is handed whole to the
		/// QRCodeMask converter because ToString writes the mask by name without a key.
		/// </summary>
		public QRCodeOptions(string str)
		{
			foreach(string pair in str.Split(','))
			{
				if(pair.Length > 6 && pair.Substring(0, 6).ToLower(CultureInfo.CurrentCulture) == "model=")
				{
					Model = (QRCodeModel) int.Parse(pair.Substring(6), CultureInfo.CurrentCulture);
				}
				else if(pair.Length > 4 && pair.Substring(0, 4).ToLower(CultureInfo.CurrentCulture) == "err=")
				{
					ErrorLevel = (QRCodeErrorLevel) TypeDescriptor.GetConverter(typeof(QRCodeErrorLevel)).ConvertFrom(null, CultureInfo.CurrentCulture, pair.Substring(4));
				}
				else if(pair.Length > 4 && pair.Substring(0, 4).ToLower(CultureInfo.CurrentCulture) == "ver=")
				{
					Version = int.Parse(pair.Substring(4), CultureInfo.CurrentCulture);
				}
				else if(pair.Length > 4 && pair.Substring(0, 4).ToLower(CultureInfo.CurrentCulture) == "mask")
				{
					Mask = (QRCodeMask) TypeDescriptor.GetConverter(typeof(QRCodeMask)).ConvertFrom(null, CultureInfo.CurrentCulture, pair);
				}
				else if(pair.Length > 4 && pair.Substring(0, 4).ToLower(CultureInfo.CurrentCulture) == "con=")
				{
					// Any Con= pair turns connection on; Connection stays false when no such pair
					// is present.
					Connection = true;
					ConnectionNumber = int.Parse(pair.Substring(4), CultureInfo.CurrentCulture);
				}
			}
		}

		#endregion

		#region ISerializable

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Model", Model);
			info.AddValue("ErrorLevel", ErrorLevel);
			info.AddValue("Version", Version);
			info.AddValue("Mask", Mask);
			info.AddValue("Connection", Connection);
			info.AddValue("ConnectionNo", ConnectionNumber);
		}

		#endregion

		#region Method

		public override bool Equals(object obj)
		{
			// Two instances are equal when their string forms match, so only what ToString writes
			// takes part; e.g. ConnectionNumber is ignored while Connection is false.
			return obj != null && obj.ToString() == ToString();
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			// Each non-default value is added with a leading comma, and the first comma is cut at
			// the end. E.g. Version 5 plus Connection true with number 3 gives "Ver=5,Con=3", and
			// all defaults give an empty string. The model is written as its integer value, and
			// the error level and mask are written by name.
			string str = string.Empty;
			if(_model != QRCodeModel.Model2)
				str += ",Model=" + (int) _model;
			if(_errorLevel != QRCodeErrorLevel.L)
				str += ",Err=" + _errorLevel;
			if(_version != -1)
				str += ",Ver=" + _version;
			if(_mask != QRCodeMask.Auto)
				str += "," + _mask;
			if(_connection)
				str += ",Con=" + ConnectionNumber;
			if(str.Length == 0)
				return string.Empty;
			return str.Substring(1);
		}

		private void OnChanged()
		{
			if(Changed != null)
				Changed(this, EventArgs.Empty);
		}

		#endregion

		#region Properties

		[Category("Behavior")]
		[NotifyParentProperty(true)]
		[DefaultValue(-1)]
		public int Version
		{
			get{return _version;}
			set
			{
				_version = value;
				OnChanged();
			}
		}
		
		[Category("Behavior")]
		[NotifyParentProperty(true)]
		[DefaultValue(QRCodeModel.Model2)]
		public QRCodeModel Model
		{
			get{return _model;}
			set
			{
				_model = value;
				OnChanged();
			}
		}
		
		[Category("Behavior")]
		[NotifyParentProperty(true)]
		[DefaultValue(QRCodeMask.Auto)]
		public QRCodeMask Mask
		{
			get{return _mask;}
			set
			{
				_mask = value;
				OnChanged();
			}
		}

		[Category("Behavior")]
		[NotifyParentProperty(true)]
		[DefaultValue(QRCodeErrorLevel.L)]
		public QRCodeErrorLevel ErrorLevel
		{
			get{return _errorLevel;}
			set
			{
				_errorLevel = value;
				OnChanged();
			}
		}
	
	
		[Category("Behavior")]
		[NotifyParentProperty(true)]
		[DefaultValue(false)]
		public bool Connection
		{
			get{return _connection;}
			set
			{
				_connection = value;
				OnChanged();
			}
		}
		
		[Category("Behavior")]
		[NotifyParentProperty(true)]
		[DefaultValue(0)]
		public int ConnectionNumber
		{
			get{return _connectionNumber;}
			set
			{
				_connectionNumber = value;
				OnChanged();
			}
		}

		#endregion
	}

	/// <summary>
	/// Summary description for QRCodeConverter.
	/// </summary>
	public class QRCodeConverter : TypeConverterBase
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if(value is string)
			{
				return new QRCodeOptions((string) value);
			}
			return base.ConvertFrom (context, culture, value);
		}
    
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// Properties are listed in this fixed order for display.
			PropertyDescriptorCollection pds = TypeDescriptor.GetProperties(value);
			return pds.Sort(new string[]{"Model", "ErrorLevel", "Version", "Mask", "Connection", "ConnectionNumber"});
		}
	
		#region Converter is handling the Create Instance

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
		{ 
		   return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) 
		{ 
			// Starts from an all-default instance and then overwrites each of the six properties
			// from the dictionary through the property setters.
			QRCodeOptions vals = new QRCodeOptions(string.Empty);
			vals.Model = (QRCodeModel) propertyValues["Model"];
			vals.ErrorLevel = (QRCodeErrorLevel) propertyValues["ErrorLevel"];
			vals.Version = (int) propertyValues["Version"];
			vals.Mask = (QRCodeMask) propertyValues["Mask"];
			vals.Connection = (bool) propertyValues["Connection"];
			vals.ConnectionNumber = (int) propertyValues["ConnectionNumber"];
			return vals; 
		}
		#endregion
	}
}
