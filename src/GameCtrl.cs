/*
 * Plain serializable records for app settings and ad unit IDs; ManagerAds fills them from the API
 * XML and stores them with XmlSerializer.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class AppInfor
{
    public string name;
	public string package;
    public string analytics;
    public string facebook_name;
    public string facebook_appid;
    public string link_store;
    public string notify_api;
    public string notify_token;
}

[System.Serializable]
public class AdsInfor
{
    public string admobBannerID;
    public string admobPopupID;
    public string admobVideoID;
    public string unityAdsID;
}
