using System;
using System.IO;

namespace Delta.Platforms.MonoDroid
{
	/// <summary>
	/// Measures how busy each core was between two updates from the tick counters in /proc/stat.
	/// </summary>
	public class CpuUsage
	{
		#region Variables
		/// <summary>
		/// Busy share of each core since the previous Update, 0 to 1.
		/// </summary>
		public float[] relCpuTimes;

		private readonly long[] lastBusyTicks;
		private readonly long[] lastTotalTicks;
		#endregion

		#region Constructor
		public CpuUsage(int coreCount)
		{
			relCpuTimes = new float[coreCount];
			lastBusyTicks = new long[coreCount];
			lastTotalTicks = new long[coreCount];
			Update();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Reads the counters of every core ("cpu0 user nice system idle iowait ...") and stores the
		/// share that was not idle since the last call. A core that is offline keeps its value.
		/// </summary>
		public void Update()
		{
			string[] lines;
			try
			{
				lines = File.ReadAllLines("/proc/stat");
			}
			catch (IOException)
			{
				return;
			}
			foreach (string line in lines)
			{
				string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				int core;
				if (parts.Length < 5 || !parts[0].StartsWith("cpu") ||
					!int.TryParse(parts[0].Substring(3), out core) || core >= relCpuTimes.Length)
					continue;

				long total = 0;
				for (int num = 1; num < parts.Length; num++)
					total += long.Parse(parts[num]);
				// Idle and iowait are the columns 4 and 5.
				long idle = long.Parse(parts[4]) + (parts.Length > 5 ? long.Parse(parts[5]) : 0);
				long busy = total - idle;
				long totalDelta = total - lastTotalTicks[core];
				if (totalDelta > 0)
					relCpuTimes[core] = (busy - lastBusyTicks[core]) / (float)totalDelta;
				lastBusyTicks[core] = busy;
				lastTotalTicks[core] = total;
			}
		}
		#endregion
	}
}
