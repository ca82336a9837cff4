/*
 * Singleton asset with the game's defaults: the start quest and, as named resources, the default
 * "avatar" texture.
 */
using System;
using UnityEngine;

public class DefaultAssets : Asset
{
	[SerializeField] QuestInfo _startQuest;

	public static QuestInfo startQuest { get { return Assets.GetSingleton<DefaultAssets>()._startQuest; } }
}
