/*
 * Converts lengths between physical units and twips, using points as the middle step. A unit value
 * is multiplied by its points-per-unit constant and then by 20 twips per point; the way back
 * multiplies twips by units-per-point divided by 20. The named wrappers only choose a constant and
 * call ScaleToTwips or ConvertTwips. The pixel helpers take their ratio from the caller, and
 * PointsToTwips adds a half-twip offset.
 */
using System;

namespace MivoVia
{
	internal class UnitConverter
	{
		/// <summary>
		/// Pivot for every conversion: 72 points per inch times 20 gives 1440 twips per inch.
		/// </summary>
		private const float TWIPS_PER_POINT = 20.0f;
		private const float TWIPSFLOAT_ROUND = 0.5f;
		private const float POINTS_PER_INCH = 72.0f;
		private const float POINTS_PER_FEET = 864.0f;	//POINTS_PER_INCH * 12.0
		private const float POINTS_PER_MILE = 4561920.0f; //POINTS_PER_FEET * 5280.0
		private const float POINTS_PER_MM = 2.83464f;
		private const float POINTS_PER_CM = 28.346401f;
		private const float POINTS_PER_M = 2834.64f;	//POINTS_PER_CM * 100.0
		private const float POINTS_PER_KM = 2834640f;	//POINTS_PER_M * 1000.0


		private const float POINTS_PER_PICA = 12.0f; //TWIPS_PER_POINT * 0.6
		private const float POINTS_PER_DIDOT = 1.06666667f;
		private const float POINTS_PER_CICERO = 12.8f;	//TWIPS_PER_POINT * 0.64

		public UnitConverter()
		{
			
		}

		#region Convert from & to twips
		public static float InchesToTwips(float fInches)
		{
			return ScaleToTwips(fInches, POINTS_PER_INCH);
		}
		public static float FeetToTwips(float fFeet)
		{
			return ScaleToTwips(fFeet, POINTS_PER_FEET);
		}
		public static float MilesToTwips(float fMiles)
		{
			return ScaleToTwips(fMiles, POINTS_PER_MILE);
		}
		public static float MillimetersToTwips(float fMillimeters)
		{
			return ScaleToTwips(fMillimeters, POINTS_PER_MM);
		}
		public static float CentimetersToTwips(float fCentimeters)
		{
			return ScaleToTwips(fCentimeters, POINTS_PER_CM);
		}
		public static float MetersToTwips(float fMeters)
		{
			return ScaleToTwips(fMeters, POINTS_PER_M);
		}
		public static float KilometersToTwips(float fKilometers)
		{
			return ScaleToTwips(fKilometers, POINTS_PER_KM);
		}
		public static float PicasToTwips(float fPicas)
		{
			return ScaleToTwips(fPicas, POINTS_PER_PICA);
		}
		public static float DidotsToTwips(float fDidots)
		{
			return ScaleToTwips(fDidots, POINTS_PER_DIDOT);
		}
		public static float CiceroToTwips(float fCiceros)
		{
			return ScaleToTwips(fCiceros, POINTS_PER_CICERO);
		}

		public static float TwipsToInches(float fTwips)
		{
			// The reciprocal turns points-per-inch into inches-per-point, so 1440 twips gives 1440
			// * (1/72 / 20) = 1 inch.
			return ConvertTwips(fTwips, 1.0f / POINTS_PER_INCH);
		}
		public static float TwipsToFeet(float fTwips)
		{
			return ConvertTwips(fTwips, 1.0f / POINTS_PER_FEET);
		}
		public static float TwipsToMiles(float fTwips)
		{
			return ConvertTwips(fTwips, 1.0f / POINTS_PER_MILE);
		}
		#endregion
	
		/// <summary>
		/// Convert units
		/// </summary>
		/// <param name="aTwips"></param>
		/// <param name="aUnitsPerPoint"></param>
		/// <returns></returns>
		public static float ConvertTwips(float aTwips, float aUnitsPerPoint)
		{
			// Divides by 20 to go from twips to points before applying the units-per-point factor.
			return (aTwips * (aUnitsPerPoint / TWIPS_PER_POINT));
		}

		/// <summary>
		/// Convert units
		/// </summary>
		/// <param name="aValue"></param>
		/// <param name="aPointsPerUnit"></param>
		/// <returns></returns>
		public static float ScaleToTwips(float aValue, float aPointsPerUnit)
		{
			// For example, 2.54 centimeters gives 2.54 * 28.346401 * 20, which is about 1440
			// twips.
			return (aValue * aPointsPerUnit * TWIPS_PER_POINT);
			
		}
		


		/// <summary>
		/// Offsets the value by half a unit away from zero.
		/// </summary>
		/// <param name="aValue"></param>
		/// <returns></returns>
		private static float NEARESTINT(float aValue)
		{
			float result = aValue;
			// The result keeps its fraction. Truncating it toward zero, as an int cast does, gives
			// the nearest whole number: 246.3 becomes 246.8 and then 246, and -0.8 becomes -1.3
			// and then -1.
			result += result < 0.0f ? -TWIPSFLOAT_ROUND : TWIPSFLOAT_ROUND;
			return result;
		}

		/// <summary>
		/// Convert from point to twips
		/// </summary>
		/// <param name="aPoints"></param>
		/// <returns></returns>
		public static float PointsToTwips(float aPoints)
		{
			// 12.3 points is 246 twips before the half-twip offset.
			return NEARESTINT(aPoints * TWIPS_PER_POINT);
		}

		public static float TwipsToPixels(float aTwips, float aPixelsPerTwip)
		{
			// The caller supplies the device ratio; at 96 pixels per inch that ratio is 96/1440 =
			// 1/15, so 1440 twips is 96 pixels.
			return aTwips * aPixelsPerTwip;
		}

		public static float PixelsToTwips(float aPixels, float aTwipsPerPixel)
		{
			return aPixels * aTwipsPerPixel;
		}
	}
}
