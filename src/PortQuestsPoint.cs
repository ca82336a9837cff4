using System;
using UnityEngine;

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
