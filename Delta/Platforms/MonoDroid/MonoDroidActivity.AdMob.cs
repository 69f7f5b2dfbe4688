/*
 * Shows, hides and reloads the bottom banner ad that SetupActivity builds. Each change is posted
 * to the UI thread through Current, because Android views may only be changed on that thread.
 */
using Android.App;
using Android.Gms.Ads;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using BralaVan;

using Delta.Platforms.MonoDroid.AdMob;

namespace Delta.Platforms.MonoDroid
{
    public partial class MonoDroidActivity
    {        
        void InitializeAdvertising()
		{
		}

        public static void AdMobRefresh()
        {
            // No reload happens in the first 10 seconds of Time.Seconds or in an ad-free build;
            // for example, a call at 8 s returns at once.
            if (Time.Seconds <= 10 || SoulcraftVersionInfo.SoulcraftVersion.IsAdFree) return;

            Current.RunOnUiThread(() => {
                AdMobView.LoadAd(new AdRequest.Builder().Build());
            });
        }

        public static void ShowAd()
        {
            if (SoulcraftVersionInfo.SoulcraftVersion.IsAdFree) return;

            Current.RunOnUiThread(() =>
            {
                AdMobViewLayout.Visibility = ViewStates.Visible;
            });
        }

        /// <summary>
        /// Hiding runs even in an ad-free build, where the layout stays invisible anyway because
        /// ShowAd returns early there.
        /// </summary>
        public static void HideAd()
        {
            Current.RunOnUiThread(() =>
            {
                AdMobViewLayout.Visibility = ViewStates.Invisible;
            });
        }
    }
}
