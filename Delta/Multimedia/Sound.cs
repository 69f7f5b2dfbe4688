#region Using directives

using System;
using System.Collections.Generic;

using Delta.ContentSystem;
using Delta.Utilities.Helpers;
using BralaVan;
using BralaVan.Dynamic;
using BralaVan.Dynamic.Attributes;

#endregion

namespace Delta.Multimedia
{
    /// <summary>
    /// Sounds are short samples of data, they differ from music only in their short duration
    /// normally, as well as in the behaviour to not play a song if already playing. They will
    /// simply play multiple times at the same moment.
    /// </summary>
    [Setting(SettingItems.MediaContent)]
    public abstract class Sound : MediaContent
    {
        #region Properties overrides

        /// <summary>
        /// Get- and setter for this media content's volume played at.
        /// May not be higher than one and can't be less than zero, otherwise it will be clamped.
        /// </summary>
        public override float Volume
        {
            get { return volume; }
            set
            {
                if (value <= 0f)
                    volume = 0f;
                else if (UseLogarithmicVolume)
                {
                    // Same curve as Music: 1 gives 1, 0.9 gives 0.5, 0.5 gives 0.03125. Values at
                    // or below zero never reach it.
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
        /// Returns the length of this sound entity.
        /// </summary>
        public abstract float Length { get; }
        #endregion

        #region Constructor

        /// <summary>
        /// This constructor is protected and should only be used within its extended class.
        /// </summary>
        protected Sound(string contentName) : base(contentName, ContentType.Sound) { }
        #endregion

        #region Load fallback data handlers

        protected override object LoadFallbackData()
        {
            Log.Warning("A fallback sound (for '" + Name + "') can't be generated.");
            return null;
        }
        #endregion

        #region Methods

        protected static bool UseLogarithmicVolume = true;
        
        /// <summary>
        /// Creates a new sound entity. Tries to use the content manager to load the content.
        /// For a good practice your namespace should match your content folder.
        /// For example 'Content.Sounds.Interface.Click' where 'Content' stands for your namespace /
        /// project name and namespaces have to match content directories.
        /// 
        /// You should strictly follow this rule! (Media manager and resource files depend on it, too)
        /// </summary>
        /// <param name="contentName">The path to the sound file.</param>
        public static Sound Create(string contentName)
        {
            // Reading Media.Instance creates the media module, and with it the update thread, on
            // first use.
            if (Media.Instance == null)
                return null;

            // Search cache first.
            for (int i = 0; i < Cache.Count; i++)
                if (Cache[i].Name == contentName) // Use already loaded sound!
                    return Cache[i];

            // Sound isn't in cache, lets load it!
            Sound sound = Factory.Create<Sound>(contentName);

            // Sound wasn't found, throw warning and exit.
            if (sound == null)
            {
                Log.Warning("The sound couldn't be loaded. Either the content is missing, or the type could not be loaded because no specific implementation module was found (like Delta.Multimedia.Xna)");
                return null;
            }
            
            // Warn if the data could not be pre-loaded.
            if (!sound.IsDataLoaded)
                Log.Warning("Soundfile " + sound.Name + " could not be pre-loaded! Please check if file exists or if you got no previous warnings make sure the UpdateData method is correctly called in your sound class!");

            // Add sound to cache and return it.
            Cache.Add(sound);

            // Check for cache overflow.
            if (Cache.Count > MaxSounds) Log.Warning("The sound cache got bigger than " + MaxSounds + " entries! Please dispose some unused sounds via 'Media.DisposeSound(...)'");

            // Force (re)load (if already in pre-load cache)
            sound.ForceLoad();

            // Return sound
            return sound;
		}


        /// <summary>
        /// Disposes the sound.
        /// </summary>
        /// <param name="contentName">Name of the sound to dispose</param>
        public static void DisposeSound(string contentName)
        {
            // Create keeps names unique in the cache, so removing the first match removes the
            // sound.
            for (int i = 0; i < Cache.Count; i++)
                if (Cache[i].Name.Equals(contentName))
                {
                    Cache[i].Dispose();
                    Cache.RemoveAt(i);
                    return;
                }
        }

        /// <summary>
        /// This method will start to play this sound by preparing a new sound channel.
        /// </summary>
        public void Play()
	    {
            // If it is not possible, or disabled, or we're exiting do nothing!
            if (!BralaVan.Application.IsRunning || Media.IsNotPossible || !Settings.Debug.IsSoundEnabled)
                return;
        	
            // If the data is not loaded, we're not able to play the sound.
            if (!IsDataLoaded)
            {
				Log.Warning("The sound '" + Name + "' could not be loaded, unable to play sound!");
				return;
			}

            // Every Play creates a new channel, so calls that overlap play the same sound several
            // times at once.
            int index = SoundChannel.NextFreeIndex;

            SoundChannel sc = CreateChannel();
            sc.Pitch = 1f;
            // The volume is copied when playback starts. Later Volume changes only affect channels
            // started afterward.
            sc.Volume = Volume;
            sc.PlayNative();

            SoundChannel.Channels.Add(sc);
	        
            State = MediaState.Playing;
            // The counter drives State: when it falls to zero or below, the setter marks the sound
            // Stopped.
            ActiveSoundChannels++;
	    }

        /// <summary>
        /// Sets the state of this sound to stopped.
        /// </summary>
        public void Stop() { State = MediaState.Stopped; }

		#endregion

		#region Settings

        int                         activeChannels;
		static List<Sound>			cache = new List<Sound>();

        internal static List<Sound> Cache { get { return cache; } set { cache = value; } }
        public static int MaxSounds = 150;

		#endregion

		#region Update

		protected override void UpdateNative() { }
		#endregion

        #region Sound Channel

        protected abstract SoundChannel CreateChannel();

        /// <summary>
        /// Playback runs per channel from Play, so the media-level native hooks do nothing for
        /// sounds.
        /// </summary>
        protected override void PlayNative() { }
        protected override void StopNative() { }

        internal int ActiveSoundChannels
        {
            get { return activeChannels; }
            set
            {
                activeChannels = value;

                if (activeChannels <= 0)
                    State = MediaState.Stopped;
            }
        }
        #endregion
    }
}
