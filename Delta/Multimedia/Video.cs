#region Using directives

using System;

using Delta.ContentSystem;

using Delta.Utilities.Datatypes;
using Delta.Utilities.Helpers;
using BralaVan;
using BralaVan.Dynamic;
using BralaVan.Dynamic.Attributes;

#endregion

namespace Delta.Multimedia
{
	public abstract class Video : MediaContent, IDisposable
	{
        #region Methods and properties

	    internal static Video Current;

        #region Create

        /// <summary>
        /// Returns a new video object, which will use the given content name.
        /// For a good practice your namespace should match your content folder.
        /// For example 'Content.Videos.Tutorial.Introduction' where 'Content' stands for your namespace /
        /// project name and namespaces have to match content directories.
        /// 
        /// You should strictly follow this rule! (Media manager and resource files depend on it, too)
        /// </summary>
        public static Video Create(string contentName)
        {
            if (Media.Instance == null)
                return null;

            Video video = Factory.Create<Video>(contentName);

            if (video == null)
                Log.Warning("The video couldn't be loaded. Either the content is missing, or the type could not be loaded because no specific implementation module was found (like Delta.Multimedia.Xna)");

            // Only one video exists at a time. The previous one is disposed even when the new one
            // failed to load, and Current then becomes null.
            if (Current != null)
                Current.Dispose();

            Current = video;

            return video;
        }
        #endregion

        #endregion

        #region Constructor

        public Video(string contentName) : base(contentName, ContentType.Video) { }
        #endregion

		#region Load fallback data handlers

		protected override object LoadFallbackData()
        {
            // This method is never able to load fallback data.
            Log.Warning("A fallback video (for '" + Name + "') can't be generated.");
			return null;
        }
		#endregion

        #region Methods and Properties

        /// <summary>
        /// Will start to play the video (if loaded). If nothing went wrong, 
        /// the video object should be playing now.
        /// </summary>
        public void Play()
        {
            // A video that is already playing is ignored, so repeated calls never restart it.
            if (!BralaVan.Application.IsRunning || Media.IsNotPossible || !Settings.Debug.IsVideoEnabled || isPlaying)
                return;

            else if (IsDataLoaded)
            {
                PlayNative();
                isPlaying = true;
            }
            else
                Log.Warning("The video '" + Name + "' could not be loaded, unable to play video!");
        }

        /// <summary>
        /// Will set states and call the video renderer, which will draw all the properties.
        /// </summary>
        internal void Update()
        {
            // Run only, if allowed!
            if (!BralaVan.Application.IsRunning || !Settings.Debug.IsVideoEnabled)
                return;
            else
                UpdateNative();

            
            // Check if the native stream has changed its state. 
            if (lastState != State)
            {
                // Playing has just stopped.
                if (lastState == MediaState.Playing)
                    switch (State)
                    {
                        // A pause keeps playTime, so drawing and time counting resume from the
                        // same point.
                        case MediaState.Paused:
                            isPlaying = false;
                            break;
                        // A stop resets playTime to zero and raises the ended event once for this
                        // transition.
                        case MediaState.Stopped:
                            isPlaying = false;
                            playTime = 0f;
                            RaiseEndedEvent();
                            break;
                    }
                // Playing has just started.
                else if (State == MediaState.Playing)
                {
                    // Covers playback that the native side started, including a resume after a
                    // pause.
                    isPlaying = true;
                }
                lastState = State;
            }

            // Get the time of playing.
            if (isPlaying)
                playTime += BralaVan.Time.Delta;

            // If we already start to play, draw it!
            if (playTime > 0)
                Draw(Rectangle.One);
        }

        /// <summary>
        /// Will draw this video to the given screen area.
        /// </summary>
        /// <param name="drawArea">Percentage height / width if you want to draw the video only to parts of the screen.</param>
        void Draw(Rectangle drawArea)
        {
            if (State != MediaState.Stopped)
                DrawNative(drawArea);
        }

        /// <summary>
        /// Will stop the video, e.g. release all time- and position infos.
        /// </summary>
        public void Stop()
        {
            if (State != MediaState.Stopped)
                StopNative();
        }
        #endregion

        #region Abstract methods

        protected abstract void DrawNative(Rectangle drawArea);
        #endregion
    }
}
