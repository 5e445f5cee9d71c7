/*
 * Base for barcode value types that report their own changes. Attach records an owner and a
 * property name, and NotifyChanged forwards both to that owner; before Attach, NotifyChanged does
 * nothing.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.DD.BarCode.ValueType
{
	/// <summary>
	/// ValueBase の概要の説明
	/// </summary>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	[BrowsableAttribute(false)]
	public class ValueBase
	{
		private INotify _owner = null;
		private string _name;

		internal void Attach(string propName, INotify notify)
		{
			_owner = notify;
			_name = propName;
		}

		protected void NotifyChanged()
		{
			if(_owner != null)
			{
				_owner.ChangeValue(_name, this); 
			}
		}
	}
}
