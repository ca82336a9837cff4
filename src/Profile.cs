/*
 * Keeps the single global player profile: currency, travel, battle, level and skill resources,
 * plus the fleet, which lives as Ship children under a "Ships" transform. Load rebuilds the fleet
 * from the stored profile node and then sends "Decode" so other components on the object can read
 * their own data. Save rewrites that node with the ships, the version, the scene stack and an
 * "Encode" pass. Continue loads, then runs a coroutine that starts quests and restores scenes.
 * CheaterDetector reads the fleet and the purchase records to flag suspect fleets on start and on
 * resume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ClrUnity;

/// <summary>
/// Checks for a suspect fleet on Start and again whenever the app resumes, and reports every result
/// through cheaterDetected.
/// </summary>
public class CheaterDetector : MonoBehaviour {
	/// <summary>
	/// Starts as an empty lambda, so invoking it without subscribers does not throw.
	/// </summary>
	public static System.Action<bool> cheaterDetected = b => { };

	public static CheaterDetector _instance;
	[SerializeField]ShipInfo _cheaterShip;
	[SerializeField]float _cheaterMoneyLimit;

	public static CheaterDetector instance { get { return _instance; } }

	void Awake() {
		CheckInstance();
	}

	void Start() {
		CheckCheater();
	}

	/// <summary>
	/// The first instance is kept; any later instance destroys its own GameObject.
	/// </summary>
	public void CheckInstance() {
		if(_instance == null) {
			_instance = this;
		}
		else if(_instance != this) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// True only when at least three ships use the configured cheater ship asset at or above
	/// maxShipLevel, and recorded purchases total less than the money limit. For example, three
	/// maxed cheater ships, no purchases and a limit of 5 give true.
	/// </summary>
	public bool isCheater { 
		get { 
			if(Profile.instance == null) return false; 

			var ships = Profile.instance.ships;

			if(ships == null || ships.Count() < 3) return false;

			return 
				ships.Count() >= 3 &&
				ships.Where(s => {
					var shipInfo = s.GetAsset<ShipInfo>();
					var skills = s.GetComponent<ShipSkills>();

					return shipInfo == _cheaterShip && !(skills.shipLevel < skills.maxShipLevel);
				}).Count() >= 3 &&
				boughtInappPrice < _cheaterMoneyLimit; 
		} 
	}

	/// <summary>
	/// Adds realPrice for each purchase record whose name resolves to a PurchaseInfo. Unnamed or
	/// unknown records add nothing, and no records give 0.
	/// </summary>
	float boughtInappPrice { 
		get { 
			var price = 0f;

			foreach(var p in RegistryGame.GetPurchasesData().children) { 
				var name = p.name;

				if(!string.IsNullOrEmpty(name)) {
					var pi = Assets.GetItem<PurchaseInfo>(name);
					if(pi) price += pi.realPrice;
				}
			}

			return price; 
		} 
	}

	public void CheckCheater() {
		// The shared analytics flag lets the events fire only once. After it is set, later checks
		// take the else branch.
		if(isCheater && !AbstractAnalyticsService.isCheater) {
			var ga = new GAIAP() { action = GAIAP.ActionType.Cheater, value = Profile.instance.money };
			AppsFlyerService.FireAppsFlyerEvent(ga);
			AnalyticsHelper.FireFlurryEvent(ga);

			AbstractAnalyticsService.isCheater = true;

			Debug.LogError("CHEATER");
			cheaterDetected(true);
		}
		else {
			cheaterDetected(false);
		}
	}

	/// <summary>
	/// Runs the check again only on resume, when pause is false.
	/// </summary>
	void OnApplicationPause(bool pause) {
		if(!pause) {
			CheckCheater();
		}
	}
}

public sealed class Profile : MonoBehaviour {
	public enum EventType {
		ShipsChanged,
		ShipCreated,
		ChangeActiveShip,

		CargoChanged,

		UserNameChanged,
		UserAvatarChanged,

		LevelUp,

		// Money
		MoneySpend,
		MoneySpendMarket,
		MoneyEarnMarket,
		MarketSellAll,
		MoneySpendBuyingShip,

		// Spec Res
		SpecResourcesSpend,
		SpecResourcesEarn,
		MoneyStolen,

		ShipBuy,
		ShipUpgrade,

		ProfileLoaded,
	}

	static Profile _instance;

	/// <summary>
	/// Written into the saved profile node by Save.
	/// </summary>
	[SerializeField]int _profileVersion;

	// Resources
	[SerializeField]GameResourceInfo _moneyRes;
	[SerializeField]GameResourceInfo _specRes;
	[SerializeField]LimitedGameResourceInfo _travelRes;
	[SerializeField]LimitedGameResourceInfo _battleRes;
	[SerializeField]LevelGameResourceInfo _levelRes;
	[SerializeField]GameResourceInfo _skillsRes;

	[SerializeField]int _skillPointsPerLevel = 2;

	/// <summary>
	/// Converts steps to game time: 3 steps at 1000 give 3000 seconds, rounded to an int.
	/// </summary>
	[SerializeField]float _secondsPerStep = 1000;
	[SerializeField]int _travelResSkipPrice = 10;
	[SerializeField]int _battleResSkipPrice = 10;

	[SerializeField]float _continueBattlePriceMultiplier = 2f;
	[SerializeField]int _continueMapPrice = 20;
	[SerializeField]float _battleResPerDamage = 0.1f;

	[SerializeField]int _maxShips = 3;


	int _steps;

	Transform _transform;
	Transform _shipsRoot;

	bool _loaded;

	public static Profile instance { get { return _instance; } }

	public int profileVersion { get { return _profileVersion; } }

	// Money
	public int money { get { 
			return _moneyRes.now; 
		} set {
			_moneyRes.now = value; 
		} }

	// Skills
	public int skillPoints { get { return _skillsRes.now; } set { _skillsRes.now = value; } }
	public int skillPointsPerLevel { get { return _skillPointsPerLevel; } }

	public GameResourceInfo moneyGameResource { get { return _moneyRes; } }

	/// <summary>
	/// Fires a spend or earn event with the difference before storing. Going from 50 to 30 sends
	/// SpecResourcesSpend with 20, and an equal value sends nothing.
	/// </summary>
	public int specRes { get { 
			return _specRes.now; 
		} set {
			if(value < _specRes.now) Messenger.Invoke(EventType.SpecResourcesSpend, _specRes.now - value);
			else if(value > _specRes.now) Messenger.Invoke(EventType.SpecResourcesEarn, value - _specRes.now);

			_specRes.now = value;
		} }

	public GameResourceInfo specGameResource { get { return _specRes; } }

	// Travel
	public LimitedGameResourceInfo travelGameResource { get { return _travelRes; } }
	public int travelRes { get { return _travelRes.now; } set { _travelRes.now = value; } }
	public GameResourceInfo travel { get { return _travelRes; } }
	public int maxTravelRes { get { return _travelRes.max; } }

	/// <summary>
	/// Set by UpdateGameResources from the ship with the highest travel capacity, or 1 when there
	/// is none.
	/// </summary>
	int _travelResPerStep = 1;
	public int travelResPerStep { get { return _travelResPerStep; } }
	public int travelResSkipPrice { get { return _travelResSkipPrice; } }

	// Battle
	public LimitedGameResourceInfo battleGameResource { get { return _battleRes; } }
	public int battleRes { get { return _battleRes.now; } set { _battleRes.now = value; } }
	public int maxBattleRes { get { return _battleRes.max; } }
	public float battleResPerDamage { get { return _battleResPerDamage; } }
	public int battleResSkipPrice { get { return _battleResSkipPrice; } }

	/// <summary>
	/// Grows with level: a multiplier of 2 at level 3 gives floor(2*3+1) = 7.
	/// </summary>
	public int continueBattlePrice { get { return Mathf.FloorToInt(_continueBattlePriceMultiplier * _levelRes.level + 1); } }
	public int continueMapPrice { get { return _continueMapPrice; } }

	// Level
	public int experiense { get { return _levelRes.experiense; } set {
			var level0 = _levelRes.level;
			_levelRes.experiense = value;
			var level1 = _levelRes.level;

			if(level1 > level0) {
				skillPoints += _skillPointsPerLevel;
				Messenger.Invoke(EventType.LevelUp);

				AnalyticsHelper.FireGoogleAnalyticEvent(new GAProfile() { action = GAProfile.ActionType.LevelUp, value = _levelRes.level });
			}
		} 
	}
	public int level { get { return _levelRes.level; } }

	// Ships
	public int maxShips { get { return _maxShips; } }
	/// <summary>
	/// Queried from the hierarchy on every access, so it always reflects current children. Unity's
	/// default overload skips inactive objects.
	/// </summary>
	public IEnumerable<Ship> ships { get { return _shipsRoot.GetComponentsInChildren<Ship>(); } }

	/// <summary>
	/// The fleet's ships that came out of a battle damaged, which Storyline repairs after a win.
	/// </summary>
	public IEnumerable<Ship> teamInDanger { get { return ships.Where(s => s.GetComponent<Life>().damage > 0); } }

	// Steps/Time
	public int steps { get { return _steps; } set { _steps = Mathf.Max(0, value); } }

	public int gameTimeSeconds { get { return Mathf.RoundToInt(_steps * _secondsPerStep); } }

	/// <summary>
	/// A stored name that is empty or shorter than 3 characters is replaced by a generated one and
	/// persisted before being returned.
	/// </summary>
	public string userName { get { 
			var userName = RegistryGame.LoadAppData()["userName"].text;
			if(StringUtils.IsNullOrEmpty(userName) || userName.Length < 3) {
				userName = GenerateUserName();
				RegistryGame.LoadAppData()["userName"].text = userName;
				RegistryGame.SaveAppData();
			}

			return userName;
		} set {
			RegistryGame.LoadAppData()["userName"].text = value;
			RegistryGame.SaveAppData();

			Messenger.Invoke(EventType.UserNameChanged);
		} 
	}

	/// <summary>
	/// When no avatar is stored, a random ProfileAvatarInfo is picked and saved, so later reads
	/// return the same one.
	/// </summary>
	public ProfileAvatarInfo userAvatar { get { 
			var userAvatarNode = RegistryGame.LoadAppData()["userAvatar"];
			var userAvatar = userAvatarNode.GetAsset<ProfileAvatarInfo>();

			if(userAvatar == null) {
				userAvatar = Assets.GetItems<ProfileAvatarInfo>().RandomItem();
				userAvatarNode.asset = userAvatar;
				RegistryGame.SaveAppData();
			}

			return userAvatar;
		} set {
			var userAvatarNode = RegistryGame.LoadAppData()["userAvatar"];
			userAvatarNode.asset = value;
			RegistryGame.SaveAppData();

			Messenger.Invoke(EventType.UserAvatarChanged);
		} 
	}

	/// <summary>
	/// At level 4 this is 4*1.2+1 = 5.8, truncated to 5.
	/// </summary>
	public int getMoreAbilityPrice { get { return (int)(level * 1.2f + 1); } }
	public int getMoreAbilityCount { get { return 5; } }

	void Awake() {
		// Copies stop here, so only the global instance loads.
		if(!MonoBehaviourUtils.CheckGlobalInstance(this, ref _instance)) return;

		_transform = transform;

		Load();
	}

	/// <summary>
	/// Orders ProfileNamesInfo assets by asset name, takes one random entry from each and joins
	/// them with spaces.
	/// </summary>
	public string GenerateUserName() {
		var names = Assets.GetItems<ProfileNamesInfo>();
		var nick = names.ToArraySorted(n => n.name).Select(n => n.names.RandomItem()).ToArray();
		return string.Join(" ", nick);
	}

	void SendUpdate() {
		// Reaches only components on this GameObject, and nobody needs to be listening.
		gameObject.SendMessage("OnProfileUpdate", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Counts only ships whose createTime is ready. Travel capacity and per-step come from the ship
	/// with the highest travelRes, and battle capacity is the sum of all. Ready ships with
	/// battleRes 10 and 15 give 25. With no ready ship, travel falls back to 1 and battle to 0.
	/// </summary>
	public void UpdateGameResources() {
		var bestShip = ships.Where(s => s.createTime.ready).Select(s => s.GetAsset<ShipInfo>()).MaxElementOrDefault(s => s.travelRes);

		if(bestShip == null) Debug.LogWarning("No best ship!");

		_travelRes.increaseMaxCount = bestShip != null ? bestShip.travelRes : 1;
		_travelResPerStep = bestShip != null ? bestShip.travelResPerStep : 1;

		_battleRes.increaseMaxCount = ships.Where(s => s.createTime.ready).Select(s => s.GetAsset<ShipInfo>()).Sum(s => s.battleRes);

		SendUpdate();
	}

	public void Load() {
		// Copies must not replace the global fleet or raise global events.
		if(_instance != this) { // Only global can load
			Debug.Log("Can't load copy");
			return;
		}

		var node = RegistryGame.LoadProfileData();
		Debug.Log("Load profile\n" + node);

		var profileNode = node["profile"];

		// Discards any previous fleet before decoding the saved ships.
		TransformUtils.RecreateChild(_transform, ref _shipsRoot, "Ships");
		var num = 0;
		foreach(var childNode in profileNode["ship"].children) {
			var shipGameObject = childNode.DecodeGameObject();

			TransformUtils.ResetPR(shipGameObject.transform, _shipsRoot);

			if(++num >= maxShips) break;
		}

		// Clear damage
		foreach(var ship in ships) ship.GetComponent<Life>().ClearDamage();

		UpdateGameResources();

		MessageUtils.InvokeOrMessage(gameObject, "Decode", profileNode, SendMessageOptions.DontRequireReceiver); 

		// Enables Save from now on.
		_loaded = true;

		SendUpdate();
		Messenger.Invoke(EventType.ProfileLoaded);
	}
	public void Save() {
		if(_instance != this) { // Only global can save
			Debug.Log("Can't save copy");
			return;
		}

		// Without a prior Load, the RemoveAll below would replace stored data with unloaded state.
		if(!_loaded) {
			Debug.LogWarning("not loaded");
			return;
		}

		var node = RegistryGame.LoadProfileData();

		var profileNode = node["profile"];
		// Clears everything, so only data rewritten here or by Encode receivers survives.
		profileNode.RemoveAll();

		var stackNode = profileNode["sceneStack"];

		// Passes true so inactive ships are saved too, unlike the ships property.
		profileNode["ship"].SetGameObjectChildren(_shipsRoot.GetComponentsInChildren<Ship>(true).Select(s => s.gameObject));

		profileNode["profileVersion"].int32 = _profileVersion;
		Scenes.instance.SaveStack(stackNode);

		MessageUtils.InvokeOrMessage(gameObject, "Encode", profileNode, SendMessageOptions.DontRequireReceiver);

		RegistryGame.SaveProfileData();

		Debug.Log("Save profile\n" + node);
	}

	void OnShipCreate(Ship ship) {
		// Ignores creation notices from ships outside this fleet.
		if(ships.Contains(ship)) {
			UpdateGameResources();

			Messenger.Invoke(EventType.ShipCreated, ship);
		}
	}

	// Ships
	public Ship AddShip(ShipInfo shipInfo) {
		if(ships.Count() >= maxShips) {
			Debug.LogWarning("Can't add more ships");
			return null;
		}

		var shipGo = shipInfo.GetShip().Clone();
		var ship = shipGo.GetComponent<Ship>();

		TransformUtils.ResetPR(ship.transform, _shipsRoot);

		UpdateGameResources();

		SendUpdate();
		Messenger.Invoke(EventType.ShipsChanged);

		return ship;
	}
	public bool RemoveShip(Ship ship) {
		if(!ships.Contains(ship)) {
			Debug.LogError("does not contains ship " + ship, ship);
			return false;
		}

		// Destroy is deferred to the end of the frame, so the ship is detached first. Without
		// that, the ships query in UpdateGameResources would still count it.
		ship.transform.parent = null;
		Object.Destroy(ship.gameObject);

		UpdateGameResources();

		SendUpdate();
		Messenger.Invoke(EventType.ShipsChanged);

		return true;
	}

	/// <summary>
	/// Replaces the whole fleet. Entries beyond maxShips are skipped by AddShip's limit, and each
	/// AddShip also raises its own events.
	/// </summary>
	public void SetShips(IEnumerable<ShipInfo> shipInfoList) {
		TransformUtils.RecreateChild(_transform, ref _shipsRoot, "Ships");

		foreach(var shipInfo in shipInfoList) AddShip(shipInfo);

		UpdateGameResources();

		SendUpdate();
		Messenger.Invoke(EventType.ShipsChanged);
	}

	public Ship GetBestShip() {
		return ships
			.Where(s => s.createTime.ready)
			.MaxElementOrDefault(s => s.GetShipBalance());
	}

	/// <summary>
	/// Prefers the ready ship flagged active, with the highest balance if several are flagged.
	/// Otherwise it falls back to the best ready ship, and gives null when none is ready.
	/// </summary>
	public Ship GetActiveShip() {
		// Find active
		var activeShip = ships
			.Where(s => s.createTime.ready)
			.Where(s => s.isActiveShip)
			.MaxElementOrDefault(s => s.GetShipBalance());

		return activeShip != null ? activeShip : GetBestShip();
	}

	public bool SetActiveShip(Ship ship) {
		if(!ship.createTime.ready) {
			Debug.LogWarning("Can't set current ship, be cause it not ready", ship);

			return false;
		}

		// Clears the flag on every other ship, so at most one stays active.
		ships.ForEach(s => s.isActiveShip = s == ship);
		Messenger.Invoke(EventType.ChangeActiveShip, ship);

		return true;
	}

	/// <summary>
	/// Wipes the whole stored profile, so the following Continue loads an empty profile.
	/// </summary>
	public void NewGame() {
		var node = RegistryGame.LoadProfileData();
		node.RemoveAll();
		RegistryGame.SaveProfileData();

		Debug.Log("New game\n" + node);

		Messenger.Invoke(Achievment.EventType.NewGame);

		Continue();
	}

	/// <summary>
	/// Load runs synchronously; the returned Coroutine can be yielded to wait for quests and
	/// scenes.
	/// </summary>
	public Coroutine Continue(IEnumerator callback = null) {
		Load();

		if(App.instance.pause) App.instance.Unpause();

		// Quest autostarting
		return StartCoroutine(CoContinue(callback));
	}

	/// <summary>
	/// Shows the first auto-start quest after sorting by treeHeight, then restores the saved scene
	/// stack, then runs the optional callback.
	/// </summary>
	IEnumerator CoContinue(IEnumerator callback) {
		// Quest autostarting
		var autoStartQuests = Assets.GetItems<QuestInfo>().Where(q => q.autoStart && q.canPlay).ToArray();
		autoStartQuests.Sort(q => q.treeHeight);

		if(autoStartQuests.Any()) {
			Debug.Log("Auto start quest");
			yield return UIGame.instance.ShowStartQuest(autoStartQuests.First(), ShowOptions.HideImmediate | ShowOptions.Force);
		}

		var node = RegistryGame.LoadProfileData();
		var profileNode = node["profile"];
		var stackNode = profileNode["sceneStack"];

		yield return ScenesGame.instance.LoadScenesStack(stackNode);

		if(callback != null) yield return StartCoroutine(callback);
	}

	/// <summary>
	/// Does not reload the profile. It either shows the first auto-start quest or loads the map,
	/// never both.
	/// </summary>
	public Coroutine ContinueSaved() {
		if(App.instance.pause) App.instance.Unpause();

		var autoStartQuests = Assets.GetItems<QuestInfo>().Where(q => q.autoStart && q.canPlay).ToArray();
		autoStartQuests.Sort(q => q.treeHeight);

		if(autoStartQuests.Any()) {
			Debug.Log("Auto start quest");
			return UIGame.instance.ShowStartQuest(autoStartQuests.First(), ShowOptions.HideImmediate | ShowOptions.Force);
		}

		return ScenesGame.instance.LoadMap();
	}

	/// <summary>
	/// Saves only when scenes exist, are not loading and the current scene uses the stack; this
	/// path does not call Save.
	/// </summary>
	void OnApplicationQuit() {
		var scenes = Scenes.instance;
		if(scenes == null) { Debug.LogWarning("Can't save, Scenes instance is null"); return; }

		if(scenes.state != Scenes.SceneState.Ready) { Debug.LogWarning("Can't save on scene loading"); return; }

		if(scenes.currentScene == null) { Debug.Log("Can't save, current SceneInfo is null"); return; }

		if(scenes.currentScene.stack) scenes.SaveCurrentSceneState();
	}

	/// <summary>
	/// Uses the same guarded save as quitting.
	/// </summary>
	void OnApplicationPause() {
		OnApplicationQuit();
	}
}
