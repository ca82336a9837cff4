/*
 * A chat invite to a battle: a ChatMessage (sender, receiver, lifetime, viewed) that carries the
 * room type's id in its data.
 */
using System;
using UnityEngine;
using Vellatix;
using Vellatix.Photon;

public class GameInvite : ChatMessage
{
	public int roomTypeId;

	protected override void EncodeData(Hash data)
	{
		data.Set("roomTypeId", roomTypeId);
	}

	protected override void DecodeData(Hash data)
	{
		data.TryGet("roomTypeId", out roomTypeId, 0);
	}
}
