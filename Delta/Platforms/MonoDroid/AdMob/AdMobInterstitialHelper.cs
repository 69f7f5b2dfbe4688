/*
 * Wraps AdMob interstitial ads in static state. Create initializes the Mobile Ads SDK and stores
 * the activity, ad unit id, one shared request and one callback object, so it must run before the
 * other methods. LoadNextAd starts an asynchronous load, and the callback stores the finished ad
 * in interstitialAd. Show runs on the UI thread and either displays that stored ad once and clears
 * it, or starts another load when none is ready.
 */
using System;
using Android.App;
using Android.Gms.Ads;
using Android.Gms.Ads.Initialization;
using Android.Gms.Ads.Interstitial;
using Android.OS;
using Android.Runtime;

namespace Delta.Platforms.MonoDroid.AdMob
{
    public static class AdMobInterstitialHelper
    {
        private static Activity Activity;
        private static AdRequest adRequest;
        private static string adUnitId;
        private static InterstitialCallback callback;
        /// <summary>
        /// Holds the most recently loaded ad; it is null before any load finishes, while a load is
        /// pending and after a show.
        /// </summary>
        private static InterstitialAd interstitialAd;
        public static bool isInterstitialAdActive;

        public static void Create(Activity activity, string publisherId)
        {
            MobileAds.Initialize(activity);
            Activity = activity;
            adUnitId = publisherId;
            callback = new InterstitialCallback();
            MobileAds.Initialize(activity, callback);
            adRequest = new AdRequest.Builder().Build();
        }

        public static void LoadNextAd()
        {
            // Cleared first so Show cannot display an older ad while this load is in flight; the
            // callback fills it again.
            interstitialAd = null;
            InterstitialAd.Load(Activity, adUnitId, adRequest, callback);
        }

        public static void Show()
        {
            // Ensure that we are running this on the main thread
            MonoDroidActivity.Current.RunOnUiThread(() =>
            {
                // Null means no ad has finished loading since the last LoadNextAd or Show.
                if (interstitialAd != null)
                {
                    isInterstitialAdActive = true;
                    interstitialAd.Show(Activity);
                    // Cleared so the same ad is not shown twice; the next Show will start a load
                    // instead.
                    interstitialAd = null;
                }
                else
                {
                    // Retry ad loading once if the ad hasn't finished loading
                    LoadNextAd();
                }
            }
            );
        }

        /// <summary>
        /// Binds the Java onAdLoaded method by hand. The Register attribute names
        /// GetOnAdLoadedHandler as the connector, which returns a cached delegate wrapping
        /// n_onAdLoaded. Java calls that delegate with raw handles, which are turned into managed
        /// objects before the virtual OnAdLoaded runs.
        /// </summary>
        public abstract class FixNameConflictInterstitialCallback : InterstitialAdLoadCallback
        {
            private static Delegate cb_onAdLoaded;

            [Register("onAdLoaded", "(Lcom/google/android/gms/ads/interstitial/InterstitialAd;)V", "GetOnAdLoadedHandler")]
            public virtual void OnAdLoaded(InterstitialAd interstitialAd)
            {
            }

            private static Delegate GetOnAdLoadedHandler()
            {
                if (cb_onAdLoaded == null)
                {
                    cb_onAdLoaded = JNINativeWrapper.CreateDelegate(new Action<IntPtr, IntPtr, IntPtr>(n_onAdLoaded));
                }

                return cb_onAdLoaded;
            }

            private static void n_onAdLoaded(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
            {
                // Both handles stay owned by Java (DoNotTransfer), and the instance is resolved as
                // InterstitialCallback, so the registered callback object must be of that type.
                InterstitialCallback thisCallback = Java.Lang.Object.GetObject<InterstitialCallback>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                InterstitialAd loadedAd = Java.Lang.Object.GetObject<InterstitialAd>(native_p0, JniHandleOwnership.DoNotTransfer);
                thisCallback.OnAdLoaded(loadedAd);
            }
        }

        public class InterstitialCallback : FixNameConflictInterstitialCallback, IOnInitializationCompleteListener
        {
            public override void OnAdLoaded(InterstitialAd setInterstitialAd)
            {
                // Stores the ad; Show displays it.
                interstitialAd = setInterstitialAd;
                base.OnAdLoaded(setInterstitialAd);
            }

            public override void OnAdFailedToLoad(LoadAdError error)
            {
                base.OnAdFailedToLoad(error);
            }

            public void OnInitializationComplete(IInitializationStatus status)
            {
            }
        }
    }
}
