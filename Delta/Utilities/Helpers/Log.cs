using System;
using System.Collections.Generic;

namespace Delta.Utilities.Helpers
{
	/// <summary>
	/// Engine log: every line goes to the console and is kept in a short history, so a failure can
	/// be looked up after the fact.
	/// </summary>
	public static class Log
	{
		/// <summary>
		/// Lines kept in History before the oldest is dropped.
		/// </summary>
		private const int MaxHistoryLines = 1000;

		/// <summary>
		/// Summary of the engine modules loaded from the settings (graphic, input, audio, ...).
		/// </summary>
		public static string loadedModules = "";

		/// <summary>
		/// Hardware details collected by the platform (shader model and so on).
		/// </summary>
		public static string ExtraHardwareInfo = "";

		private static readonly List<string> history = new List<string>();

		/// <summary>
		/// The last lines written, oldest first.
		/// </summary>
		public static string[] History
		{
			get
			{
				lock (history)
				{
					return history.ToArray();
				}
			}
		}

		public static void Info(string message)
		{
			Write(message);
		}

		public static void Warning(string message)
		{
			Warning(message, true);
		}

		/// <summary>
		/// Without the stack trace only the message is written.
		/// </summary>
		public static void Warning(string message, bool showStackTrace)
		{
			Write("Warning: " + message +
				(showStackTrace ? Environment.NewLine + Environment.StackTrace : ""));
		}

		private static void Write(string line)
		{
			lock (history)
			{
				if (history.Count >= MaxHistoryLines)
				{
					history.RemoveAt(0);
				}
				history.Add(line);
			}
			Console.WriteLine(line);
		}
	}
}
