// Stand-in for Xamarin.GooglePlayServices.Ads (Google Mobile Ads: Android.Gms.Ads,
// .Initialization, .Interstitial). Ads load nothing: every load request is counted and answered
// with a "No fill." LoadAdError, delivered on the UI thread as the SDK does (run by
// Application.RunPendingUiActions).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Gms.Ads.Initialization;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Gms.Ads
{
	public class AdError : Java.Lang.Object
	{
		public const string SdkDomain = "com.google.android.gms.ads";

		public AdError(int code, string message, string domain)
		{
			Code = code;
			Message = message;
			Domain = domain;
		}

		public int Code { get; private set; }
		public string Message { get; private set; }
		public string Domain { get; private set; }

		public override string ToString()
		{
			return "{ Code: " + Code + ", Message: " + Message + ", Domain: " + Domain + " }";
		}
	}

	public class LoadAdError : AdError
	{
		public const int ErrorCodeNoFill = 3;

		public LoadAdError(int code, string message, string domain) : base(code, message, domain) { }

		internal static LoadAdError NoFill()
		{
			return new LoadAdError(ErrorCodeNoFill, "No fill.", SdkDomain);
		}
	}

	public class AdRequest : Java.Lang.Object
	{
		AdRequest() { }

		public class Builder : Java.Lang.Object
		{
			public Builder() { }

			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdSize : Java.Lang.Object
	{
		public AdSize(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }

		public static AdSize Banner { get { return new AdSize(320, 50); } }
		public static AdSize FullBanner { get { return new AdSize(468, 60); } }
		public static AdSize LargeBanner { get { return new AdSize(320, 100); } }
		public static AdSize Leaderboard { get { return new AdSize(728, 90); } }
		public static AdSize MediumRectangle { get { return new AdSize(300, 250); } }

		public override string ToString()
		{
			return Width + "x" + Height + "_as";
		}
	}

	public abstract class AdListener : Java.Lang.Object
	{
		public virtual void OnAdFailedToLoad(LoadAdError error) { }
		public virtual void OnAdLoaded() { }
	}

	/// <summary>
	/// A banner view. LoadAd counts the request (LoadRequestCount); no ad ever loads.
	/// </summary>
	public class AdView : ViewGroup
	{
		string adUnitId;

		public AdView(Context context) : base(context) { }

		/// <summary>
		/// Can be set once, as in the SDK.
		/// </summary>
		public string AdUnitId
		{
			get { return adUnitId; }
			set
			{
				if (adUnitId != null)
				{
					throw new Java.Lang.IllegalStateException("The ad unit ID can only be set once on AdView.");
				}
				adUnitId = value;
			}
		}

		public AdSize AdSize { get; set; }
		public AdListener AdListener { get; set; }
		public int LoadRequestCount { get; private set; }
		public bool IsAdLoaded { get { return false; } }

		public void LoadAd(AdRequest adRequest)
		{
			if (AdSize == null || adUnitId == null)
			{
				throw new Java.Lang.IllegalStateException("The ad size and ad unit ID must be set before loadAd is called.");
			}
			LoadRequestCount++;
			AdListener listener = AdListener;
			if (listener != null)
			{
				Android.App.Application.PostToUiThread(() => listener.OnAdFailedToLoad(LoadAdError.NoFill()));
			}
		}

		/// <summary>
		/// These do nothing in this stub, whereas the SDK's AdView pauses, resumes and releases the
		/// banner's web view.
		/// </summary>
		public void Pause() { }
		public void Resume() { }
		public void Destroy() { }
	}

	public class MobileAds : Java.Lang.Object
	{
		public static bool IsInitialized { get; private set; }

		/// <summary>
		/// Only records the flag in this stub; the SDK's Initialize also starts the ads SDK itself.
		/// </summary>
		public static void Initialize(Context context)
		{
			IsInitialized = true;
		}

		/// <summary>
		/// The listener hears, on the UI thread, that no adapter was started.
		/// </summary>
		public static void Initialize(Context context, IOnInitializationCompleteListener listener)
		{
			IsInitialized = true;
			if (listener != null)
			{
				Android.App.Application.PostToUiThread(() => listener.OnInitializationComplete(new InitializationStatus()));
			}
		}

		sealed class InitializationStatus : Java.Lang.Object, IInitializationStatus
		{
			public IDictionary<string, IAdapterStatus> AdapterStatusMap
			{
				get { return new Dictionary<string, IAdapterStatus>(); }
			}
		}
	}
}

namespace Android.Gms.Ads.Initialization
{
	public interface IAdapterStatus : IJavaObject
	{
	}

	public interface IInitializationStatus : IJavaObject
	{
		IDictionary<string, IAdapterStatus> AdapterStatusMap { get; }
	}

	public interface IOnInitializationCompleteListener : IJavaObject
	{
		void OnInitializationComplete(IInitializationStatus status);
	}
}

namespace Android.Gms.Ads.Interstitial
{
	/// <summary>
	/// Only the failure callback exists in this stub; the SDK's callback also has OnAdLoaded, which
	/// receives the loaded InterstitialAd.
	/// </summary>
	public abstract class InterstitialAdLoadCallback : Java.Lang.Object
	{
		public virtual void OnAdFailedToLoad(LoadAdError p0) { }
	}

	/// <summary>
	/// A full-screen ad. No ad loads here: Load counts the request (LoadRequestCount) and the
	/// callback gets OnAdFailedToLoad on the UI thread.
	/// </summary>
	public abstract class InterstitialAd : Java.Lang.Object
	{
		static int loadRequestCount;

		public static int LoadRequestCount
		{
			get { return loadRequestCount; }
		}

		public abstract string AdUnitId { get; }
		public abstract void Show(Activity activity);

		public static void Load(Context context, string adUnitId, AdRequest adRequest, InterstitialAdLoadCallback loadCallback)
		{
			if (context == null || adUnitId == null || adRequest == null || loadCallback == null)
			{
				throw new Java.Lang.IllegalArgumentException("Context, ad unit ID, request and callback cannot be null.");
			}
			System.Threading.Interlocked.Increment(ref loadRequestCount);
			Android.App.Application.PostToUiThread(() => loadCallback.OnAdFailedToLoad(LoadAdError.NoFill()));
		}
	}
}
