using System;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// Helpers for System.Version, e.g. the short number the tracker sends as "ver".
	/// </summary>
	public static class VersionHelper
	{
		#region ToShortInt
		/// <summary>
		/// Packs major, minor and build into one number as their decimal digits, e.g. 0.8.5 gives
		/// 85 and 1.2.3 gives 123. A missing build counts as 0. Minor and build are meant to stay
		/// below 10; larger parts still give a number but may share it with another version.
		/// </summary>
		public static int ToShortInt(this Version version)
		{
			if (version == null)
				throw new ArgumentNullException("version");
			return version.Major * 100 + version.Minor * 10 + Math.Max(version.Build, 0);
		}
		#endregion
	}
}
