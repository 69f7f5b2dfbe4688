// Stand-in for the BugSense Android SDK binding (Com.Bugsense.Trace): crash reporting. There is
// no network here and no crash is kept to send. The handler keeps the session's API key,
// whether a session is open and how many times the reports were flushed, for the host to read.
using System;
using Android.Content;

namespace Com.Bugsense.Trace
{
	public class BugSenseHandler : Java.Lang.Object
	{
		public static string ApiKey { get; private set; }
		public static bool IsSessionActive { get; private set; }
		public static int FlushCount { get; private set; }

		public static void InitAndStartSession(Context context, string apiKey)
		{
			ApiKey = apiKey;
			IsSessionActive = true;
		}

		/// <summary>
		/// Sends the crash reports kept on the device (none are kept here).
		/// </summary>
		public static void Flush(Context context)
		{
			FlushCount++;
		}

		public static void CloseSession(Context context)
		{
			IsSessionActive = false;
		}
	}
}
