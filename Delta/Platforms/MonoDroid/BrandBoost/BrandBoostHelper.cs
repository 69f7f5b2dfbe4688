/*
 * Wraps one static BrandBoost SDK instance for an Android activity. Create builds it from the game
 * specification, the device's Android ID and a BrandBoostCallbacks instance. Every other member
 * checks that instance first and only logs a warning when it is missing. SDK events come back
 * through BrandBoostCallbacks, which invokes the public static delegates that the game assigns
 * here.
 */
using Android.Content;
using Android.OS;
using Android.Provider;
using Com.Wildtangent.Brandboost;
using Delta.Utilities.Helpers;

namespace Delta.Platforms.MonoDroid.BrandBoost
{
    public class BrandBoostHelper
    {
        private const string PartnerName = "YOUR_PARTNER_NAME";
        private const string SiteName = "YOUR_SITE_NAME";
        private const string GameName = "YOUR_GAME_NAME";

        /// <summary>
        /// Assigned by the game; BrandBoostCallbacks invokes each one only when it is non-null, so
        /// an unset delegate just means that event is ignored.
        /// </summary>
        public static BrandBoostReadyCallBack   OnCampaignReady;
        public static BrandBoostCallback        OnHoverTapped;
        public static BrandBoostCallback        OnItemReady;
        public static BrandBoostCallback        OnClose;

        /// <summary>
        /// Null until Create runs; later Create calls leave it unchanged and only log.
        /// </summary>
        internal static Com.Wildtangent.Brandboost.BrandBoost BrandBoost { get; private set; }

        public static bool IsCampaignAvailable
        {
            get
            {
                // Without a created SDK this returns false, so false can mean either no campaign
                // or no setup.
                if (BrandBoost != null)
                {
                    return BrandBoost.IsCampaignAvailable;
                }

                Log.Warning("BrandBoost is not created.");
                return false;
            }
        }

        /// <summary>
        /// Holds the last auto-hover flag sent to the SDK; Create sends false.
        /// </summary>
        public static bool IsAutoHover { get; private set; }

        internal static void Create(Android.App.Activity activity)
        {
            if (BrandBoost == null)
            {
                // The Android ID from secure settings becomes the device identifier given to the
                // SDK.
                string deviceIdentifier = Settings.Secure.GetString(activity.ContentResolver, Settings.Secure.AndroidId);

                IsAutoHover = false;

                BrandBoostCallbacks callbacks = new BrandBoostCallbacks();

                BrandBoost = new Com.Wildtangent.Brandboost.BrandBoost(activity, new GameSpecification(PartnerName, SiteName, GameName), deviceIdentifier, IsAutoHover, callbacks);
                // The hover is centered straight after construction, before any hover is shown.
                BrandBoost.SetHoverPosition(BrandBoostAPIPosition.Center);
            }
            else
            {
                Log.Warning("BrandBoost already created.");
            }
        }

        public static void SetAutoHover(bool autoHover)
        {
            if (BrandBoost != null)
            {
                // Updated only when the SDK exists, so calling this before Create leaves
                // IsAutoHover as it was.
                IsAutoHover = autoHover;
                BrandBoost.SetAutoHover(IsAutoHover);
            }
            else
            {
                Log.Warning("Call BrandBoostHelper.Create() befor.");
            }
        }

        public static void ShowHover()
        {
            if (BrandBoost != null)
            {
                BrandBoost.ShowHover(true);
            }
            else
            {
                Log.Warning("Call BrandBoostHelper.Create() befor.");
            }
        }

        public static void HideHover()
        {
            if (BrandBoost != null)
            {
                // Hiding uses the same SDK call as ShowHover, with the flag set to false.
                BrandBoost.ShowHover(false);
            }
            else
            {
                Log.Warning("Call BrandBoostHelper.Create() befor.");
            }
        }

        public static void Launch()
        {
            if( BrandBoost != null )
            {
                BrandBoost.Launch();
            }
            else
            {
                Log.Warning("BrandBoost is not created.");
            }
        }

        public static string RetrieveItemKey()
        {
            if (BrandBoost != null)
            {
                return BrandBoost.RetrieveItemKey();
            }
            else
            {
                Log.Warning("BrandBoost is not created.");
            }

            // An empty string is returned when the SDK has not been created.
            return "";
        }
    }
}
