using System;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;

using Delta.Utilities.Helpers;
using BralaVan.Dynamic;
using Delta.Platforms.MonoDroid;

namespace Delta.Multimedia.MonoDroid
{
	/// <summary>
	/// Represents a music file. Only one music file should be playing at a time. Music is played as a stream, which 
	/// means it should not be loaded all at once and instead loaded continuously when playing the file.
	/// </summary>
	public class MonoDroidMusic : Music, IDisposable
	{
		/// <summary>
		/// Returns if native data has been loaded.
		/// </summary>
		public override bool IsDataLoaded
		{
			get { return (Player != null); }
		}
		/// <summary>
		/// Gets the current time position in this playback, in seconds.
		/// </summary>
		public override float TimePlayed
		{
			get
			{
				if (nativePlayer == null)
					return 0f;
				// MediaPlayer reports milliseconds, so 2500 ms becomes 2.5 seconds.
				return nativePlayer.CurrentPosition * 0.001f;
			}
		}
		/// <summary>
		/// Gets the total length of the music, in seconds.
		/// </summary>
		public override float Length
		{
			get
			{
				if (nativePlayer == null)
					return 0f;
				return nativePlayer.Duration * 0.001f;
			}
		}
		/// <summary>
		/// Gets the native MediaPlayer, loading it if needed.
		/// </summary>
		private MediaPlayer Player
		{
			get
			{
				if (nativePlayer == null)
					Load();
				return nativePlayer;
			}
		}

		/// <summary>
		/// Gets/sets whether the music repeats; a loaded player gets the value at once.
		/// </summary>
		public override bool Looping
		{
			get { return isLooping; }
			set
			{
				isLooping = value;
				if (nativePlayer != null)
					nativePlayer.Looping = value;
			}
		}

		#region Member data handling
		MediaPlayer nativePlayer;
		float lastVolume = 0f;
		/// <summary>
		/// True between an app pause and the following resume; while set, UpdateNative does not
		/// overwrite State and DisposeData keeps the player.
		/// </summary>
		bool pausedAfterHome = false;
		#endregion

		#region Construction
		static MonoDroidMusic()
		{
			// Music volume is linear by default, matching MediaPlayer.SetVolume.
			Music.UseLogarithmicVolume = false; // Set default for music
			
			// If the app is paused while music is playing, pause the music and remember it for the restart
			MonoDroidActivity.OnAppPause += delegate
			{
				// Only music that is playing is paused, so the pause handler never loads a player
				// and stopped music stays stopped.
				if (Music.Current is MonoDroidMusic && (Music.Current as MonoDroidMusic).nativePlayer != null
					&& (Music.Current as MonoDroidMusic).nativePlayer.IsPlaying)
				{
					(Music.Current as MonoDroidMusic).pausedAfterHome = true;
					(Music.Current as MonoDroidMusic).nativePlayer.Pause();
				}
			};
			// Music resumes only if it was paused by the app pause, not if it was stopped by the
			// game.
			MonoDroidActivity.OnAppRestart += delegate
			{
				if (Music.Current != null && Music.Current is MonoDroidMusic 
					&& (Music.Current as MonoDroidMusic).nativePlayer != null && (Music.Current as MonoDroidMusic).pausedAfterHome)
					(Music.Current as MonoDroidMusic).PlayNative();
			};
		}
		
		/// <summary>
		/// Creates a new <see cref="MonoDroidMusic"/>.
		/// </summary>
		/// <param name="contentName">Stream with the music file.</param>
		public MonoDroidMusic(string contentName)
			: base(contentName)
		{ }
		#endregion

		#region Playback and processing
		/// <summary>
		/// Plays the current music file from the moment it stopped. If a file has not been played before or the 
		/// time position is set to 0, it is played from the beginning.
		/// </summary>
		protected override void PlayNative()
		{
			isPlaying = true;

			// The player itself tells whether it plays: State can still read Playing after a
			// pause or a stop.
			if (!Player.IsPlaying)
			{
				// Reading Player loads and prepares the MediaPlayer on first use.
				Player.Start();
				pausedAfterHome = false;
			}
		}
		/// <summary>
		/// Stops playback of the current file.
		/// </summary>
		protected override void StopNative()
		{
			if (nativePlayer != null)
			{
				// A stopped player must be prepared again before it can start.
				nativePlayer.Stop();
				nativePlayer.Prepare();
			}
		}

		/// <summary>
		/// Pauses playback; PlayNative resumes it where it was paused.
		/// </summary>
		protected override void PauseNative()
		{
			if (nativePlayer != null && nativePlayer.IsPlaying)
				nativePlayer.Pause();
		}
		/// <summary>
		/// Updates native stuff.
		/// </summary>
		protected override void UpdateNative()
		{
			// Skipped while paused in the background, so the paused player is not reported as
			// Stopped.
			if (nativePlayer != null && !pausedAfterHome)
			{
				// SetVolume is sent only when the volume changes, not on every frame.
				if (Volume != lastVolume)
				{
					lastVolume = Volume;
					nativePlayer.SetVolume(Volume, Volume);
				}
				State = (nativePlayer.IsPlaying) ? MediaState.Playing : MediaState.Stopped;
			}
		}
		#endregion
		
		#region Native handling
		/// <summary>
		/// Loads native data.
		/// </summary>
		/// <param name="filename">Name of the Obledex ContentPack.</param>
		/// <returns>The prepared native player.</returns>
		protected override object LoadData(string filename)
		{
			MediaPlayer nativePlayer = new MediaPlayer();

			ParcelFileDescriptor parcelFD;
			long startOffset, length;
			FileHelper.GetStreamAsFD(filename, out parcelFD, out startOffset, out length);
			nativePlayer.SetDataSource(parcelFD.FileDescriptor, startOffset, length);

			nativePlayer.SetVolume(Volume, Volume);
			nativePlayer.Looping = Looping;

			// Prepare is synchronous and blocks until the stream can play; Start needs a prepared
			// player.
			nativePlayer.Prepare();
			return nativePlayer;
		}
		/// <summary>
		/// Updates native data.
		/// </summary>
		/// <param name="nativeData">Native data, a session in which native is created.</param>
		protected override void UpdateData(object nativeData)
		{
			nativePlayer = (MediaPlayer)nativeData;
		}
		/// <summary>
		/// Disposes native data.
		/// </summary>
		/// <param name="nativeData">Native data, a session in which native is created.</param>
		protected override void DisposeData(object nativeData)
		{
			// A player paused by the app pause is kept so it can resume on restart.
			if (nativePlayer != null && !pausedAfterHome)
			{
				// Release frees the native player before the managed wrapper is disposed; the
				// field is then nulled so later reads reload it.
				nativePlayer.Release();
				nativePlayer.Dispose();
				nativePlayer = null;
			}
		}
		#endregion
	}
}
