/*
 * A friend's state as the friends list shows it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

public enum GameChatStatus
{
	Online = 0,
	InRoom = 1,
	Offline = 2,
}
