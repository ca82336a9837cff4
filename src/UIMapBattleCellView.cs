/*
 * A rival's marker on the map: the rival's name and level from its server profile.
 */
using System;
using UnityEngine;

public class UIMapBattleCellView : MonoBehaviour
{
	[SerializeField]
	private UILabel _nameLabel;

	[SerializeField]
	private UILabel _levelLabel;

	public void SetProfile(ServerProfile profile)
	{
		if(_nameLabel != null)
		{
			_nameLabel.text = profile.userName;
		}
		if(_levelLabel != null)
		{
			_levelLabel.text = profile.level.ToString();
		}
	}
}
