/*
 * Base for barcode renderers: it turns a string or byte array into bytes, lets a derived class
 * encode and size the symbol, and then draws it into a 1-bit bitmap, an EMF metafile or a supplied
 * Graphics. Lengths are integers in micrometres when DpiX is -1 and in pixels otherwise.
 * ScaleToDpi and ScaleForDpi convert micrometres to pixels, and ParseDimension and FormatDimension
 * convert to and from unit strings. CreateBitmap and CreateMetafile(true) run EnsureCodeConverted
 * (OnCodeConv, once per Value change), then CalculateSize (OnAdjustSize), then DrawFrame, which
 * paints the background, rotation and optional sample strip before calling OnDrawImage. Canvas,
 * ForeBrush, DPI and the size fields are instance state shared by these steps, so the order of
 * calls on one instance matters.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace GrapeCity.DD.BarCode
{
	/// <summary>
	/// バーコードの共通機能と基本機能を定義するクラス
	/// </summary>
	internal class BarCodeBase
	{
		#region 拡張プロパティー
		/// <summary>
		/// コードに変換する基となる文字列を設定、取得します。
		/// </summary>
		public object Value
		{
			get
			{
				return rawValue;
			}
			set
			{
				// プロパティにセット
				rawValue = value;
				// Clearing the flag makes the next EnsureCodeConverted rerun OnCodeConv on the new
				// value.
				CodeConverted = false;

				// Byte配列に変換
				if(rawValue.GetType() == typeof(byte[]))
				{
					IsBinaryValue = true;
					// A byte array is used as is and becomes EncodedData with no special-character
					// mapping.
					EncodedData = (byte[])rawValue;
				}
				else
				{
					IsBinaryValue = false;
					string val = rawValue.ToString();

					int cnt,i,j;
					// Sized for the worst case: code page 932 yields at most two bytes per
					// character, and each special character yields one byte.
					byte[] buf = new byte[val.Length*2];

					i = j = cnt = 0;

					for(cnt=0;cnt<val.Length;cnt++)
					{
						if(val[cnt] >= SpecialCharStart && val[cnt] <= SpecialCharEnd)
						{
							if(cnt != j)
							{
								// 文字列のまま
								byte[] st = System.Text.Encoding.GetEncoding(932).GetBytes(val.Substring(j,cnt-j));
								Array.Copy(st,0,buf,i,st.Length);
								i+=st.Length;
							}
							// j marks where the next ordinary run starts, just past the special
							// character.
							j = cnt+1;
							buf[i++] = (byte)(val[cnt]-SpecialCharStart+0xF0);
						}
					}
					// Flushes the run after the last special character, or the whole string if
					// there was none.
					if(cnt != j)
					{
						byte[] st = System.Text.Encoding.GetEncoding(932).GetBytes(val.Substring(j,cnt-j));
						Array.Copy(st,0,buf,i,st.Length);
						i+=st.Length;
					}
					// Trims the buffer to the i bytes actually written.
					EncodedData = new byte[i];
					Array.Copy(buf,0,EncodedData,0,i);
				}
			}
		}
		#endregion

		#region 基本プロパティー
		/// <summary>
		/// コードを出力する矩形を設定して、取得します。
		/// </summary>
		public Size BaseSize;

		/// <summary>
		/// サイズを表す単位を設定して、取得します。
		/// </summary>
		public GraphicsUnit SourceUnit;

		/// <summary>
		/// 前景色を設定して、取得します。
		/// </summary>
		public Color ForeColor;
		
		/// <summary>
		/// 背景色を設定して、取得します。
		/// </summary>
		public Color BackColor;
		
		/// <summary>
		/// 出力するコードの角度を設定して、取得します。
		/// </summary>
		public GrapeCity.DD.BarCode.ValueType.RotationAngle Rotation;
		#endregion

		#region	設定プロパティー
		/// <summary>
		/// もともとのコードのサイズを取得します。
		/// </summary>
		public Size NaturalSize;
		
		/// <summary>
		/// 出力するコードのサイズを取得します。
		/// </summary>
		public Size MinimumSize;

		/// <summary>
		/// 出力に使用したサイズを設定、取得します。
		/// </summary>
		public Size ImageSize;

		/// <summary>
		/// 余白を設定、取得します。
		/// </summary>
		public int Padding;
		#endregion

		#region	拡張プロパティー
		/// <summary>
		/// 文字列の配置方法を設定して、取得します。
		/// </summary>
		public GrapeCity.DD.BarCode.ValueType.BarCodeEncoding Alignment;
		
		/// <summary>
		/// バーコードの出力結果をイメージに変換するかを設定して、取得します。
		/// </summary>
		public bool ShowText;
		
		/// <summary>
		/// 出力する文字のフォントを設定して、取得します。
		/// </summary>
		public Font TextFont;

		/// <summary>
		/// 変換後のコードの値を取得します。
		/// </summary>
		protected Byte[] EncodedData;

		/// <summary>
		/// バイナリ値
		/// </summary>
		protected Byte[] EncodedBits;
	
		/// <summary>
		/// 文字列
		/// </summary>
		protected string DisplayText;
		#endregion

		#region 内部使用拡張プロパティー
		/// <summary>
		/// システムが利用するオブジェクト
		/// </summary>
		protected object rawValue;

		/// <summary>
		/// Codeが変換済みかを表す変数
		/// </summary>
		protected bool CodeConverted;

		/// <summary>
		/// Codeがバイナリ値かを表す変数
		/// </summary>
		protected bool IsBinaryValue;
	
		/// <summary>
		/// サンプル表示するかの設定
		/// </summary>
		internal bool HideText;

		/// <summary>
		/// チェックサムを表示するかを表す変数
		/// </summary>
		public bool ShowChecksum;
	
		// 文字列の幅
		protected int TextWidth;
		/// <summary>
		/// 描画する先のグラフィック情報
		/// </summary>
		protected System.Drawing.Graphics Canvas;

		/// <summary>
		/// 描画に使用するブラシ
		/// </summary>
		protected Brush ForeBrush;

		/// <summary>
		/// 間隔
		/// </summary>
		protected int Spacing;

		/// <summary>
		/// テキスト
		/// </summary>
		public string Text = "";

		/// <summary>
		/// 左余白
		/// </summary>
		public int MarginLeft = 0;

		/// <summary>
		/// 上余白
		/// </summary>
		public int MarginTop = 0;

		/// <summary>
		/// モジュール幅
		/// </summary>
		public int ModuleWidth = 0;

		/// <summary>
		/// バーの高さ
		/// </summary>
		public int BarHeight = 0;

		/// <summary>
		/// 太いバーの幅
		/// </summary>
		public int WideBarWidth = 0;

		/// <summary>
		/// 横方向の DPI
		/// </summary>
		public int DpiX;

		/// <summary>
		/// 縦方向の DPI
		/// </summary>
		public int DpiY = 0;

		/// <summary>
		/// 幅の補正値
		/// </summary>
		public int WidthAdjust = 0;

		/// <summary>
		/// 高さの補正値
		/// </summary>
		public int HeightAdjust = 0;

		/// <summary>
		///太さ変更　縮小拡大率！
		/// </summary>
		public int ScalePercent = 100;
		#endregion

		#region 共通定義
		/// <summary>
		/// 特殊文字の開始
		/// </summary>
		protected const char SpecialCharStart = '\x2000';

		/// <summary>
		/// 特殊文字の終了
		/// </summary>
		protected const char SpecialCharEnd = '\x200F';
		
		/// <summary>
		/// 予約コード
		/// </summary>
		protected const short ReservedCode = 0x1F10;
		#endregion

		#region 共通結合演算子のオーバーライドメンバ
		/// <summary>
		/// コードが未変換の場合に変換します。
		/// </summary>
		private void EnsureCodeConverted()
		{
			// The flag is set only after OnCodeConv returns, so a conversion that throws is
			// retried on the next call.
			if(!CodeConverted)
				OnCodeConv();
			CodeConverted = true;
		}

		/// <summary>
		/// Returns the encoded symbol values, converting the value first if needed; lets a caller
		/// draw the code its own way.
		/// </summary>
		internal byte[] GetEncodedBits()
		{
			EnsureCodeConverted();
			return EncodedBits;
		}

		/// <summary>
		/// ビットマップを生成し
		/// System.Drawing.Imaging の列挙体 PixelFormat のパラメータで指定された DPI で、バーコードを描画します。
		/// </summary>
		/// <param name="dpiX">Horizontal dots per inch of the display device shown as an image.</param>
		/// <param name="dpiY">Vertical dots per inch of the display device shown as an image.</param>
		/// <returns>画像</returns>
		public Image CreateBitmap(int dpiX,int dpiY)
		{
	
			// DpiX and DpiY are swapped in for this call only and restored afterwards. Sizing and
			// drawing in between see the requested DPI and work in pixels.
			int oldX = DpiX;
			int oldY = DpiY;
			DpiX = dpiX;
			DpiY = dpiY;
			EnsureCodeConverted();
			CalculateSize();
			Bitmap mp;
			// At 90 or 270 degrees the bitmap gets width and height exchanged, and DrawFrame's
			// rotation transform maps the unrotated layout into it.
			if(Rotation == GrapeCity.DD.BarCode.ValueType.RotationAngle.Rotate0 || Rotation == GrapeCity.DD.BarCode.ValueType.RotationAngle.Rotate180)
				mp = new Bitmap(ImageSize.Width,ImageSize.Height,PixelFormat.Format24bppRgb);
			else
				mp = new Bitmap(ImageSize.Height,ImageSize.Width,PixelFormat.Format24bppRgb);
			Canvas = System.Drawing.Graphics.FromImage(mp);
			DrawFrame();
			DpiX = oldX;
			DpiY = oldY;
			// The 24-bit drawing is reduced to a two-colour indexed bitmap in which only pixels
			// exactly equal to ForeColor stay foreground.
			return ConvertToMonochrome(mp,this.ForeColor,this.BackColor);
		}

		/// <summary>
		/// メタファイルのハンドルを生成し
		/// System.Drawing.Imaging の列挙体 PixelFormat のパラメータで指定された Handle で、バーコードを描画します。
		/// </summary>
		/// <param name="flg">設定できるサイズの取得を行うか</param>
		/// <returns>System.Drawing.Imaging.Metafile</returns>
		public Image CreateMetafile(bool flg)
		{
			Metafile meta = null;
			// The lock is static, so metafile creation is serialized across all instances while
			// each holds a screen device context.
			lock(MetafileLock)
			{
				// デフォルトのdpiを取得
				System.Drawing.Graphics gr = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
				// With flg false, conversion and sizing are skipped, and the sizes left by an
				// earlier CalculateSize are drawn.
				if(flg)
				{
					EnsureCodeConverted();
					CalculateSize();
				}
				// The screen's device context is the reference for the EMF; it is released only
				// after the metafile Graphics has been disposed.
				IntPtr handle = gr.GetHdc();
				// メタファイルを生成
				meta = new Metafile(handle,System.Drawing.Imaging.EmfType.EmfOnly);
				Canvas = Graphics.FromImage(meta);
				DrawFrame();
				Canvas.Dispose();
				gr.ReleaseHdc(handle);
			}
			return meta;
		}
		/// <summary>
		/// メタファイルのハンドルを生成し
		/// System.Drawing.Imaging の列挙体 PixelFormat のパラメータで指定された Handle で、バーコードを描画します。
		/// </summary>
		/// <param name="dpiX">Horizontal dots per inch of the display device shown as an image.</param>
		/// <param name="dpiY">Vertical dots per inch of the display device shown as an image.</param>
		/// <returns>Metafile</returns>
		public Image CreateMetafileAtDpi(int dpiX,int dpiY)
		{
			// Uses the same save-and-restore of DpiX and DpiY as CreateBitmap, around a metafile
			// that is always converted and re-sized.
			int oldX = DpiX;
			int oldY = DpiY;
			DpiX = dpiX;
			DpiY = dpiY;
			Image mf = CreateMetafile(true);
			DpiX = oldX;
			DpiY = oldY;
			return mf;
		}
		#endregion

		#region	共通内部演算子のオーバーライドメンバ
		/// <summary>
		/// コードの大きさを取得
		/// </summary>
		internal Size CalculateSize()
		{
			// hEx is the height reserved for the sample strip: 4000 in micrometre mode, or that
			// amount scaled to pixels (15 at 96 dpi).
			int hEx = 0;
			if(!HideText)
				hEx = (DpiX == -1 ? 4000 : ScaleToDpi(4000,DpiX));	// サンプル部
			int oldHeight = BaseSize.Height;
			// OnAdjustSize sees BaseSize without the strip, so the derived class fits the symbol
			// into the remaining height. The finally block restores the height even if sizing
			// throws.
			BaseSize.Height -= hEx;
			try
			{
				EnsureCodeConverted();
				ImageSize = NaturalSize = OnAdjustSize();
			}
			finally
			{
				BaseSize.Height = oldHeight;
			}
			// Only ImageSize grows by the strip. NaturalSize keeps the symbol-only height, which
			// DrawFrame uses to place the strip below the code.
			ImageSize.Height += hEx;
			return ImageSize;
		}

		/// <summary>
		/// 指定した Graphics で、バーコードを描画します。
		/// </summary>
		/// <param name="g">描画するグラフィック情報</param>
		internal void SetGraphics(System.Drawing.Graphics g)
		{
			// Draws with whatever ImageSize and NaturalSize the last CalculateSize left; it
			// neither converts nor sizes on its own.
			Canvas = g;
			DrawFrame();
		}
		#endregion

		#region	内部演算子のオーバーライドメンバ
		#region	共通
		/// <summary>
		/// コードを変換します。
		/// </summary>
		protected virtual void OnCodeConv()
		{
			// An empty string leaves EncodedData with length zero, and that is rejected here as
			// well as a missing value.
			if(EncodedData == null || EncodedData.Length == 0)
				throw new BarCodeException(BarCodeException.EnumErrorCode.NotHaveValue);
		}

		/// <summary>
		/// サイズを調整します。
		/// </summary>
		protected virtual Size OnAdjustSize()
		{
			// Placeholder size for a class that does not override sizing.
			return new Size(1,1);
		}

		/// <summary>
		/// イメージを描画
		/// </summary>
		protected virtual void OnDrawImage()	{}
		#endregion

		#region	サンプル描画用関数
		/// <summary>
		/// 単位を丸める（ value のトリミングを行い、 1 の単位で 10 以上の数値を小数点以下第 1 位で四捨五入を行います。）
		/// </summary>
		/// <param name="val">丸める前の数値</param>
		/// <param name="dpi">Dots per Inch</param>
		/// <returns>丸めた結果</returns>
		protected int ScaleToDpi(int val,int dpi)
		{
			// Converts micrometres to pixels at dpi, rounding half up through one extra decimal
			// digit. Example: 1000 at 96 dpi gives 960000/25400 = 37, then (37+5)/10 = 4 pixels
			// for 3.78.
			return (int)(((val*10*dpi/25400)+5)/10);
		}
	
		/// <summary>
		/// 単位を丸める
		/// </summary>
		protected void ScaleForDpi()
		{
			// 丸めるための処理がはいる	
			if(BaseSize.Width != -1)
			{
				// A BaseSize width of -1 marks an unset size, and in that case the height is left
				// unconverted too. The other fields are likewise skipped when they are -1.
				BaseSize.Width = ScaleToDpi(BaseSize.Width,DpiX);
				BaseSize.Height = ScaleToDpi(BaseSize.Height,DpiY);
			}
			if(ModuleWidth!=-1)
			{
				ModuleWidth = ScaleToDpi(ModuleWidth,DpiX);
				// Module and wide-bar widths are clamped to one pixel, so narrow bars do not round
				// away to nothing.
				if(ModuleWidth < 1)
					ModuleWidth = 1;
			}
			if(BarHeight != -1)
				BarHeight = ScaleToDpi(BarHeight,DpiX);
			if(WideBarWidth != -1)
			{
				WideBarWidth = ScaleToDpi(WideBarWidth,DpiX);
				if(WideBarWidth < 1)
					WideBarWidth = 1;
			}
			// MarginTop is converted only when MarginLeft is set, and with the horizontal DPI.
			if(MarginLeft != -1)
			{
				MarginLeft = ScaleToDpi(MarginLeft,DpiX);
				MarginTop = ScaleToDpi(MarginTop,DpiX);
			}
		}
	
		/// <summary>
		/// 変換による太さを正確にする
		/// </summary>
		/// <param name="val">スケール変化前の値</param>
		/// <returns>スケール変化した後の値</returns>
		protected int ApplyScale(int val)
		{
			// Scales by ScalePercent with integer division and raises a result of 0 to 1. Example:
			// 3 at 50% gives 1; 1 at 50% gives 0, then 1.
			if(ScalePercent != 100)
			{
				val = val * ScalePercent/100;
				if(val == 0)
					val = 1;
			}
			return val;
		}
	
		/// <summary>
		/// 四角形を描くルーチンです。
		/// </summary>
		/// <param name="x1">x座標</param>
		/// <param name="y1">y座標</param>
		/// <param name="x2">x座標</param>
		/// <param name="y2">y座標</param>
		protected void FillBar(int x1,int y1,int x2,int y2)
		{
			// Turns the corner coordinates into a width and height.
			x2 -= x1;
			y2 -= y1;
			// WidthAdjust and HeightAdjust apply only in pixel mode and are clamped to at least 1;
			// a 3-pixel bar with WidthAdjust -1 is filled 2 wide. In micrometre mode coordinates
			// are divided by 1000 to match the millimetre page unit.
			if(DpiX != -1)
			{
				if(WidthAdjust != 0)
				{
					x2 += WidthAdjust;
					if(x2 < 1)
						x2 = 1;
				}
				if(HeightAdjust != 0)
				{
					y2 += HeightAdjust;
					if(y2 < 1)
						y2 = 1;
				}
				Canvas.FillRectangle(ForeBrush,new System.Drawing.Rectangle(x1,y1,x2,y2));
			}
			else
				Canvas.FillRectangle(ForeBrush,new System.Drawing.RectangleF(x1/1000f,y1/1000f,x2/1000f,y2/1000f));
		}
		
		/// <summary>
		/// 文字列から1文字を選んで表示します。
		/// </summary>
		/// <param name="x">x方向指定</param>
		/// <param name="y">y方向指定</param>
		/// <param name="spc">半角スペース(phでスペースを付ける場合必要)</param>
		/// <param name="ch">文字指定</param>
		/// <param name="font">フォント指定</param>
		/// <param name="pos">文字列の位置方法</param>
		/// <remarks>
		/// バーごとに文字を置いていくようにしサンプルとして表示
		/// 文字列の長さは1つ前の文字列からの差で求める
		/// e.g. x:文字列の配置方法によって計算しなおす。
		///       +-----------------+
		///       | Sample          |
		///       +-----------------+
		///        ---- ---- ----
		///    ---- ==== ==== ==== ----
		///   | || || || || || || || || |
		/// </remarks>
		protected void DrawChar(int x,int y,int spc,char ch,Font font, GrapeCity.DD.BarCode.ValueType.BarCodeEncoding pos)
		{
			Graphics gr2 = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
			// The character's width is the width of "X"+ch minus that of "X", so the padding
			// MeasureString adds to every measurement cancels out.
			SizeF sz = gr2.MeasureString("X"+ch.ToString(System.Globalization.CultureInfo.CurrentCulture),font);
			sz.Width -= gr2.MeasureString("X",font).Width;
			// In micrometre mode the width is converted from device pixels to micrometres using
			// the canvas DPI.
			if(DpiX == -1)
				sz.Width = (int)(sz.Width * 25400 / Canvas.DpiX);

			// Center places the glyph inside a slot of 7 ModuleWidth (2+4+1) starting at x, and
			// Right moves x left by the whole slot; both also subtract spc.
			if(pos == GrapeCity.DD.BarCode.ValueType.BarCodeEncoding.Center)
				x = (int)(x + ((ModuleWidth*2 +ModuleWidth*4+ModuleWidth)-sz.Width)/2) - spc;	// 中央
			else if(pos == GrapeCity.DD.BarCode.ValueType.BarCodeEncoding.Right)
				x = x - (ModuleWidth*2 +ModuleWidth*4+ModuleWidth) - spc;		// 右寄せ

			if(DpiX != -1)
				Canvas.DrawString(ch.ToString(System.Globalization.CultureInfo.CurrentCulture),font,ForeBrush,x,y);
			else
				Canvas.DrawString(ch.ToString(System.Globalization.CultureInfo.CurrentCulture),font,ForeBrush,x/1000f,y/1000f);
		}

		/// <summary>
		///  文字列指定の文字を表示します。
		/// </summary>
		/// <param name="xpos">x方向指定</param>
		/// <param name="ypos">y方向指定</param>
		/// <param name="width">幅</param>
		/// <param name="msg">文字列</param>
		/// <param name="mpos">文字列の位置方法</param>
		/// <remarks>
		/// 文字列の長さは1つ前の文字列からの差で求める
		/// </remarks>
		protected void DrawCaption(int xpos,int ypos,int width,string msg, GrapeCity.DD.BarCode.ValueType.BarCodeEncoding mpos)
		{
			// msgsz is in the current unit, so the alignment offsets below are in that unit too.
			System.Drawing.Size msgsz = MeasureText(msg);
			int xWork = xpos;

			// Center adds half the leftover width and Right adds all of it; other modes start at
			// xpos. With width 100 and text 60 the offsets are 20 and 40.
			if(mpos == GrapeCity.DD.BarCode.ValueType.BarCodeEncoding.Center)
				// 中央
				xWork = xWork + (int)((width-msgsz.Width)/2);
			if(mpos == GrapeCity.DD.BarCode.ValueType.BarCodeEncoding.Right)
				// 右寄せ
				xWork = xWork + (int)((width-msgsz.Width));
			if(mpos == GrapeCity.DD.BarCode.ValueType.BarCodeEncoding.Justify)
			{
				Graphics gr2 = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
				// 両末端(ピッタシ)
				int len = msg.Length;
				// Justify spreads the leftover width evenly as a gap of (width - text width) /
				// length. A length of 0 counts as 1, so an empty message does not divide by zero
				// and draws nothing.
				int charWidth = (int)((width-msgsz.Width)/(len == 0 ? 1 : len));

				// The first character starts half a gap in, and each advances by its own measured
				// width plus one gap. Example: width 100, text 60, four characters: the gap is 10
				// and the first character is at xpos+5.
				xWork = xWork + charWidth/2;
				for(int i=0;i<len;i++)
				{
					SizeF sz = gr2.MeasureString("X"+msg[i].ToString(System.Globalization.CultureInfo.CurrentCulture),TextFont);
					sz.Width -= gr2.MeasureString("X",TextFont).Width;
					if(DpiX != -1)
					{
						Canvas.DrawString(msg[i].ToString(System.Globalization.CultureInfo.CurrentCulture),TextFont,ForeBrush,xWork,ypos);
					}
					else
					{
						// In micrometre mode each character's width is converted before it is used
						// as the advance.
						sz.Width = (int)(sz.Width * 25400 / Canvas.DpiX);
						Canvas.DrawString(msg[i].ToString(System.Globalization.CultureInfo.CurrentCulture),TextFont,ForeBrush,xWork/1000f,ypos/1000f);
					}
					xWork += charWidth + (int)(sz.Width);
				}
			}
			else
			{
				if(DpiX != -1)
					Canvas.DrawString(msg,TextFont,ForeBrush,xWork,ypos);
				else
					Canvas.DrawString(msg,TextFont,ForeBrush,xWork/1000f,ypos/1000f);
			}
		}
		/// <summary>
		///  文字列指定の文字を表示します。
		/// </summary>
		/// <param name="xpos">x方向指定</param>
		/// <param name="ypos">y方向指定</param>
		/// <param name="mpos">文字列の位置方法</param>
		protected void DrawDefaultCaption(int xpos,int ypos, GrapeCity.DD.BarCode.ValueType.BarCodeEncoding mpos)
		{
			// Uses the TextWidth and DisplayText prepared by the derived class.
			DrawCaption(xpos,ypos,TextWidth,DisplayText,mpos);
		}

		/// <summary>
		/// 描画系総称関数
		/// </summary>
		internal void DrawFrame()
		{
			// 出力サイズの計算
			MinimumSize = NaturalSize;
			if(MinimumSize.Width < NaturalSize.Width)
				MinimumSize.Width = NaturalSize.Width;
			if(MinimumSize.Height < NaturalSize.Height)
				MinimumSize.Height = NaturalSize.Height;
		
			// 描画色
			ForeBrush = new SolidBrush(ForeColor);
			// 描画単位
			if(DpiX != -1)
				Canvas.PageUnit = GraphicsUnit.Pixel;	// ピクセルか
			else
				Canvas.PageUnit = GraphicsUnit.Millimeter;	// ミリかインチ

			// 単位角度変更
			Canvas.ResetTransform();
			// unitDiv turns micrometres into the millimetre page unit; in pixel mode it leaves
			// values unchanged.
			float unitDiv = (DpiX != -1) ? 1f : 1000f;
			switch(Rotation)
			{
				// Each rotation moves the origin to the corner that ends up top-left and then
				// rotates, so derived classes always draw in unrotated coordinates. At 90 degrees
				// the shift is ImageSize.Height along x, which matches the swapped bitmap width.
				case GrapeCity.DD.BarCode.ValueType.RotationAngle.Rotate90:
					Canvas.ResetTransform();
					Canvas.TranslateTransform(ImageSize.Height/unitDiv,0);
					Canvas.RotateTransform(90);
					break;
				case GrapeCity.DD.BarCode.ValueType.RotationAngle.Rotate180:
					Canvas.ResetTransform();
					Canvas.TranslateTransform(ImageSize.Width/unitDiv, ImageSize.Height/unitDiv);
					Canvas.RotateTransform(180);
					break;
				case GrapeCity.DD.BarCode.ValueType.RotationAngle.Rotate270:
					Canvas.ResetTransform();
					Canvas.TranslateTransform(0,ImageSize.Width/unitDiv);
					Canvas.RotateTransform(270);
					break;
			}

			string sample = "Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !! Sample !!";
			// 外枠描画
			if(DpiX != -1)
			{
				// 外枠描画
				Canvas.FillRectangle(new SolidBrush(BackColor),new System.Drawing.Rectangle(0,0,ImageSize.Width,ImageSize.Height));
				// 説明文字描画
				if(!HideText)
				{
					// サンプル付きならば
					int hMod = ImageSize.Height - MinimumSize.Height;	// 引いた長さ

					// The strip lies below the symbol and is hMod high. Its top fifth stays blank,
					// and the rest is filled with ForeColor and carries the sample text in
					// BackColor. Example: hMod 15 gives a 3-pixel gap and a 12-pixel band.
					RectangleF rect = new RectangleF(0,MinimumSize.Height+hMod/5,MinimumSize.Width,hMod-hMod/5);	// 下をコードの1/5分開ける
					Canvas.FillRectangle(new SolidBrush(ForeColor),rect);
					// The font size follows DpiX from 10 pixels at 96 dpi, so it is 20 at 192.
					Canvas.DrawString(sample, new Font("Arial", 10 * DpiX / 96, GraphicsUnit.Pixel), new SolidBrush(BackColor), rect, new StringFormat());
				}
			}
			else
			{
				// 外枠描画
				Canvas.FillRectangle(new SolidBrush(BackColor),new System.Drawing.RectangleF(0,0,ImageSize.Width/1000f,ImageSize.Height/1000f));
				// 説明文字列描画
				if(!HideText)
				{
					// Same layout in millimetres, with 0.5 added to the top, width and height;
					// OnDrawImage then draws the symbol over this frame.
					float hMod = (ImageSize.Height - MinimumSize.Height)/1000f;	// 引いた長さ
					RectangleF rect = new RectangleF(0,MinimumSize.Height/1000f+hMod/5+0.5f,MinimumSize.Width/1000f+0.5f,hMod-hMod/5+0.5f);	// 下をコードの1/5分開ける
					Canvas.FillRectangle(new SolidBrush(ForeColor),rect);
					Canvas.DrawString(sample, new Font("Arial", 3f, GraphicsUnit.Millimeter), new SolidBrush(BackColor), rect, new StringFormat());
				}
			}
			// ここで描画へ基底クラスから継承クラスへ
			OnDrawImage();
		}

		/// <summary>
		/// 下からをsingleにして表示
		/// </summary>
		protected void DrawTextIfEnabled()
		{
			if(!ShowText)
				return;
			MeasureDisplayText();
		}
		#endregion

		#region 文字列による処理
		/// <summary>
		/// 文字列の大きさを取得
		/// </summary>
		/// <param name="val">文字列</param>
		/// <returns>サイズ</returns>
		protected Size MeasureText(string val)
		{
			// Measures with the screen Graphics and subtracts the width of "X" to cancel
			// MeasureString's padding. In micrometre mode both dimensions are converted with the
			// screen DPI, and fractions are truncated.
			Graphics dg = Graphics.FromHwnd(IntPtr.Zero);
			SizeF sz = dg.MeasureString("X" + val,TextFont);
			sz.Width -= dg.MeasureString("X",TextFont).Width;
			Size wkSize = new Size((int)sz.Width,(int)sz.Height);
			if(DpiX == -1)
			{
				wkSize.Width = (int)(wkSize.Width * 25400 / dg.DpiX);
				wkSize.Height = (int)(wkSize.Height * 25400 / dg.DpiY);
			}
			return wkSize;
		}

		/// <summary>
		/// 文字列の大きさを取得
		/// </summary>
		protected Size MeasureDisplayText()
		{
			return MeasureText(DisplayText);
		}

		/// <summary>
		/// 文字列のオフセット値を取得
		/// </summary>
		protected int MeasureCharGap()
		{
			Graphics dg = Graphics.FromHwnd(IntPtr.Zero);
			SizeF sz = dg.MeasureString("X",TextFont);
			// Twice the width of "X" minus the width of "XX" leaves the padding counted once,
			// which is then halved. Example: X 12 and XX 20 give (24-20)/2 = 2.
			int wk = (int)(sz.Width * 2 - dg.MeasureString("XX",TextFont).Width)/2;
			if(DpiX == -1)
				wk = (int)(wk * 25400 / Canvas.DpiX);
			return wk;
		}
		#endregion

		#region 画像の変換
		/// <summary>
		/// 指定したイメージの前景色と背景色を変更します。
		/// </summary>
		/// <param name="bmp1">イメージ</param>
		/// <param name="foreColor">変更する前景色</param>
		/// <param name="backColor">変更する背景色</param>
		public static Bitmap ConvertToMonochrome(Bitmap bmp1,Color foreColor,Color backColor)
		{
			unsafe
			{
				// 1bppビットマップに変換
				int width = bmp1.Width;
				int height = bmp1.Height;
				Bitmap bmp2 = new Bitmap(width,height,PixelFormat.Format1bppIndexed);
				bmp2.SetResolution(bmp1.HorizontalResolution,bmp1.VerticalResolution);
				BitmapData srcdata = bmp1.LockBits(new Rectangle(0,0,width,height),ImageLockMode.ReadOnly,PixelFormat.Format24bppRgb);
				IntPtr src_ptr = srcdata.Scan0;
				BitmapData desdata = bmp2.LockBits(new Rectangle(0,0,width,height),ImageLockMode.ReadWrite,PixelFormat.Format1bppIndexed);
				IntPtr des_ptr = desdata.Scan0;

				// A negative stride means bottom-up rows, which the forward pointer walk below
				// does not follow, so conversion stops with an exception.
				if(srcdata.Stride < 0 || desdata.Stride < 0)
					// データが取得できない場合
					throw new BarCodeException(BarCodeException.EnumErrorCode.ConvertBitmapStrideError);

				byte* src_cp = (byte*)src_ptr.ToPointer();
				byte* des_cp = (byte*)des_ptr.ToPointer();

				int i,j,idx;
				for(i=0;i<height;i++)
				{
					for(j=0;j<width;j++)
					{
						// Each 24-bit pixel is three bytes in blue, green, red order. Only an
						// exact colour match counts, so any other shade becomes background.
						idx = j*3;
						if(foreColor.B == src_cp[idx] && foreColor.G == src_cp[idx+1] && foreColor.R == src_cp[idx+2])
						{
							// Pixel j sets bit 7 - j%8 of byte j/8, most significant bit first; j
							// = 10 sets 0x20 in byte 1.
							byte* bp = (byte*)des_cp+j/8;
							*bp |= (byte)(0x80 >> j%8);
						}
					}
					// Rows advance by each bitmap's own stride, which includes row padding.
					src_cp += srcdata.Stride;
					des_cp += desdata.Stride;
				}
				bmp1.UnlockBits(srcdata);
				bmp2.UnlockBits(desdata);
				// 色指定
				ColorPalette plt = bmp2.Palette;
				// Index 0, the unset bits, shows backColor and index 1 shows foreColor. The
				// palette is assigned back because Bitmap.Palette hands out a copy.
				plt.Entries[0] = backColor;
				plt.Entries[1] = foreColor;
				bmp2.Palette = plt;
				return bmp2;
			}
		}
		#endregion
		#endregion

		#region	単位演算
		/// <summary>
		/// サンプル描画時に使用する単位配列
		/// </summary>
		static public string[] UnitNames = new string[] {
			"mm", // BarCodeMode.Milli
			"inch", // BarCodeMode.Inch
			"point", // BarCodeMode.Point
			"twips", // BarCodeMode.Twips
			"px" // BarCodeMode.Pixel
		};

		/// <summary>
		/// テキスト文字から的切な単位名つきの数値文字列を生成します。
		/// </summary>
		/// <param name="val">単位情報を含む任意の文字列（”10mm”,"10 inch","10px"...あるいは"10"）</param>
		/// <param name="unit">単位の指定（val文字列中に単位情報が含まれていない場合に適用されます。）</param>
		/// <returns>単位付きの数値文字列</returns>
		static public string NormalizeDimension(string val,GrapeCity.DD.BarCode.ValueType.BarCodeMode unit)
		{
			// Null or empty input yields an empty string instead of an error.
			if(val == null || val.Length == 0)
				return "";

			// val の中身を分析
			string num = "";
			string ustr = "";
			// Finds the first run of digits and culture decimal separators, optional spaces and a
			// unit name anywhere in the lower-cased text. Without a match, the whole text is taken
			// as the number.
			Regex reg = new Regex("(?<val>[0-9" + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "]+ *)(?<unit>("+ string.Join("|",UnitNames) +"))");
			Match m = reg.Match(val.ToLower(System.Globalization.CultureInfo.CurrentCulture));
			if(m.Success == false)
			{
				num = val;
			}
			else
			{
				num = m.Groups["val"].Value;
				ustr = m.Groups["unit"].Value;
			}

			// 渡された文字列の単位情報を取り除いて数値をダブルに変換し、変換後の文字列に戻します。
			try
			{
				// Parsing and reprinting normalizes the number and drops the spaces before the
				// unit, so "10 MM" becomes "10mm". Negative or unparsable values end in the
				// ValueError exception.
				double ret = double.Parse(num,System.Globalization.CultureInfo.CurrentCulture);
				if(ret < 0.0)
					num = "";
				else
					num = ret.ToString(System.Globalization.CultureInfo.CurrentCulture);
			}
			catch(Exception)
			{
				num = "";
			}

			if(num.Length == 0)
				// 値が取得できなかった場合
				throw new BarCodeException(BarCodeException.EnumErrorCode.ValueError);

			if(ustr.Length == 0)
			{
				// もし文字列の内部の単位が適切に法つしていない場合パラメータの単位を利用する
				ustr = UnitNames[(int)unit-1];
			}

			return num+ustr;
		}

		/// <summary>
		/// 単位文字列から数値への変換を行います。
		/// </summary>
		/// <param name="val">単位文字列</param>
		/// <param name="dpi">Dots per Inch</param>
		/// <returns>数値</returns>
		static public int ParseDimension(string val,int dpi)
		{
			// Uses the same pattern as NormalizeDimension, but a missing unit or no match returns
			// -1 instead of throwing.
			Regex reg = new Regex("(?<val>[0-9" + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + @"]+ *)(?<unit>("+ string.Join("|",UnitNames) +"))");
			Match m = reg.Match(val.ToLower(System.Globalization.CultureInfo.CurrentCulture));
			double num = -1.0f;
			int ustr = 0;
			if(m.Success != false)
			{
				num = double.Parse(m.Groups["val"].Value,System.Globalization.CultureInfo.CurrentCulture);
				string unit = m.Groups["unit"].Value;

				int i=0;
				// ustr becomes the mode value, which is the unit's index plus one.
				foreach(string str in UnitNames)
				{
					if(str == unit)
					{
						ustr = i+1;
						break;
					}
					i++;
				}
			}

			if(ustr == 0 || num < 0.0f)
			{
				// 文字列の内部の単位が適切に法つしていない場合単位不正
				return -1;
			}
			int ret = 0;

			// Results are micrometres truncated to int: 2inch gives 50800, and 72point and
			// 1440twips each give 25400. Pixels use dpi, or 96 when dpi is -1, so 96px at -1 gives
			// 25400.
			switch((GrapeCity.DD.BarCode.ValueType.BarCodeMode)ustr)
			{
				case GrapeCity.DD.BarCode.ValueType.BarCodeMode.Milli: // ミリメートルをμｍに変換
					ret = (int)(num*1000);
					break;
				case GrapeCity.DD.BarCode.ValueType.BarCodeMode.Inch: // インチをμｍに変換
					ret = (int)(num*25400f);
					break;
				case GrapeCity.DD.BarCode.ValueType.BarCodeMode.Point: // ポイントをμｍに変換
					ret = (int)(num*25400/72f);
					break;
				case GrapeCity.DD.BarCode.ValueType.BarCodeMode.Twips: // トゥウィップをμｍに変換
					ret = (int)(num*25400/1440f);
					break;
				case GrapeCity.DD.BarCode.ValueType.BarCodeMode.Pixel: // ピクセルをμｍに変換
					ret = (int)(num*25400 /(dpi == -1 ? 96 : dpi));	
					break;
			}
			return ret;
		}

		/// <summary>
		/// 数値から単位文字列への変換を行います。
		/// </summary>
		/// <param name="val">数値</param>
		/// <param name="dpi">Dots per Inch</param>
		/// <param name="unit">単位</param>
		/// <returns>単位文字列</returns>
		static public string FormatDimension(int val,GrapeCity.DD.BarCode.ValueType.BarCodeMode unit,int dpi)
		{
			string num = "";
			// Reverses ParseDimension: micrometres are printed with up to four decimals and pixels
			// rounded to a whole number, so 50800 as Inch gives "2inch".
			switch(unit)
			{
				case GrapeCity.DD.BarCode.ValueType.BarCodeMode.Milli:
					num = string.Format(System.Globalization.CultureInfo.CurrentCulture,"{0:0.####}",val/1000.0);
					break;
				case GrapeCity.DD.BarCode.ValueType.BarCodeMode.Inch:
					num = string.Format(System.Globalization.CultureInfo.CurrentCulture,"{0:0.####}",val/25400.0);
					break;
				case GrapeCity.DD.BarCode.ValueType.BarCodeMode.Point:
					num = string.Format(System.Globalization.CultureInfo.CurrentCulture,"{0:0.####}",val*72.0/25400.0);
					break;
				case GrapeCity.DD.BarCode.ValueType.BarCodeMode.Twips:
					num = string.Format(System.Globalization.CultureInfo.CurrentCulture,"{0:0.####}",val*1440.0/25400.0);
					break;
				case GrapeCity.DD.BarCode.ValueType.BarCodeMode.Pixel:
					num = string.Format(System.Globalization.CultureInfo.CurrentCulture,"{0:0}",val*(dpi == -1 ? 96 : dpi)/25400.0);
					break;
			}
			// Appends the unit name with no space, indexed as in NormalizeDimension.
			num += UnitNames[(int)unit-1];
			return num;
		}
		#endregion

		/// <summary>
		/// Being static on the base class, this one lock covers every instance of every derived
		/// class.
		/// </summary>
		static object MetafileLock = new object();
	}
}
