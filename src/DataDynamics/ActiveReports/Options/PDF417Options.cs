/*
 * Holds PDF417 column count, row count, error level and type, where -1 means unset. It converts
 * them to and from a comma-separated string used as an XML attribute: ToString writes only
 * non-default entries, and the string constructor reads the same keys back. Every property setter
 * raises Changed after storing the value.
 */
using System;

namespace DataDynamics.ActiveReports.Options
{
	/// <summary>
	/// PDF417.
	/// </summary>
	public class PDF417Options : System.Runtime.Serialization.ISerializable
	{
		#region Constructor/Deconstructor
		public PDF417Options()
		{
			this._colcount = this._rowcount = this._seclevel = -1;
			this._type = PDF417Type.Normal;
		}
		/// <summary>
		/// Entries under five characters are skipped. The key is the first three characters in any
		/// case, and the number starts at index 4, one past a separator, so Col=5 sets 5 columns
		/// and Err=2 the error level. Any other entry sets the Simple type only if the whole entry
		/// is simple in any case. Non-numeric values make int.Parse throw.
		/// </summary>
		public PDF417Options(string str)
		{

			if(str.Length == 0) str = "";
			this._colcount = this._rowcount = this._seclevel = -1;
			this._type = PDF417Type.Normal;
			string[] strs;
			strs = str.Split(new char[]{','});
			foreach(string s in strs)
			{
				if(s.Length >= 5)
				{
					string key = s.Substring(0,3).ToLower(System.Globalization.CultureInfo.CurrentCulture);
					switch(key)
					{
						case "col":
							this._colcount = int.Parse(s.Substring(4), System.Globalization.CultureInfo.CurrentCulture);
							break;
						case "row":
							this._rowcount = int.Parse(s.Substring(4), System.Globalization.CultureInfo.CurrentCulture);
							break;
						case "err":
							this._seclevel = int.Parse(s.Substring(4), System.Globalization.CultureInfo.CurrentCulture);							
							break;
						default:
							if(s.ToLower(System.Globalization.CultureInfo.CurrentCulture) == "simple")
								this._type = PDF417Type.Simple;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Reads the four values under the same names GetObjectData writes.
		/// </summary>
		protected PDF417Options(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			_seclevel = (int)info.GetValue("ErrorLevel",typeof(int));
			_colcount = (int)info.GetValue("Column",typeof(int));
			_rowcount = (int)info.GetValue("Row",typeof(int));
			_type = (PDF417Type)info.GetValue("Type",typeof(PDF417Type));
		}
		
		void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("ErrorLevel",this._seclevel);
			info.AddValue("Column",this._colcount);
			info.AddValue("Row",this._rowcount);
			info.AddValue("Type",this._type);
		}
		#endregion
		#region PDF417 Options
		int _colcount = -1;
		int _rowcount = -1;
		int _seclevel = -1;
		PDF417Type _type = PDF417Type.Normal;

		/// <summary>
		/// Instances with the same string form are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj == null) return false;
			return obj.ToString().Equals(this.ToString());
		}

        public override int GetHashCode()
        {
 			return base.GetHashCode();
        }

		/// <summary>
		/// Example: 6 columns, unset rows, error level 2 and Simple type give Col=6,Err=2,Simple.
		/// All defaults give an empty string, which WriteXml uses to omit the attribute.
		/// </summary>
		public override string ToString()
		{
			string str = "";
			if(this._colcount != -1)
				str += ",Col=" + this._colcount.ToString();
			if(this._rowcount != -1)
				str += ",Row=" + this._rowcount.ToString();
			if(this._seclevel != -1)
				str += ",Err=" + this._seclevel.ToString();
			if(this._type != PDF417Type.Normal)
				str += ",Simple";

			if(str.Length == 0)
				return "";

			return str.Substring(1);
		}

		[System.ComponentModel.Category("Behavior"),
		System.ComponentModel.DefaultValue(PDF417Type.Normal)]
		public  PDF417Type Type
		{
			get{ return this._type;}
			set{ this._type = value;OnChanged(); }
		}

		[System.ComponentModel.Category("Behavior"),
		System.ComponentModel.DefaultValue(-1)]
		public int ErrorLevel
		{
			get{ return this._seclevel;}
			set{ this._seclevel = value;OnChanged();}
		}

		[System.ComponentModel.Category("Behavior"),
		System.ComponentModel.DefaultValue(-1)]
		public int Row
		{
			get{ return this._rowcount;}
			set{ this._rowcount = value;OnChanged();}
		}

		[System.ComponentModel.Category("Behavior"),
		System.ComponentModel.DefaultValue(-1)]
		public int Column
		{
			get{ return this._colcount;}
			set{ this._colcount = value;OnChanged();}
		}

		/// <summary>
		/// Public delegate field invoked by OnChanged from every property setter after the new
		/// value is stored.
		/// </summary>
		public System.EventHandler Changed;
		private void OnChanged()
		{
			if(Changed != null)
				Changed(this,new System.EventArgs());
		}
		#endregion
	}
}
