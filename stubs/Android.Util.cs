// Stand-in for Android.Util of Mono.Android: Log (written to the console and kept, the last
// 1000 lines, in Log.Lines for the host), DisplayMetrics, IAttributeSet and
// AndroidRuntimeException.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Util
{
	public enum LogPriority
	{
		Verbose = 2,
		Debug = 3,
		Info = 4,
		Warn = 5,
		Error = 6,
		Assert = 7,
	}

	public class Log : Java.Lang.Object
	{
		const int KeptLines = 1000;
		static readonly Queue<string> lines = new Queue<string>();

		/// <summary>
		/// The last lines written, oldest first, as "I/tag: message".
		/// </summary>
		public static IList<string> Lines
		{
			get
			{
				lock (lines)
				{
					return lines.ToArray();
				}
			}
		}

		public static int WriteLine(LogPriority priority, string tag, string msg)
		{
			string line = "VDIWEA"[(int)priority - 2] + "/" + tag + ": " + msg;
			lock (lines)
			{
				lines.Enqueue(line);
				while (lines.Count > KeptLines)
				{
					lines.Dequeue();
				}
			}
			Console.WriteLine(line);
			// Android returns the number of bytes written.
			return System.Text.Encoding.UTF8.GetByteCount(line);
		}

		public static int Verbose(string tag, string msg) { return WriteLine(LogPriority.Verbose, tag, msg); }
		public static int Debug(string tag, string msg) { return WriteLine(LogPriority.Debug, tag, msg); }
		public static int Info(string tag, string msg) { return WriteLine(LogPriority.Info, tag, msg); }
		public static int Warn(string tag, string msg) { return WriteLine(LogPriority.Warn, tag, msg); }
		public static int Error(string tag, string msg) { return WriteLine(LogPriority.Error, tag, msg); }
		public static int Wtf(string tag, string msg) { return WriteLine(LogPriority.Assert, tag, msg); }

		public static int Warn(string tag, string msg, Java.Lang.Throwable tr) { return Warn(tag, msg + "\n" + tr); }
		public static int Error(string tag, string msg, Java.Lang.Throwable tr) { return Error(tag, msg + "\n" + tr); }
	}

	/// <summary>
	/// Size and density of a display, filled by Display.GetMetrics.
	/// </summary>
	public class DisplayMetrics : Java.Lang.Object
	{
		public DisplayMetrics() { }

		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
		public float Xdpi { get; set; }
		public float Ydpi { get; set; }
		public float Density { get; set; }
		public int DensityDpi { get; set; }
		public float ScaledDensity { get; set; }
	}

	public interface IAttributeSet : IJavaObject
	{
	}

	public class AndroidRuntimeException : Java.Lang.RuntimeException
	{
		public AndroidRuntimeException() { }
		public AndroidRuntimeException(string message) : base(message) { }
	}
}
