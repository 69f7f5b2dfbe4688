using System;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// Helpers for enums: flag checks, conversions from text and to numbers.
	/// </summary>
	public static class EnumHelper
	{
		/// <summary>
		/// Number of members of the enum T.
		/// </summary>
		public static int GetCount<T>()
		{
			return Enum.GetValues(typeof(T)).Length;
		}

		/// <summary>
		/// True when every bit of flag is set in value.
		/// </summary>
		public static bool IsFlagSet(this Enum value, Enum flag)
		{
			long flagBits = Convert.ToInt64(flag);
			return (Convert.ToInt64(value) & flagBits) == flagBits;
		}

		/// <summary>
		/// Parses a member name (or several, comma separated, for flags) ignoring case; text that
		/// names no member gives the default value of T.
		/// </summary>
		public static T ToEnum<T>(this string value) where T : struct
		{
			T result;
			if (value != null && Enum.TryParse(value.Trim(), true, out result))
				return result;
			return default(T);
		}

		public static int ToInt(this Enum value)
		{
			return Convert.ToInt32(value);
		}
	}
}
