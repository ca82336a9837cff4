/*
 * Singleton asset with the game's defaults: the start quest and, as named resources, the default
 * "avatar" texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

public class DefaultAssets : Asset
{
	[SerializeField] QuestInfo _startQuest;

	public static QuestInfo startQuest { get { return Assets.GetSingleton<DefaultAssets>()._startQuest; } }
}
