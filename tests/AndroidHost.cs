using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using BralaVan.Dynamic;
using Delta.Platforms.MonoDroid;
using Xunit;

// The engine and the Android stand-in keep their state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Delta.Tests
{
	/// <summary>
	/// Does the host's part for the tests, as Android and the example program do: starts the
	/// activity and runs the UI thread's queued work until a condition holds.
	/// </summary>
	public static class AndroidHost
	{
		/// <summary>
		/// Settings.xml and other data go into a folder of their own, not the user's home.
		/// </summary>
		[ModuleInitializer]
		internal static void UseTemporaryHome()
		{
			string home = Path.Combine(Path.GetTempPath(), "DeltaTests" + Environment.ProcessId);
			Directory.CreateDirectory(home);
			Environment.SetEnvironmentVariable("HOME", home);
		}

		public static MonoDroidActivity Start()
		{
			var activity = new MonoDroidActivity();
			activity.PerformCreate(null);
			activity.PerformStart();
			activity.PerformResume();
			return activity;
		}

		/// <summary>
		/// Runs the UI thread's work until done is true; false when it took longer than 30 s.
		/// </summary>
		public static bool RunUntil(Func<bool> done)
		{
			var watch = Stopwatch.StartNew();
			while (!done())
			{
				if (watch.Elapsed > TimeSpan.FromSeconds(30))
					return false;
				Android.App.Application.RunPendingUiActions();
				Thread.Sleep(5);
			}
			return true;
		}
	}

	/// <summary>
	/// The game's MainStarter for the tests: starts the engine with the code a test gives.
	/// </summary>
	public class TestGame : MonoDroidMainStarter
	{
		public static RunDelegate Init;
		public static RunDelegate Run;

		public override void StartMainMethod()
		{
			BralaVan.Application.Start(Init, Run);
		}
	}
}
