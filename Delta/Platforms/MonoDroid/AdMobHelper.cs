/*
 * Calls a Java class's static methods through JNI. The class handle is looked up once, when the
 * type is first used. Each method then looks up its Java method by name and signature and calls
 * it. Create passes the activity, layout and publisher id; LoadAd passes a test flag; Destroy
 * passes nothing.
 */
using System;
using System.Diagnostics;

using Android.App;
using Android.Runtime;
using Android.Widget;
using Activity = Android.App.Activity;

namespace Delta.Platforms.MonoDroid
{
  public class AdMobHelper
    {
        #region JNI setup
        /// <summary>
        /// Every call below uses this handle.
        /// </summary>
        private static IntPtr adMobHelper = JNIEnv.FindClass("delta/platforms/monodroid/AdMobHelper");
        #endregion

        public static void Create(Activity activity, LinearLayout adLayout,  string publisherId)
        {
            IntPtr mid_Create = JNIEnv.GetStaticMethodID(adMobHelper, "Create", "(Landroid/app/Activity;Landroid/widget/LinearLayout;Ljava/lang/String;Z)V");
            // The fourth argument is the device-size flag, matching the trailing Z in the
            // signature.
            JValue[] arg_Create = new JValue[] { new JValue(activity), new JValue(adLayout), new JValue(new Java.Lang.String(publisherId)), new JValue(SystemInformation.IsSmallDevice) };
            JNIEnv.CallStaticVoidMethod(adMobHelper, mid_Create, arg_Create);
        }

        public static void LoadAd()
        {
            // Defaults to a non-test request.
            LoadAd(false);
        }

        public static void LoadAd(bool test)
        {
            IntPtr mid_LoadAd = JNIEnv.GetStaticMethodID(adMobHelper, "LoadAd", "(Z)V");
            JValue[] arg_LoadAd = new JValue[] { new JValue(test) };
            JNIEnv.CallStaticVoidMethod(adMobHelper, mid_LoadAd, arg_LoadAd);
        }

        public static void Destroy()
        {
            IntPtr mid_Destroy = JNIEnv.GetStaticMethodID(adMobHelper, "Destroy", "()V");
            JNIEnv.CallStaticVoidMethod(adMobHelper, mid_Destroy);
        }
    }
}
