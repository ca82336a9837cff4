/*
 * The music setting, kept in the app data ("musicEnabled", on by default). A change is saved and
 * sent as MusicEnableChanged with the new value.
 */

public static class Music
{
	const string Key = "musicEnabled";

	public static bool Enabled
	{
		get
		{
			return RegistryGame.LoadAppData().GetInChildOrDefault(Key, n => n.boolean, true);
		}
		set
		{
			if(value == Enabled) return;

			RegistryGame.LoadAppData()[Key].boolean = value;
			RegistryGame.SaveAppData();
			Messenger.Invoke(EventType.MusicEnableChanged, value);
		}
	}

	public enum EventType
	{
		MusicEnableChanged = 0,
	}
}
