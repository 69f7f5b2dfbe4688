/*
 * Receives BrandBoost SDK events through IBrandBoostCallbacks, logs each one, and forwards it to
 * the matching static delegate on BrandBoostHelper when a handler is set. It derives from
 * Java.Lang.Object so the instance can be handed to the Java SDK, which BrandBoostHelper.Create
 * does.
 */
using Com.Wildtangent.Brandboost;
using Delta.Utilities.Helpers;
using System;

namespace Delta.Platforms.MonoDroid.BrandBoost
{
    public delegate bool    BrandBoostReadyCallBack ();
    public delegate void    BrandBoostCallback      ();

    public class BrandBoostCallbacks: Java.Lang.Object, IBrandBoostCallbacks
    {
        public bool OnBrandBoostCampaignReady(string itemKey)
        {
            Log.Info("BrandBoost: OnCampaignReady");

            if (BrandBoostHelper.OnCampaignReady != null)
            {
                BrandBoostHelper.OnCampaignReady();
            }

            // Returns true whether or not a handler is set; the bool the handler returns is
            // discarded.
            return true;
        }

        public void OnBrandBoostHoverTapped()
        {
            Log.Info("BrandBoost: OnHoverTapped");

            if (BrandBoostHelper.OnHoverTapped != null)
            {
                BrandBoostHelper.OnHoverTapped();
            }
        }

        public void OnBrandBoostItemReady(string itemKey)
        {
            Log.Info("BrandBoost: OnItemReady");

            // The item is first reported as granted to the SDK, then the game's handler runs;
            // without a created SDK the grant is skipped but OnItemReady still fires.
            if (BrandBoostHelper.BrandBoost != null)
            {
                Log.Info("BrandBoost: ItemGranted");
                BrandBoostHelper.BrandBoost.ItemGranted(itemKey);
            }
            if (BrandBoostHelper.OnItemReady != null)
            {
                BrandBoostHelper.OnItemReady();
            }
        }

        /// <summary>
        /// The close reason is not passed on to OnClose.
        /// </summary>
        public void OnBrandBoostClosed(BrandBoostCallbacksClosedReason reason)
        {
            Log.Info("BrandBoost: OnClose");

            if (BrandBoostHelper.OnClose != null)
            {
                BrandBoostHelper.OnClose();
            }
        }
    }
}
