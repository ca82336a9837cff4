namespace Vellatix
{
	public static class LocalizationUtils
	{
		/// <summary>
		/// The current language's text for key (the key itself when it has none), formatted with
		/// args as string.Format does.
		/// </summary>
		public static string Localize(this string key, params object[] args)
		{
			if(key == null) return null;

			var language = LanguageInfo.GetCurrentLanguage();
			var text = language != null ? language.GetString(key) : null;
			if(text == null) text = key;

			return args != null && args.Length > 0 ? string.Format(text, args) : text;
		}
	}
}
