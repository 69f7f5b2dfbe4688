using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.OS;
using Android.Graphics;
using Android.Media;
using Delta.Platforms.MonoDroid.AdMob;
using Com.Jirbo.Adcolony;
using Android.Runtime;
using SoulcraftVersionInfo;

namespace Delta.Platforms.MonoDroid.AdColony
{
    /// <summary>
    /// Helper Class for the AdColony Framework
    /// </summary>
    public static class AdColonyHelper
    {
        #region Constants

        private const string ADCAppID = "YOUR_ADCOLONY_APP_ID";
        private const string TestingVideoZone = "YOUR_ADCOLONY_TESTING_VIDEO_ZONE_ID";
        private const string VideoZone = "YOUR_ADCOLONY_VIDEO_ZONE_ID";

        #endregion // Constants

        #region Functions

        /// <summary>
        /// Configures the AdColony Framework - Pass Game Version here
        /// </summary>
        /// <param name="activity">The main activity.</param>
        public static void Configure(Activity activity)
        {
            // The game version is passed as the app version string. Both the testing and the
            // release zone are listed here, so Show can later use either one.
            Com.Jirbo.Adcolony.AdColony.Configure(activity, SoulcraftVersion.CurrentVersion.ToString(), AdColonyHelper.ADCAppID, new string[] {AdColonyHelper.TestingVideoZone, AdColonyHelper.VideoZone});
        }

        /// <summary>
        /// Called when the activity is resumed (Activity.Resume)
        /// </summary>
        /// <param name="activity">The main activity.</param>
        public static void Resume(Activity activity)
        {
            // Resume needs the activity, while Pause takes none.
            Com.Jirbo.Adcolony.AdColony.Resume(activity);
        }

        /// <summary>
        /// Called when the application is paused (Activity.Pause)
        /// </summary>
        public static void Pause()
        {
            Com.Jirbo.Adcolony.AdColony.Pause();
        }

        /// <summary>
        /// Shows a video ad from the release video zone.
        /// </summary>
        public static void Show()
        {
            // Passes no listener and uses the release zone, never the testing zone.
            Show(null, false);
        }

        /// <summary>
        /// Shows a video ad from the release video zone.
        /// </summary>
        /// <param name="adListener">A listener that will get notfied when something has changed with the ad.</param>
        public static void Show(IAdColonyAdListener adListener)
        {
            // Always uses the release zone; only the three-argument overload can select testing.
            Show(adListener, false);
        }

        /// <summary>
        /// Shows a video ad.
        /// </summary>
        /// <param name="adListener">A listener that will get notfied when something has changed with the ad.</param>
        /// <param name="testing">If set to <c>true</c>the testing ad zone is used, instead of the release video zone.</param>
        public static void Show(IAdColonyAdListener adListener, bool testing)
        {
            // Each call builds a new ad object for the chosen zone, and nothing is kept between
            // calls.
            AdColonyVideoAd video = null;

            if (testing)
            {
                video = new AdColonyVideoAd(AdColonyHelper.TestingVideoZone);
            }
            else
            {
                video = new AdColonyVideoAd(AdColonyHelper.VideoZone);
            }

            if (video != null)
            {
                // The listener is attached only when one is given. Without it the ad still plays,
                // but no events are reported.
                if (adListener != null)
                    video.WithListener(adListener);
                
                video.Show();
            }
        }

        #endregion // Functions
    }
}
