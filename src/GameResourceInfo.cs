using System;
using UnityEngine;

/// <summary>
/// A countable profile resource (money, special resource, travel, battle, skill points...). The
/// amount lives in the asset's node, so it is saved with the profile and wiped by a new game.
/// </summary>
public class GameResourceInfo : Asset
{
	public enum EventType
	{
		ResourceCountChange = 0,
		CollectBattleResources = 1,
		CollectTravelResources = 2,
	}

	/// <summary>
	/// Amount of a fresh profile, before anything was stored.
	/// </summary>
	[SerializeField]
	int _startCount;

	/// <summary>
	/// Resources that are collected (crew for battle, rum for travel) send _collectEvent whenever
	/// their amount grows.
	/// </summary>
	[SerializeField]
	bool _sendCollectEvent;

	[SerializeField]
	EventType _collectEvent;

	public int now
	{
		get { return GetInNode("now", n => n.int32, _startCount); }
		set
		{
			var old = now;
			node["now"].int32 = value;

			Messenger.Invoke(EventType.ResourceCountChange, this);

			if (_sendCollectEvent && value > old)
			{
				Messenger.Invoke(_collectEvent);
			}
		}
	}

	/// <summary>
	/// Lets subclasses tell views that something besides the amount changed.
	/// </summary>
	protected void SendChange()
	{
		Messenger.Invoke(EventType.ResourceCountChange, this);
	}
}
