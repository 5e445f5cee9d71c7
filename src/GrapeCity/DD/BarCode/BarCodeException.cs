using System;

namespace GrapeCity.DD.BarCode
{
	/// <summary>
	/// Raised by the barcode encoders when a value cannot be turned into a code.
	/// </summary>
	internal class BarCodeException : ApplicationException
	{
		/// <summary>
		/// What went wrong; the message of the exception follows from it.
		/// </summary>
		public enum EnumErrorCode
		{
			NotHaveValue,
			BadValue,
			ValueError,
			ConvertBitmapStrideError
		}

		public BarCodeException(EnumErrorCode code) : base(GetMessage(code))
		{
		}

		private static string GetMessage(EnumErrorCode code)
		{
			switch(code)
			{
				case EnumErrorCode.NotHaveValue:
					return "The barcode has no value to encode.";
				case EnumErrorCode.BadValue:
					return "The value holds a character the barcode cannot encode.";
				case EnumErrorCode.ValueError:
					return "The dimension value is not valid.";
				default:
					return "The bitmap stride cannot be converted.";
			}
		}
	}
}
