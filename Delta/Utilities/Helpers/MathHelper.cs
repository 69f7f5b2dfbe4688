using System;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// Float maths for the engine. Every angle here is in DEGREES: Sin(90) is 1, Atan(1, 0) is
	/// 90. Only DegreeToRadians converts to radians, for the few callers that need them.
	/// </summary>
	public static class MathHelper
	{
		#region Constants
		/// <summary>
		/// Multiplying degrees by this gives radians (pi / 180).
		/// </summary>
		private const double DegreeToRadiansFactor = Math.PI / 180.0;

		/// <summary>
		/// Multiplying radians by this gives degrees (180 / pi).
		/// </summary>
		private const double RadiansToDegreeFactor = 180.0 / Math.PI;
		#endregion

		#region Trigonometry (degrees)
		/// <summary>
		/// Sine of an angle in degrees: Sin(30) is 0.5.
		/// </summary>
		public static float Sin(float degrees)
		{
			return (float)Math.Sin(degrees * DegreeToRadiansFactor);
		}

		/// <summary>
		/// Cosine of an angle in degrees: Cos(60) is 0.5.
		/// </summary>
		public static float Cos(float degrees)
		{
			return (float)Math.Cos(degrees * DegreeToRadiansFactor);
		}

		/// <summary>
		/// Arc sine in degrees, -90 to 90. Values outside -1..1 give NaN, as Math.Asin does.
		/// </summary>
		public static float Asin(float value)
		{
			return (float)(Math.Asin(value) * RadiansToDegreeFactor);
		}

		/// <summary>
		/// The angle in degrees, -180 to 180, of the direction (x, y) measured from the +x axis,
		/// taking the y value first as Math.Atan2 does: Atan(1, 0) is 90, Atan(0, -1) is 180.
		/// </summary>
		public static float Atan(float y, float x)
		{
			return (float)(Math.Atan2(y, x) * RadiansToDegreeFactor);
		}

		/// <summary>
		/// Converts degrees to radians: 180 becomes pi.
		/// </summary>
		public static float DegreeToRadians(float degrees)
		{
			return (float)(degrees * DegreeToRadiansFactor);
		}
		#endregion

		#region Powers and rounding
		/// <summary>
		/// Square root; a negative value gives NaN.
		/// </summary>
		public static float Sqrt(float value)
		{
			return (float)Math.Sqrt(value);
		}

		public static float Pow(float value, float power)
		{
			return (float)Math.Pow(value, power);
		}

		/// <summary>
		/// Rounds up to the next whole number: 1.2 gives 2, -1.2 gives -1.
		/// </summary>
		public static int Ceiling(float value)
		{
			return (int)Math.Ceiling(value);
		}
		#endregion

		#region Interpolation, Min, Max and Clamp
		/// <summary>
		/// Linear blend: amount 0 gives value1, 1 gives value2. Amounts outside 0..1 extrapolate.
		/// </summary>
		public static float Lerp(float value1, float value2, float amount)
		{
			return value1 + (value2 - value1) * amount;
		}

		public static float Min(float value1, float value2)
		{
			return value1 < value2 ? value1 : value2;
		}

		public static float Max(float value1, float value2)
		{
			return value1 > value2 ? value1 : value2;
		}

		public static int Max(int value1, int value2)
		{
			return value1 > value2 ? value1 : value2;
		}

		/// <summary>
		/// Keeps value within min..max (both inclusive). If min is above max, min wins.
		/// </summary>
		public static float Clamp(float value, float min, float max)
		{
			if (value > max)
				value = max;
			if (value < min)
				value = min;
			return value;
		}

		/// <summary>
		/// Keeps value within min..max (both inclusive). If min is above max, min wins.
		/// </summary>
		public static int Clamp(int value, int min, int max)
		{
			if (value > max)
				value = max;
			if (value < min)
				value = min;
			return value;
		}

		/// <summary>
		/// Keeps value within 0..1, for volumes, alphas and other fractions.
		/// </summary>
		public static float Clamp(float value)
		{
			return Clamp(value, 0, 1);
		}
		#endregion
	}
}
