/*
 * Event data holding a property's name and its values before and after a change, all as public
 * fields.
 */
using System;

namespace DataDynamics.ActiveReports
{
	internal class PropertyValueChangedArgs : EventArgs
	{
		public string PropertyName;
		public object OldValue;
		public object NewValue;

		public PropertyValueChangedArgs( string propName, object oldValue, object newValue )
		{
			this.PropertyName = propName;
			this.OldValue = oldValue;
			this.NewValue = newValue;
		}
	}
}
