using System.Diagnostics;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// Time measured by the engine's own clock, which starts with the program and never goes
	/// back (changes of the device clock do not move it). Use it for time spans such as the age
	/// of an event, not for dates.
	/// </summary>
	public static class TimeHelper
	{
		#region Variables
		/// <summary>
		/// Started when TimeHelper is first used.
		/// </summary>
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		#endregion

		#region Properties
		/// <summary>
		/// Milliseconds since the clock started; the difference of two readings is the time
		/// between them.
		/// </summary>
		public static long TotalMilliseconds
		{
			get
			{
				return clock.ElapsedMilliseconds;
			}
		}
		#endregion
	}
}
