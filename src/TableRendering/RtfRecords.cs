using System;
using System.Collections;
using System.Drawing;

namespace TableRendering
{
	/// <summary>
	/// Character formatting the RTF parser keeps per group: colour and font numbers are indexes
	/// into the receiving document's tables, sizes are in half-points.
	/// </summary>
	internal class CharFormat
	{
		internal bool gxf;		// bold
		internal bool gxg;		// italic
		internal bool gxh;		// hidden
		internal short gxi;		// fore colour index, 0 = auto
		internal short gxj;		// back colour index, 0 = none
		internal bool gxk;		// all caps
		internal bool gxl;		// strike
		internal bool gxm;		// protected
		internal bool gxn;		// underline
		internal int gxo;		// underline kind
		internal int gxp;		// vertical offset in points, + = down
		internal short gxq;		// far east language
		internal short gxr = 24;	// size in half-points
		internal short gxs;		// font index

		/// <summary>Resets to plain 12 point text in font 0.</summary>
		internal void gxw()
		{
			gxf = gxg = gxh = gxk = gxl = gxm = gxn = false;
			gxi = gxj = gxq = gxs = 0;
			gxo = gxp = 0;
			gxr = 24;
		}

		/// <summary>Copies this format into dest.</summary>
		internal void gxx(CharFormat dest)
		{
			dest.gxf = gxf; dest.gxg = gxg; dest.gxh = gxh; dest.gxi = gxi; dest.gxj = gxj;
			dest.gxk = gxk; dest.gxl = gxl; dest.gxm = gxm; dest.gxn = gxn; dest.gxo = gxo;
			dest.gxp = gxp; dest.gxq = gxq; dest.gxr = gxr; dest.gxs = gxs;
		}
	}

	/// <summary>
	/// Line spacing of a paragraph: \sl in twips (negative = exact, positive = at least) and
	/// whether \slmult makes it a multiple of single spacing.
	/// </summary>
	internal class LineSpacing
	{
		internal int gxz;
		internal bool gya;
	}

	/// <summary>
	/// Paragraph formatting; distances are in twips.
	/// </summary>
	internal class ParaFormat
	{
		internal int gyp;		// style index
		internal int gyq;		// space before
		internal int gyr;		// left indent
		internal int gys;		// right indent
		internal int gyt;		// first line indent
		internal byte gyu;		// alignment: 0 left, 1 center, 2 right, 3 justify
		internal int gyv;		// space after
		internal int gyw;
		internal int gyx;
		internal int gyy;		// language id
		internal LineSpacing gyz = new LineSpacing();
		internal int gza, gzb;
		internal bool gzc, gzd, gze;
		internal bool gzf;		// right to left
		internal CharFormat gzg = new CharFormat();	// the style's character format
		internal ArrayList gzh;	// tab positions (short, twips)
		internal ArrayList gzi;	// tab kinds (byte)

		/// <summary>Resets to a plain left-aligned paragraph.</summary>
		internal void gzj()
		{
			gyp = gyq = gyr = gys = gyt = gyv = gyw = gyx = gyy = gza = gzb = 0;
			gyu = 0;
			gyz.gxz = 0;
			gyz.gya = false;
			gzc = gzd = gze = gzf = false;
			gzg.gxw();
			gzh = null;
			gzi = null;
		}

		/// <summary>Copies this format into dest; the tab lists are copied, not shared.</summary>
		internal void gzk(ParaFormat dest)
		{
			dest.gyp = gyp; dest.gyq = gyq; dest.gyr = gyr; dest.gys = gys; dest.gyt = gyt;
			dest.gyu = gyu; dest.gyv = gyv; dest.gyw = gyw; dest.gyx = gyx; dest.gyy = gyy;
			dest.gyz.gxz = gyz.gxz; dest.gyz.gya = gyz.gya;
			dest.gza = gza; dest.gzb = gzb; dest.gzc = gzc; dest.gzd = gzd; dest.gze = gze; dest.gzf = gzf;
			gzg.gxx(dest.gzg);
			dest.gzh = gzh == null ? null : (ArrayList)gzh.Clone();
			dest.gzi = gzi == null ? null : (ArrayList)gzi.Clone();
		}
	}

	/// <summary>
	/// One font table entry: face name, RTF font number, family, pitch and charset.
	/// </summary>
	internal class FontEntry
	{
		internal string gxa;
		internal int gxb;
		internal int gxc;
		internal int gxd;
		internal int gxe;
	}

	/// <summary>
	/// A picture read from RTF: its data and the sizes (twips, or pixels for picw/pich) and
	/// scaling from the \pict group.
	/// </summary>
	internal class PictureInfo
	{
		internal enum hy { ENHANCEDMETAFILE = 1, PNGMETAFILE, JPEGMETAFILE, MACPICT, PMMETAFILE, WMETAFILE, DIBMETAFILE, BITMAP }

		internal System.IO.MemoryStream eqq;
		internal Rectangle eqr;		// crop
		internal int eqs;			// pich
		internal int eqt;			// picw
		internal int equ;			// pichgoal
		internal int eqv;			// picwgoal
		internal int eqw = 100;		// picscalex
		internal int eqx = 100;		// picscaley
		internal int eqy;
		internal hy eqz;
		internal int era;
		internal int erb;
		internal int erc;
		internal int erd;
		internal bool ere;
		internal byte erf;
	}

	/// <summary>
	/// Section settings read from RTF (columns, break kind, page number position and format);
	/// stored only.
	/// </summary>
	internal class ib
	{
		internal int esa;
		internal RtfImport.BorderType esb;
		internal int esc;
		internal int esd;
		internal RtfImport.TabAlign ese;
	}

	/// <summary>
	/// A table row read from RTF: its border, spacing, padding, margins and layout settings.
	/// </summary>
	internal class jv
	{
		internal DataDynamics.ActiveReports.Border kql = new DataDynamics.ActiveReports.Border();
		internal DataDynamics.ActiveReports.CellPadding kqt = new DataDynamics.ActiveReports.CellPadding();
		internal DataDynamics.ActiveReports.CellPadding kqu = new DataDynamics.ActiveReports.CellPadding();
		internal CellMargins kqv = new CellMargins();
		internal LayoutInfo kqw = new LayoutInfo();
	}

	/// <summary>
	/// Description of a table handed to IRtfContentSink.ExternalTableStart.
	/// </summary>
	internal class jq
	{
	}

	/// <summary>
	/// Thrown when RTF text cannot be parsed.
	/// </summary>
	internal class hd : Exception
	{
		internal hd(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Cell margins in inches.
	/// </summary>
	internal class CellMargins
	{
		internal float kry;		// top
		internal float krz;		// left
		internal float ksa;		// bottom
		internal float ksb;		// right
	}

	/// <summary>
	/// Style of a table cell.
	/// </summary>
	internal class CellStyleInfo
	{
	}

	/// <summary>
	/// Rectangle helpers for cell layout.
	/// </summary>
	internal class LayoutUtil
	{
		/// <summary>
		/// Insets r on each side; gives RectangleF.Empty when nothing is left.
		/// </summary>
		internal static RectangleF gnz(RectangleF r, float left, float right, float top, float bottom)
		{
			RectangleF result = new RectangleF(r.X + left, r.Y + top, r.Width - left - right, r.Height - top - bottom);
			if (result.Width <= 0 || result.Height <= 0)
				return RectangleF.Empty;
			return result;
		}
	}

	/// <summary>
	/// Laid-out text: lines made of pieces of one format each. All sizes are in inches.
	/// </summary>
	internal class TextLayout2
	{
		/// <summary>
		/// One line: its height, baseline, right indent, alignment (0 left, 1 center, 2 right),
		/// content width and direction.
		/// </summary>
		internal class TextLine
		{
			internal float fqt;		// height
			internal float fqu;		// baseline from the top
			internal float fqv;		// right indent
			internal int fqw;		// alignment
			internal float fqx;		// content width without the first piece's offset
			internal int fqz;		// right to left when not 0
			internal ArrayList pieces = new ArrayList();

			internal int frf()
			{
				return pieces.Count;
			}

			internal TextPiece frg(int index)
			{
				return (TextPiece)pieces[index];
			}

			/// <summary>
			/// A run of text in one format, or a picture when frs is not -1.
			/// </summary>
			internal class TextPiece
			{
				internal float frj;		// ascent
				internal float frl;		// height
				internal Font frm;
				internal float frn;		// x from the line's left
				internal float fro;		// width
				internal string frp;
				internal Color frq;		// fore colour
				internal Color frr;		// back colour
				internal int frs = -1;	// picture index, -1 = text
			}
		}
	}
}
