using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

public enum QuestState
{
	None = 0,
	Active = 1,
	Completed = 2,
	/// <summary>
	/// Another name for None (not yet activated), as ProfileSynchronizer calls it.
	/// </summary>
	Undone = None,
}
