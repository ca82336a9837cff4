/*
 * Port tavern view. changeProfile asks for the player's other profiles to be looked up again
 * (ProfileSynchronizer listens); the tavern's button sends ChangeProfile.
 */
using System;
using UnityEngine;

public class UIPortTavern : MonoBehaviour
{
	public static event Action changeProfile;

	void ChangeProfile()
	{
		changeProfile.SafeInvoke();
	}
}
