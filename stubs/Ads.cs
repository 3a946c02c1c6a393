// Stand-ins for the ad services' SDKs (GoogleMobileAds.Api and UnityEngine.Advertisements): plain
// ads that load at once and print a line for each call. No ad network is reached.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api {
	public enum AdPosition { Top, Bottom }
	public class AdSize {
		public static readonly AdSize SmartBanner = new AdSize();
	}
	public class AdRequest {
		public class Builder {
			public AdRequest Build() => new AdRequest();
		}
	}
	public class AdFailedToLoadEventArgs : EventArgs { }

	/// <summary>LoadAd raises OnAdLoaded; showing a full-screen ad raises OnAdOpening, then OnAdClosed.</summary>
	public class Ad {
		public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		protected string unitId;
		bool loaded;

		public void LoadAd(AdRequest request) {
			Debug.Log(GetType().Name + " loaded " + unitId);
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}
		public bool IsLoaded() => loaded;
		public void Show() {
			Debug.Log(GetType().Name + " shown " + unitId);
			if (this is BannerView) return;
			loaded = false;
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}
	public class BannerView : Ad {
		public BannerView(string adUnitId, AdSize size, AdPosition position) { unitId = adUnitId; }
		public void Hide() => Debug.Log("BannerView hidden " + unitId);
	}
	public class InterstitialAd : Ad {
		public InterstitialAd(string adUnitId) { unitId = adUnitId; }
	}
	public class RewardBasedVideoAd : Ad {
		public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
		public void LoadAd(AdRequest request, string adUnitId) {
			unitId = adUnitId;
			LoadAd(request);
		}
	}
}

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }
	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}
	/// <summary>Initialize makes an ad ready; Show reports Finished unless a test set NextResult.</summary>
	public static class Advertisement {
		static bool ready;
		public static ShowResult NextResult = ShowResult.Finished;
		public static void Initialize(string gameId, bool testMode) {
			Debug.Log("Advertisement initialized " + gameId);
			ready = true;
		}
		public static bool IsReady() => ready;
		public static void Show(ShowOptions options) {
			var result = NextResult;
			NextResult = ShowResult.Finished;
			Debug.Log("Advertisement shown: " + result);
			options.resultCallback(result);
		}
	}
}
