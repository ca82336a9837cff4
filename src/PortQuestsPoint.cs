using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Vellatix;

/// <summary>
/// A clickable place in the port scene that opens the port's quests frame.
/// </summary>
public class PortQuestsPoint : MonoBehaviour
{
	private void OnClick()
	{
		UIGame.instance.ShowPortQuestsPoint(this);
	}
}
