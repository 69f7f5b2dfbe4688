/*
 * Reaches the Java class delta/input/helper/InputHelper through JNI. RegisterView passes a view's
 * Java handle to that class, and touch input comes back as a count plus one NativeTouchData
 * wrapper per index. The method IDs for the two motion-event calls are looked up on first use and
 * kept in static fields. The class reference is resolved when the type is first initialized. Each
 * wrapper holds a JNI local reference, which FreeNativeResource releases.
 */
using System;
using System.Runtime;

using Android.App;
using Android.Views;
using Android.Util;
using Android.Runtime;

namespace Delta.Platforms.MonoDroid
{
	public static class NativeHelper
	{
		static View cachedView;
		
		static IntPtr inputHelperClass = JNIEnv.FindClass("delta/input/helper/InputHelper");
		
		/*
		 *  Native Helpers for accessing InputHelper class,
		 *  marshalling back the java to C# objects, etc.
		 */
		static IntPtr getMotionEventCountMethodId;
		static IntPtr getMotionEventMethodId;
		/// <summary>
		/// Shared across calls and overwritten by each GetMotionEvent, so it holds only the most
		/// recent handle.
		/// </summary>
		static IntPtr motionEventHandle;
		
		public static void RegisterView(View view)
		{
			cachedView = view;
			
			IntPtr setupMethodId = JNIEnv.GetStaticMethodID(inputHelperClass, "RegisterView", "(Landroid/view/View;)V");
			
			Log.Info(">>>NativeHelper", "methodId=" + setupMethodId);
			
			Log.Info(">>>NativeHelper", "start CallStaticVoidMethod");
			JValue[] aParams = new JValue[] { new JValue(view.Handle) };
      		JNIEnv.CallStaticVoidMethod(inputHelperClass, setupMethodId, aParams);
		}
		
		public static void FreeNativeResource(NativeTouchData nativeData)
		{
			JNIEnv.DeleteLocalRef(nativeData.Handle);
		}
		
		public static int GetMotionEventCount()
		{
			if (getMotionEventCountMethodId == IntPtr.Zero)
			{
				getMotionEventCountMethodId = JNIEnv.GetStaticMethodID(inputHelperClass, "getMotionEventCount", "()I");
			}

			return JNIEnv.CallStaticIntMethod(inputHelperClass, getMotionEventCountMethodId);
		}
		
		public static NativeTouchData GetMotionEvent(int index)
		{
			if (getMotionEventMethodId == IntPtr.Zero)
			{
				getMotionEventMethodId = JNIEnv.GetStaticMethodID(inputHelperClass, "getMotionEvent", "(I)Ldelta/input/helper/NativeTouchData;");
			}
			
			// Yields a JNI local reference; a zero handle means the Java method returned null,
			// passed on as a null wrapper.
			motionEventHandle = JNIEnv.CallStaticObjectMethod(inputHelperClass, getMotionEventMethodId, new JValue(index));
			
			if (motionEventHandle == IntPtr.Zero)
			{
				return null;
			}

			return new NativeTouchData(motionEventHandle);
		}
	}
}
