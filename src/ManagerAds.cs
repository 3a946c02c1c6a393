/*
 * Persistent singleton that fetches app and ad configuration, caches it as XML files and then
 * starts the ad, analytics and push services. LoadData decides whether to refresh. On first run,
 * or when the last refresh is over a day old, it downloads the API XML. It uses the copy bundled
 * in Resources when offline or when the download or parse fails. LoadXML parses the XML into
 * AppInfor, AdsInfor and Mores and writes each to disk, and Init reads the files back and builds
 * the services. The static wrappers do nothing until an instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

public class ManagerAds : MonoBehaviour {
	public static ManagerAds Instance;
	public bool UseUnityAds;
	public AppInfor AppInfor;
	public AdsInfor AdsInfor;
	public bool IsNetworkAvaible;
	public List<MoreGameInfor> Mores;
	public GUIStyle InforStyle;

	public string UrlAPI = string.Empty;

	public bool UseMoreGame = true;
	public bool UseAdmobVideo = true;
	public AdPosition BannerPosition = AdPosition.Bottom;
	public BannerSize BannerSize = BannerSize.SmartBanner;
	public bool IsShowBanner = true;

	private const string ApiDataKey = "ApiData";
	private const string AppInforKey = "AppInfor";
	private const string AdsInforKey = "AdsInfor";
	private const string MoreGameKey = "MoreGame";

	[ContextMenu("DeleteAllPlayerPref")]
	public void DeleteAllPlayerPref()
	{
		PlayerPrefs.DeleteAll();
	}

	public void Awake()
	{
		// A second copy, such as one in a reloaded scene, destroys itself so the first instance
		// and the services it built remain.
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		Instance = this;
		UseMoreGame = true;
		UseUnityAds = true;
		StartCoroutine(LoadData());
	}
	public IEnumerator LoadData()
	{
		// The saved string is the time of the last refresh attempt; an empty result means none has
		// been recorded.
		string DetaTimeAffer = PlayerPrefs.GetString("DateTimeAffer");
		if (DetaTimeAffer == string.Empty)
		{
			Debug.Log("first init data");
			// The timestamp is written before the fetch, so a failed download is not retried until
			// the next refresh window.
			PlayerPrefs.SetString("DateTimeAffer", System.DateTime.Now.ToString());
			IsNetworkAvaible = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
			if (IsNetworkAvaible)
			{
				StartCoroutine(LoadDataAdsFromServer());
			}
			else
			{
				print("Network not avaible");
				// Offline with a cached file missing, the bundled ApiData XML is parsed instead.
				// StartCoroutine runs LoadXML up to its first yield immediately, so its files
				// exist before Init below reads them.
				if (FileController.ReadFile<AppInfor>(AppInforKey) == null
					|| FileController.ReadFile<AdsInfor>(AdsInforKey) == null)
				{
					StartCoroutine(LoadXML(FileController.ReadFromResource(ApiDataKey)));
				}
				StartCoroutine(Init());
			}
		}
		else
		{
			System.DateTime DateTimeBefer = System.Convert.ToDateTime(DetaTimeAffer);
			System.DateTime DateTimeNow = System.DateTime.Now;
			// TimeSpan.Days counts whole days. After 1 day 23 hours Days is 1 and the cache is
			// used; after 2 days Days is 2 and the API is fetched.
			if ((DateTimeNow - DateTimeBefer).Days > 1)
			{
				Debug.Log("update API data");
				PlayerPrefs.SetString("DateTimeAffer", DateTimeNow.ToString());
				IsNetworkAvaible = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
				if (IsNetworkAvaible)
				{
					StartCoroutine(LoadDataAdsFromServer());
				}
				else
				{
					print("Network not avaible");
					if (FileController.ReadFile<AppInfor>(AppInforKey) == null
						|| FileController.ReadFile<AdsInfor>(AdsInforKey) == null)
					{
						StartCoroutine(LoadXML(FileController.ReadFromResource(ApiDataKey)));
					}
					StartCoroutine(Init());
				}
			}
			else
			{
				Debug.Log("Load data from device");
				StartCoroutine(Init());
			}
		}
		yield return null;
	}

	[ContextMenu("Update API")]
	public void UpdateAPI()
	{
		StartCoroutine(LoadDataAdsFromServer());
	}

	private IEnumerator LoadDataAdsFromServer()
	{
		UrlAPI = Resources.Load<TextAsset>("apiLink").text;
		WWW www = new WWW(UrlAPI);
		yield return www;
		if (www.error == null)
		{
			print("API load thanh cong!");
			try
			{
				// Run here, not as a coroutine, so that a parse error reaches the catch.
				LoadXML(www.text).MoveNext();
			}
			catch (System.Exception)
			{
				print("API load failed!");
				// AppInfor is written to disk before the ads section is parsed, so a failure part
				// way through can leave a new AppInfor file; the bundled parse here rewrites the
				// files.
				StartCoroutine(LoadXML(FileController.ReadFromResource(ApiDataKey)));
			}
		}
		else
		{
			print("API load failed!");
			StartCoroutine(LoadXML(FileController.ReadFromResource(ApiDataKey)));
		}
		StartCoroutine(Init());
	}

	/// <summary>
	/// Parses the API XML. A missing app_info, ads, admob or unity_ads node, or a missing name,
	/// package, analytics, notify_api, notify_token, banner, popup, video or app_id, throws
	/// NullReferenceException. Malformed text throws from LoadXml. Only facebook_name and
	/// facebook_appid are optional; they keep their old values when absent.
	/// </summary>
	private IEnumerator LoadXML(string data)
	{
		XmlDocument xDoc = new XmlDocument();
		xDoc.LoadXml(data);

		var app_info = xDoc.DocumentElement.SelectSingleNode("app_info");
		//AppInfor
		this.AppInfor.name = app_info.SelectSingleNode("name").InnerText;
		this.AppInfor.package = app_info.SelectSingleNode("package").InnerText;
		this.AppInfor.analytics = app_info.SelectSingleNode("analytics").InnerText;
		if (app_info.SelectSingleNode("facebook_name") != null)
		{
			this.AppInfor.facebook_name = app_info.SelectSingleNode("facebook_name").InnerText;
		}
		if (app_info.SelectSingleNode("facebook_appid") != null)
		{
			this.AppInfor.facebook_appid = app_info.SelectSingleNode("facebook_appid").InnerText;
		}
		this.AppInfor.notify_api = app_info.SelectSingleNode("notify_api").InnerText;
		this.AppInfor.notify_token = app_info.SelectSingleNode("notify_token").InnerText;
		//Save appinfor
		FileController.CreateFile<AppInfor>(AppInforKey, this.AppInfor);
		//ads_info
		var ads_info = xDoc.DocumentElement.SelectSingleNode("ads");
		// admob
		this.AdsInfor.admobBannerID = ads_info.SelectSingleNode("admob").SelectSingleNode("banner").InnerText;
		this.AdsInfor.admobPopupID = ads_info.SelectSingleNode("admob").SelectSingleNode("popup").InnerText;
		this.AdsInfor.admobVideoID = ads_info.SelectSingleNode("admob").SelectSingleNode("video").InnerText;
		// unity ads;
		this.AdsInfor.unityAdsID = ads_info.SelectSingleNode("unity_ads").SelectSingleNode("app_id").InnerText;
		//Save ads_info
		FileController.CreateFile<AdsInfor>(AdsInforKey, this.AdsInfor);

		// moregame
		var moregame = xDoc.DocumentElement.SelectSingleNode("moregame");
		if (moregame == null)
		{
			UseMoreGame = false;
			Debug.Log("moregame null");
		}
		else
		{
			XmlNodeList nodes = moregame.SelectNodes("item");
			// Fewer than two items turns the more-games panel off and leaves Mores unchanged.
			if (nodes == null || nodes.Count < 2)
			{
				UseMoreGame = false;
				Debug.Log("moregame < 2");
			}
			else
			{
				UseMoreGame = true;
				Mores = new List<MoreGameInfor>();
				int index = 0;
				foreach (XmlNode node in nodes)
				{
					// Index follows XML order and names the image: the third item gets Index 2 and
					// ResourceName moreGameImage2.
					Mores.Add(new MoreGameInfor()
					{
						Index = index,
						GameName = node.SelectSingleNode("name").InnerText,
						GameLink = node.SelectSingleNode("link").InnerText,
						GameIcon = node.SelectSingleNode("images").InnerText,
						ResourceName = "moreGameImage" + index
					});
					index++;
				}
			}
		}

		//Save moregame
		FileController.CreateFile<List<MoreGameInfor>>(MoreGameKey, Mores);

		yield return null;
	}

	public IEnumerator Init()
	{
		this.AppInfor = FileController.ReadFile<AppInfor>(AppInforKey);
		this.AdsInfor = FileController.ReadFile<AdsInfor>(AdsInforKey);
		Mores = FileController.ReadFile<List<MoreGameInfor>>(MoreGameKey);
		// A fetch that turned more games off saved no list.
		UseMoreGame = Mores != null && Mores.Count >= 2;
		// In play mode the services are built; outside it, only the more-game images are
		// downloaded into the project's Resources folder.
		if (Application.isPlaying)
		{
			if (AdsInfor.unityAdsID != string.Empty)
			{
				UseUnityAds = true;
			}
			if (UseUnityAds)
			{
				// AddComponent runs UnityAds.Awake at once, which reads AdsInfor.unityAdsID from
				// this instance, so AdsInfor must already be loaded here.
				UnityAds unityAds = gameObject.AddComponent<UnityAds>();
				unityAds.LoadAds();
			}
			if (UseMoreGame)
			{
				// The prefab comes from Resources under the MoreGame name and is parented to this
				// persistent object so it survives scene loads.
				GameObject GO_MoreGamePrefab = Instantiate(Resources.Load<GameObject>(MoreGameKey).gameObject);
				MoreGame moreGame = GO_MoreGamePrefab.GetComponent<MoreGame>();
				moreGame.LoadMoreGame(Mores);
				moreGame.transform.SetParent(transform);
			}
			//load analytics
			GoogleAnalyticsV4 GA = this.transform.GetChild(0).GetComponent<GoogleAnalyticsV4>();
			GA.androidTrackingCode = AppInfor.analytics;
			GA.IOSTrackingCode = AppInfor.analytics;
			GA.otherTrackingCode = AppInfor.analytics;
			GA.productName = AppInfor.name;
			GA.bundleIdentifier = AppInfor.package;
			GA.gameObject.SetActive(true);

			GoogleAnalyticsV4.instance.LogScreen("Start game");

			gameObject.AddComponent<GoogleAds>().Load(UseAdmobVideo);

			OneSignalControl control = gameObject.AddComponent<OneSignalControl>();
			// notify_token is passed as the push app ID and notify_api as the project number.
			control.StartPush(AppInfor.notify_token, AppInfor.notify_api);
		}
		else
		{
			if (UseMoreGame) LoadMoreGame(Mores);
		}
		yield return null;
	}

	public void LoadMoreGame(List<MoreGameInfor> moreGames)
	{
		// Every file in MoregameImages is deleted first so images from an earlier list do not
		// remain.
		DirectoryInfo directoryInfor = new DirectoryInfo(Path.Combine(Application.dataPath, "AdsSDK/Resources/MoregameImages"));
		FileInfo[] files = directoryInfor.GetFiles();
		foreach (FileInfo file in files)
		{
			file.Delete();
		}

		for (int i = 0; i < moreGames.Count; i++)
		{
			StartCoroutine(LoadImage(moreGames[i].GameIcon, moreGames[i].ResourceName, i));
		}
	}

	IEnumerator LoadImage(string link,string moreName, int index)
	{
		Debug.Log("Moregame link: " + link);
		WWW client = new WWW(link);
		yield return client;
		// Outside play mode SaveImageToResources writes into the MoregameImages folder emptied by
		// LoadMoreGame.
		FileController.SaveImageToResources(moreName, client.texture);
	}

	public void ShowBanner()
	{
		IsShowBanner = true;
		if (GoogleAds.Instance != null)
		{
			GoogleAds.Instance.ShowBanner();
		}
	}
	public void HideBanner()
	{
		if (GoogleAds.Instance != null)
		{
			GoogleAds.Instance.HideBanner();
		}
	}
	public void ShowFull()
	{
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			return;
		}
		// If the ads are not set up or the interstitial is not ready, nothing happens and no new
		// request is made here.
		if (GoogleAds.Instance != null && GoogleAds.Instance.IsFullReady())
		{
			GoogleAds.Instance.ShowFull();
		}
	}

	public void HideMoreGame()
	{
		MoreGame.HideMoreGame();
	}

	public void GaLogEvent(string eventCategory, string eventAction)
	{
		GoogleAnalyticsV4.instance.LogEvent(eventCategory, eventAction, string.Empty, 0);
	}

	public void GaLogScreen(string screenName)
	{
		GoogleAnalyticsV4.instance.LogScreen(screenName);
	}

	private IEnumerator Check()
	{

		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject context = ca.Call<AndroidJavaObject>("getApplicationContext");
			string packageNamne = context.Call<string>("getPackageName");
			print("packageNamne: " + packageNamne);
			print("AppInfor.package: " + AppInfor.package);
			// Both names are trimmed before comparing; on a mismatch the store page for
			// AppInfor.package opens and the app quits.
			if (packageNamne.Trim() != AppInfor.package.Trim())
			{
				Application.OpenURL("https://play.google.com/store/apps/details?id=" + AppInfor.package);
				Application.Quit();
			}
		}
		yield return null;
	}

	public static void ShowBannerAds()
	{
		if (Instance != null)
		{
			Instance.ShowBanner();
		}
	}
	public static void HideBannerAds()
	{
		if (Instance != null)
		{
			Instance.HideBanner();
		}
	}
	public static void ShowFullAds()
	{
		if (Instance != null)
		{
			Instance.ShowFull();
		}
	}
}
