/*
 * Calls static methods of a Java helper class through raw JNI. The class reference is resolved
 * once when this type is first used. Each method looks up its Java method by name and JNI
 * signature on every call, then invokes it. A signature ending in Z returns a Java boolean, which
 * is handed back to the caller.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using Delta;
using Delta.Utilities.Helpers;
using Android.Runtime;
using Android.Content;

namespace Delta.Platforms.MonoDroid.Tapjoy
{
	public class TapjoyHelper
	{
		/// <summary>
		/// Shared by every method below; the slash-separated path is the JNI form of the Java class
		/// name.
		/// </summary>
		private static IntPtr tapJoyHelper = JNIEnv.FindClass("delta/platforms/monodroid/TapJoyHelper");

		public static void Create ( Context context, bool enableLogging,  LinearLayout setParentLayout)
		{
			IntPtr method = JNIEnv.GetStaticMethodID(tapJoyHelper, "Create", "(Landroid/content/Context;ZLandroid/widget/LinearLayout;)V");
			
			// The signature reads Context, boolean, LinearLayout returning void, so the values
			// must stay in this order.
			JValue[] parameters = new JValue[ 3 ] { 
				new JValue(context),
				new JValue(enableLogging), 
				new JValue(setParentLayout)
			};

			JNIEnv.CallStaticVoidMethod(tapJoyHelper, method, parameters);
		}

		public static void SetUserId(string userId)
		{
			IntPtr method = JNIEnv.GetStaticMethodID(tapJoyHelper, "SetUserID", "(Ljava/lang/String;)V");
			
			// The .NET string is wrapped in Java.Lang.String to match the Ljava/lang/String;
			// parameter.
			JValue[] parameters = new JValue[ 1 ] { 
				new JValue(new Java.Lang.String(userId))
			};

			JNIEnv.CallStaticVoidMethod(tapJoyHelper, method, parameters);
		}
		
		public static void Refresh()
		{
			// Calls the same ShowDisplayAd method as ShowAd and discards its boolean result.
			IntPtr method = JNIEnv.GetStaticMethodID(tapJoyHelper, "ShowDisplayAd", "()Z");
			JNIEnv.CallStaticBooleanMethod(tapJoyHelper, method);
		}

		public static bool ShowAd()
		{
			IntPtr method = JNIEnv.GetStaticMethodID(tapJoyHelper, "ShowDisplayAd", "()Z");
			return JNIEnv.CallStaticBooleanMethod(tapJoyHelper, method);
		}
		
		public static bool ShowFullscreenAd()
		{
			IntPtr method = JNIEnv.GetStaticMethodID(tapJoyHelper, "ShowFullscreenAd", "()Z");
			bool methodReturn = JNIEnv.CallStaticBooleanMethod(tapJoyHelper, method);
			return methodReturn;
		}

		public static void HideAdView()
		{
			// The V in the signature means void, so this uses the void call and has no result.
			IntPtr method = JNIEnv.GetStaticMethodID(tapJoyHelper, "HideAdView", "()V");
			JNIEnv.CallStaticVoidMethod(tapJoyHelper, method);
		}
		
		public static bool ShowOfferwall()
		{
			IntPtr method = JNIEnv.GetStaticMethodID(tapJoyHelper, "ShowOfferwall", "()Z");
			bool methodReturn = JNIEnv.CallStaticBooleanMethod(tapJoyHelper, method);
			return methodReturn;
		}
	}
}
