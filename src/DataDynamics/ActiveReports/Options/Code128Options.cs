/*
 * Holds three integer settings for a Code128 barcode (printer resolution, bar width correction and
 * module size), each defaulting to 0. The settings can be held as an object, as a
 * semicolon-separated string, as an XML attribute named CODE128, or through .NET binary
 * serialization. ToString produces the string form and WriteXml stores it. ReadXml and the string
 * constructor both parse it back through SetStreamString, so the text and XML forms use the same
 * layout.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using GrapeCity.DD.BarCode;
using GrapeCity.DD.BarCode.ValueType;

namespace DataDynamics.ActiveReports.Options
{
    #region Code128Options

    /// <summary>
    /// Code128 のオプションです。
    /// </summary>
	[EditorBrowsableAttribute(EditorBrowsableState.Always)]
	[BrowsableAttribute( true )]
	public class Code128Options : ValueBase, IBarCodeOptions, ISerializable
	{
		#region メンバ変数

        /// <summary>
        /// バーコードを印刷するプリンタの解像度を指定します。
        /// </summary>
		private int _dpi = 0;

	    /// <summary>
        /// バーコードの図形要素の太さの誤差の補正をします。
        /// </summary>
		private int _barAdjust = 0;

        /// <summary>
        /// バーコードを構成する正方形モジュールのサイズを指定します。
        /// </summary>
		private int _moduleSize = 0;

		#endregion

		#region ctor
		public Code128Options()
		{
		}

		/// <summary>
		/// Deserialization reads the same three keys that GetObjectData writes; a missing key makes
		/// GetValue throw.
		/// </summary>
		protected Code128Options(SerializationInfo info, StreamingContext context)
		{
			Dpi = (int) info.GetValue("Dpi", typeof(int));
			BarAdjust = (int) info.GetValue("BarAdjust", typeof(int));
			ModuleSize = (int) info.GetValue("ModuleSize", typeof(int));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Code128Options"/> class.
		/// </summary>
		public Code128Options(string options)
		{
            // The string is expected in the ToString layout, e.g. "600;2;5"; fields whose part
            // cannot be parsed keep 0.
            SetStreamString(options);
		}

		#endregion

		#region IBarCodeOptions メンバ

        void IBarCodeOptions.Dummy()
        {
        }
        #endregion

		#region ISerializable メンバ

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Dpi", this._dpi);
			info.AddValue("BarAdjust", this._barAdjust);
			info.AddValue("ModuleSize", this._moduleSize);
		}

		#endregion

		#region メソッド

		/// <summary>
		/// オブジェクトを文字列化
		/// </summary>
		public override string ToString()
		{
			// Builds "dpi;barAdjust;moduleSize" with no trailing separator, e.g. Dpi 600,
			// BarAdjust 2 and ModuleSize 5 give "600;2;5".
			string s = string.Empty;

			s += _dpi.ToString();
			s += ";";
			s += _barAdjust.ToString();
			s += ";";
			s += _moduleSize.ToString();

			return s;
		}

		#endregion
		
        #region プロパティ

        /// <summary>
        /// バーコードを印刷するプリンタの解像度を指定します。
        /// </summary>
        [DefaultValue( 0 )]
        public int Dpi
        {
            get
            {
                return _dpi;
            }

            set
            {
                _dpi = value;
            }
        }
        
        /// <summary>
        /// バーコードの図形要素の太さの誤差の補正をします。
        /// </summary>
        [DefaultValue( 0 )]
        public int BarAdjust
        {
            get
            {
                return _barAdjust;
            }

            set
            {
                _barAdjust = value;
            }
        }
        
        /// <summary>
        /// バーコードを構成する正方形モジュールのサイズを指定します。
        /// </summary>
        [DefaultValue( 0 )]
        public int ModuleSize
        {
            get
            {
                return _moduleSize;
            }

            set
            {
                _moduleSize = value;
            }
        }
        
		#endregion

		#region レイアウト時の処理・XML の Save / Load

		internal void WriteXml(XmlElement controlNode)
		{
			string str = ToString();
			XmlAttributeWriter.SetAttribute(controlNode, "CODE128", str );
		}

		internal void ReadXml(XmlNode controlNode)
		{
			string s = string.Empty;
			// Returns without changes when the element has no CODE128 attribute, leaving the
			// current values in place.
			if ( ! XmlAttributeReader.GetAttribute(controlNode, "CODE128", ref s) ) return;

			if ( s == null ) return;
            SetStreamString(s);
		}

        private void SetStreamString(string options)
		{
			String v = options;
			String[] vs = v.Split(new Char[]{';'});

            // Fields are assigned in the order dpi, bar adjust, module size, and any exception is
            // swallowed. If a part is missing or not an integer, the fields already parsed keep
            // their new values and the rest keep their old ones. E.g. "600;x" sets Dpi to 600 and
            // leaves BarAdjust and ModuleSize unchanged.
            try
            {
				_dpi = Int32.Parse(vs[0], System.Globalization.CultureInfo.InvariantCulture);
				_barAdjust = Int32.Parse(vs[1], System.Globalization.CultureInfo.InvariantCulture);
				_moduleSize = Int32.Parse(vs[2], System.Globalization.CultureInfo.InvariantCulture);
			}
			catch( Exception )
			{
			}
		}

		#endregion
	}

    #endregion
}
