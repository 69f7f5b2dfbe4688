using System.Collections.Generic;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using Android.Runtime;
using BralaVan.Dynamic;
using Delta.Utilities.Helpers;

namespace Delta.Multimedia.MonoDroid
{
	/// <summary>
	/// Represents a pool of sounds.
	/// </summary>
	public class MonoDroidSound : Sound
	{
		/// <summary>
		/// Gets the current sound pool.
		/// </summary>
		internal static SoundPool Pool
		{
			get
			{
				if (cachedPool == null)
				{
					// Created lazily once and shared by every sound; MaxSounds caps how many
					// streams can play at the same time.
					cachedPool = new SoundPool(MaxSounds, Stream.Music, 0);

					// Only load successful if the completed sound is loaded from this pool.
					// If some sounds from disposed pool loads we need to ignore them.
					cachedPool.LoadComplete += delegate(object sender, SoundPool.LoadCompleteEventArgs args)
					{
						// A non-zero status means the load failed, so the sound is left with
						// loadingFinished false and its channels never start.
						if (args.Status != 0)
							return;
						// Sample ids that are not in the dictionary are ignored, such as ids from
						// a pool that was disposed.
						if (soundsDict.ContainsKey(args.SampleId))
							soundsDict[args.SampleId].loadingFinished = true;
					};
				}
				return cachedPool;
			}
		}
		/// <summary>
		/// Length, in seconds, of this sound.
		/// </summary>
		public override float Length
		{
			// Falls back to 4 seconds when the data reports no length, so channels still stop on
			// their length check.
			get { return (data.TimeLength > 0f) ? data.TimeLength : 4f; }
		}
		/// <summary>
		///  Gets if this sound file has been loaded completely.
		/// </summary>
		public override bool IsDataLoaded
		{
			get { return (SoundHandle != -1); }
		}
		/// <summary>
		/// Gets the handle for the native sound.
		/// </summary>
		internal int SoundHandle
		{
			get
			{
				// Reading the handle triggers a lazy load, so IsDataLoaded can start a load.
				if (soundHandle == -1)
					Load();
				return soundHandle;
			}
		}


		#region Member data handling
		static SoundPool cachedPool;
		int soundHandle;
		internal bool loadingFinished;
		static Dictionary<int, MonoDroidSound> soundsDict = new Dictionary<int, MonoDroidSound>();
		#endregion

		#region Construction
		/// <summary>
		/// Creates a new <see cref="MonoDroidSound"/>.
		/// </summary>
		/// <param name="contentName">Stream for sound data.</param>
		public MonoDroidSound(string contentName)
			: base(contentName)
		{
			// -1 marks "not loaded"; it is also the value SoundPool.Load returns on failure.
			soundHandle = -1;
		}
		#endregion

		#region Playback
		/// <summary>
		/// Creates a new channel for playback of this sound.
		/// </summary>
		/// <returns>The new channel.</returns>
		protected override SoundChannel CreateChannel()
		{
			return new MonoDroidChannel(this);
		}
		#endregion

		#region Native handling
		/// <summary>
		/// Loads native data.
		/// </summary>
		/// <param name="filename">Name of the Obledex ContentPack.</param>
		/// <returns>The sound handle.</returns>
		protected override object LoadData(string filename)
		{
			ParcelFileDescriptor parcelFileDescriptor;
			long startOffset, length;
			FileHelper.GetStreamAsFD(filename, out parcelFileDescriptor, out startOffset, out length);
			if (parcelFileDescriptor.FileDescriptor.Valid())
			{
				// Priority 1; the descriptor covers only this entry's byte range inside the
				// content file.
				soundHandle = Pool.Load(new AssetFileDescriptor(parcelFileDescriptor, startOffset, length), 1);

				if (soundHandle == -1)
					Android.Util.Log.Info("Obledex", "Failed to load sound " + filename + " handle is invalid");
			}
			else
				Android.Util.Log.Info("Obledex", "Failed to load sound " + filename + " file handle is invalid");

			// Registered only on success so the LoadComplete handler can map the sample id back to
			// this sound. Loading the same handle twice would make Add throw.
			if (soundHandle != -1)
				soundsDict.Add(soundHandle, this);
			return soundHandle;
		}
		/// <summary>
		/// Updates native data.
		/// </summary>
		/// <param name="nativeData">Native data, a session in which native is created.</param>
		protected override void UpdateData(object nativeData)
		{
			// Null native data leaves the current handle as it is.
			if (nativeData != null)
				soundHandle = (int)nativeData;
		}
		/// <summary>
		/// Disposes native data.
		/// </summary>
		/// <param name="nativeData">Native data, a session in which native is created.</param>
		protected override void DisposeData(object nativeData)
		{
			if (soundHandle != -1)
			{
				// Each channel of this sound stops its own stream, then Unload frees the sample in
				// the shared pool. The handle stays in soundsDict after unloading.
				foreach (SoundChannel channel in SoundChannel.Channels.ToArray())
					if (channel != null && channel.ParentSound == this)
						channel.StopNative();
				Pool.Unload(soundHandle);
				soundHandle = -1;
			}
		}
		#endregion
	}
}
