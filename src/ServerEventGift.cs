/*
 * A gift of money or special resource from another player ("resource" holds the ResourceType
 * name, "amount" the count).
 */
using System;
using UnityEngine;
using Vellatix;

public class ServerEventGift : ServerEvent
{
	public const string TypeName = "gift";

	private ServerEvent.ResourceType _resource;
	private int _amount;

	/// <summary>
	/// ServerEvent.FromHash builds a gift with this constructor, then fills every field through
	/// Decode.
	/// </summary>
	internal ServerEventGift() : base(TypeName)
	{
	}

	public ServerEventGift(string recipientId, ServerEvent.ResourceType resource, int amount) : base(TypeName, recipientId)
	{
		_resource = resource;
		_amount = amount;
	}

	public ServerEvent.ResourceType resource { get { return _resource; } }
	public int amount { get { return _amount; } }

	public override void Encode(Hash hash)
	{
		base.Encode(hash);
		// The resource is stored by its enum name, for example "Money", not by its number, so
		// Decode parses it back by name.
		hash.Set("resource", _resource.ToString());
		hash.Set("amount", _amount);
	}

	protected override void Decode(Hash hash)
	{
		base.Decode(hash);
		// A hash without "resource" counts as a Money gift.
		string resource = hash.GetString("resource", ServerEvent.ResourceType.Money.ToString());
		// Enum.Parse with ignoreCase true reads "money" as Money too; a name that is no
		// ResourceType member throws ArgumentException here.
		_resource = (ServerEvent.ResourceType)Enum.Parse(typeof(ServerEvent.ResourceType), resource, true);
		hash.TryGet("amount", out _amount, 0);
	}
}
