using System;
using UnityEngine;

/// <summary>
/// An ability the player can unlock (quest prizes, profile import). Whether it is unlocked lives
/// in the asset's node, so it is saved with the profile. Special abilities are not counted by the
/// collector achievement.
/// </summary>
public class AAbility : Asset
{
	public enum EventType
	{
		Unlock = 0,
	}

	[SerializeField]
	bool _isSpecial;

	public bool isSpecial { get { return _isSpecial; } }

	/// <summary>
	/// Unlock is sent only when a locked ability becomes unlocked.
	/// </summary>
	public bool isUnlock
	{
		set
		{
			var was = unlocked;
			node["unlock"].boolean = value;

			if (value && !was)
			{
				Messenger.Invoke(EventType.Unlock, this);
			}
		}
	}

	bool unlocked { get { return GetInNode("unlock", n => n.boolean, false); } }
}
