using System;
using UnityEngine;

/// <summary>
/// The sail controller of a quest battle (as opposed to, say, a network battle). The battle is the
/// scene's argument. The scene's player ship sails for the fleet's active ship: it is placed
/// under that ship (so its Life, skills and cargo are the fleet ship's and ProfileSailShips finds
/// it) and removed with the scene. An infinite battle runs the scene's infinite tasks instead of
/// its usual ones. A won battle (CompleteAllTasks) is the quest's QuestWin; the
/// loss of the last player ship is its QuestLose.
/// </summary>
public class QuestSailController : SailController
{
	[SerializeField]
	private SailShip _playerShip;

	[SerializeField]
	private GameObject _tasks;

	[SerializeField]
	private GameObject _infiniteTasks;

	private BattleInfo battle { get { return Scenes.instance != null ? Scenes.instance.args as BattleInfo : null; } }

	protected override void Awake()
	{
		base.Awake();
		Ship ship = Profile.instance != null ? Profile.instance.GetActiveShip() : null;
		if (_playerShip != null && ship != null)
		{
			_playerShip.transform.parent = ship.transform;
		}
		bool infinite = battle is InfiniteBattleInfo;
		if (_tasks != null)
		{
			_tasks.SetActive(!infinite);
		}
		if (_infiniteTasks != null)
		{
			_infiniteTasks.SetActive(infinite);
		}
	}

	private void OnEnable()
	{
		Messenger.AddListener(SailQuestTasks.EventType.CompleteAllTasks, OnWin);
		Messenger.AddListener(Life.EventType.PlayerShipDie, OnPlayerShipDie);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener(SailQuestTasks.EventType.CompleteAllTasks, OnWin);
		Messenger.RemoveListener(Life.EventType.PlayerShipDie, OnPlayerShipDie);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_playerShip != null)
		{
			Destroy(_playerShip.gameObject);
		}
	}

	private void OnWin()
	{
		if (battle != null)
		{
			Messenger.Invoke(QuestInfo.EventType.QuestWin, (QuestInfo)battle);
		}
	}

	private void OnPlayerShipDie()
	{
		if (battle == null || ProfileSailShips.instance == null)
		{
			return;
		}
		foreach (PlayerSailShip ship in ProfileSailShips.instance.GetComponentsInChildren<PlayerSailShip>())
		{
			Life life = ComponentUtils.GetParentComponent<Life>(ship);
			if (life != null && life.isAlive)
			{
				return;
			}
		}
		Messenger.Invoke(QuestInfo.EventType.QuestLose, (QuestInfo)battle);
	}
}
