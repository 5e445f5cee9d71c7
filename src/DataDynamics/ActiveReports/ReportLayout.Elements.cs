using System;
using System.Collections;
using System.Drawing;
using DataDynamics.ActiveReports.InternalC;

namespace DataDynamics.ActiveReports
{
	internal partial class ReportLayout
	{
		/// <summary>
		/// Records the designed section heights and control bounds (one flat array in section
		/// order, lines as X1, Y1, X2, Y2) that InitElementsPosition puts back.
		/// </summary>
		private void SaveElementsPosition()
		{
			int count = sectionList.Count;
			int total = 0;
			for (int i = 0; i < count; i++)
				total += sectionList[i].Controls.Count;
			sectionHeights = new float[count];
			elementBounds = new RectangleF[total];
			int elementIndex = 0;
			for (int i = 0; i < count; i++)
			{
				sectionHeights[i] = sectionList[i].Height;
				ControlCollection cc = sectionList[i].Controls;
				for (int j = 0; j < cc.Count; j++)
				{
					ARControl a = cc[j];
					if (a is Line)
					{
						Line ln = (Line)a;
						elementBounds[elementIndex + j] = new RectangleF(ln.X1, ln.Y1, ln.X2, ln.Y2);
					}
					else
						elementBounds[elementIndex + j] = a.GetBounds();
					if (a is SubReport)
						((SubReport)a).CacheBounds();
				}
				elementIndex += cc.Count;
			}
		}

		/// <summary>
		/// Lets the controls of a section grow or shrink to their content, top to bottom, moving
		/// the controls below, then fits the section height as CanGrow and CanShrink allow.
		/// </summary>
		private void GrowSection(GraphicsCache g, int sectionIndex)
		{
			Section section = Sections[sectionIndex];
			ArrayList controls = new ArrayList();
			foreach (ARControl c in section.Controls)
			{
				if (c.Visible && !c.layoutLocked)
					controls.Add(c);
			}
			controls.Sort(new ControlTopComparer());
			float newHeight = 0;
			bool changed = false;
			Hashtable pushed = new Hashtable();
			foreach (ARControl c in controls)
			{
				SizeF size = c.Size;
				if (c.FlexSizeWithBorder(g, ref size) && size.Height != c.Size.Height)
				{
					section.jbo(c, size.Height - c.Size.Height, ref newHeight, pushed);
					changed = true;
				}
			}
			if (!changed)
				return;
			if (newHeight > section.Height ? section.CanGrow : section.CanShrink)
				section.Height = newHeight;
		}
	}
}
