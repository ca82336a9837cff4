using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A fleet ship: a clone of its ShipInfo prefab under Profile's "Ships" transform, carrying its
/// Life, ShipSkills and cargo. It tells the profile (OnShipCreate, sent upwards) once it has become
/// ready after being created. Its own state is saved through Encode/Decode with the ship's node.
/// </summary>
public class Ship : MonoBehaviour
{
	[SerializeField]
	bool _isActiveShip;

	/// <summary>
	/// Frame that lets the player repair this ship; it is shown with the ship as argument.
	/// </summary>
	[SerializeField]
	UIFrameInfo _repairFrame;

	ShipCreateTime _createTime;
	ShipCrew _crew;

	/// <summary>
	/// Set once OnShipCreate was sent, so a loaded ship does not announce itself again.
	/// </summary>
	bool _created;

	/// <summary>
	/// Starts counting at the first use after creation, from the ship type's build time.
	/// </summary>
	public ShipCreateTime createTime
	{
		get
		{
			if (_createTime == null)
			{
				var info = this.GetAsset<ShipInfo>();
				var seconds = info != null ? info.createSeconds : 0f;
				_createTime = new ShipCreateTime(TimeManager.now.AddSeconds(seconds));
			}
			return _createTime;
		}
	}

	public bool isActiveShip { get { return _isActiveShip; } set { _isActiveShip = value; } }

	public ShipCrew crew
	{
		get
		{
			if (_crew == null)
			{
				_crew = new ShipCrew(GetComponent<Life>());
			}
			return _crew;
		}
	}

	/// <summary>
	/// Ranks ships: the ship class first, the upgrade level breaking ties.
	/// </summary>
	public float GetShipBalance()
	{
		var info = this.GetAsset<ShipInfo>();
		var skills = GetComponent<ShipSkills>();

		float balance = info != null ? info.level : 0;
		if (skills != null)
		{
			balance += (float)skills.shipLevel / (skills.maxShipLevel + 1);
		}
		return balance;
	}

	/// <summary>
	/// Shows the repair frame for this ship. Without a frame there is nothing to wait for; that is
	/// only worth a warning when the caller requires someone to handle it.
	/// </summary>
	public Coroutine RepairWindow(Messenger.MessengerMode mode)
	{
		if (_repairFrame != null)
		{
			return UI.instance.Show(_repairFrame, ShowOptions.Force, this);
		}

		if (mode != Messenger.MessengerMode.DONT_REQUIRE_LISTENER)
		{
			Debug.LogWarning("No repair frame for " + name, this);
		}
		return null;
	}

	void Start()
	{
		if (!_created)
		{
			StartCoroutine(C_WaitReady());
		}
	}

	IEnumerator C_WaitReady()
	{
		while (!createTime.ready)
		{
			yield return null;
		}

		_created = true;
		SendMessageUpwards("OnShipCreate", this, SendMessageOptions.DontRequireReceiver);
	}

	void Encode(Node node)
	{
		node["isActiveShip"].boolean = _isActiveShip;
		node["readyTime"].dateTime = createTime.readyTime;
		node["created"].boolean = _created;
	}

	void Decode(Node node)
	{
		_isActiveShip = node.GetInChildOrDefault("isActiveShip", n => n.boolean, _isActiveShip);
		_createTime = new ShipCreateTime(node.GetInChildOrDefault("readyTime", n => n.dateTime, TimeManager.now));
		_created = node.GetInChildOrDefault("created", n => n.boolean, true);
	}
}
