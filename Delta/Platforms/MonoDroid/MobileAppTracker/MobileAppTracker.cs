/*
 * Declares a managed binding to the existing Java class com/mobileapptracker/MobileAppTracker;
 * DoNotGenerateAcw stops a Java wrapper from being generated, and the constructor maps to its
 * (Activity, String, String) constructor.
 */
using Android.App;
using Android.OS;
using Android.Runtime;

namespace Delta.Platforms.MonoDroid.MobileAppTracker
{
    [Register("com/mobileapptracker/MobileAppTracker", DoNotGenerateAcw = true)]
    public class MobileAppTracker
    {
        [Register(".ctor", "(Landroid/content/Activity;Ljava/lang/String;Ljava/lang/String;)V", "")]
        public MobileAppTracker(Activity activity, string advertiserId, string key)
        {
        }
    }
}
