/*
 * An event another player left on the server for this one: a gift of a resource or a raid that
 * took money. The server keeps what Encode wrote, plus "_id" and "consumed". The "type" key picks
 * the subtype when FromHash decodes a list: "gift" or "battle".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vellatix;

public class ServerEvent
{
	private string _id;
	private bool _consumed;
	private string _type;
	private string _senderId;
	private string _senderName;
	private string _senderCountryCode;
	private string _recipientId;

	protected ServerEvent(string type)
	{
		_type = type;
	}

	/// <summary>
	/// A new event from the local player to recipientId (a profile id or any identity of it).
	/// </summary>
	protected ServerEvent(string type, string recipientId) : this(type)
	{
		_recipientId = recipientId;
		_senderName = GameServer.userName;
		LocalServerProfile profile = GameServerManager.instance != null ? GameServerManager.instance.localProfile : null;
		if (profile != null)
		{
			_senderId = profile.id;
			_senderCountryCode = profile.countryCode;
		}
	}

	public string id { get { return _id; } }
	public bool consumed { get { return _consumed; } }
	public string senderName { get { return _senderName; } }
	public string senderCountryCode { get { return _senderCountryCode; } }

	/// <summary>
	/// Marks the event consumed once the server has accepted eventsConsume for it.
	/// </summary>
	internal void MarkConsumed()
	{
		_consumed = true;
	}

	public virtual void Encode(Hash hash)
	{
		hash.Set("type", _type);
		hash.Set("senderId", _senderId);
		hash.Set("senderName", _senderName);
		hash.Set("senderCountry", _senderCountryCode);
		hash.Set("recipientId", _recipientId);
	}

	protected virtual void Decode(Hash hash)
	{
		hash.TryGet("_id", out _id, null);
		hash.TryGet("consumed", out _consumed, false);
		hash.TryGet("type", out _type, null);
		hash.TryGet("senderId", out _senderId, null);
		hash.TryGet("senderName", out _senderName, null);
		hash.TryGet("senderCountry", out _senderCountryCode, null);
		hash.TryGet("recipientId", out _recipientId, null);
	}

	/// <summary>
	/// Decodes each hash as the subtype its "type" names; an unknown type stays a plain ServerEvent.
	/// </summary>
	public static IEnumerable<ServerEvent> FromHash(IEnumerable<Hash> hashes)
	{
		var result = new List<ServerEvent>();
		foreach (Hash hash in hashes)
		{
			ServerEvent serverEvent;
			switch (hash.GetString("type", string.Empty))
			{
				case ServerEventGift.TypeName:
					serverEvent = new ServerEventGift();
					break;
				case ServerEventBattle.TypeName:
					serverEvent = new ServerEventBattle();
					break;
				default:
					serverEvent = new ServerEvent(null);
					break;
			}
			serverEvent.Decode(hash);
			result.Add(serverEvent);
		}
		return result;
	}

	public enum ResourceType
	{
		Special = 0,
		Money = 1,
	}
}
