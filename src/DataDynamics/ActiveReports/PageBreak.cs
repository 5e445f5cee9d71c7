/*
 * Represents a manual page break as a full-width marker line whose only option is whether it is
 * enabled. Only its vertical position matters: Location forces X to 0, XML output records only the
 * top with zero left and sizes, and loading or a designer resize resets the size. Many
 * IDesignableControl members are empty or return false, so the control draws a marker in the
 * designer, renders nothing onto a page, and cannot grow, be cut, be bound to data or take a style
 * sheet.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Xml;
using DataDynamics.ActiveReports.Design;
using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.InternalC;
using MivoVia;

namespace DataDynamics.ActiveReports
{
	/// <summary>
	/// A report Page break control for inserting page breaks in an ActiveReport.
	/// </summary>
	[DefaultProperty("Enabled"), Designer("DataDynamics.ActiveReports.Design.ReportPageBreakDesigner, ActiveReports.Design3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[ToolboxItem(true)]
	public sealed class PageBreak :ARControl, IPersistControl, IDesignableControl
	{
		/// <summary>
		/// Constructs a <see cref="PageBreak"/> object.
		/// </summary>
		public PageBreak()
		{
			// Enabled by default, matching the DefaultValue on Enabled and the XML rule of writing
			// Enabled only when it is false.
			_enabled = true;
		}

		private bool _enabled;

		/// <summary>
		/// Gets or sets a value indicating whether a page break will be generated when this
		/// break is reached.
		/// </summary>
		[DefaultValue(true), Category("Behavior")]
		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		#region IPersistControl implementation

		bool IPersistControl.WriteXml (XmlElement controlNode)
		{
			XmlAttributeWriter.AddStringAttribute(controlNode, "Type", "AR.PageBreak");
			WriteXmlAttributes(controlNode);

			// Top is the Y location multiplied by 1440 and truncated to an int, so Y = 2.5 gives
			// 3600; left, width and height are always written as zero.
			XmlAttributeWriter.AddIntAttribute(controlNode, "Top", (int)(this.Location.Y*1440d));
            XmlAttributeWriter.AddIntAttribute(controlNode, "Left", 0);
            XmlAttributeWriter.AddIntAttribute(controlNode, "Width", 0);
			XmlAttributeWriter.AddIntAttribute(controlNode, "Height", 0);

			// Only a disabled break writes the attribute; ReadXml treats a missing attribute as
			// true.
			if (!_enabled) XmlAttributeWriter.AddBoolAttribute(controlNode, "Enabled", _enabled);

			return true;
		}

		bool IPersistControl.ReadXml (XmlNode controlNode)
		{
			System.ComponentModel.Design.IComponentChangeService changeNotifier = null;
			if (Site != null)
				changeNotifier = Site.GetService(typeof(System.ComponentModel.Design.IComponentChangeService)) as System.ComponentModel.Design.IComponentChangeService;
			if (changeNotifier != null)
			{
				// Notify the change service that a change is being made
				changeNotifier.OnComponentChanging(this, null);
			}

			// base common elements
			if (!base.ReadXmlAttributes(controlNode))
			{
				if (changeNotifier != null)
				{
					// Notify the change service that the change was completed
					changeNotifier.OnComponentChanged(this, null, null, null);
				}
				return false;
			}

			_enabled = true;
			XmlAttributeReader.TryGetBoolAttribute(controlNode, "Enabled", ref _enabled);
			
			// Any height other than the fixed value resets the size to width 10 and that height; a
			// matching height keeps the current width.
			if (Size.Height != 0.055555556f)
				Size = new SizeF(10, 0.055555556f);

			if (changeNotifier != null)
			{
				// Notify the change service that the change was completed
				changeNotifier.OnComponentChanged(this, null, null, null);
			}

			return true;
		}

		#endregion
		#region OverRides

		[Browsable(false),EditorBrowsable(EditorBrowsableState.Never)]
		public override SizeF Size 
		{
			get { return base.Size;  }
			set { base.Size = value; }
		}

		public override PointF Location 
		{
			get { return base.Location;  }
			set	
			{ 
				// X is always forced to 0, so a break can never be indented.
				if (value.X != 0)
					value.X = 0; // indention not supported for pagebreak
				 base.Location = value;
			}
		}

		#endregion

		#region IDesignableControl implementation
		[Browsable(false),EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string DataField 
		{
			get { return base.DataField;  }
			set {  base.DataField = value;  }
		}

		void IDesignableControl.SetStyleSheet (MivoVia.StyleSheet styleSheet)
		{
		}
		#endregion
		#region IDesignableControl implementation
		bool IDesignableControl.SupportsFlexSize()
		{
			return false;
		}
		bool IDesignableControl.FlexSize(GraphicsCache gRef, ref SizeF size)
		{
			return false;
		}

		bool IDesignableControl.CalcCut(ref float pos)
		{
			return false;
		}

		bool IDesignableControl.CanCut(float pos)
		{
			return false;
		}

		void IDesignableControl.Draw(IARControlSite surface, GraphicsCache cache, PointF offset)
		{
			Graphics gr = cache.Graphics;
			RectangleF bounds = new RectangleF(location, size);
			bounds.Offset(offset);
			Rectangle rect = surface.ToDevice(bounds);
			// The marker spans the whole surface width regardless of the control's own X and
			// width: a line at the top of a 3-pixel-high device rectangle, plus a filled 8-pixel
			// tab at its left end.
			rect.X = 0;
			rect.Width = surface.Width;
			rect.Height = 3;
			rect.Offset(Point.Round(offset));

			cache.Graphics.DrawLine(Pens.Black, 0, rect.Top, rect.Width, rect.Top);
			rect.Width = 8;
			cache.Graphics.FillRectangle(Brushes.Black, rect);
		}

		void IDesignableControl.Render(GraphicsCache cache, Page page, PointF pageOffset, float startPos, float endPos)
		{
		}

		void IDesignableControl.QuickSave (System.IO.BinaryWriter binWriter)
		{
		}

		void IDesignableControl.QuickLoad (System.IO.BinaryReader binReader)
		{
		}

		void IDesignableControl.NewIdentity(int cookie)
		{
		}

		void IDesignableControl.DisposeIdentity(int cookie)
		{
		}

		void IDesignableControl.SetDefaultBoundValue(object val)
		{	
			// Pagebreaks not bindable
		}

		void IDesignableControl.SetDistinctValue(object val)
		{
			// Pagebreaks not bindable
		}
		#endregion

		internal override void InternalSizeChanged()
		{
			// After a size change in a designer, sets the width to the root report's PrintWidth
			// and keeps the height. Without a site, designer host or root component it leaves the
			// size alone, and the root component must be an ActiveReport3 or the cast throws.
			base.InternalSizeChanged ();

			IComponent component = this;
			if (component == null || component.Site == null)
				return;

			IDesignerHost host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
				return;
            if (host.RootComponent == null)
                return;

			this.Size = new SizeF(((ActiveReport3)host.RootComponent).PrintWidth, this.Size.Height);
		}
	}
}
