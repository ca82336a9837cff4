/*
 * A raid by another player that took "amount" money from this one.
 */
using System;
using UnityEngine;
using Vellatix;

public class ServerEventBattle : ServerEvent
{
	public const string TypeName = "battle";

	private int _amount;

	/// <summary>
	/// ServerEvent.FromHash builds a raid with this constructor, then fills its fields, amount
	/// included, through Decode.
	/// </summary>
	internal ServerEventBattle() : base(TypeName)
	{
	}

	public ServerEventBattle(string recipientId, int amount) : base(TypeName, recipientId)
	{
		_amount = amount;
	}

	public int amount { get { return _amount; } }

	public override void Encode(Hash hash)
	{
		base.Encode(hash);
		hash.Set("amount", _amount);
	}

	protected override void Decode(Hash hash)
	{
		base.Decode(hash);
		// A hash without "amount" decodes as a raid that took 0 money.
		hash.TryGet("amount", out _amount, 0);
	}
}
