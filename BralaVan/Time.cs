using System.Diagnostics;
using BralaVan.Dynamic;

namespace BralaVan
{
	/// <summary>
	/// Engine time. Milliseconds and Seconds count from the start of the program; the deltas are
	/// the seconds between the last two ticks, which this module measures each tick.
	/// </summary>
	public class Time : DynamicModule
	{
		#region Variables
		private static readonly Stopwatch watch = Stopwatch.StartNew();

		/// <summary>
		/// Longest delta handed out, so a pause (a breakpoint, the app in the background) does not
		/// become one huge step.
		/// </summary>
		private const float MaxDelta = 0.25f;

		private static long lastTickMilliseconds = -1;
		#endregion

		#region Properties
		public static long Milliseconds
		{
			get { return watch.ElapsedMilliseconds; }
		}

		public static float Seconds
		{
			get { return watch.ElapsedMilliseconds / 1000f; }
		}

		/// <summary>
		/// Seconds since the previous tick.
		/// </summary>
		public static float Delta { get; private set; }

		/// <summary>
		/// Same as Delta: every tick renders a frame.
		/// </summary>
		public static float TickDelta
		{
			get { return Delta; }
		}

		public static float RenderDelta
		{
			get { return Delta; }
		}

		/// <summary>
		/// Frames per second, from the last tick's delta (0 before there is one).
		/// </summary>
		public static float FramesPerSecond
		{
			get { return Delta > 0 ? 1 / Delta : 0; }
		}
		#endregion

		#region Constructor
		public Time()
			: base("Time", null)
		{
		}
		#endregion

		#region Methods
		public override void Run()
		{
			long now = Milliseconds;
			Delta = lastTickMilliseconds < 0 ? 0 : (now - lastTickMilliseconds) / 1000f;
			if (Delta > MaxDelta)
				Delta = MaxDelta;
			lastTickMilliseconds = now;
		}
		#endregion
	}
}
