namespace Delta.Multimedia
{
	using ContentSystem;

	/// <summary> A base class for playable media content </summary>
	public abstract class MediaContent : Content
	{
		/// <summary> The playing state of the sound </summary>
		public virtual MediaState State { get; protected set; }

		/// <summary> Gets/sets whether the media repeats </summary>
		public virtual bool Looping { get { return isLooping; } set { isLooping = value; } }

		/// <summary> Gets/sets the volume of the media </summary>
		public abstract float Volume { get; set; }

		/// <summary> Checks if the sound data has been loaded </summary>
		public abstract bool IsDataLoaded { get; }

		/// <summary> Fires when the sound content has ended </summary>
		public event BralaVan.Dynamic.RunDelegate Ended;

		protected float volume;
		protected bool isLooping;

		protected MediaState lastState;
		protected float playTime;
		protected bool isPlaying;

		/// <summary>
		/// Initializes an instance of a media object
		/// </summary>
		/// <param name="contentName">The name of the content</param>
		/// <param name="type">The type of content</param>
		protected MediaContent(string contentName, ContentType type)
			: base(contentName, type, false)
		{
			// This goes through the abstract property so the derived setter applies the initial
			// volume.
			Volume = 1;
			Looping = false;
		}

		/// <summary>
		/// Fires the ended event. Call after when the sound ends.
		/// </summary>
		protected void RaiseEndedEvent()
		{
			// With no subscribers, ending raises nothing.
			if (Ended != null)
				Ended();
		}

		/// <summary>
		/// These native hooks are supplied by derived classes for the actual playback backend.
		/// </summary>
		protected abstract void PlayNative();

		protected abstract void StopNative();

		protected abstract void UpdateNative();

		public override void Dispose()
		{
			// Native playback is stopped before the base class releases the content.
			StopNative();
			base.Dispose();
		}
	}

	/// <summary> The playing state of a sound or song </summary>
	public enum MediaState
	{
		/// <summary> The sound is stopped </summary>
		Stopped,

		/// <summary> The sound is playing </summary>
		Playing, 
		
		/// <summary> The sound is paused </summary>
		Paused,
	}
}
