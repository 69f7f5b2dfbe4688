/*
 * Checks that Sound, Music and Video created through the content system come out as their
 * MonoDroid types and behave as the tests expect on the Android side. Each test starts the program
 * with ContentTests.StartProgram and creates the media inside the start callback. It then drives
 * the UI work with AndroidHost.RunUntil and reads state from the media objects, or by reflection
 * from the private SoundPool and MediaPlayer behind them. ContentTests.QuitProgram ends each
 * program, and some assertions are made only after it.
 */
using System.Diagnostics;
using System.Reflection;
using Android.Media;
using Delta.Multimedia;
using Delta.Multimedia.MonoDroid;
using Delta.Platforms.MonoDroid;
using Delta.Utilities.Helpers;
using Xunit;

namespace Delta.Tests
{
	/// <summary>
	/// Sound, music and video of the running program, from the tests' content list. The Android
	/// stand-in has no sound device: its SoundPool and MediaPlayer keep the play state.
	/// </summary>
	public class MultimediaTests
	{
		/// <summary>
		/// Runs the UI thread's work for the given time.
		/// </summary>
		private static void Wait(int milliseconds)
		{
			// The stopwatch starts before the UI work is pumped, and the predicate reads only the
			// elapsed time, so RunUntil keeps running UI callbacks such as media events until the
			// given milliseconds have passed.
			Stopwatch watch = Stopwatch.StartNew();
			AndroidHost.RunUntil(() => watch.ElapsedMilliseconds >= milliseconds);
		}

		[Fact]
		public void SoundFromContentPlaysInTheSoundPoolLoopsAndStops()
		{
			Sound sound = null;
			MonoDroidActivity activity = ContentTests.StartProgram(() => sound = Sound.Create("TestSound"));
			// Pool is a private static property, so one SoundPool serves every MonoDroidSound; its
			// PlayingStreams shows what is really playing.
			var pool = (SoundPool)typeof(MonoDroidSound).GetProperty("Pool", BindingFlags.NonPublic | BindingFlags.Static).
				GetValue(null);
			// The pool reports the loaded sample on the UI thread.
			Assert.True(AndroidHost.RunUntil(() => Android.App.Application.PendingUiActionCount == 0));

			sound.Looping = true;
			sound.Play();
			// RunUntil waits instead of asserting at once, since the new stream may only appear
			// after the UI work has run.
			Assert.True(AndroidHost.RunUntil(() => pool.PlayingStreams.Length == 1));
			// Three times its length later the looping sound still plays.
			Wait(600);
			Assert.Single(pool.PlayingStreams);
			Assert.Equal(MediaState.Playing, sound.State);
			sound.Stop();
			Assert.True(AndroidHost.RunUntil(() => pool.PlayingStreams.Length == 0));
			// With looping off, the 0.2 s sample ends by itself and State returns to Stopped
			// without any Stop call.
			sound.Looping = false;
			sound.Play();
			Assert.True(AndroidHost.RunUntil(() => sound.State == MediaState.Stopped));
			ContentTests.QuitProgram(activity);

			// After quitting, the test checks the type, the sample length of 0.2 s, and that no
			// stream is left playing in the pool.
			Assert.IsType<MonoDroidSound>(sound);
			Assert.Equal(0.2f, sound.Length);
			Assert.Empty(pool.PlayingStreams);
		}

		[Fact]
		public void MusicPlaysPausesStopsEndsLoopsAndPausesWithTheActivity()
		{
			Music music = null;
			int ended = 0;
			MonoDroidActivity activity = ContentTests.StartProgram(() =>
			{
				music = Music.Create("TestMusic");
				// Looping is turned off before Play, so the music can end on its own and raise
				// Ended.
				music.Looping = false;
				music.Ended += () => ended++;
				music.Play();
			});
			Assert.True(AndroidHost.RunUntil(() => music.State == MediaState.Playing));
			// Length is in seconds and is compared to three decimals.
			Assert.Equal(0.5, music.Length, 3);

			music.Pause();
			float pausedAt = music.TimePlayed;
			// 150 ms of UI work would move TimePlayed if the player were still running.
			Wait(150);
			Assert.Equal(pausedAt, music.TimePlayed);
			music.Play();
			Assert.True(AndroidHost.RunUntil(() => music.TimePlayed > pausedAt));
			music.Stop();
			// Stop raises Ended too, so ended is 1 here although the music never reached its end.
			Assert.True(AndroidHost.RunUntil(() => ended == 1));
			// Played again after the stop, it plays from the start to its end.
			music.Play();
			Assert.True(AndroidHost.RunUntil(() => ended == 2));

			// This one is created outside the start callback and Looping is never set. After 700
			// ms, longer than its 0.5 s, it must still be Playing, so the test expects music to
			// loop by default.
			Music looping = Music.Create("TestMusic");
			looping.Play();
			Wait(700);
			Assert.Equal(MediaState.Playing, looping.State);
			// Pausing the activity freezes TimePlayed in the same way a game-side Pause does.
			// PerformRestart alone, with no PerformResume, lets it run on.
			activity.PerformPause();
			float pausedByActivity = looping.TimePlayed;
			Wait(150);
			Assert.Equal(pausedByActivity, looping.TimePlayed);
			activity.PerformRestart();
			Assert.True(AndroidHost.RunUntil(() => looping.TimePlayed != pausedByActivity));
			ContentTests.QuitProgram(activity);

			Assert.IsType<MonoDroidMusic>(music);
			// Two Ended events: one from the Stop and one from playing through to the end.
			Assert.Equal(2, ended);
		}

		[Fact]
		public void MusicStoppedByTheGameStaysStoppedAndPlayingMusicPausesWithTheActivity()
		{
			Music music = null;
			MonoDroidActivity activity = ContentTests.StartProgram(() =>
			{
				music = Music.Create("TestMusic");
				music.Play();
			});
			Assert.True(AndroidHost.RunUntil(() => music.State == MediaState.Playing));
			// nativePlayer is the private MediaPlayer behind the Music; its IsPlaying shows what
			// the lifecycle calls did to playback.
			var player = (MediaPlayer)typeof(MonoDroidMusic).GetField("nativePlayer", BindingFlags.NonPublic |
				BindingFlags.Instance).GetValue(music);
			music.Stop();
			activity.PerformPause();
			activity.PerformRestart();
			activity.PerformResume();
			// The three IsPlaying values are sampled in order and asserted together after
			// QuitProgram, so the program has ended before any of them can fail the test.
			bool stoppedPlays = player.IsPlaying;
			music.Play();
			activity.PerformPause();
			bool pausedPlays = player.IsPlaying;
			activity.PerformRestart();
			activity.PerformResume();
			bool resumedPlays = player.IsPlaying;
			ContentTests.QuitProgram(activity);

			// A Stop by the game survives pause, restart and resume. Playing music stops on
			// PerformPause and plays again after restart and resume.
			Assert.Equal(new[] { false, false, true }, new[] { stoppedPlays, pausedPlays, resumedPlays });
		}

		[Fact]
		public void MusicSetNotToLoopWhilePlayingEnds()
		{
			Music music = null;
			int ended = 0;
			MonoDroidActivity activity = ContentTests.StartProgram(() =>
			{
				music = Music.Create("TestMusic");
				music.Ended += () => ended++;
				music.Play();
			});
			Assert.True(AndroidHost.RunUntil(() => music.State == MediaState.Playing));
			// Music loops unless told otherwise, so Ended can only follow once Looping is turned
			// off while it plays; the 0.5 s track then ends once.
			music.Looping = false;
			Assert.True(AndroidHost.RunUntil(() => ended == 1));
			ContentTests.QuitProgram(activity);
		}

		[Fact]
		public void VideoReportsThatItCannotPlayOnThisPlatform()
		{
			Video video = null;
			MonoDroidActivity activity = ContentTests.StartProgram(() =>
			{
				video = Video.Create("TestVideo");
				video.Play();
			});
			ContentTests.QuitProgram(activity);

			Assert.IsType<MonoDroidVideo>(video);
			// The created MonoDroidVideo reports no loaded data, and the log holds the load
			// failure naming the content.
			Assert.False(video.IsDataLoaded);
			Assert.Contains(Log.History, line => line.Contains("The video 'TestVideo' could not be loaded"));
		}
	}
}
