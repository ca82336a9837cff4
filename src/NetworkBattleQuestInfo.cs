using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// A quest played as a network battle: Storyline opens the network battle frame for it.
/// </summary>
public class NetworkBattleQuestInfo : QuestInfo
{
}
