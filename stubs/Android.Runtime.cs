// Stand-in for Android.Runtime of Mono.Android: the peer interface, JavaCast, the binding
// attributes and JNIEnv. There is no Java VM here. The only Java classes are the stand-ins of
// Java libraries in this assembly, C# classes marked [Register("java/class/Name")] whose methods
// carry [Register(name, signature, "")] (the Fortumo library, the game's Tapjoy helper); JNIEnv
// calls reach those. For any other class FindClass gives IntPtr.Zero and looking up a method or
// field on it throws, which the callers already handle.
//
// Host side: a stand-in makes one of its Java objects known to JNI with JNIEnv.NewJavaObject (a
// handle, as a Java call returns one); Java.Lang.Object.GetObject wraps it in a managed peer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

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
	/// The class (Resource) that names the app's resource ids, marked on the app's assembly.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class ResourceDesignerAttribute : Attribute
	{
		public ResourceDesignerAttribute(string fullName)
		{
			FullName = fullName;
		}

		public string FullName { get; private set; }
		public bool IsApplication { get; set; }
	}

	/// <summary>
	/// JNI calls, reaching the Java classes of this host: the stand-ins of this assembly marked
	/// [Register(java class name)]. A class handle and a method handle count their tables from 1;
	/// objects have the handles of Java.Lang.Object.
	/// </summary>
	public static class JNIEnv
	{
		static readonly List<Type> classes = new List<Type>();
		static readonly List<MethodInfo> methods = new List<MethodInfo>();
		static readonly Dictionary<IntPtr, object> javaObjects = new Dictionary<IntPtr, object>();
		static readonly Dictionary<object, IntPtr> javaObjectHandles = new Dictionary<object, IntPtr>();

		/// <summary>
		/// The class of this host with that name ("a/b/C"), IntPtr.Zero when there is none.
		/// </summary>
		public static IntPtr FindClass(string classname)
		{
			foreach (Type type in typeof(JNIEnv).Assembly.GetTypes())
			{
				RegisterAttribute register = type.GetCustomAttribute<RegisterAttribute>(false);
				if (register != null && register.Name == classname)
				{
					lock (classes)
					{
						if (!classes.Contains(type))
						{
							classes.Add(type);
						}
						return new IntPtr(classes.IndexOf(type) + 1);
					}
				}
			}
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
			return FindMethod(jclass, name, sig, BindingFlags.Static);
		}

		public static IntPtr GetMethodID(IntPtr jclass, string name, string sig)
		{
			return FindMethod(jclass, name, sig, BindingFlags.Instance);
		}

		static IntPtr FindMethod(IntPtr jclass, string name, string sig, BindingFlags kind)
		{
			Type type = null;
			lock (classes)
			{
				int index = jclass.ToInt32() - 1;
				if (index >= 0 && index < classes.Count)
				{
					type = classes[index];
				}
			}
			if (type != null)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | kind))
				{
					RegisterAttribute register = method.GetCustomAttribute<RegisterAttribute>();
					if (register != null && register.Name == name && register.Signature == sig)
					{
						lock (methods)
						{
							if (!methods.Contains(method))
							{
								methods.Add(method);
							}
							return new IntPtr(methods.IndexOf(method) + 1);
						}
					}
				}
			}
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

		public static bool CallStaticBooleanMethod(IntPtr jclass, IntPtr jmethod) { return (bool)Call(IntPtr.Zero, jmethod); }
		public static bool CallStaticBooleanMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return (bool)Call(IntPtr.Zero, jmethod, parms); }
		public static int CallStaticIntMethod(IntPtr jclass, IntPtr jmethod) { return (int)Call(IntPtr.Zero, jmethod); }
		public static int CallStaticIntMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return (int)Call(IntPtr.Zero, jmethod, parms); }
		public static IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod) { return ToHandle(Call(IntPtr.Zero, jmethod)); }
		public static IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return ToHandle(Call(IntPtr.Zero, jmethod, parms)); }
		public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod) { Call(IntPtr.Zero, jmethod); }
		public static void CallStaticVoidMethod(IntPtr jclass, IntPtr jmethod, params JValue[] parms) { Call(IntPtr.Zero, jmethod, parms); }
		public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod) { return ToHandle(Call(jobject, jmethod)); }
		public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod, params JValue[] parms) { return ToHandle(Call(jobject, jmethod, parms)); }
		public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) { return ToHandle(Call(jobject, jmethod)); }
		public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, params JValue[] parms) { return ToHandle(Call(jobject, jmethod, parms)); }

		/// <summary>
		/// Runs the stand-in's method on the Java object (none for a static method), with the
		/// JNI values turned into its parameter types.
		/// </summary>
		static object Call(IntPtr jobject, IntPtr jmethod, params JValue[] parms)
		{
			MethodInfo method;
			lock (methods)
			{
				int index = jmethod.ToInt32() - 1;
				if (index < 0 || index >= methods.Count)
				{
					throw NoMethod(jmethod);
				}
				method = methods[index];
			}
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = new object[parameters.Length];
			for (int i = 0; i < args.Length; i++)
			{
				args[i] = FromJValue(parms[i], parameters[i].ParameterType);
			}
			try
			{
				return method.Invoke(method.IsStatic ? null : JavaObject(jobject), args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		static object FromJValue(JValue value, Type type)
		{
			if (type == typeof(bool))
			{
				return value.Value != 0;
			}
			if (type == typeof(int))
			{
				return (int)value.Value;
			}
			if (type == typeof(long))
			{
				return value.Value;
			}
			object reference = value.Object ?? JavaObject(new IntPtr(value.Value));
			return type == typeof(string) && reference != null ? reference.ToString() : reference;
		}

		/// <summary>
		/// The object behind a handle: a stand-in's Java object, else a managed peer.
		/// </summary>
		static object JavaObject(IntPtr handle)
		{
			lock (javaObjects)
			{
				object javaObject;
				if (javaObjects.TryGetValue(handle, out javaObject))
				{
					return javaObject;
				}
			}
			return Java.Lang.Object.GetObject<Java.Lang.Object>(handle, JniHandleOwnership.DoNotTransfer);
		}

		static IntPtr ToHandle(object result)
		{
			if (result == null)
			{
				return IntPtr.Zero;
			}
			IJavaObject peer = result as IJavaObject;
			if (peer != null)
			{
				return peer.Handle;
			}
			string text = result as string;
			return text != null ? NewString(text) : NewJavaObject(result);
		}

		/// <summary>
		/// Host side: the handle of a stand-in's Java object (the same one each time).
		/// </summary>
		internal static IntPtr NewJavaObject(object javaObject)
		{
			lock (javaObjects)
			{
				IntPtr handle;
				if (!javaObjectHandles.TryGetValue(javaObject, out handle))
				{
					handle = Java.Lang.Object.NewHandle();
					javaObjects[handle] = javaObject;
					javaObjectHandles[javaObject] = handle;
				}
				return handle;
			}
		}

		internal static bool IsJavaObject(IntPtr handle)
		{
			lock (javaObjects)
			{
				return javaObjects.ContainsKey(handle);
			}
		}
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
