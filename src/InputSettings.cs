/*
 * The tilt control setting, kept in the app data ("accelEnabled", on by default). A change is
 * saved and sent as AccelEnableChanged with the new value.
 */

public static class InputSettings
{
	const string Key = "accelEnabled";

	public static bool accelEnabled
	{
		get
		{
			return RegistryGame.LoadAppData().GetInChildOrDefault(Key, n => n.boolean, true);
		}
		set
		{
			if(value == accelEnabled) return;

			RegistryGame.LoadAppData()[Key].boolean = value;
			RegistryGame.SaveAppData();
			Messenger.Invoke(EventType.AccelEnableChanged, value);
		}
	}

	public enum EventType
	{
		AccelEnableChanged = 0,
	}
}
