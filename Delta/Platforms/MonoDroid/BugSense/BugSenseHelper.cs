/*
 * Thin static wrappers over BugSenseHandler session calls; InitAndStartSession adds the API key,
 * while CloseSession and Flush pass the activity straight through.
 */
using Android.App;
using Android.Content;

namespace Delta.Platforms.MonoDroid.BugSense
{
    public class BugSenseHelper
    {
        public static void InitAndStartSession(Activity activity)
        {
            Com.Bugsense.Trace.BugSenseHandler.InitAndStartSession(activity, "YOUR_BUGSENSE_API_KEY");
        }

        public static void CloseSession(Activity activity)
        {
            Com.Bugsense.Trace.BugSenseHandler.CloseSession(activity);
        }

        public static void Flush(Activity activity)
        {
            Com.Bugsense.Trace.BugSenseHandler.Flush(activity);
        }
    }
}
