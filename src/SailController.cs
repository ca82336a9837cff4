using System;
using UnityEngine;

/// <summary>
/// The battle scene's controller (one per battle scene): it knows which side the player is on.
/// QuestSailController is the one of quest battles.
/// </summary>
public class SailController : MonoBehaviour
{
	private static SailController _instance;

	[SerializeField]
	private Party _playerParty = Party.Player;

	public static SailController instance { get { return _instance; } }

	public Party playerParty { get { return _playerParty; } }

	protected virtual void Awake()
	{
		MonoBehaviourUtils.CheckInstance<SailController>(this, ref _instance);
	}

	protected virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
