using UnityEngine;
using Vellatix;

/// <summary>
/// Addresses the game talks to, read from the optional "GameSettings" text resource (a JSON
/// object); each caller keeps its own value as the default when the resource or the key is absent.
/// </summary>
public static class GameSettings
{
	public static string Get(string key, string defaultValue)
	{
		TextAsset settings = Resources.Load("GameSettings", typeof(TextAsset)) as TextAsset;
		return settings == null ? defaultValue : Hash.FromString(settings.text).GetString(key, defaultValue);
	}
}
