using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class AdsTests : GameTest {
	static string Saved(string folder, string name) => File.ReadAllText(Path.Combine(folder, name + ".xml"));

	[Fact]
	public void SettingsComeFromTheServerElseBundledThenFromTheSavedFiles() {
		Start();
		Assert.Contains("API load failed!", Run());
		Assert.Equal("bundled-unity-ads", ManagerAds.Instance.AdsInfor.unityAdsID);
		Folder = Directory.CreateTempSubdirectory().FullName;
		Start(withServer: true);
		Assert.Equal("server-unity-ads", ManagerAds.Instance.AdsInfor.unityAdsID);
		Assert.Contains("UA-SERVER-1", Saved(Folder, "AppInfor"));
		Assert.Contains("server-banner", Saved(Folder, "AdsInfor"));
		Assert.Contains("Server Game Two", Saved(Folder, "MoreGame"));
		Start();
		Assert.Contains("Load data from device", Run());
		Assert.Equal("server-popup", ManagerAds.Instance.AdsInfor.admobPopupID);
		PlayerPrefs.SetString("DateTimeAffer", DateTime.Now.AddDays(-2).ToString());
		Start();
		Assert.Contains("update API data", Run());
		Assert.Equal("bundled-popup", ManagerAds.Instance.AdsInfor.admobPopupID);
	}

	[Fact]
	public void AdsKitStartsEveryPartWithTheConfiguredIds() {
		Start(withServer: true);
		string log = Run();
		Assert.Contains("Advertisement initialized server-unity-ads", log);
		Assert.Contains("OneSignal started for server-push-app, project server-project", log);
		var ads = ManagerAds.Instance;
		Assert.True(ads.GetComponent<GoogleAds>() && ads.GetComponent<OneSignalControl>() && UnityAds.Instance.IsReady());
		Assert.Same(ads.transform, MoreGame.Instance.transform.parent);
	}

	[Fact]
	public void BannerHidesWhenPlayStartsAndPausingShowsAnInterstitial() {
		Start();
		string log = Run("wait 2.6");
		Assert.Contains("BannerView loaded bundled-banner", log);
		Assert.Contains("BannerView hidden bundled-banner", log);
		log = Run("click pause");
		Assert.Contains("InterstitialAd shown bundled-popup", log);
		Assert.Contains("Admob full, Opening", log);
		Assert.Contains("Admob full, Close", log);
		Assert.Equal(2, log.Split("InterstitialAd loaded bundled-popup").Length - 1);
		Assert.True(GoogleAds.Instance.IsFullReady());
		Assert.Contains("BannerView shown bundled-banner", Run("click menu"));
		Start();
		GoogleAds.Instance = null;
		Run("wait 2.6", "click pause");
		Assert.True(Game.Control.activeSelf && Game.isPause);
	}

	[Fact]
	public void RewardedVideoIsRequestedAndShown() {
		Start();
		var ads = GoogleAds.Instance;
		Assert.True(ads.IsVideoReady());
		ads.ShowVideo();
		Assert.False(ads.IsVideoReady());
		Assert.Contains("RewardBasedVideoAd shown bundled-video", Run());
		ads.ShowVideo();
		Assert.True(ads.IsVideoReady());
	}

	[Fact]
	public void MoreGamesShowTheirIconsAndOpenTheirLinks() {
		Start(withServer: true);
		Run("wait 0.1");
		Assert.True(MoreGame.Instance.IsDone);
		Assert.Equal(64, MoreGame.Instance.Textures[1].width);
		Assert.Contains("GameName1: Server Game Two", Run("screen"));
		Assert.Contains("OpenURL https://example.com/server/one", Run("click more 0"));
		Run("click hidemore");
		Assert.DoesNotContain(MoreGame.Instance.Moregames, item => item.enabled);
		var saved = FileController.ReadFile<List<MoreGameInfor>>("MoreGame");
		saved.Reverse();
		FileController.CreateFile("MoreGame", saved);
		Start(withServer: true);
		Run("wait 0.1");
		Assert.Equal(File.ReadAllBytes(Path.Combine(Folder, "moreGameImage1.png")), MoreGame.Instance.Moregames[0].sprite.texture.EncodeToPNG());
		Folder = Directory.CreateTempSubdirectory().FullName;
		Start();
		Run("wait 0.1");
		Assert.Equal(32, MoreGame.Instance.Textures[0].width);
		Assert.True(MoreGame.Instance.Moregames[0].enabled);
		FileController.CreateFile<List<MoreGameInfor>>("MoreGame", null);
		Start();
		Assert.True(MoreGame.Instance == null && ManagerAds.Instance.GetComponent<GoogleAds>());
	}

	[Fact]
	public void IconsAreSavedAndTheEditorPathWritesThemIntoResources() {
		Start(withServer: true);
		Run("wait 0.1");
		Assert.True(File.Exists(Path.Combine(Folder, "moreGameImage0.png")));
		Assert.Equal(64, FileController.ReadImageFromReources("moreGameImage1").width);
		string images = Path.Combine(Application.dataPath, "AdsSDK/Resources/MoregameImages");
		var bundled = Directory.GetFiles(images).ToDictionary(f => f, File.ReadAllBytes);
		Application.isPlaying = false;
		try {
			ManagerAds.Instance.StartCoroutine(ManagerAds.Instance.Init());
			Run("wait 0.1");
			Assert.Equal(64, Resources.Load<Texture2D>("MoregameImages/moreGameImage0").width);
		} finally {
			Application.isPlaying = true;
			foreach (var file in bundled) File.WriteAllBytes(file.Key, file.Value);
		}
	}

	[Fact]
	public void PushNotificationsReachTheHandlers() {
		Start();
		string log = Run("push hello", "open hi b1");
		Assert.Contains("OneSignalControl:HandleNotificationReceived: hello", log);
		Assert.Contains("displayType: Notification", log);
		Assert.Contains("[HandleNotificationReceived] message hello, additionalData: {\"from\":\"host\"}", log);
		Assert.Contains("[HandleNotificationOpened] message hi, additionalData: {\"from\":\"host\"}", log);
	}

	[Fact]
	public void AnalyticsUsesTheConfiguredTrackingCode() {
		Start(withServer: true);
		var ga = GoogleAnalyticsV4.instance;
		Assert.Equal(("Tank Battle", "com.example.tankbattle"), (ga.productName, ga.bundleIdentifier));
		string log = Run();
		Assert.Contains("Analytics UA-SERVER-1 screen: Start game", log);
		Assert.Contains("Analytics UA-SERVER-1 event: Admob banner, Loading", log);
	}
}
