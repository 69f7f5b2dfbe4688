// Stand-in for the AdColony Android SDK binding (Com.Jirbo.Adcolony): video ads. Ads load
// nothing: an ad asked to show plays nothing. The SDK keeps its configuration (app id, client
// options, zones), whether it is paused, and the zones of the ads asked to show, oldest first
// (ShowAttempts), which the host may read.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;

namespace Com.Jirbo.Adcolony
{
	public class AdColony : Java.Lang.Object
	{
		static readonly List<string> showAttempts = new List<string>();

		public static string ClientOptions { get; private set; }
		public static string AppId { get; private set; }
		public static IList<string> ZoneIds { get; private set; }
		public static bool IsPaused { get; private set; }

		public static IList<string> ShowAttempts
		{
			get
			{
				lock (showAttempts)
				{
					return showAttempts.ToArray();
				}
			}
		}

		public static void Configure(Activity activity, string clientOptions, string appId, params string[] zoneIds)
		{
			ClientOptions = clientOptions;
			AppId = appId;
			ZoneIds = zoneIds;
		}

		public static void Pause()
		{
			IsPaused = true;
		}

		public static void Resume(Activity activity)
		{
			IsPaused = false;
		}

		internal static void AttemptShow(string zoneId)
		{
			lock (showAttempts)
			{
				showAttempts.Add(zoneId);
			}
		}
	}

	public interface IAdColonyAdListener : IJavaObject
	{
	}

	public class AdColonyVideoAd : Java.Lang.Object
	{
		public AdColonyVideoAd(string zoneId)
		{
			ZoneId = zoneId;
		}

		public string ZoneId { get; private set; }
		public IAdColonyAdListener Listener { get; private set; }

		public AdColonyVideoAd WithListener(IAdColonyAdListener listener)
		{
			Listener = listener;
			return this;
		}

		/// <summary>
		/// No ad loads, so nothing plays; the attempt is kept in AdColony.ShowAttempts.
		/// </summary>
		public void Show()
		{
			AdColony.AttemptShow(ZoneId);
		}
	}
}
