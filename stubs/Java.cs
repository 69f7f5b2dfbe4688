// Stand-in for the Java.* bindings of Mono.Android (Java.Lang, Java.IO, Java.Util, Java.Interop).
// There is no Java VM: Java.Lang.Object is a plain managed object with a unique handle, and
// objects can be found again by that handle (GetObject), as the runtime does for peers; for a
// Java object of a stand-in (see JNIEnv) GetObject makes the peer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
	/// <summary>
	/// Base of every bound Java class. Each object gets a unique Handle when it is made and is
	/// known by that handle until it is disposed.
	/// </summary>
	public class Object : IJavaObject, IDisposable
	{
		static long lastHandle;
		static readonly Dictionary<IntPtr, WeakReference<Object>> peers =
			new Dictionary<IntPtr, WeakReference<Object>>();

		static int registrationsSincePurge;
		IntPtr handle;

		public Object()
		{
			Register(NewHandle());
		}

		internal static IntPtr NewHandle()
		{
			return new IntPtr(Interlocked.Increment(ref lastHandle));
		}

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			Register(handle != IntPtr.Zero ? handle : new IntPtr(Interlocked.Increment(ref lastHandle)));
		}

		void Register(IntPtr newHandle)
		{
			handle = newHandle;
			lock (peers)
			{
				peers[handle] = new WeakReference<Object>(this);
				// Now and then forget the objects that were collected without Dispose.
				if (++registrationsSincePurge >= 4096)
				{
					registrationsSincePurge = 0;
					List<IntPtr> dead = new List<IntPtr>();
					foreach (KeyValuePair<IntPtr, WeakReference<Object>> peer in peers)
					{
						Object target;
						if (!peer.Value.TryGetTarget(out target))
						{
							dead.Add(peer.Key);
						}
					}
					foreach (IntPtr key in dead)
					{
						peers.Remove(key);
					}
				}
			}
		}

		/// <summary>
		/// Zero once the object has been disposed.
		/// </summary>
		public IntPtr Handle
		{
			get { return handle; }
		}

		protected virtual IntPtr ThresholdClass
		{
			get { return IntPtr.Zero; }
		}

		protected virtual Type ThresholdType
		{
			get { return GetType(); }
		}

		/// <summary>
		/// The live object with this handle, or null when there is none (or it is not a T). For a
		/// Java object of a stand-in (JNIEnv) with no peer of type T yet, a T is made with its
		/// (handle, ownership) constructor, as the runtime makes peers.
		/// </summary>
		public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			if (handle == IntPtr.Zero)
			{
				return null;
			}
			lock (peers)
			{
				WeakReference<Object> peer;
				Object target;
				if (peers.TryGetValue(handle, out peer) && peer.TryGetTarget(out target) && target is T)
				{
					return (T)(object)target;
				}
			}
			if (!JNIEnv.IsJavaObject(handle))
			{
				return null;
			}
			return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public |
				BindingFlags.NonPublic, null, new object[] { handle, transfer }, null);
		}

		public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			return GetObject<T>(handle, transfer);
		}

		public void Dispose()
		{
			Dispose(true);
			if (handle != IntPtr.Zero)
			{
				lock (peers)
				{
					WeakReference<Object> peer;
					Object target;
					if (peers.TryGetValue(handle, out peer) && peer.TryGetTarget(out target) && target == this)
					{
						peers.Remove(handle);
					}
				}
				handle = IntPtr.Zero;
			}
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	/// <summary>
	/// Java exceptions derive from System.Exception, as in Mono.Android.
	/// </summary>
	public class Throwable : System.Exception
	{
		public Throwable() { }
		public Throwable(string message) : base(message) { }
		public Throwable(string message, System.Exception cause) : base(message, cause) { }
	}

	public class Exception : Throwable
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
		public Exception(string message, System.Exception cause) : base(message, cause) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException() { }
		public RuntimeException(string message) : base(message) { }
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException() { }
		public IllegalStateException(string message) : base(message) { }
	}

	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException() { }
		public IllegalArgumentException(string message) : base(message) { }
	}

	public sealed class Boolean : Object
	{
		public Boolean(bool value) { Value = value; }
		public bool Value { get; private set; }
		public bool BooleanValue() { return Value; }
		public override string ToString() { return Value ? "true" : "false"; }
	}

	public sealed class String : Object
	{
		readonly string value;
		public String(string s) { value = s ?? ""; }
		public int Length() { return value.Length; }
		public override string ToString() { return value; }
	}

	public class Runtime : Object
	{
		/// <summary>
		/// Last value given to RunFinalizersOnExit (Java's flag; nothing else reads it here).
		/// </summary>
		public static bool FinalizersRunOnExit { get; private set; }

		[Obsolete("deprecated in Java")]
		public static void RunFinalizersOnExit(bool run)
		{
			FinalizersRunOnExit = run;
		}

		public static Runtime GetRuntime()
		{
			return runtime;
		}
		static readonly Runtime runtime = new Runtime();

		public int AvailableProcessors()
		{
			return System.Environment.ProcessorCount;
		}
	}
}

namespace Java.IO
{
	public class IOException : Java.Lang.Exception
	{
		public IOException() { }
		public IOException(string message) : base(message) { }
	}

	public class FileNotFoundException : IOException
	{
		public FileNotFoundException() { }
		public FileNotFoundException(string message) : base(message) { }
	}

	/// <summary>
	/// A java.io.File: a path name.
	/// </summary>
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public File(string parent, string child)
		{
			Path = System.IO.Path.Combine(parent, child);
		}

		public string Path { get; private set; }
		public string AbsolutePath { get { return System.IO.Path.GetFullPath(Path); } }
		public string Name { get { return System.IO.Path.GetFileName(Path); } }

		public bool Exists()
		{
			return System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
		}

		public bool IsDirectory
		{
			get { return System.IO.Directory.Exists(Path); }
		}

		public long Length()
		{
			return System.IO.File.Exists(Path) ? new System.IO.FileInfo(Path).Length : 0;
		}

		public override string ToString()
		{
			return Path;
		}
	}

	/// <summary>
	/// An open file as the platform sees it. Here it names the file it was opened for and stays
	/// valid while that file exists and the descriptor has not been closed.
	/// </summary>
	public sealed class FileDescriptor : Java.Lang.Object
	{
		public FileDescriptor()
		{
		}

		internal FileDescriptor(string path)
		{
			Path = path;
		}

		/// <summary>
		/// The file this descriptor stands for (null for a descriptor opened on nothing).
		/// </summary>
		public string Path { get; private set; }

		internal bool Closed { get; set; }

		public bool Valid()
		{
			return !Closed && Path != null && System.IO.File.Exists(Path);
		}

		public void Sync()
		{
			if (!Valid())
			{
				throw new SyncFailedException("sync failed");
			}
		}
	}

	public class SyncFailedException : IOException
	{
		public SyncFailedException(string message) : base(message) { }
	}
}

namespace Java.Util
{
	/// <summary>
	/// java.util.Locale, taken from the host's current culture.
	/// </summary>
	public sealed class Locale : Java.Lang.Object
	{
		readonly CultureInfo culture;

		public Locale(string language)
		{
			culture = CultureInfo.GetCultureInfo(language);
		}

		Locale(CultureInfo culture)
		{
			this.culture = culture;
		}

		public static Locale Default
		{
			get { return new Locale(CultureInfo.CurrentCulture); }
		}

		/// <summary>
		/// Two-letter language code, e.g. "en".
		/// </summary>
		public string Language
		{
			get
			{
				// The invariant culture (a C/POSIX host) reads as English, as Java's default
				// locale does there.
				string language = culture.TwoLetterISOLanguageName;
				return language == "iv" ? "en" : language;
			}
		}

		public string Country
		{
			get
			{
				int dash = culture.Name.IndexOf('-');
				return dash < 0 ? "" : culture.Name.Substring(dash + 1);
			}
		}

		public override string ToString()
		{
			return culture.Name.Replace('-', '_');
		}
	}
}

namespace Java.Interop
{
	/// <summary>
	/// Marks a method to be exported to Java; kept for the using directives of the bindings.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute() { }
		public ExportAttribute(string name) { Name = name; }
		public string Name { get; private set; }
	}
}
