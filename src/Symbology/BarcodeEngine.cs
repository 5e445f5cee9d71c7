using System;
using System.Collections.Generic;
using System.Drawing;
using DataDynamics.ActiveReports;
using DataDynamics.ActiveReports.Document;
using GrapeCity.DD.BarCode;

namespace Symbology
{
	/// <summary>
	/// Encodes a barcode value in the chosen style and draws its modules. Every symbol is a matrix
	/// of modules with its quiet zone around it: a linear code is one row drawn over the whole bar
	/// height, a two-dimensional code has square modules.
	/// </summary>
	internal class BarcodeEngine
	{
		/// <summary>
		/// The value cannot be encoded in the style, or the style is not supported.
		/// </summary>
		public class BarcodeDataError : ApplicationException
		{
			public BarcodeDataError(string message) : base(message)
			{
			}
		}

		/// <summary>
		/// Same numbers as BarCodeDirection.
		/// </summary>
		public enum EngineDirection
		{
			LeftToRight = 0,
			RightToLeft = 1,
			TopToBottom = 2,
			BottomToTop = 3
		}

		/// <summary>
		/// Same numbers as BarCodeStyle.
		/// </summary>
		public enum EngineStyle
		{
			Ansi39 = (int)BarCodeStyle.Ansi39,
			Code128 = (int)BarCodeStyle.Code128,
			EAN128 = (int)BarCodeStyle.EAN128,
			EAN128FNC1 = (int)BarCodeStyle.EAN128FNC1,
			Code49 = (int)BarCodeStyle.Code49,
			PDF417 = (int)BarCodeStyle.PDF417,
			QRCode = (int)BarCodeStyle.QRCode
		}

		#region Settings
		/// <summary>
		/// The narrow module is BarWidth x 0.012 inch; 0 stretches the symbol over the rectangle.
		/// </summary>
		public int BarWidth;
		public EngineDirection Direction = EngineDirection.LeftToRight;
		public Color ForeColor = Color.Black;
		/// <summary>
		/// Painted under the symbol unless it is transparent.
		/// </summary>
		public Color BackColor = Color.Transparent;
		public EngineStyle Style = EngineStyle.Ansi39;

		/// <summary>
		/// PDF417 columns, rows and error correction level (-1 = automatic); type 1 is the compact form.
		/// </summary>
		public int PDF417ColCount = -1;
		public int PDF417RowCount = -1;
		public int PDF417SecurityLevel = -1;
		public int PDF417Type = 0;

		/// <summary>
		/// QR Code model, mask pattern (-1 = automatic), version (-1 = automatic), error level in
		/// QR's own bits (M=0, L=1, H=2, Q=3) and structured append. The encoder draws model 2
		/// symbols and does not split a value into connected symbols.
		/// </summary>
		public int QRCModel = 2;
		public int QRCMask = -1;
		public int QRCVersion = -1;
		public int QRCErrorLevel = 1;
		public bool QRCConnection = false;
		public int QRCConnectionNumber = 0;

		public int Code49Group = 0;
		public bool Code49Grouping = false;

		/// <summary>
		/// Code 128 printing: with a printer resolution in Dpi the module is a whole number of dots
		/// (ModuleSize dots when given) and every bar gets BarAdjust dots wider (narrower when negative).
		/// </summary>
		public int Dpi = 0;
		public int ModuleSize = 0;
		public int BarAdjust = 0;

		private bool checksum = true;
		#endregion

		/// <summary>
		/// Turns the optional check character (Code 39 mod 43) on or off; check characters that a
		/// symbology requires are always drawn.
		/// </summary>
		public void SetChecksum(bool on)
		{
			checksum = on;
		}

		/// <summary>
		/// Length of the symbol in modules along the bar axis, quiet zones included.
		/// </summary>
		public float CalcSize(RectangleF rect, string text)
		{
			return Encode(text).GetLength(1);
		}

		/// <summary>
		/// Size in inches of the horizontal layout: the symbol's width and the current bar height.
		/// Empty when nothing can be measured; never throws.
		/// </summary>
		public SizeF GetAutoSize(string text, SizeF size)
		{
			if(text == null || text.Length == 0 || BarWidth <= 0)
				return SizeF.Empty;
			try
			{
				float width = Encode(text).GetLength(1) * BarWidth * 0.012f;
				return new SizeF(width, IsVertical ? size.Width : size.Height);
			}
			catch(Exception)
			{
				return SizeF.Empty;
			}
		}

		/// <summary>
		/// Draws onto a device in pixels.
		/// </summary>
		public void Draw(Graphics g, RectangleF rect, string text)
		{
			bool[,] m = Encode(text);
			if(BackColor != Color.Transparent && BackColor != Color.Empty)
			{
				using(Brush back = new SolidBrush(BackColor))
					g.FillRectangle(back, rect);
			}
			using(Brush fore = new SolidBrush(ForeColor))
				Paint(m, rect, g.DpiX, (x, y, w, h) => g.FillRectangle(fore, x, y, w, h));
		}

		/// <summary>
		/// Draws onto a report page in inches.
		/// </summary>
		public void Draw(Page page, RectangleF rect, string text)
		{
			bool[,] m = Encode(text);
			if(BackColor != Color.Transparent && BackColor != Color.Empty)
			{
				page.BackColor = BackColor;
				page.FillRect(rect.X, rect.Y, rect.Width, rect.Height);
			}
			page.BackColor = ForeColor;
			Paint(m, rect, 1f, page.FillRect);
		}

		private bool IsVertical
		{
			get { return Direction == EngineDirection.TopToBottom || Direction == EngineDirection.BottomToTop; }
		}

		private bool IsCode128
		{
			get { return Style == EngineStyle.Code128 || Style == EngineStyle.EAN128 || Style == EngineStyle.EAN128FNC1; }
		}

		/// <summary>
		/// Lays the modules out in rect, whose units are unitsPerInch to the inch, and fills each
		/// run of dark modules in a row as one rectangle.
		/// </summary>
		private void Paint(bool[,] m, RectangleF rect, float unitsPerInch, Action<float, float, float, float> fill)
		{
			int rows = m.GetLength(0);
			int cols = m.GetLength(1);
			float length = IsVertical ? rect.Height : rect.Width;
			float across = IsVertical ? rect.Width : rect.Height;
			float module = BarWidth * 0.012f * unitsPerInch;
			float adjust = 0;
			if(BarWidth <= 0)
			{
				module = length / cols;
				if(rows > 1)
					module = Math.Min(module, across / rows);
			}
			else if(Dpi > 0 && IsCode128)
			{
				int dots = ModuleSize > 0 ? ModuleSize : Math.Max(1, (int)(BarWidth * 0.012f * Dpi));
				module = dots * unitsPerInch / Dpi;
				adjust = BarAdjust * unitsPerInch / Dpi;
			}
			float rowHeight = rows == 1 ? across : module;
			for(int r = 0; r < rows; r++)
			{
				for(int c = 0; c < cols; c++)
				{
					if(!m[r, c])
						continue;
					int start = c;
					while(c + 1 < cols && m[r, c + 1])
						c++;
					float u = start * module - adjust / 2;
					float w = (c + 1 - start) * module + adjust;
					float v = r * rowHeight;
					// u runs along the bar axis from the start edge, v across it.
					switch(Direction)
					{
						case EngineDirection.LeftToRight:
							fill(rect.X + u, rect.Y + v, w, rowHeight);
							break;
						case EngineDirection.RightToLeft:
							fill(rect.Right - u - w, rect.Bottom - v - rowHeight, w, rowHeight);
							break;
						case EngineDirection.TopToBottom:
							fill(rect.Right - v - rowHeight, rect.Y + u, rowHeight, w);
							break;
						default:
							fill(rect.X + v, rect.Bottom - u - w, rowHeight, w);
							break;
					}
				}
			}
		}

		#region Encoders
		private const int LinearQuietZone = 10;

		/// <summary>
		/// The module matrix of text in the current style, quiet zone included.
		/// </summary>
		private bool[,] Encode(string text)
		{
			switch(Style)
			{
				case EngineStyle.Ansi39:
					return Linear(EncodeCode39(text));
				case EngineStyle.Code128:
					return Linear(EncodeCode128(new Code128Barcode(), text));
				case EngineStyle.EAN128:
					return Linear(EncodeCode128(new Gs1Code128Barcode(), text));
				case EngineStyle.EAN128FNC1:
					return Linear(EncodeCode128(new MultiLineCode128Barcode(), text));
				case EngineStyle.QRCode:
					return EncodeQRCode(text);
				case EngineStyle.PDF417:
					return EncodePDF417(text);
				default:
					throw new BarcodeDataError(string.Format("Barcode style {0} is not supported.", Style));
			}
		}

		private static bool[,] Linear(ElementEncoder enc)
		{
			List<bool> modules = new List<bool>();
			for(int i = 0; i < enc.GetElementCount(); i++)
			{
				ElementEncoder.Element e = enc.GetElement(i);
				for(int k = 0; k <= e.Width; k++)
					modules.Add(e.IsBar);
			}
			bool[,] m = new bool[1, modules.Count + 2 * LinearQuietZone];
			for(int i = 0; i < modules.Count; i++)
				m[0, LinearQuietZone + i] = modules[i];
			return m;
		}

		private const string Code39Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";

		/// <summary>
		/// The nine elements of each Code 39 character, bar first, as bits from the highest
		/// (1 = wide); the last entry is the start/stop character '*'.
		/// </summary>
		private static readonly int[] Code39Patterns = {
			0x034, 0x121, 0x061, 0x160, 0x031, 0x130, 0x070, 0x025, 0x124, 0x064,
			0x109, 0x049, 0x148, 0x019, 0x118, 0x058, 0x00D, 0x10C, 0x04C, 0x01C,
			0x103, 0x043, 0x142, 0x013, 0x112, 0x052, 0x007, 0x106, 0x046, 0x016,
			0x181, 0x0C1, 0x1C0, 0x091, 0x190, 0x0D0, 0x085, 0x184, 0x0C4, 0x0A8,
			0x0A2, 0x08A, 0x02A, 0x094 };

		/// <summary>
		/// Code 39 with wide elements three modules wide and a one-module gap between characters;
		/// the optional check character is the sum of the character values modulo 43.
		/// </summary>
		private ElementEncoder EncodeCode39(string text)
		{
			List<int> values = new List<int>();
			int sum = 0;
			foreach(char c in text)
			{
				int v = Code39Chars.IndexOf(c);
				if(v < 0)
					throw new BarcodeDataError(string.Format("Invalid character '{0}' for Code 39.", c));
				values.Add(v);
				sum += v;
			}
			if(checksum)
				values.Add(sum % 43);
			values.Add(Code39Patterns.Length - 1);
			values.Insert(0, Code39Patterns.Length - 1);

			ElementEncoder enc = new ElementEncoder();
			for(int i = 0; i < values.Count; i++)
			{
				char[] digits = new char[9];
				for(int k = 0; k < 9; k++)
					digits[k] = (Code39Patterns[values[i]] & (0x100 >> k)) != 0 ? '3' : '1';
				if(i > 0)
					enc.AddAlternatingDigits("1");
				enc.AddAlternatingDigits(new string(digits));
			}
			return enc;
		}

		/// <summary>
		/// Code 128 symbols from the encoder (its check symbol always included), each drawn from its
		/// module pattern, then the stop pattern.
		/// </summary>
		private static ElementEncoder EncodeCode128(Code128Barcode coder, string text)
		{
			byte[] symbols;
			try
			{
				coder.Value = text;
				coder.ShowChecksum = true;
				symbols = coder.GetEncodedBits();
			}
			catch(BarCodeException ex)
			{
				throw new BarcodeDataError(ex.Message);
			}
			ElementEncoder enc = new ElementEncoder();
			char[] digits = new char[6];
			foreach(byte s in symbols)
			{
				byte[] widths = Code128Barcode.ModulePattern.Patterns[s].Widths;
				for(int k = 0; k < 6; k++)
					digits[k] = (char)('1' + widths[k]);
				enc.AddAlternatingDigits(new string(digits));
			}
			enc.AddAlternatingDigits("2331112");
			return enc;
		}

		/// <summary>
		/// QR Code model 2 with the error level, version and mask pattern set (4-module quiet zone).
		/// </summary>
		private bool[,] EncodeQRCode(string text)
		{
			Dictionary<ZXing.EncodeHintType, object> hints = new Dictionary<ZXing.EncodeHintType, object>();
			if(QRCVersion > 0)
				hints[ZXing.EncodeHintType.QR_VERSION] = QRCVersion;
			if(QRCMask >= 0)
				hints[ZXing.EncodeHintType.QR_MASK_PATTERN] = QRCMask;
			ZXing.QrCode.Internal.ByteMatrix matrix;
			try
			{
				ZXing.QrCode.Internal.ErrorCorrectionLevel level = ZXing.QrCode.Internal.ErrorCorrectionLevel.forBits(QRCErrorLevel & 3);
				matrix = ZXing.QrCode.Internal.Encoder.encode(text, level, hints).Matrix;
			}
			catch(Exception ex)
			{
				throw new BarcodeDataError(ex.Message);
			}
			bool[,] m = new bool[matrix.Height + 8, matrix.Width + 8];
			for(int y = 0; y < matrix.Height; y++)
				for(int x = 0; x < matrix.Width; x++)
					m[y + 4, x + 4] = matrix[x, y] == 1;
			return m;
		}

		/// <summary>
		/// PDF417 with the columns, rows, error level and compact form set; rows are four modules
		/// high (2-module quiet zone).
		/// </summary>
		private bool[,] EncodePDF417(string text)
		{
			Dictionary<ZXing.EncodeHintType, object> hints = new Dictionary<ZXing.EncodeHintType, object>();
			hints[ZXing.EncodeHintType.MARGIN] = 0;
			if(PDF417SecurityLevel >= 0)
				hints[ZXing.EncodeHintType.ERROR_CORRECTION] = PDF417SecurityLevel;
			if(PDF417ColCount > 0 || PDF417RowCount > 0)
				hints[ZXing.EncodeHintType.PDF417_DIMENSIONS] = new ZXing.PDF417.Internal.Dimensions(
					PDF417ColCount > 0 ? PDF417ColCount : 1, PDF417ColCount > 0 ? PDF417ColCount : 30,
					PDF417RowCount > 0 ? PDF417RowCount : 3, PDF417RowCount > 0 ? PDF417RowCount : 90);
			if(PDF417Type == 1)
				hints[ZXing.EncodeHintType.PDF417_COMPACT] = true;
			ZXing.Common.BitMatrix bits;
			try
			{
				bits = new ZXing.PDF417.PDF417Writer().encode(text, ZXing.BarcodeFormat.PDF_417, 0, 0, hints);
			}
			catch(Exception ex)
			{
				throw new BarcodeDataError(ex.Message);
			}
			// The writer turns a symbol taller than wide a quarter turn clockwise; a start pattern
			// (eight dark modules, then a light one) that runs on in the top row shows that.
			bool turned = bits[8, 0];
			int width = turned ? bits.Height : bits.Width;
			int height = turned ? bits.Width : bits.Height;
			bool[,] m = new bool[height + 4, width + 4];
			for(int y = 0; y < height; y++)
				for(int x = 0; x < width; x++)
					m[y + 2, x + 2] = turned ? bits[bits.Width - 1 - y, x] : bits[x, y];
			return m;
		}
		#endregion
	}
}
