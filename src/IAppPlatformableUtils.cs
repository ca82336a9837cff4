using System;
using UnityEngine;

public static class IAppPlatformableUtils
{
	/// <summary>
	/// True where Application.platform is one of the asset's platforms; a null asset is not
	/// supported.
	/// </summary>
	public static bool Supported(this IAppPlatformable platformable)
	{
		if(platformable == null) return false;

		var current = GetCurrentPlatform();
		return current != ImplementationAppPlatforms.None && (platformable.platforms & current) == current;
	}

	/// <summary>
	/// Matched by name, so every editor (OSXEditor, WindowsEditor, LinuxEditor) counts as Editor.
	/// </summary>
	static ImplementationAppPlatforms GetCurrentPlatform()
	{
		var platform = Application.platform.ToString();

		if(platform.EndsWith("Editor")) return ImplementationAppPlatforms.Editor;
		if(platform == "Android") return ImplementationAppPlatforms.Android;
		if(platform == "IPhonePlayer") return ImplementationAppPlatforms.IOS;

		return ImplementationAppPlatforms.None;
	}
}
