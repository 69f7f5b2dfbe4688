using System;
using Android.Widget;
using Delta.Platforms.MonoDroid;

namespace Delta.Tests.ExitHost
{
	/// <summary>
	/// Presses Back twice within 2 s, for PlatformTests: the second press ends this process with
	/// exit code 0 after finishing the activity; 3 means it did not.
	/// </summary>
	public static class Program
	{
		public static int Main()
		{
			Environment.SetEnvironmentVariable("HOME", System.IO.Path.GetTempPath());
			var activity = new MonoDroidActivity();
			activity.PerformCreate(null);
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => Console.WriteLine("Finishing: " + activity.IsFinishing);

			MonoDroidActivity.ShowBackButtonHint("Press back again to leave");
			Console.WriteLine("Hints shown: " + Toast.ShownToasts.Count);
			MonoDroidActivity.ShowBackButtonHint("Press back again to leave");
			return 3;
		}
	}
}
