using UnityEngine;

/// <summary>
/// The battle's name for the sound helper: plays through Sfx.
/// </summary>
public static class SfxQueue
{
	public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
	{
		Sfx.PlayClipAtPoint(clip, position);
	}
}
