using Android.Media;
using BralaVan;

namespace Delta.Multimedia.MonoDroid
{
	/// <summary>
	/// Represents an instance of playback for a sound.
	/// </summary>
	public class MonoDroidChannel : SoundChannel
	{
		#region Member data and handling
		MonoDroidSound parent;
		int streamId;
		bool startedPlayback = false;
		long timeStarted;
		#endregion

		#region Construction
		internal MonoDroidChannel(MonoDroidSound setParent)
			: base(setParent)
		{
			parent = setParent;
		}
		#endregion

		#region Playback
		/// <summary>
		/// Native update, called every frame.
		/// </summary>
		protected internal override void UpdateNative()
		{
			// Playback is put off until the pool reports that the sample has loaded, because
			// playing earlier would give no sound.
			if (startedPlayback == false && parent.loadingFinished == true)
			{
				timeStarted = Time.Milliseconds;
				startedPlayback = true;
				
				// Priority 1, loop -1 means forever and 0 plays once; Pitch is passed as the
				// playback rate.
				streamId = MonoDroidSound.Pool.Play(parent.SoundHandle, Volume, Volume, 1,
					(parent.Looping == true) ? -1 : 0, Pitch);
			}

			if (startedPlayback == true)
			{
				// Stop if a sound that does not loop has exceeded its length or if someone has set sound to be stopped.
				if ( (!parent.Looping && (Time.Milliseconds - timeStarted) > parent.Length * 1000f) ||
					parent.State == MediaState.Stopped )
					StopNative();
			}
		}
		/// <summary>
		/// Plays the sound. If it's already playing, play will have no effect.
		/// </summary>
		protected internal override void PlayNative()
		{
			State = MediaState.Playing;
		}
		/// <summary>
		/// Stops the playback and resets it, meaning the next time the sound is played it starts from the
		/// beginning (and not paused at the last stopped position).
		/// </summary>
		protected internal override void StopNative()
		{
			startedPlayback = false;
			// Can run before Play has set streamId, in which case stream id 0 is passed.
			MonoDroidSound.Pool.Stop(streamId);
			State = MediaState.Stopped;
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Disposes this instance.
		/// </summary>
		public override void Dispose()
		{
			// Disposing always stops any stream still playing in the shared pool.
			StopNative();
		} 
		#endregion
	}
}
