/*
 * Helpers shared by UI views. One fits a sprite to an asset's atlas image while keeping its aspect
 * ratio; the others build quest dialog message lists keyed by quest name and index.
 */
using System.Collections.Generic;
using UnityEngine;

public static class UIGameUtils
{
	public static void UpdateSpriteByAsset(this UISprite sprite, Asset asset)
	{
		AtlasSpriteInfo spriteInfo = AssetUtils.LoadSpriteOrDefault(asset);
		sprite.atlas = spriteInfo.atlas;
		sprite.spriteName = spriteInfo.spriteName;
		Transform spriteTransform = sprite.transform;
		Vector3 ls = spriteTransform.localScale;
		// The larger of the x and y scale becomes the long side. For example, scale 40×20 with a
		// 100×50 image (ratio 2) stays 40×20, while a 50×100 image (ratio 0.5) gives 20×40.
		float max = Mathf.Max(ls.x, ls.y);
		UIAtlas.Sprite atlasSprite = spriteInfo.GetAtlasSprite();
		float w = atlasSprite.inner.width;
		float h = atlasSprite.inner.height;
		float ratio = w / h;
		if (ratio > 1)
		{
			ls.x = max;
			ls.y = max / ratio;
		}
		else
		{
			ls.x = max * ratio;
			ls.y = max;
		}
		spriteTransform.localScale = ls;
	}

	public static DialogMessage[] GetStartDialogMessages(QuestInfo quest)
	{
		List<DialogMessage> messages = new List<DialogMessage>();
		ActorInfo[] actors = quest.startDialogActors;
		for (int i = 0; i < actors.Length; i++)
		{
			// One message per actor, with the key built from the quest name, a fixed part and the
			// index; for example, index 0 of quest q1 gives q1_start_dialog_0. With no actors the
			// array is empty.
			string key = quest.name + "_start_dialog_" + i;
			messages.Add(new DialogMessage()
			{
				actor = actors[i],
				key = key
			});
		}
		return messages.ToArray();
	}

	public static DialogMessage[] GetEndDialogMessages(QuestInfo quest)
	{
		List<DialogMessage> messages = new List<DialogMessage>();
		ActorInfo[] actors = quest.endDialogActors;
		for (int i = 0; i < actors.Length; i++)
		{
			string key = quest.name + "_end_dialog_" + i;
			messages.Add(new DialogMessage()
			{
				actor = actors[i],
				key = key
			});
		}
		return messages.ToArray();
	}
}
