// Stand-in for the game's Java helper over the Tapjoy SDK (the Java class
// delta.platforms.monodroid.TapJoyHelper, reached through JNIEnv): display ads, full-screen ads
// and the offer wall. Ads load nothing: no ad or offer wall is ever shown. The helper keeps what
// the game gave it (context, logging, the layout for the ad view, the user id) and whether its ad
// view is hidden, for the host to read.
using System;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Com.Tapjoy
{
	[Register("delta/platforms/monodroid/TapJoyHelper")]
	public static class TapJoyHelper
	{
		public static Context Context { get; private set; }
		public static bool LoggingEnabled { get; private set; }
		public static LinearLayout ParentLayout { get; private set; }
		public static string UserId { get; private set; }
		public static bool IsAdViewHidden { get; private set; }

		[Register("Create", "(Landroid/content/Context;ZLandroid/widget/LinearLayout;)V", "")]
		public static void Create(Context context, bool enableLogging, LinearLayout setParentLayout)
		{
			Context = context;
			LoggingEnabled = enableLogging;
			ParentLayout = setParentLayout;
		}

		[Register("SetUserID", "(Ljava/lang/String;)V", "")]
		public static void SetUserID(string userId)
		{
			UserId = userId;
		}

		/// <summary>
		/// Shows the display ad in the ad view: no ad loads, so none shows.
		/// </summary>
		[Register("ShowDisplayAd", "()Z", "")]
		public static bool ShowDisplayAd()
		{
			return false;
		}

		[Register("ShowFullscreenAd", "()Z", "")]
		public static bool ShowFullscreenAd()
		{
			return false;
		}

		[Register("HideAdView", "()V", "")]
		public static void HideAdView()
		{
			IsAdViewHidden = true;
		}

		/// <summary>
		/// The offer wall loads from Tapjoy's servers, which are not reached here.
		/// </summary>
		[Register("ShowOfferwall", "()Z", "")]
		public static bool ShowOfferwall()
		{
			return false;
		}
	}
}
