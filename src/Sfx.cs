using UnityEngine;

/// <summary>
/// One-shot sound effects; a missing clip plays nothing.
/// </summary>
public static class Sfx
{
	public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
	{
		if (clip != null)
		{
			AudioSource.PlayClipAtPoint(clip, position);
		}
	}
}
