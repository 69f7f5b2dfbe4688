// Stand-in for Android.Runtime of Mono.Android: the peer interface, JavaCast, the binding
// attributes and JNIEnv. There is no Java VM here, so JNIEnv finds no Java class: FindClass gives
// IntPtr.Zero and looking up a method or field on it throws, which the callers already handle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
	}

	public static class Extensions
	{
		/// <summary>
		/// Casts a peer to another of its Java interfaces/classes; throws when the object is not
		/// one.
		/// </summary>
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
		{
			if (instance == null)
			{
				return null;
			}
			TResult result = instance as TResult;
			if (result == null)
			{
				throw new InvalidCastException("Unable to convert instance of type '" +
					instance.GetType().FullName + "' to type '" + typeof(TResult).FullName + "'.");
			}
			return result;
		}
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers;
		public bool Conditional;
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method |
		AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public RegisterAttribute(string name, string signature, string connector)
		{
			Name = name;
			Signature = signature;
			Connector = connector;
		}

		public string Name { get; private set; }
		public string Signature { get; set; }
		public string Connector { get; set; }
		public bool DoNotGenerateAcw { get; set; }
		public int ApiSince { get; set; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}

	public static class JNINativeWrapper
	{
		/// <summary>
		/// Mono.Android wraps the delegate with exception marshalling; with no VM the delegate is
		/// used as it is.
		/// </summary>
		public static Delegate CreateDelegate(Delegate dlg)
		{
			if (dlg == null)
			{
				throw new ArgumentNullException("dlg");
			}
			return dlg;
		}
	}

	/// <summary>
	/// One JNI argument value.
	/// </summary>
	public struct JValue
	{
		public readonly long Value;
		public readonly double FloatingValue;
		public readonly IJavaObject Object;

		public JValue(bool z) : this() { Value = z ? 1 : 0; }
		public JValue(int i) : this() { Value = i; }
		public JValue(long j) : this() { Value = j; }
		public JValue(float f) : this() { FloatingValue = f; }
		public JValue(double d) : this() { FloatingValue = d; }
		public JValue(IntPtr l) : this() { Value = l.ToInt64(); }
		public JValue(IJavaObject o) : this()
		{
			Object = o;
			Value = o == null ? 0 : o.Handle.ToInt64();
		}
	}

	/// <summary>
	/// JNI calls. No Java class is loaded in this host, so every class lookup finds nothing and
	/// every method or field lookup throws.
	/// </summary>
	public static class JNIEnv
	{
		public static IntPtr FindClass(string classname)
		{
			return IntPtr.Zero;
		}

		public static IntPtr FindClass(string className, ref IntPtr cachedJniClassHandle)
		{
			if (cachedJniClassHandle == IntPtr.Zero)
			{
				cachedJniClassHandle = FindClass(className);
			}
			return cachedJniClassHandle;
		}

		static Java.Lang.Throwable NoSuch(string kind, string name, string sig)
		{
			return new Java.Lang.Throwable("java.lang.NoSuch" + kind + "Error: no Java class is loaded, so " +
				name + sig + " cannot be found");
		}

		public static IntPtr GetStaticMethodID(IntPtr jclass, string name, string sig)
		{
			throw NoSuch("Method", name, sig);
		}

		public static IntPtr GetMethodID(IntPtr jclass, string name, string sig)
		{
			throw NoSuch("Method", name, sig);
		}

		public static IntPtr GetFieldID(IntPtr jclass, string name, string sig)
		{
			throw NoSuch("Field", name, sig);
		}

		static Java.Lang.Throwable NoMethod(IntPtr jmethod)
		{
			return new Java.Lang.Throwable("java.lang.NoSuchMethodError: method " + jmethod + " does not exist");
		}

		public static bool CallStaticBooleanMethod(IntPtr jclass, IntPtr jmethod) { throw NoMethod(jmethod); }
		public static bool CallStaticBooleanMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) { throw NoMethod(jmethod); }
		public static int CallStaticIntMethod(IntPtr jclass, IntPtr jmethod) { throw NoMethod(jmethod); }
		public static int CallStaticIntMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) { throw NoMethod(jmethod); }
		public static IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod) { throw NoMethod(jmethod); }
		public static IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) { throw NoMethod(jmethod); }
		public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod) { throw NoMethod(jmethod); }
		public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) { throw NoMethod(jmethod); }
		public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod) { throw NoMethod(jmethod); }
		public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { throw NoMethod(jmethod); }
		public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) { throw NoMethod(jmethod); }
		public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { throw NoMethod(jmethod); }
		public static int GetIntField(IntPtr jobject, IntPtr jfieldID) { throw NoMethod(jfieldID); }
		public static float GetFloatField(IntPtr jobject, IntPtr jfieldID) { throw NoMethod(jfieldID); }
		public static long GetLongField(IntPtr jobject, IntPtr jfieldID) { throw NoMethod(jfieldID); }

		/// <summary>
		/// Arrays only come from Java calls, and there are none.
		/// </summary>
		public static T[] GetArray<T>(IntPtr array_ptr)
		{
			if (array_ptr == IntPtr.Zero)
			{
				return null;
			}
			throw new Java.Lang.Throwable("no Java array with handle " + array_ptr);
		}

		public static void DeleteLocalRef(IntPtr jobject)
		{
		}

		/// <summary>
		/// Makes a java.lang.String peer; GetString finds it again by its handle.
		/// </summary>
		public static IntPtr NewString(string text)
		{
			return text == null ? IntPtr.Zero : new Java.Lang.String(text).Handle;
		}

		public static string GetString(IntPtr value, JniHandleOwnership transfer)
		{
			Java.Lang.Object peer = Java.Lang.Object.GetObject<Java.Lang.Object>(value, transfer);
			return peer == null ? null : peer.ToString();
		}

		public static IntPtr ToLocalJniHandle(IJavaObject value)
		{
			return value == null ? IntPtr.Zero : value.Handle;
		}
	}

	/// <summary>
	/// A java.util.List peer, as a managed list.
	/// </summary>
	public class JavaList : Java.Lang.Object, IList
	{
		readonly ArrayList items = new ArrayList();

		public static JavaList FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
		{
			return GetObject<JavaList>(handle, transfer);
		}

		public object this[int index] { get { return items[index]; } set { items[index] = value; } }
		public bool IsFixedSize { get { return false; } }
		public bool IsReadOnly { get { return false; } }
		public int Count { get { return items.Count; } }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return items; } }
		public int Add(object value) { return items.Add(value); }
		public void Clear() { items.Clear(); }
		public bool Contains(object value) { return items.Contains(value); }
		public int IndexOf(object value) { return items.IndexOf(value); }
		public void Insert(int index, object value) { items.Insert(index, value); }
		public void Remove(object value) { items.Remove(value); }
		public void RemoveAt(int index) { items.RemoveAt(index); }
		public void CopyTo(Array array, int index) { items.CopyTo(array, index); }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}
}
