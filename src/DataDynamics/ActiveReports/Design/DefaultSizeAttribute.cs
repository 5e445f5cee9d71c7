/*
 * An attribute that carries a default width and height as a SizeF, such as the 1 x 0.2 size placed
 * on CheckBox. It can be applied to almost any target, and Size can be replaced after
 * construction.
 */
using System;

namespace DataDynamics.ActiveReports.Design
{
	[AttributeUsage(AttributeTargets.Assembly
		| AttributeTargets.Module
		| AttributeTargets.Class
		| AttributeTargets.Struct
		| AttributeTargets.Enum
		| AttributeTargets.Constructor
		| AttributeTargets.Method
		| AttributeTargets.Property
		| AttributeTargets.Field
		| AttributeTargets.Event
		| AttributeTargets.Interface
		| AttributeTargets.Parameter
		| AttributeTargets.Delegate
		| AttributeTargets.ReturnValue)]
	public class DefaultSizeAttribute : Attribute
	{
		private System.Drawing.SizeF _defaultSize;

		public DefaultSizeAttribute(float width, float height)
		{
			_defaultSize.Width = width;
			_defaultSize.Height = height;
		}

		public System.Drawing.SizeF Size
		{
			get { return _defaultSize; }
			set { _defaultSize = value; }
		}
	}
}
