using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Android.App;
using Android.Content.Res;
using Android.Views;
using Delta.Platforms.MonoDroid;
using StbImageWriteSharp;

namespace Example
{
	/// <summary>
	/// Does the host's part, as Android would: starts the activity, creates the game view's
	/// surface, lets frames run, delivers a touch and a key, saves what the surface shows as
	/// screen.png, then pauses and destroys the activity.
	/// </summary>
	public static class Program
	{
		private const int FramesBeforeScreenshot = 10;
		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);

		public static int Main()
		{
			AssetManager.BaseFolder = Path.Combine(AppContext.BaseDirectory, "assets");
			var activity = new MonoDroidActivity();
			activity.PerformCreate(null);
			activity.PerformStart();
			activity.PerformResume();
			MonoDroidGameView gameView = MonoDroidActivity.OurGameView;
			gameView.CreateSurface();

			bool screenSaved = false, inputSent = false;
			var watch = Stopwatch.StartNew();
			while (!activity.IsFinishing && watch.Elapsed < Timeout)
			{
				Application.RunPendingUiActions();
				if (!inputSent && ExampleGame.Frames >= 1)
				{
					inputSent = true;
					activity.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 100, 100, 0));
					activity.DispatchTouchEvent(MotionEvent.Obtain(0, 50, MotionEventActions.Up, 100, 100, 0));
					activity.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Space));
					activity.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Space));
				}
				if (!screenSaved && ExampleGame.Frames >= FramesBeforeScreenshot)
					screenSaved = SaveScreen(gameView, "screen.png");
				Thread.Sleep(5);
			}

			activity.PerformPause();
			activity.PerformDestroy();
			Console.WriteLine("Frames: " + ExampleGame.Frames + ", screen saved: " + screenSaved);
			return activity.IsFinishing && screenSaved ? 0 : 1;
		}

		/// <summary>
		/// Writes the last frame the surface showed as a PNG file.
		/// </summary>
		private static bool SaveScreen(SurfaceView view, string file)
		{
			byte[] pixels = view.Holder.Surface.ShownFrame;
			if (pixels == null)
				return false;
			Android.Graphics.Rect frame = view.Holder.SurfaceFrame;
			using (Stream stream = File.Create(file))
				new ImageWriter().WritePng(pixels, frame.Width(), frame.Height(), ColorComponents.RedGreenBlueAlpha, stream);
			Console.WriteLine("Saved " + Path.GetFullPath(file));
			return true;
		}
	}
}
