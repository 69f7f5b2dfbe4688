// Stand-in for WildTangent's BrandBoost SDK binding (Com.Wildtangent.Brandboost): sponsored
// items shown in a hover. Ads load nothing: no campaign is ever available, so the hover never
// shows and there is no item to retrieve. The object keeps what the game set on it.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Runtime;

namespace Com.Wildtangent.Brandboost
{
	public enum BrandBoostAPIPosition
	{
		Center = 0,
	}

	public enum BrandBoostCallbacksClosedReason
	{
	}

	public class GameSpecification : Java.Lang.Object
	{
		public GameSpecification(string partnerName, string siteName, string gameName)
		{
			PartnerName = partnerName;
			SiteName = siteName;
			GameName = gameName;
		}

		public string PartnerName { get; private set; }
		public string SiteName { get; private set; }
		public string GameName { get; private set; }
	}

	public interface IBrandBoostCallbacks : IJavaObject
	{
		bool OnBrandBoostCampaignReady(string itemKey);
		void OnBrandBoostHoverTapped();
		void OnBrandBoostItemReady(string itemKey);
		void OnBrandBoostClosed(BrandBoostCallbacksClosedReason reason);
	}

	public class BrandBoost : Java.Lang.Object
	{
		readonly List<string> grantedItems = new List<string>();

		public BrandBoost(Activity activity, GameSpecification gameSpec, string deviceId, bool autoHover, IBrandBoostCallbacks callbacks)
		{
			Activity = activity;
			GameSpecification = gameSpec;
			DeviceId = deviceId;
			AutoHover = autoHover;
			Callbacks = callbacks;
		}

		public Activity Activity { get; private set; }
		public GameSpecification GameSpecification { get; private set; }
		public string DeviceId { get; private set; }
		public IBrandBoostCallbacks Callbacks { get; private set; }
		public bool AutoHover { get; private set; }
		public BrandBoostAPIPosition HoverPosition { get; private set; }
		public bool IsHoverShown { get; private set; }

		/// <summary>
		/// No campaign loads here.
		/// </summary>
		public bool IsCampaignAvailable
		{
			get { return false; }
		}

		public IList<string> GrantedItems
		{
			get { return grantedItems.ToArray(); }
		}

		public void SetAutoHover(bool b)
		{
			AutoHover = b;
		}

		public void SetHoverPosition(BrandBoostAPIPosition p)
		{
			HoverPosition = p;
		}

		/// <summary>
		/// The hover shows only with a campaign.
		/// </summary>
		public void ShowHover(bool b)
		{
			IsHoverShown = b && IsCampaignAvailable;
		}

		/// <summary>
		/// Opens the campaign; without one nothing opens.
		/// </summary>
		public void Launch()
		{
		}

		/// <summary>
		/// The key of the campaign's item, null without a campaign.
		/// </summary>
		public string RetrieveItemKey()
		{
			return null;
		}

		public void ItemGranted(string itemKey)
		{
			grantedItems.Add(itemKey);
		}
	}
}
