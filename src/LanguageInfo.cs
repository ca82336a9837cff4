/*
 * A language: its strings (the Asset's named strings, key -> translated text) are what
 * LocalizationUtils.Localize reads. The current language is the one named in the app data
 * ("language"), else the first LanguageInfo asset.
 */
using System;
using UnityEngine;
using Vellatix;

public class LanguageInfo : Asset
{
	const string LanguageKey = "language";

	static LanguageInfo _current;

	public static event Action LanguageChanged;

	public static LanguageInfo GetCurrentLanguage()
	{
		if(_current == null)
		{
			_current = RegistryGame.LoadAppData().GetInChildOrDefault(LanguageKey, n => n.GetAsset<LanguageInfo>(), null);

			if(_current == null)
			{
				foreach(var language in Assets.GetItems<LanguageInfo>())
				{
					_current = language;
					break;
				}
			}
		}
		return _current;
	}

	/// <summary>
	/// Makes language current, keeps the choice in the app data and raises LanguageChanged.
	/// </summary>
	public static void SetCurrentLanguage(LanguageInfo language)
	{
		_current = language;

		RegistryGame.LoadAppData()[LanguageKey].SetAsset(language);
		RegistryGame.SaveAppData();

		if(LanguageChanged != null) LanguageChanged();
	}
}
