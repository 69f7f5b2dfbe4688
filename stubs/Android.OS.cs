// Stand-in for Android.OS of Mono.Android: Build, Bundle, Process, PowerManager and its wake
// locks, SystemClock, binders, Vibrator and ParcelFileDescriptor. Values describing the device
// come from the host (machine name, process id) or are settable by it (Build.VERSION.SdkInt).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Android.Runtime;

namespace Android.OS
{
	public enum BuildVersionCodes
	{
		Base = 1,
		Base11 = 2,
		Cupcake = 3,
		Donut = 4,
		Eclair = 5,
		Eclair01 = 6,
		EclairMr1 = 7,
		Froyo = 8,
		Gingerbread = 9,
		GingerbreadMr1 = 10,
		Honeycomb = 11,
		HoneycombMr1 = 12,
		HoneycombMr2 = 13,
		IceCreamSandwich = 14,
		IceCreamSandwichMr1 = 15,
		JellyBean = 16,
		JellyBeanMr1 = 17,
		JellyBeanMr2 = 18,
		Kitkat = 19,
		KitkatWatch = 20,
		Lollipop = 21,
		LollipopMr1 = 22,
		M = 23,
		N = 24,
		NMr1 = 25,
		O = 26,
		OMr1 = 27,
		P = 28,
		Q = 29,
		R = 30,
		S = 31,
		SV2 = 32,
		Tiramisu = 33,
		UpsideDownCake = 34,
	}

	public class Build : Java.Lang.Object
	{
		/// <summary>
		/// Device name: the host machine's name.
		/// </summary>
		public static string Device
		{
			get { return System.Environment.MachineName.ToLowerInvariant(); }
		}

		public static string Model
		{
			get { return System.Environment.MachineName; }
		}

		public class VERSION : Java.Lang.Object
		{
			/// <summary>
			/// The API level the host pretends to run; R (30) unless the host sets another.
			/// </summary>
			public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.R;

			public static string Release
			{
				get { return ((int)SdkInt).ToString(); }
			}
		}
	}

	/// <summary>
	/// Key/value store handed to lifecycle methods.
	/// </summary>
	public class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Bundle() { }

		public int Size() { return values.Count; }
		public bool IsEmpty { get { return values.Count == 0; } }
		public bool ContainsKey(string key) { return values.ContainsKey(key); }
		public ICollection<string> KeySet() { return values.Keys; }
		public void Remove(string key) { values.Remove(key); }
		public void Clear() { values.Clear(); }

		public void PutString(string key, string value) { values[key] = value; }
		public void PutInt(string key, int value) { values[key] = value; }
		public void PutLong(string key, long value) { values[key] = value; }
		public void PutFloat(string key, float value) { values[key] = value; }
		public void PutBoolean(string key, bool value) { values[key] = value; }
		public void PutParcelableArray(string key, IParcelable[] value) { values[key] = value; }

		public string GetString(string key) { return Get<string>(key, null); }
		public string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public int GetInt(string key) { return Get(key, 0); }
		public int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public long GetLong(string key) { return Get(key, 0L); }
		public long GetLong(string key, long defaultValue) { return Get(key, defaultValue); }
		public float GetFloat(string key) { return Get(key, 0f); }
		public bool GetBoolean(string key) { return Get(key, false); }
		public bool GetBoolean(string key, bool defaultValue) { return Get(key, defaultValue); }
		public IParcelable[] GetParcelableArray(string key) { return Get<IParcelable[]>(key, null); }

		public object Get(string key)
		{
			object value;
			return values.TryGetValue(key, out value) ? value : null;
		}

		T Get<T>(string key, T defaultValue)
		{
			object value;
			return values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}
	}

	public interface IBinder : IJavaObject
	{
	}

	public interface IParcelable : IJavaObject
	{
	}

	public class Binder : Java.Lang.Object, IBinder
	{
	}

	public class Messenger : Java.Lang.Object
	{
		public Messenger(IBinder target)
		{
			Binder = target;
		}

		public IBinder Binder { get; private set; }
	}

	/// <summary>
	/// Process control. KillProcess does not end the host: it records the pid it was asked to
	/// kill in KilledPid (0 until then), which the host may read or reset.
	/// </summary>
	public class Process : Java.Lang.Object
	{
		public static int KilledPid { get; set; }

		public static int MyPid()
		{
			return System.Environment.ProcessId;
		}

		public static void KillProcess(int pid)
		{
			KilledPid = pid;
		}
	}

	public static class SystemClock
	{
		static readonly Stopwatch uptime = Stopwatch.StartNew();

		/// <summary>
		/// Milliseconds since this host started (the stand-in for time since boot).
		/// </summary>
		public static long UptimeMillis()
		{
			return uptime.ElapsedMilliseconds;
		}

		public static long ElapsedRealtime()
		{
			return uptime.ElapsedMilliseconds;
		}
	}

	[Flags]
	public enum WakeLockFlags
	{
		Partial = 1,
		ScreenDim = 6,
		ScreenBright = 10,
		Full = 26,
		ProximityScreenOff = 32,
		AcquireCausesWakeup = 268435456,
		OnAfterRelease = 536870912,
	}

	/// <summary>
	/// The power service. It keeps every wake lock it made (WakeLocks), so the host can see
	/// whether one is held.
	/// </summary>
	public class PowerManager : Java.Lang.Object
	{
		readonly List<WakeLock> wakeLocks = new List<WakeLock>();

		public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag)
		{
			WakeLock wakeLock = new WakeLock(levelAndFlags, tag);
			lock (wakeLocks)
			{
				wakeLocks.Add(wakeLock);
			}
			return wakeLock;
		}

		public IList<WakeLock> WakeLocks
		{
			get
			{
				lock (wakeLocks)
				{
					return wakeLocks.ToArray();
				}
			}
		}

		public bool IsInteractive
		{
			get { return true; }
		}

		/// <summary>
		/// A reference counted lock, as Android's default: each Acquire needs a Release, and a
		/// Release with nothing held throws.
		/// </summary>
		public class WakeLock : Java.Lang.Object
		{
			int count;

			internal WakeLock(WakeLockFlags flags, string tag)
			{
				Flags = flags;
				Tag = tag;
			}

			public WakeLockFlags Flags { get; private set; }
			public string Tag { get; private set; }

			public bool IsHeld
			{
				get { return count > 0; }
			}

			public void Acquire()
			{
				count++;
			}

			public void Acquire(long timeout)
			{
				count++;
			}

			public void Release()
			{
				if (count == 0)
				{
					throw new Java.Lang.RuntimeException("WakeLock under-locked " + Tag);
				}
				count--;
			}
		}
	}

	/// <summary>
	/// A vibrator. The host has no motor: it keeps the last requested duration and whether it
	/// would still be running.
	/// </summary>
	public class Vibrator : Java.Lang.Object
	{
		DateTime vibrateUntil = DateTime.MinValue;

		public bool HasVibrator() { return false; }

		public long LastVibrationMilliseconds { get; private set; }

		public bool IsVibrating
		{
			get { return DateTime.UtcNow < vibrateUntil; }
		}

		public void Vibrate(long milliseconds)
		{
			LastVibrationMilliseconds = milliseconds;
			vibrateUntil = DateTime.UtcNow.AddMilliseconds(milliseconds);
		}

		public void Cancel()
		{
			vibrateUntil = DateTime.MinValue;
		}
	}

	[Flags]
	public enum ParcelFileMode
	{
		Append = 33554432,
		Truncate = 67108864,
		Create = 134217728,
		ReadOnly = 268435456,
		WriteOnly = 536870912,
		ReadWrite = 805306368,
	}

	/// <summary>
	/// An open file that can be handed to media players.
	/// </summary>
	public class ParcelFileDescriptor : Java.Lang.Object
	{
		readonly Java.IO.FileDescriptor fileDescriptor;

		internal ParcelFileDescriptor(string path)
		{
			fileDescriptor = new Java.IO.FileDescriptor(path);
		}

		public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode)
		{
			bool create = (mode & ParcelFileMode.Create) != 0;
			if (!System.IO.File.Exists(file.Path))
			{
				if (!create)
				{
					throw new Java.IO.FileNotFoundException(file.Path + ": open failed: ENOENT (No such file or directory)");
				}
				System.IO.File.WriteAllBytes(file.Path, new byte[0]);
			}
			else if ((mode & ParcelFileMode.Truncate) != 0)
			{
				System.IO.File.WriteAllBytes(file.Path, new byte[0]);
			}
			return new ParcelFileDescriptor(file.Path);
		}

		public Java.IO.FileDescriptor FileDescriptor
		{
			get { return fileDescriptor; }
		}

		/// <summary>
		/// Size of the file in bytes, -1 when it cannot be read.
		/// </summary>
		public long StatSize
		{
			get
			{
				string path = fileDescriptor.Path;
				return path != null && System.IO.File.Exists(path) ? new System.IO.FileInfo(path).Length : -1;
			}
		}

		public void Close()
		{
			fileDescriptor.Closed = true;
		}
	}
}
