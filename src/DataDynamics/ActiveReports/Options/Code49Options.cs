/*
 * Holds the Code49 grouping flag and group number. It converts them to and from a comma-separated
 * string such as Group=3 for XML and supports runtime serialization of the same two values. The
 * Grouping and Group setters raise Changed.
 */
using System;

namespace DataDynamics.ActiveReports.Options
{
	/// <summary>
	/// Code49 implementation.
	/// </summary>
	public class Code49Options : System.Runtime.Serialization.ISerializable
	{
		protected Code49Options(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			_grouping = (bool)info.GetValue("Grouping",typeof(bool));
			_group = (int)info.GetValue("Group",typeof(int));
		}
		
		void System.Runtime.Serialization.ISerializable.GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("Grouping",_grouping);
			info.AddValue("Group",_group);
		}

		public Code49Options()
		{
			this._grouping = false;
			this._group = 0;
		}

		/// <summary>
		/// Splits on commas and counts only an entry longer than six characters that starts with
		/// group= in any case. So Group=5 turns grouping on with group 5, while Group= alone is
		/// ignored. A non-numeric number makes int.Parse throw.
		/// </summary>
		public Code49Options(string str)
		{
			if(str.Length == 0) str = "";
			this._grouping = false;
			this._group = 0;
			string[] strs;
			strs = str.Split(new char[]{','});
			foreach(string s in strs)
			{
				if(s.Length > 6)
				{
					if(s.Substring(0,6).ToLower(System.Globalization.CultureInfo.CurrentCulture) == "group=")
					{
						this._grouping = true;
						this._group = int.Parse(s.Substring(6), System.Globalization.CultureInfo.CurrentCulture);
					}
				}
			}

		}

		#region Code49 Options
		bool _grouping;
		int _group;

		[System.ComponentModel.NotifyParentProperty(true)]
			[System.ComponentModel.DefaultValue(false)]
			public bool Grouping
		{
			get{ return this._grouping; }
			set
			{ 
				// Turning grouping off also resets the group number to 0.
				this._grouping = value; 
				if(!this._grouping)
					this._group = 0;
				OnChanged();
			}
		}

		[System.ComponentModel.NotifyParentProperty(true)]
			[System.ComponentModel.DefaultValue(0)]
			public int Group
		{
			get{ return this._group; }
			set
			{ 
				// While grouping is off, the value is dropped but Changed is still raised. With
				// grouping on, values outside 0 to 8 throw.
				if(this._grouping)
				{
					if(value < 0 || value > 8)
						throw new System.ArgumentOutOfRangeException("Group");
					this._group = value;
				}
				OnChanged(); 
			}
		}

		public override bool Equals(object obj)
		{
			// Equality is by string form, so two instances with the same grouping and group are
			// equal.
			return obj != null && obj.ToString().Equals(this.ToString());
		}

        public override int GetHashCode()
        {
 			return base.GetHashCode();
        }

		/// <summary>
		/// Produces Group=n when grouping is on and an empty string otherwise; the leading comma is
		/// stripped.
		/// </summary>
		public override string ToString()
		{
			string str = "";
			if(this._grouping)
			{
				str += ",Group=" + this._group.ToString();
			}

			if(str.Length == 0)
				return "";

			return str.Substring(1);
		}

		public System.EventHandler Changed;
		private void OnChanged()
		{
			if(Changed != null)
				Changed(this,new System.EventArgs());
		}
		#endregion
	}
}
