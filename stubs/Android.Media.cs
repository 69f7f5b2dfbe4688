// Stand-in for Android.Media of Mono.Android: AudioManager (stream volumes kept per stream),
// MediaPlayer and SoundPool. There is no sound device: players keep their play state, and play
// time runs on the clock; the length of WAV and Ogg Vorbis data is read from the file so a sound
// that does not loop stops at its end. SoundPool's LoadComplete is posted to the UI thread (run by
// Application.RunPendingUiActions), as Android posts it to the main looper.
//
// Host side: SoundPool.IsStreamPlaying(streamID) and SoundPool.PlayingStreams (the ids of the
// streams still playing) tell what the pool plays.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Android.Content.Res;

namespace Android.Media
{
	public enum Stream
	{
		VoiceCall = 0,
		System = 1,
		Ring = 2,
		Music = 3,
		Alarm = 4,
		Notification = 5,
		Dtmf = 8,
		Accessibility = 10,
	}

	[Flags]
	public enum VolumeNotificationFlags
	{
		ShowUi = 1,
		AllowRingerModes = 2,
		PlaySound = 4,
	}

	/// <summary>
	/// The audio service: a volume index per stream, between 0 and the stream's maximum.
	/// </summary>
	public class AudioManager : Java.Lang.Object
	{
		readonly Dictionary<Stream, int> volumes = new Dictionary<Stream, int>();

		static int MaxVolume(Stream streamType)
		{
			switch (streamType)
			{
				case Stream.VoiceCall: return 5;
				case Stream.Music:
				case Stream.Dtmf:
				case Stream.Accessibility: return 15;
				default: return 7;
			}
		}

		static int DefaultVolume(Stream streamType)
		{
			switch (streamType)
			{
				case Stream.VoiceCall: return 4;
				case Stream.System: return 7;
				case Stream.Alarm: return 6;
				default: return 5;
			}
		}

		public int GetStreamMaxVolume(Stream streamType)
		{
			return MaxVolume(streamType);
		}

		public int GetStreamVolume(Stream streamType)
		{
			lock (volumes)
			{
				int volume;
				return volumes.TryGetValue(streamType, out volume) ? volume : DefaultVolume(streamType);
			}
		}

		public void SetStreamVolume(Stream streamType, int index, VolumeNotificationFlags flags)
		{
			lock (volumes)
			{
				volumes[streamType] = Math.Max(0, Math.Min(MaxVolume(streamType), index));
			}
		}
	}

	/// <summary>
	/// Reads the play length of sound data: WAV (data size / byte rate) and Ogg Vorbis (last
	/// granule position / sample rate). -1 when it cannot tell.
	/// </summary>
	internal static class SoundLength
	{
		public static int Milliseconds(string path, long offset, long length)
		{
			try
			{
				if (path == null || !File.Exists(path))
				{
					return -1;
				}
				byte[] data;
				using (FileStream file = File.OpenRead(path))
				{
					long available = file.Length - offset;
					long count = length < 0 ? available : Math.Min(length, available);
					if (count <= 0)
					{
						return -1;
					}
					data = new byte[count];
					file.Seek(offset, SeekOrigin.Begin);
					int read = 0;
					while (read < data.Length)
					{
						int n = file.Read(data, read, data.Length - read);
						if (n <= 0)
						{
							break;
						}
						read += n;
					}
				}
				if (Tag(data, 0, "RIFF") && Tag(data, 8, "WAVE"))
				{
					return Wav(data);
				}
				if (Tag(data, 0, "OggS"))
				{
					return Ogg(data);
				}
			}
			catch (IOException)
			{
			}
			return -1;
		}

		static bool Tag(byte[] data, int at, string tag)
		{
			if (data.Length < at + tag.Length)
			{
				return false;
			}
			for (int i = 0; i < tag.Length; i++)
			{
				if (data[at + i] != tag[i])
				{
					return false;
				}
			}
			return true;
		}

		static int Wav(byte[] data)
		{
			int byteRate = 0;
			for (int at = 12; at + 8 <= data.Length;)
			{
				int size = BitConverter.ToInt32(data, at + 4);
				if (Tag(data, at, "fmt ") && at + 20 <= data.Length)
				{
					byteRate = BitConverter.ToInt32(data, at + 16);
				}
				else if (Tag(data, at, "data"))
				{
					long bytes = Math.Min(size, data.Length - at - 8);
					return byteRate > 0 ? (int)(bytes * 1000 / byteRate) : -1;
				}
				at += 8 + size + (size & 1);
			}
			return -1;
		}

		static int Ogg(byte[] data)
		{
			// The identification header starts the first page: 0x01 "vorbis", version, channels,
			// sample rate.
			int id = IndexOf(data, "\u0001vorbis", 0);
			if (id < 0 || id + 16 > data.Length)
			{
				return -1;
			}
			int sampleRate = BitConverter.ToInt32(data, id + 12);
			long granule = -1;
			for (int at = IndexOf(data, "OggS", 0); at >= 0 && at + 14 <= data.Length; at = IndexOf(data, "OggS", at + 4))
			{
				long position = BitConverter.ToInt64(data, at + 6);
				if (position > granule)
				{
					granule = position;
				}
			}
			return sampleRate > 0 && granule > 0 ? (int)(granule * 1000 / sampleRate) : -1;
		}

		static int IndexOf(byte[] data, string tag, int from)
		{
			for (int i = from; i + tag.Length <= data.Length; i++)
			{
				if (Tag(data, i, tag))
				{
					return i;
				}
			}
			return -1;
		}
	}

	/// <summary>
	/// Plays one piece of music or sound: Idle, Initialized (SetDataSource), Prepared, Started,
	/// Paused, Stopped, End (Release). Calls in the wrong state throw IllegalStateException, as
	/// Android's do.
	/// </summary>
	public class MediaPlayer : Java.Lang.Object
	{
		enum PlayerState { Idle, Initialized, Prepared, Started, Paused, Stopped, Completed, End }

		PlayerState state = PlayerState.Idle;
		readonly Stopwatch clock = new Stopwatch();
		int startPosition;
		int duration = -1;
		string path;
		long offset, length;

		public MediaPlayer() { }

		public bool Looping { get; set; }
		public float LeftVolume { get; private set; } = 1f;
		public float RightVolume { get; private set; } = 1f;

		void Require(string call, params PlayerState[] allowed)
		{
			if (Array.IndexOf(allowed, state) < 0)
			{
				throw new Java.Lang.IllegalStateException(call + " called in state " + state);
			}
		}

		public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
		{
			Require("setDataSource", PlayerState.Idle);
			if (fd == null || !fd.Valid())
			{
				throw new Java.Lang.IllegalArgumentException("invalid file descriptor");
			}
			path = fd.Path;
			this.offset = offset;
			this.length = length;
			state = PlayerState.Initialized;
		}

		public void SetDataSource(Java.IO.FileDescriptor fd)
		{
			SetDataSource(fd, 0, -1);
		}

		public void SetDataSource(string path)
		{
			Require("setDataSource", PlayerState.Idle);
			if (!File.Exists(path))
			{
				throw new Java.IO.IOException("setDataSource failed: " + path);
			}
			this.path = path;
			offset = 0;
			length = -1;
			state = PlayerState.Initialized;
		}

		public void Prepare()
		{
			Require("prepare", PlayerState.Initialized, PlayerState.Stopped);
			duration = SoundLength.Milliseconds(path, offset, length);
			startPosition = 0;
			clock.Reset();
			state = PlayerState.Prepared;
		}

		/// <summary>
		/// Updates the state when a sound that does not loop has played to its end.
		/// </summary>
		void CheckCompletion()
		{
			if (state == PlayerState.Started && !Looping && duration >= 0 &&
				startPosition + clock.ElapsedMilliseconds >= duration)
			{
				clock.Stop();
				startPosition = duration;
				clock.Reset();
				state = PlayerState.Completed;
			}
		}

		public bool IsPlaying
		{
			get
			{
				CheckCompletion();
				return state == PlayerState.Started;
			}
		}

		/// <summary>
		/// Milliseconds, -1 when the length is not known.
		/// </summary>
		public int Duration
		{
			get
			{
				Require("getDuration", PlayerState.Prepared, PlayerState.Started, PlayerState.Paused,
					PlayerState.Stopped, PlayerState.Completed);
				return duration;
			}
		}

		public int CurrentPosition
		{
			get
			{
				CheckCompletion();
				long position = startPosition + clock.ElapsedMilliseconds;
				if (duration > 0 && Looping)
				{
					position %= duration;
				}
				return (int)position;
			}
		}

		public void Start()
		{
			Require("start", PlayerState.Prepared, PlayerState.Started, PlayerState.Paused, PlayerState.Completed);
			if (state == PlayerState.Completed)
			{
				startPosition = 0;
			}
			state = PlayerState.Started;
			clock.Start();
		}

		public void Pause()
		{
			CheckCompletion();
			Require("pause", PlayerState.Started, PlayerState.Paused, PlayerState.Completed);
			if (state == PlayerState.Started)
			{
				clock.Stop();
				state = PlayerState.Paused;
			}
		}

		public void Stop()
		{
			Require("stop", PlayerState.Prepared, PlayerState.Started, PlayerState.Paused, PlayerState.Stopped,
				PlayerState.Completed);
			clock.Reset();
			startPosition = 0;
			state = PlayerState.Stopped;
		}

		public void SeekTo(int msec)
		{
			Require("seekTo", PlayerState.Prepared, PlayerState.Started, PlayerState.Paused, PlayerState.Completed);
			startPosition = Math.Max(0, duration > 0 ? Math.Min(msec, duration) : msec);
			if (state == PlayerState.Started)
			{
				clock.Restart();
			}
			else
			{
				clock.Reset();
			}
		}

		public void SetVolume(float leftVolume, float rightVolume)
		{
			LeftVolume = leftVolume;
			RightVolume = rightVolume;
		}

		public void Reset()
		{
			clock.Reset();
			startPosition = 0;
			path = null;
			state = PlayerState.Idle;
		}

		public void Release()
		{
			clock.Reset();
			state = PlayerState.End;
		}
	}

	/// <summary>
	/// Short sounds by sample id; Play gives a stream id (0 when it cannot play).
	/// </summary>
	public class SoundPool : Java.Lang.Object
	{
		sealed class Sample
		{
			public int Milliseconds;
			public bool Loaded;
		}

		sealed class PlayingStream
		{
			public int SampleId;
			public int Loop;
			public float Rate;
			public bool Paused;
			public Stopwatch Clock = new Stopwatch();
		}

		readonly Dictionary<int, Sample> samples = new Dictionary<int, Sample>();
		readonly Dictionary<int, PlayingStream> streams = new Dictionary<int, PlayingStream>();
		readonly int maxStreams;
		int lastSampleId;
		int lastStreamId;

		public SoundPool(int maxStreams, Stream streamType, int srcQuality)
		{
			this.maxStreams = Math.Max(1, maxStreams);
		}

		public event EventHandler<LoadCompleteEventArgs> LoadComplete;

		/// <summary>
		/// Loads the sound in afd and gives its sample id; LoadComplete (status 0 when the data
		/// could be read) follows on the UI thread.
		/// </summary>
		public int Load(AssetFileDescriptor afd, int priority)
		{
			string path = afd.FileDescriptor.Path;
			bool readable = afd.FileDescriptor.Valid();
			Sample sample = new Sample();
			sample.Milliseconds = readable ? SoundLength.Milliseconds(path, afd.StartOffset, afd.Length) : -1;
			int sampleId;
			lock (samples)
			{
				sampleId = ++lastSampleId;
				samples[sampleId] = sample;
			}
			int status = readable ? 0 : 1;
			Android.App.Application.PostToUiThread(() =>
			{
				sample.Loaded = status == 0;
				EventHandler<LoadCompleteEventArgs> handler = LoadComplete;
				if (handler != null)
				{
					handler(this, new LoadCompleteEventArgs(this, sampleId, status));
				}
			});
			return sampleId;
		}

		public bool Unload(int soundID)
		{
			lock (samples)
			{
				return samples.Remove(soundID);
			}
		}

		public int Play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
		{
			lock (samples)
			{
				Sample sample;
				if (!samples.TryGetValue(soundID, out sample) || !sample.Loaded)
				{
					return 0;
				}
				RemoveFinishedStreams();
				if (streams.Count >= maxStreams)
				{
					// The oldest stream makes room, as Android drops the lowest priority one.
					int oldest = int.MaxValue;
					foreach (int id in streams.Keys)
					{
						oldest = Math.Min(oldest, id);
					}
					streams.Remove(oldest);
				}
				PlayingStream stream = new PlayingStream();
				stream.SampleId = soundID;
				stream.Loop = loop;
				stream.Rate = rate <= 0 ? 1f : Math.Max(0.5f, Math.Min(2f, rate));
				stream.Clock.Start();
				int streamId = ++lastStreamId;
				streams[streamId] = stream;
				return streamId;
			}
		}

		void RemoveFinishedStreams()
		{
			List<int> finished = new List<int>();
			foreach (KeyValuePair<int, PlayingStream> pair in streams)
			{
				Sample sample;
				PlayingStream stream = pair.Value;
				if (!samples.TryGetValue(stream.SampleId, out sample))
				{
					finished.Add(pair.Key);
					continue;
				}
				// A stream that loops forever, or of unknown length, plays until stopped.
				if (stream.Loop < 0 || sample.Milliseconds < 0)
				{
					continue;
				}
				double playTime = sample.Milliseconds * (stream.Loop + 1) / stream.Rate;
				if (stream.Clock.ElapsedMilliseconds >= playTime)
				{
					finished.Add(pair.Key);
				}
			}
			foreach (int id in finished)
			{
				streams.Remove(id);
			}
		}

		/// <summary>
		/// Whether the stream is still playing (not stopped, paused or at its end).
		/// </summary>
		public bool IsStreamPlaying(int streamID)
		{
			lock (samples)
			{
				RemoveFinishedStreams();
				PlayingStream stream;
				return streams.TryGetValue(streamID, out stream) && !stream.Paused;
			}
		}

		/// <summary>
		/// Host side: the ids of the streams still playing (not stopped, paused or at their end).
		/// </summary>
		public int[] PlayingStreams
		{
			get
			{
				lock (samples)
				{
					RemoveFinishedStreams();
					List<int> playing = new List<int>();
					foreach (KeyValuePair<int, PlayingStream> pair in streams)
					{
						if (!pair.Value.Paused)
						{
							playing.Add(pair.Key);
						}
					}
					return playing.ToArray();
				}
			}
		}

		public void Stop(int streamID)
		{
			lock (samples)
			{
				streams.Remove(streamID);
			}
		}

		public void Pause(int streamID)
		{
			lock (samples)
			{
				PlayingStream stream;
				if (streams.TryGetValue(streamID, out stream))
				{
					stream.Paused = true;
					stream.Clock.Stop();
				}
			}
		}

		public void Resume(int streamID)
		{
			lock (samples)
			{
				PlayingStream stream;
				if (streams.TryGetValue(streamID, out stream))
				{
					stream.Paused = false;
					stream.Clock.Start();
				}
			}
		}

		public void Release()
		{
			lock (samples)
			{
				streams.Clear();
				samples.Clear();
			}
		}

		public class LoadCompleteEventArgs : EventArgs
		{
			public LoadCompleteEventArgs(SoundPool soundPool, int sampleId, int status)
			{
				SoundPool = soundPool;
				SampleId = sampleId;
				Status = status;
			}

			public SoundPool SoundPool { get; private set; }
			public int SampleId { get; private set; }
			public int Status { get; private set; }
		}
	}
}
