using System;
namespace Delta.Multimedia
{
	using System.Collections.Generic;
	using BralaVan.Dynamic.Attributes;

	/// <summary> Plays sounds </summary>
	[Setting(BralaVan.Dynamic.SettingItems.NoCopyParent)]
	public abstract class SoundChannel : IDisposable
	{
		/// <summary> Number of concurrently playing sounds allowed </summary>
		internal const int MaxChannels = 32;

		/// <summary> Gets/Sets the number of active channels. Should only need to set 0 </summary>
		public static int ActiveChannels { get; set; }

		/// <summary>
		/// Gets the next free channel index
		/// </summary>
		internal static int NextFreeIndex
		{
			get
			{
				// The cap uses the count from the last UpdateChannelStates pass, so channels
				// started since then are not included.
				if (ActiveChannels >= SoundChannel.MaxChannels)
					return -1;

				// Returns the first empty or stopped slot. -1 means no slot is free, which is also
				// the result for an empty list.
				for (int i = 0; i < SoundChannel.Channels.Count; i++)
				{
					if (SoundChannel.Channels[i] == null || SoundChannel.Channels[i].State == MediaState.Stopped)
						return i;
				}

				return -1;
			}
		}

		internal static void UpdateChannelStates()
		{
			// Recounted from zero on every pass. Only Playing channels count, so Paused ones keep
			// their slot without adding to the total.
			ActiveChannels = 0;
			List<SoundChannel> disposing = new List<SoundChannel>();

			for (int i = 0; i < Channels.Count; i++)
			{
				if (Channels[i] != null)
				{
					SoundChannel channel = Channels[i];
					channel.UpdateNative();

					// Stopping the parent sound stops every channel it owns.
					if (channel.ParentSound.State == MediaState.Stopped)
						channel.State = MediaState.Stopped;

					if (channel.State == MediaState.Playing) // count active ones
						ActiveChannels++;
					else if (channel.State == MediaState.Stopped)
					{
						// Each stopped channel lowers its parent's count once, because it is
						// removed from the list below.
						channel.ParentSound.ActiveSoundChannels--;
						channel.Dispose();
						disposing.Add(channel);
					}
				}
			}

			// Removal is deferred so the loop indices stay valid while iterating.
			foreach (var remove in disposing)
				Channels.Remove(remove);
		}

		/// <summary> Gets/Sets the playing state </summary>
		public MediaState State { get; set; }

		/// <summary> Gets and sets the volume </summary>
		public virtual float Volume { get; set; }

		/// <summary> Gets and sets the pitch </summary>
		public float Pitch { get; set; }

		/// <summary> Parent sound </summary>
		internal Sound ParentSound { get; private set; }

		/// <summary>  Current channels active </summary>
		internal static List<SoundChannel> Channels = new List<SoundChannel>();

		protected internal abstract void UpdateNative();

		protected internal abstract void PlayNative();

		protected internal abstract void StopNative();

		/// <summary>
		/// Creates a sound effect
		/// </summary>
		/// <param name="setParent">reference to the parent sound</param>
		protected SoundChannel(Sound setParent)
		{
			ParentSound = setParent;
		}

		public abstract void Dispose();
	}
}
