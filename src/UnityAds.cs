/*
 * Unity Ads video wrapper. The game ID is read from ManagerAds in Awake, so ManagerAds must hold
 * AdsInfor before this component is added.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;


public class UnityAds : MonoBehaviour
{

	public Action OnWatchComplete;
    public static UnityAds Instance;
	string gameId = "YOUR_UNITY_ADS_GAME_ID";
	public bool loadFailed = false;
	void Awake()
	{
		Instance = this;
		gameId = ManagerAds.Instance.AdsInfor.unityAdsID;
	}
	void Start()
	{
		LoadAds();
	}
    public void LoadAds()
    {
		loadFailed = false;
	   Advertisement.Initialize(gameId, false);
    }

	public bool IsReady()
	{
		return Advertisement.IsReady();
	}

    /// <summary>
    /// Returns true only when a video starts; after a failed show it reinitializes and returns
    /// false without trying to show.
    /// </summary>
    public bool ShowVideo()
	{
		if (loadFailed)
		{
			LoadAds();
			return false;
		}
		
		if (Advertisement.IsReady())
		{
			Advertisement.Show(new ShowOptions {resultCallback = HandleShowResult });
            return true;
        }
        return false;
    }

    private void HandleShowResult(ShowResult result)
    {
        // Only a finished video runs OnWatchComplete. A skip gives nothing, and a failure makes
        // the next ShowVideo reinitialize.
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Video completed. User rewarded  credits.");
				OnComplete();
                break;
            case ShowResult.Skipped:
                Debug.LogWarning("Video was skipped.");
				break;
            case ShowResult.Failed:
				loadFailed = true;
                Debug.LogError("Video failed to show.");
				break;
        }
    }
    private void OnComplete()
    {
        if (OnWatchComplete != null)
        {
            OnWatchComplete();
        }
    }
}
