/*
 * Drives MonoDroidActivity through AndroidHost and checks how it hosts the game. Creating the
 * surface runs the game's init and frame callbacks, and Application.Quit finishes the activity.
 * Lifecycle calls fire the activity's static hooks, and the window and SystemInformation map their
 * calls onto Android services. TestGame.Init and TestGame.Run are static callbacks the started
 * game calls, so tests set or clear them before AndroidHost.Start. Two cases run apart from the
 * rest: a second copy of the engine in its own AssemblyLoadContext, and the back press that ends
 * the process, which runs in a separate dotnet process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using BralaVan.Dynamic.Impl;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Datatypes;
using OpenTK.Graphics.ES20;
using Xunit;

namespace Delta.Tests
{
	public class PlatformTests
	{
		[Fact]
		public void ActivityStartsTheGameOnItsSurfaceAndQuitEndsTheActivity()
		{
			string renderer = null;
			int frames = 0;
			// Init reads GL_RENDERER, so a GL context is already current when the game's init
			// runs; the string is checked below.
			TestGame.Init = () => renderer = GL.GetString(All.Renderer);
			TestGame.Run = () =>
			{
				// Quit is called on the third frame. frames staying at 3 afterwards shows that Run
				// is not called again once Quit is requested.
				if (++frames == 3)
					BralaVan.Application.Quit();
			};
			MonoDroidActivity activity = AndroidHost.Start();
			MonoDroidGameView view = MonoDroidActivity.OurGameView;
			Assert.Same(activity, MonoDroidActivity.Current);
			// Before any surface is created, the view's frame is 800 pixels wide and the ad layout
			// is hidden.
			Assert.Equal(800, view.Holder.SurfaceFrame.Width());
			Assert.Equal(ViewStates.Invisible, MonoDroidActivity.AdMobViewLayout.Visibility);

			view.CreateSurface();

			// RunUntil pumps UI work until the activity is finishing and returns the bool this
			// assertion requires.
			Assert.True(AndroidHost.RunUntil(() => activity.IsFinishing));
			Assert.Equal(3, frames);
			Assert.Contains("llvmpipe", renderer);
			Assert.IsType<MonoDroidWindow>(BralaVan.Application.Window);
			Assert.False(BralaVan.Application.IsRunning);
			// Quitting also clears the static OurGameView, so the next start builds a fresh view.
			Assert.Null(MonoDroidActivity.OurGameView);
		}

		/// <summary>
		/// The engine is loaded once more on its own, so the test's MainStarter (built against the
		/// first copy) is not an implementation for it.
		/// </summary>
		[Fact]
		public void WithoutMainStarterTheViewLogsAndQuits()
		{
			// The second argument makes the context collectible, which the Unload at the end
			// requires.
			var context = new AssemblyLoadContext("WithoutGame", true);
			// Loading the same file again gives types distinct from the test's own. The activity,
			// its view, Log and Application are therefore reached by reflection on this copy.
			Assembly engine = context.LoadFromAssemblyPath(typeof(MonoDroidActivity).Assembly.Location);
			Type activityType = engine.GetType(typeof(MonoDroidActivity).FullName);
			var activity = (Android.App.Activity)Activator.CreateInstance(activityType);
			// PerformCreate(null) creates the activity with no saved state; the view read next
			// exists after it.
			activity.PerformCreate(null);
			var view = (SurfaceView)activityType.GetProperty("OurGameView").GetValue(null);

			// No MainStarter implements this copy's interface. Creating the surface therefore logs
			// the failure and sets the private static quit flag of this copy's Application.
			view.CreateSurface();

			var history = (string[])engine.GetType(typeof(Delta.Utilities.Helpers.Log).FullName).
				GetProperty("History").GetValue(null);
			Assert.Contains(history, line => line.Contains("Could not find implementation for MonoDroidMainStarter"));
			Assert.True((bool)engine.GetType(typeof(BralaVan.Application).FullName).
				GetField("quit", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
			activity.PerformDestroy();
			context.Unload();
		}

		[Fact]
		public void LifecycleMethodsFireTheirHooks()
		{
			var fired = new System.Collections.Generic.List<string>();
			// The hooks are static, so the finally block resets every one of them; otherwise later
			// tests would keep adding to this test's list.
			MonoDroidActivity.OnActivityCreate = () => fired.Add("create");
			MonoDroidActivity.OnHandleResume = () => fired.Add("resume");
			MonoDroidActivity.OnAppRestart = () => fired.Add("restart");
			MonoDroidActivity.OnAppPause = () => fired.Add("pause");
			MonoDroidActivity.OnActivityDestroy = () => fired.Add("destroy");
			try
			{
				MonoDroidActivity activity = AndroidHost.Start();
				MonoDroidGameView view = MonoDroidActivity.OurGameView;
				activity.PerformPause();
				activity.PerformRestart();
				activity.PerformResume();
				// Back after a short pause, the views are kept.
				Assert.Same(view, MonoDroidActivity.OurGameView);
				activity.PerformDestroy();

				// Start gives create, resume, restart. PerformPause and PerformRestart add one
				// entry each. PerformResume fires the resume hook and then the restart hook.
				// Destroy comes last.
				Assert.Equal(new[] { "create", "resume", "restart", "pause", "restart", "resume", "restart", "destroy" },
					fired);
				Assert.Null(MonoDroidActivity.OurGameView);
				// Destroying asks to kill the current process, and Android.OS.Process records that
				// id in KilledPid.
				Assert.Equal(Process.GetCurrentProcess().Id, Android.OS.Process.KilledPid);
			}
			finally
			{
				MonoDroidActivity.OnActivityCreate = null;
				MonoDroidActivity.OnHandleResume = null;
				MonoDroidActivity.OnAppRestart = null;
				MonoDroidActivity.OnAppPause = null;
				MonoDroidActivity.OnActivityDestroy = null;
			}
		}

		[Fact]
		public void FirstBackPressShowsTheHint()
		{
			MonoDroidActivity activity = AndroidHost.Start();

			// A first press only shows the hint as a toast; the activity keeps running.
			MonoDroidActivity.ShowBackButtonHint("Press back again to leave");

			Assert.Equal("Press back again to leave", Toast.ShownToasts.Last().Text);
			Assert.False(activity.IsFinishing);
		}

		/// <summary>
		/// The second press ends the process, so it happens in a program of its own.
		/// </summary>
		[Fact]
		public void SecondBackPressWithinTwoSecondsFinishes()
		{
			// ExitHost.dll runs under dotnet in a child process. The test reads its standard
			// output to learn how many hints were shown and whether the activity was finishing.
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "ExitHost.dll"))
			{
				RedirectStandardOutput = true
			};
			using (Process host = Process.Start(start))
			{
				// All output is read before WaitForExit, so the child cannot block on a full
				// output pipe while the test waits for it.
				string output = host.StandardOutput.ReadToEnd();
				host.WaitForExit();

				// Exit code 0, exactly one hint, and finishing: the second press within two
				// seconds ends the activity instead of showing another hint.
				Assert.Equal(0, host.ExitCode);
				Assert.Contains("Hints shown: 1", output);
				Assert.Contains("Finishing: True", output);
			}
		}

		[Fact]
		public void WindowFollowsTheSurfaceSizeAndReportsColourDialogsWebsiteAndCloses()
		{
			// Both callbacks are cleared so that no Init or Run set by another test runs in this
			// program.
			TestGame.Init = null;
			TestGame.Run = null;
			MonoDroidActivity activity = AndroidHost.Start();
			MonoDroidActivity.OurGameView.CreateSurface();
			IWindow window = BralaVan.Application.Window;
			int resized = 0;
			window.ResizeEvent += () => resized++;

			// Resizing the surface raises ResizeEvent once and updates the viewport and
			// Settings.Resolution to 1024x600.
			MonoDroidActivity.OurGameView.Holder.SetFixedSize(1024, 600);
			// The components 1, 0.5 and 0 are expected as 255, 127 and 0: 0.5 * 255 = 127.5 comes
			// out as 127.
			window.BackgroundColor = new Color(1, 0.5f, 0, 1);
			bool errorShown = window.ShowErrorDialog("Broken");
			window.ShowWarningDialog("Careful");
			window.OpenWebsite("http://localhost/help");

			Assert.Equal(1024, window.ViewportPixelWidth);
			Assert.Equal(600, window.ViewportPixelHeight);
			Assert.Equal(1, resized);
			Assert.Equal(new Size(1024, 600), BralaVan.Settings.Resolution);
			Assert.Equal(Android.Graphics.Color.Argb(255, 255, 127, 0), MonoDroidActivity.OurGameView.BackgroundColor);
			Assert.True(errorShown);
			// Skip keeps the last two shown dialogs, the ones this test opened.
			Assert.Equal(new[] { "Broken", "Careful" }, Dialog.ShownDialogs.Skip(Dialog.ShownDialogs.Count - 2).Select(dialog => dialog.Title));
			// OpenWebsite starts an ACTION_VIEW intent that carries the address as its data.
			Intent website = activity.StartedIntents.Last();
			Assert.Equal(Intent.ActionView, website.Action);
			Assert.Equal("http://localhost/help", website.Data.ToString());

			window.Close();
			BralaVan.Application.Quit();
			Assert.True(activity.IsFinishing);
			Assert.Null(MonoDroidActivity.OurGameView);
		}

		[Fact]
		public void SystemInformationReadsProcDisplayLanguageAndScreenLock()
		{
			AndroidHost.Start();
			string memTotal = File.ReadAllLines("/proc/meminfo").First(line => line.StartsWith("MemTotal:"));

			// CoreCount equals the number of "processor" matches in /proc/cpuinfo.
			Assert.Equal(Regex.Matches(File.ReadAllText("/proc/cpuinfo"), "processor").Count, SystemInformation.CoreCount);
			// MaxRam is MemTotal in megabytes: a line of 8000000 kB gives 8000000 / 1024 = 7812
			// after integer division.
			Assert.Equal(long.Parse(Regex.Match(memTotal, "[0-9]+").Value) / 1024, (long)SystemInformation.MaxRam);
			Assert.Equal(SystemInformation.CoreCount, SystemInformation.CpuUsage.Length);
			Assert.All(SystemInformation.CpuUsage, usage => Assert.InRange(usage, 0f, 1f));
			// 800x480 pixels at 240 dpi.
			Assert.Equal(new Size(800 / 240f, 2), SystemInformation.DisplaySize);
			// A display of 3.33 by 2 counts as a small device.
			Assert.True(SystemInformation.IsSmallDevice);
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			// The culture is switched to de-DE to read the two-letter language "de", then set back
			// for the tests that follow.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			Assert.Equal("de", SystemInformation.GetDeviceLanguage());
			System.Globalization.CultureInfo.CurrentCulture = culture;
			// SystemVolume is a fraction: 5 / 15, about 0.333.
			Assert.Equal(5 / 15f, MonoDroidActivity.SystemVolume);

			SystemInformation.SetKeepScreenOn(true);
			// The PowerManager keeps the wake locks it made; the test looks at the most recent
			// one.
			var power = (Android.OS.PowerManager)MonoDroidActivity.Current.GetSystemService(Context.PowerService);
			Assert.True(power.WakeLocks.Last().IsHeld);
			// Store releases the lock and keeps the fact that it was on, so ReStore takes it
			// again.
			SystemInformation.StoreKeepScreenOnAndDisable();
			Assert.False(power.WakeLocks.Last().IsHeld);
			SystemInformation.ReStoreKeepScreenOn();
			Assert.True(power.WakeLocks.Last().IsHeld);
			// Turned off while paused, when the lock is already released.
			SystemInformation.StoreKeepScreenOnAndDisable();
			// Setting it off after the store leaves the lock released.
			SystemInformation.SetKeepScreenOn(false);
			Assert.False(power.WakeLocks.Last().IsHeld);
		}
	}
}
