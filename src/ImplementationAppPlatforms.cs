using System;
using UnityEngine;

/// <summary>
/// The app platforms an asset is implemented on (data: names joined by ", ", e.g. "Editor, Android",
/// or the number). Editor covers every editor platform.
/// </summary>
[Flags]
public enum ImplementationAppPlatforms
{
	None = 0,
	Editor = 1,
	Android = 2,
	IOS = 4,
}
