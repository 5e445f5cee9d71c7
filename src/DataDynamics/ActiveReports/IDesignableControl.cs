/*
 * Contract for a control that takes a style sheet, measures a flexible size, checks and adjusts a
 * cut position, draws on a design surface, and renders the slice between a start and an end
 * position onto a page. It also saves and loads itself in binary form.
 */
using System.IO;
using System.Drawing;
using DataDynamics.ActiveReports.Design;
using DataDynamics.ActiveReports.InternalC;
using DataDynamics.ActiveReports.Document;
using DataDynamics.ActiveReports.Parsing;

namespace DataDynamics.ActiveReports
{
	internal interface IDesignableControl
	{
		void SetStyleSheet(MivoVia.StyleSheet styleSheet);
		bool SupportsFlexSize();
		/// <summary>
		/// Size is passed by ref, so an implementer can change the caller's SizeF in place. The
		/// bool result is reported separately.
		/// </summary>
		bool FlexSize(GraphicsCache gRef, ref SizeF size);
		bool CalcCut(ref float pos);
		bool CanCut(float pos);
        void Draw(IARControlSite surface, GraphicsCache cache, PointF offset);
        void Render(GraphicsCache cache, Page page, PointF pageOffset, float startPos, float endPos);
		void QuickSave(BinaryWriter binWriter);
		void QuickLoad(BinaryReader binReader);
		void NewIdentity(int cookie);
		void DisposeIdentity(int cookie);
		void SetDefaultBoundValue(object val);
		void SetDistinctValue(object val);
		void CompensateForBorder();
	}
}
