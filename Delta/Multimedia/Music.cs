#region Using directives

using System;

using Delta.Utilities.Helpers;
using BralaVan;
using BralaVan.Dynamic;
using BralaVan.Dynamic.Attributes;
using Delta.ContentSystem;

#endregion

namespace Delta.Multimedia
{
	/// <summary>
	/// Music is basically a long sound, which will loop until its time has run out.
	/// </summary>
	[Setting(SettingItems.MediaContent)]
	public abstract class Music : MediaContent, IDisposable
	{
		#region Properties overrides

        /// <summary>
        /// Get- and setter for this media content's volume played at.
        /// May not be higher than one and can't be less than zero, otherwise it will be clamped.
        /// </summary>
        public override float Volume
        {
            // The stored volume is the value after mapping, so reading Volume back after setting
            // it can return a different number.
            get { return volume; }
            set
            {
                // Zero is handled on its own because the curve below never reaches silence: 0 maps
                // to 0.5^10, about 0.001.
                if (value == 0f)
                    volume = 0f;
                else if (UseLogarithmicVolume)
                {
                    // Maps the 0..1 input onto a halving curve of ten steps: 1 gives 1, 0.9 gives
                    // 0.5, and 0.5 gives 0.5^5 = 0.03125.
                    value = MathHelper.Pow(0.5f, (1f - value) * 10);
                    volume = MathHelper.Clamp(value);
                }
                else
                    volume = value;
            }
        }
		#endregion

		#region Abstract properties

		/// <summary>
		/// Returns the length of this music entity.
		/// </summary>
		public abstract float Length { get; }

		/// <summary>
		/// Returns the time played since the music entity is playing.
		/// </summary>
		public abstract float TimePlayed { get; }
		
		#endregion

		#region Methods and properties

		protected static bool UseLogarithmicVolume = true;
		internal static Music Current;

		/// <summary>
		/// If you like to pause the music, set this true.
		/// Please use the pause function to do so.
		/// </summary>
		public bool Paused { get; private set; }

        /// <summary>
        /// Returns a new music object, which will use the given content name.
        /// For a good practice your namespace should match your content folder.
        /// For example 'Content.Musics.Interface.MenuMusic' where 'Content' stands for your namespace /
        /// project name and namespaces have to match content directories.
        /// 
        /// You should strictly follow this rule! (Media manager and resource files depend on it, too)
        /// </summary>
		public static Music Create(string contentName)
		{
			// Reading Media.Instance creates the media module on first use, which starts the
			// update thread that drives Music.Current.
			if (Media.Instance == null)
				return null;

			Music music = Factory.Create<Music>(contentName);	

            if (music == null)
                Log.Warning("The music couldn't be loaded. Either the content is missing, or the type could not be loaded because no specific implementation module was found (like Xna)");

            // Only one music track exists at a time. The previous track is disposed even when the
            // new one failed to load, and Current then becomes null.
            if (Current != null)
                Current.Dispose();
            
            Current = music;

			return music;
		}
		#endregion

		#region Constructor
		/// <summary>
		/// This constructor is protected and should only be used within its extended class.
		/// </summary>
		/// <param name="contentName"></param>
		protected Music(string contentName) : base(contentName, ContentType.Music)
		{
			Volume = 1f;
			Looping = true;
			Paused = false;
		}
		#endregion

		#region Load fallback data handlers

		protected override object LoadFallbackData()
		{
			Log.Warning("A fallback music (for '" + Name + "') can't be generated.");
			return null;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// This method prepares the playing state of the music. If nothing went wrong, the music object
		/// should be playing now.
		/// </summary>
		public void Play()
		{
			if (!BralaVan.Application.IsRunning || Media.IsNotPossible || !Settings.Debug.IsMusicEnabled)
				return;
			else if (IsDataLoaded)
			{
                // While paused, Play clears the flag and the native stream resumes where it was
                // paused.
                Paused = false;
                PlayNative();
			}
			else
                Log.Warning("The music '" + Name + "' could not be loaded, unable to play music!");
		} // End method

        /// <summary>
        /// Pauses the music.
        /// </summary>
        public void Pause() { Paused = true; PauseNative(); }

        /// <summary>
        /// Pauses the native stream, keeping its position.
        /// </summary>
        protected abstract void PauseNative();
		
		/// <summary>
		/// This method will stop the music. All time and playing information is lost.
		/// </summary>
		public void Stop()
		{
			if (State != MediaState.Stopped)
				StopNative();

			// Cleared so Update runs again and reports the stop.
			Paused = false;
		} // End method

		/// <summary>
		/// This method will update all cycle dependend information / states.
		/// </summary>
		public void Update()
		{
			// Returning early while paused keeps lastState unchanged, so a pause never counts as
			// the end of playback.
			if (!BralaVan.Application.IsRunning || !Settings.Debug.IsMusicEnabled || Paused)
				return;
			
			// Update the native content.
			UpdateNative();

			// Check if the stream has changed its state. 
			if (lastState != State)
			{
				// Playing has just stopped.
                if (lastState == MediaState.Playing)
                {
                    // Any change away from Playing counts as the end of playback. It resets the
                    // play time and raises the ended event once per transition.
                    isPlaying = false;
                    playTime = 0f;
                    RaiseEndedEvent();
                }

                lastState = State;
			} // End if
		} // End method

		#endregion
	} // End class
} // End namespace
