using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// The sail controller of a quest battle (as opposed to, say, a network battle).
/// </summary>
public class QuestSailController : SailController
{
}
