/*
 * Places rival server profiles on random free map cells and shows each one's best ship, with a
 * water spray and a UI badge, only while its cell is in view, driven by the map's ShowCell and
 * HideCell messages. Once the scene is ready, one coroutine loads and places the profiles, and
 * another polls profile events every 60 seconds, applies gift and raid amounts to the player's
 * Profile and shows a summary. Cells holding a profile are blocked for the map, and visiting such
 * a cell opens the battle dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapGameServer : MonoBehaviour, IMapBlocker, IBlocker
{
	[SerializeField] private Map _map;
	[SerializeField] private MapWorld _mapWorld;
	[SerializeField] private GameObject _prefab;
	[SerializeField] private GameObject _waterSprayPrefab;
	[SerializeField] private UIMapBattleCellView _battleCellViewPrefab;

	public event Action update;

	/// <summary>
	/// Keyed by the cell index the profile occupies, so each cell holds at most one profile.
	/// </summary>
	private Dictionary<int, EnemyProfile> _profiles = new Dictionary<int, EnemyProfile>(50);

	public bool blockEventsLoading = false;
	
	private class EnemyProfile
	{
		public int index;
		public ServerProfile serverProfile;
		public GameObject uiGraphics;
		public GameObject graphics;
	}

	private MapInfo _mapInfo;
	/// <summary>
	/// One flag per cell, true where no profile may spawn.
	/// </summary>
	private bool[] _spawnBlock;
	private static MapGameServer _instance;
	public static MapGameServer instance { get { return _instance; } }

	void Awake()
	{
		_mapInfo = _map.mapInfo;
		this.CheckInstance(ref _instance);
		_spawnBlock = new bool[_mapInfo.cols * _mapInfo.rows];
	}

	void OnEnable()
	{
		Messenger.AddListener<int>(Map.EventType.ShowCell, OnShowCell);
		Messenger.AddListener<int>(Map.EventType.HideCell, OnHideCell);
		Messenger.AddListener(MapPlayerShip.EventType.VisitCell, OnVisitCell);
		this.StartCoroutine(CoUpdateProfiles);
		this.StartCoroutine(CoUpdateEvents);
	}

	void OnDisable()
	{
		Messenger.RemoveListener<int>(Map.EventType.ShowCell, OnShowCell);
		Messenger.RemoveListener<int>(Map.EventType.HideCell, OnHideCell);
		Messenger.RemoveListener(MapPlayerShip.EventType.VisitCell, OnVisitCell);
		StopAllCoroutines();
		// ToArray copies the values because RemoveProfile removes entries from the dictionary.
		_profiles.Values.ToArray().ForEach(p => RemoveProfile(p.serverProfile));
	}

	IEnumerator CoUpdateEvents()
	{
		Scenes scenes = Scenes.instance;
		while (scenes.state != Scenes.SceneState.Ready)
		{
			yield return null;
		}

		GameServerManager gsm = GameServerManager.instance;
		
		while (true)
		{
			yield return new WaitForSeconds(60);
			// A skipped round still waits the full minute before the next attempt.
			if (blockEventsLoading) continue;
			yield return gsm.LoadProfileEvents();
			
			ServerEvent[] newEvents = gsm.profileEvents.ToArray();
			ServerEvent[] notConsumeEvents = newEvents.Where(e => !e.consumed).ToArray();
			if (notConsumeEvents.Length == 0) continue;
			
			List<string> listMessages = new List<string>();

			// For example, unconsumed special gifts of 5 and 3 produce one message for 8. All
			// messages are built before the server calls and are shown whenever at least one call
			// succeeds.
			ServerEventGift[] specialResourceGifts = notConsumeEvents.SelectOfType<ServerEventGift>().Where(se => se.resource == ServerEvent.ResourceType.Special).ToArray();
			if (specialResourceGifts.Any())
			{
				listMessages.Add(TextGame.ServerEventsGiftSpecialResoutce(specialResourceGifts.Sum(se => se.amount)));
			}
			ServerEventGift[] moneyResourceGifts = notConsumeEvents.SelectOfType<ServerEventGift>().Where(se => se.resource == ServerEvent.ResourceType.Money).ToArray();
			if (moneyResourceGifts.Any())
			{
				listMessages.Add(TextGame.ServerEventsGiftMoneyResoutce(moneyResourceGifts.Sum(se => se.amount)));
			}
			
			ServerEventBattle[] battleEvents = notConsumeEvents.SelectOfType<ServerEventBattle>().ToArray();
			if (battleEvents.Any())
			{
				string names = string.Join(", ", battleEvents.Select(e => e.senderName).ToArray());
				int sum = battleEvents.Sum(e => e.amount);
				listMessages.Add(TextGame.ServerEventsBattle(sum, names));
			}

			// Each flag is set by the callback of its server call; a kind with no events counts as
			// done.
			bool battleResult = false, giftResult = false; 

			ServerEventGift[] giftEvents = specialResourceGifts.Union(moneyResourceGifts).ToArray();
			if (giftEvents.Length > 0)
			{
				Debug.Log("Remove gifts");
				yield return GameServerManager.instance.RemoveProfileEvents(giftEvents, r => { giftResult = r; });
			}
			else
			{
				giftResult = true;
			}
			
			if (battleEvents.Length > 0)
			{
				Debug.Log("Consume battles");
				yield return GameServerManager.instance.ConsumeEvents(battleEvents, r => { battleResult = r; });
			}
			else
			{
				battleResult = true;
			}
			
			Profile profile = Profile.instance;
			if (giftResult)
			{
				// With no gifts these sums are 0. Battle amounts are subtracted from money, and
				// MoneyStolen fires with their sum, which is 0 when there were no battle events.
				profile.specRes += specialResourceGifts.Sum(se => se.amount);
				profile.money += moneyResourceGifts.Sum(se => se.amount);
			}
			if (battleResult)
			{
				int sum = battleEvents.Sum(e => e.amount);
				profile.money -= sum;
				Messenger.Invoke(Profile.EventType.MoneyStolen, sum);
			}
			if (battleResult || giftResult)
			{
				string message = string.Join("\n", listMessages.ToArray());
				// The fourth argument is true only when gifts were present and their removal
				// succeeded.
				UIGame.instance.ShowMessage(message, string.Empty, null, giftResult && giftEvents.Length > 0, ShowOptions.Force);
			}
		}
	}
	
	IEnumerator CoUpdateProfiles()
	{
		Scenes scenes = Scenes.instance;
		while (scenes.state != Scenes.SceneState.Ready)
		{
			yield return null;
		}

		// Enemy profiles are loaded only if none are cached, and then placed once.
		if (!GameServerManager.instance.enemiesProfiles.Any())
		{
			yield return GameServerManager.instance.LoadEnemiesServerProfile();
		}
		UpdateProfiles();
	}

	void UpdateProfiles()
	{
		// Old ships are hidden before clearing, so their graphics are destroyed while still
		// reachable.
		_profiles.Values.ForEach(p => OnHideCell(p.index));
		_profiles.Clear();

		ResetBlocks();
		
		foreach (ServerProfile sp in GameServerManager.instance.enemiesProfiles)
		{
			AddProfile(sp);
		}

		if (update != null)
		{
			update();
		}
	}

	private void ResetBlocks()
	{
		int mapIndex = _map.playerShip.mapIndex;
		int playerIndex = _mapInfo.GetPlayerIndex();
		List<int> path = _map.playerShip.path.ToList();
		System.Array.Clear(_spawnBlock, 0, _spawnBlock.Length);
		for (int i = 0; i < _spawnBlock.Length; i++)
		{
			// A cell is blocked if it is the ship's cell or the player's index, is blocked by the
			// map, has cell info, lies on the ship's path, or is within distance 10 of either
			// index; for example, a cell 9 away from the ship is excluded.
			bool block = i == mapIndex || i == playerIndex || _map.GetBlock(i) || _mapInfo.GetCellInfo(i) != null || path.Contains(i) || _map.Distance(i, mapIndex) < 10 || _map.Distance(i, playerIndex) < 10;
			_spawnBlock[i] = block;
		}
	}

	void AddProfile(ServerProfile sp)
	{
		EnemyProfile ep = new EnemyProfile();
		ep.serverProfile = sp;

		int index = -1;
		// Draws random cells until it finds an unblocked one; marking that cell afterwards keeps
		// later profiles off it and keeps Dictionary.Add from meeting a duplicate key.
		while (index < 0)
		{
			int testIndex = UnityEngine.Random.Range(0, _map.cols * _map.rows);
			if (_spawnBlock[testIndex])
			{
				continue;
			}
			index = testIndex;
		}
		ep.index = index;
		_profiles.Add(index, ep);
		_spawnBlock[index] = true;
		
		// The ShowCell message for a cell already in view has already passed, so the cell is shown
		// here directly.
		if (_map.mapCamera.GetViewCells().Contains(index))
		{
			OnShowCell(index);
		}
	}

	void RemoveProfile(ServerProfile sp)
	{
		int index = -1;
		// Matches by reference; a profile that was never placed is ignored.
		foreach (var profile in _profiles)
		{
			if (profile.Value.serverProfile == sp)
			{
				index = profile.Key;
				break;
			}
		}
		if (index == -1) return;
		OnHideCell(index);
		_profiles.Remove(index);
	}

	ShipInfo GetBestShip(ServerProfile sp)
	{
		ShipInfo result = null;
		// Keeps the first ship with the highest level; ships with level 0 or below never win, and
		// a null result leaves the cell empty in OnShowCell.
		int maxLevel = 0;
		foreach (ServerProfileShip ship in sp.ships)
		{
			ShipInfo ssi = ship.shipInfo;
			if (ssi.level > maxLevel)
			{
				maxLevel = ssi.level;
				result = ssi;
			}
		}
		return result;
	}

	void OnShowCell(int index)
	{
		// Existing graphics are cleared first, so repeated ShowCell messages do not stack copies.
		OnHideCell(index);
		EnemyProfile ep = _profiles.GetValue(index);
		if (ep == null) return;
		ShipInfo ship = GetBestShip(ep.serverProfile);
		if (ship == null) return;
		
		var additionalMapShip = ObjectUtils.Clone(ship.GetShip());
		var additionalCloneGraphics = ObjectUtils.Clone(AssetUtils.LoadGraphics(ship));
		additionalCloneGraphics.transform.localScale *= 1.5f;
		additionalCloneGraphics.transform.parent = additionalMapShip.transform;
		additionalMapShip.transform.parent = transform;

		var additionalMapShipSkills = additionalMapShip.GetComponent<ShipSkills>();
		if (additionalMapShipSkills != null)
		{
			additionalMapShipSkills.shipLevel = ship.level;
		}
		
		// Random yaw of 30, 90, …, 330 degrees, because the int Range excludes 6.
		additionalCloneGraphics.transform.ChangeLocalAngles(additionalCloneGraphics.transform.eulerAngles.ChangeY(UnityEngine.Random.Range(0, 6)*60+30));
		additionalCloneGraphics.transform.position = _map.CellPosition(ep.index);
		
		GameObject waterSpray = ObjectUtils.Clone(_waterSprayPrefab);
		waterSpray.transform.parent = additionalCloneGraphics.transform;
		waterSpray.transform.localPosition = Vector3.zero;
		
		// The cloned ship, which holds the graphics and the spray, and the UI badge are stored for
		// OnHideCell to destroy.
		ep.graphics = additionalMapShip;

		var cellView = ObjectUtils.Clone(_battleCellViewPrefab);
		cellView.SetProfile(ep.serverProfile);
		cellView.transform.parent = _mapWorld.cellsViewRoot;
		cellView.transform.position = _map.CellPosition(ep.index);
		ep.uiGraphics = cellView.gameObject;
	}

	void OnHideCell(int index)
	{
		EnemyProfile ep = _profiles.GetValue(index);
		if (ep == null) return;
		// The UI badge is destroyed only together with the graphics.
		if (ep.graphics == null) return;
		Destroy(ep.graphics);
		ep.graphics = null;
		Destroy(ep.uiGraphics);
		ep.uiGraphics = null;
	}

	void OnVisitCell()
	{
		// Looks up the cell the ship was heading for.
		int index = _map.playerShip.targetIndex;
		EnemyProfile ep = _profiles.GetValue(index);
		if (ep == null) return;
		
		UIGame.instance.ShowStartBattleServerProfile(ep.serverProfile, ShowOptions.None);
	}

	public bool GetBlock(int index)
	{
		// Every cell that holds a profile blocks the map.
		return _profiles.ContainsKey(index);
	}

	public bool CanSetTarget(int index)
	{
		return true;
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(1, 0.5f, 0, 1);
		foreach (var profile in _profiles)
		{
			// Orange spheres slightly larger than a cell mark the profile cells.
			Gizmos.DrawSphere(_map.CellPosition(profile.Key), _map.cellRadius * 1.1f);
		}
	}
}
