/*
 * Wraps the Google Mobile Ads banner, interstitial and rewarded video. Load must run after
 * ManagerAds.Instance holds AdsInfor, because each request reads its unit IDs and the banner
 * position from there. Callbacks log to Debug and Google Analytics, record load failures in public
 * flags, and forward clicks (the leaving-application event) to the optional delegates. A failed
 * banner is reloaded on the next ShowBanner, and each closed interstitial immediately requests the
 * next one.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class GoogleAds : MonoBehaviour {

	/// <summary>
	/// Set in Awake by the last instance to wake; ManagerAds reaches the ads through it and treats
	/// null as ads not yet set up.
	/// </summary>
	public static GoogleAds Instance;
	 private BannerView bannerView;
     private AdSize adSize;
     private InterstitialAd interstitial;
     private RewardBasedVideoAd rewardBasedVideo;
     private bool isBannerLoaded = false;
	public bool isFullLoadFailed = false;
	public bool isBannerLoadFailed = false;
	public bool isVieoLoadFailed = false;

	public delegate void AdsClickDelegete();
	public AdsClickDelegete OnBannerClick;
	public AdsClickDelegete OnFullClick;
	public AdsClickDelegete OnVideoClick;

	/// <summary>
	/// True while an interstitial request is in flight; RequestInterstitial returns early while it
	/// is set, and only the loaded and failed callbacks clear it.
	/// </summary>
	public bool IsFullLoading;

	void Awake()
    {
        Instance = this;
    }

    public void Load(bool isVideoAds = false)
    {
        RequestBanner();
        RequestInterstitial();
        if (isVideoAds)
        {
            // The rewarded video object is only assigned here, so IsVideoReady, ShowVideo and
            // RequestRewardBasedVideo need Load(true) to have run first.
            rewardBasedVideo = RewardBasedVideoAd.Instance;
            RequestRewardBasedVideo();
        }
    }
     public void RequestBanner()
    {
        bannerView  = new BannerView(ManagerAds.Instance.AdsInfor.admobBannerID, AdSize.SmartBanner, ManagerAds.Instance.BannerPosition);
        bannerView.OnAdLeavingApplication += BannerLeavingApplication;
        bannerView.OnAdFailedToLoad += BannerFailedToLoad;
        bannerView.OnAdClosed += BannerClosed;
        bannerView.OnAdLoaded += BannerLoaded;
        bannerView.OnAdOpening += BannerOpening;

        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
    }

    /// <summary>
    /// Reuses the BannerView built by RequestBanner, so RequestBanner must have run first.
    /// </summary>
    public void ReRequestBanner()
    {

        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);

    }



    public bool IsBannerLoaded()
    {
        return isBannerLoaded;
    }
    #region Banner callback handlers
    void BannerOpening(object sender, System.EventArgs e)
    {
        Debug.Log("Admob banner opening");
        GaLog("Admob banner", "Opening");
    }
    void BannerLoaded(object sender, System.EventArgs e)
    {
        Debug.Log("Admob banner loaded");
        GaLog("Admob banner", "Loading");
        isBannerLoaded = true;
    }
    void BannerClosed(object sender, System.EventArgs e)
    {
        Debug.Log("Admob banner closed");
        GaLog("Admob banner", "Close");
    }
    void BannerLeavingApplication(object sender, System.EventArgs e)
    {
        Debug.Log("Admob banner leaving application");
        GaLog("Admob banner", "LeavingApplication");
        if (OnBannerClick != null)
            OnBannerClick();
    }
    void BannerFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        Debug.Log("Admob banner load failed");
        GaLog("Admob banner", "FailedToLoad");
        isBannerLoadFailed = true;
    }
    public void ShowBanner()
    {
        bannerView.Show();
        // A failed banner is shown and then reloaded with a fresh request; the flag is cleared
        // before the request so that a new failure sets it again.
        if (isBannerLoadFailed)
        {
            isBannerLoadFailed = false;
            AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
        }
    }
    public void HideBanner()
    {
		print("Hiden");
        bannerView.Hide();
    }
    #endregion
    #region Interstitial callback handlers
    private void RequestInterstitial()
    {
        if(IsFullLoading) return;
		IsFullLoading = true;
		// Each request builds a new InterstitialAd with its own handlers, replacing the previous
		// object.
		interstitial = new InterstitialAd(ManagerAds.Instance.AdsInfor.admobPopupID);
		// callback
		interstitial.OnAdClosed += OnFullClosed;
		interstitial.OnAdLeavingApplication += OnFullLeavingApplication;
		interstitial.OnAdOpening += OnFullOpening;
		interstitial.OnAdFailedToLoad += OnFullFailedToLoad;
		interstitial.OnAdLoaded += OnFullLoaded;
		AdRequest request = new AdRequest.Builder().Build();
		interstitial.LoadAd(request);
    }
    public bool IsFullReady()
    {
        return interstitial.IsLoaded();
    }
    public bool IsVideoReady()
    {
        return rewardBasedVideo.IsLoaded();
    }

    void OnFullLoaded(object sender, System.EventArgs e)
    {
		IsFullLoading = false;
        Debug.Log("Admob full loaded");
        GaLog("Admob full", "Loaded");
    }

	void OnFullFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
		IsFullLoading = false;
		Debug.Log("Admob full failed to load");
        GaLog("Admob full", "FailedToLoad");
        isFullLoadFailed = true;
    }

    void OnFullOpening(object sender, System.EventArgs e)
    {
		Debug.Log("Admob full opening");
        GaLog("Admob full", "Opening");


    }

    void OnFullLeavingApplication(object sender, System.EventArgs e)
    {
        Debug.Log("Admob full leaving application");
        GaLog("Admob full", "LeavingApplication");

        if (OnFullClick != null)
            OnFullClick();
    }
    void OnFullClosed(object sender, System.EventArgs e)
    {
        Debug.Log("Admob full closed");
        GaLog("Admob full", "Close");
        // Requests the next interstitial so one can be ready for the following ShowFull; this is
        // not blocked because the loaded or failed callback has already cleared IsFullLoading.
        RequestInterstitial();
    }

	public void ShowFull()
	{
		if (interstitial.IsLoaded())
		{
			interstitial.Show();
		} else
		{
			// When nothing is loaded, an ad is requested instead and nothing is shown on this
			// call.
			RequestInterstitial();
		}
	}
	#endregion

    #region RequestRewardBasedVideo
    public void RequestRewardBasedVideo()
    {
        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, ManagerAds.Instance.AdsInfor.admobVideoID);
    }

    public void ShowVideo()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
        else
        {
            RequestRewardBasedVideo();
        }
    }


    #endregion

    #region EventTracking
    public void GaLog(string eventCategory, string eventAction)
    {
        GoogleAnalyticsV4.instance.LogEvent(eventCategory, eventAction, string.Empty, 0);
    }
    #endregion


}
