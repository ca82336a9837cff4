/*
 * The persistent data roots, each a Node kept as JSON under its own PlayerPrefs key and loaded
 * once: "profile" (the profile and every asset's saved state, wiped by a new game), "app" (user
 * name, avatar, language), "social" (social platforms' data) and "global" (data kept across new
 * games). Purchases and bought special offers are children of the global data ("purchases",
 * "specialOffers"), so they are saved with SaveGlobalData.
 */
using System;
using UnityEngine;

public static class RegistryGame
{
	const string ProfileKey = "profile";
	const string AppKey = "app";
	const string SocialKey = "social";
	const string GlobalKey = "global";

	static Node _profileData;
	static Node _appData;
	static Node _socialData;
	static Node _globalData;

	public static Node LoadGlobalGameData() { return Load(GlobalKey, ref _globalData); }
	public static void SaveGlobalData() { Save(GlobalKey, _globalData); }

	public static Node LoadProfileData() { return Load(ProfileKey, ref _profileData); }
	public static void SaveProfileData() { Save(ProfileKey, _profileData); }

	public static Node LoadAppData() { return Load(AppKey, ref _appData); }
	public static void SaveAppData() { Save(AppKey, _appData); }

	public static Node LoadSocialData() { return Load(SocialKey, ref _socialData); }
	public static void SaveSocialData() { Save(SocialKey, _socialData); }

	public static Node GetPurchasesData() { return LoadGlobalGameData()["purchases"]; }
	public static Node GetSpecialOffersData() { return LoadGlobalGameData()["specialOffers"]; }

	static Node Load(string key, ref Node data)
	{
		if(data == null)
		{
			var json = PlayerPrefs.GetString(key, string.Empty);
			try
			{
				data = string.IsNullOrEmpty(json) ? new Node() : Node.FromJson(json);
			}
			catch(FormatException e)
			{
				Debug.LogError("Broken saved data " + key + ": " + e.Message);
				data = new Node();
			}
		}
		return data;
	}

	/// <summary>
	/// Data never loaded has nothing new to write.
	/// </summary>
	static void Save(string key, Node data)
	{
		if(data == null) return;

		PlayerPrefs.SetString(key, data.ToString());
		PlayerPrefs.Save();
	}
}
