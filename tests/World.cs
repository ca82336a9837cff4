// Test helper: boots the game the way the start does, on a fresh device, one world at a time.
using System;
using System.IO;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class World
{
	/// <summary>
	/// A new device: empty saved data (PlayerPrefs and the registry's loaded roots), then the boot.
	/// </summary>
	public static void Boot(RuntimePlatform platform = RuntimePlatform.WindowsEditor)
	{
		PlayerLoop.Reset(); // the last world's teardown may read its saved data back
		UnityEngine.Random.seed = 7; // the same shots and scatter on every run
		foreach (FieldInfo field in typeof(RegistryGame).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
		{
			if (field.FieldType == typeof(Node)) field.SetValue(null, null);
		}
		GameHost.Boot(platform, Path.Combine(Path.GetTempPath(), "naval-tests", Guid.NewGuid().ToString("N")));
	}

	/// <summary>
	/// Runs frames until the condition holds; fails the test when it never does.
	/// </summary>
	public static void RunUntil(Func<bool> condition, int maxFrames = 600)
	{
		Assert.True(PlayerLoop.RunUntil(condition, maxFrames), "the game did not get there in " + maxFrames + " frames");
	}
}
