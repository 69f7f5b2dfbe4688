/*
 * Polls the current video, the current music and all sound channels on a background thread about
 * every 100 ms, until the process exits. The thread starts on first use of Instance, which
 * Video.Create, Music.Create and Sound.Create each touch first. Dispose releases the channels, the
 * cached sounds, the video and the music, and clears their static references.
 */
using System;
using System.Threading;

using BralaVan;
using BralaVan.Dynamic;

namespace Delta.Multimedia
{
    class Media : DynamicModule, IDisposable
    {
        #region Thread

        Thread thread;

        #endregion

        #region Singleton

        private Media() : base("Media", typeof(Application))
        {
            thread = new Thread(() =>
            {
                while (true)
                {
                    Update();

                    // Prepare thread for next cycle!
                    Thread.Sleep(100);
                }
            });

            thread.Name = "Media";
            // As a background thread, this endless loop does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Start();
        }

        private static Media instance;

        public static Media Instance { get { return instance ?? (instance = new Media()); } }

        #endregion

        #region Not possible charge

        public static bool IsNotPossible { get; internal set; }
        #endregion

        #region Dynamic Module

        public override void Run()
        {
        }
        #endregion

        #region Update

        void Update()
        {
            // A stopped video is skipped, but music is updated whenever it is set, because
            // Music.Update returns early while paused.
            if (Video.Current != null && Video.Current.State != MediaState.Stopped)
                Video.Current.Update();

            if (Music.Current != null)
                Music.Current.Update();

            SoundChannel.UpdateChannelStates();
        }
        #endregion

        #region IDisposable

        public void Dispose()
        {
            // Dispose all channels
            for (int i = 0; i < SoundChannel.Channels.Count; i++)
                if (SoundChannel.Channels[i] != null)
                {
                    SoundChannel.Channels[i].Dispose();
                    // The slot is nulled, not removed, so the count and indexes stay stable during
                    // this loop.
                    SoundChannel.Channels[i] = null;
                }

            // Dispose all cached sounds
            for (int i = 0; i < Sound.Cache.Count; i++)
                Sound.Cache[i].Dispose();

            // Cleared so that a later Sound.Create loads the sound again instead of returning a
            // disposed cache entry.
            Sound.Cache.Clear();

            // Dispose video
            if (Video.Current != null)
            {
                Video.Current.Dispose();
                Video.Current = null;
            }

            // Dispose music
            if (Music.Current != null)
            {
                Music.Current.Dispose();
                Music.Current = null;
            }
        }
        #endregion
    }
}
