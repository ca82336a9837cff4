/*
 * A button that shows what it rewards: the reward's title and its sprite. Without a reward the
 * button is hidden.
 */
using System;
using UnityEngine;

public class UIButtonResource : MonoBehaviour
{
	[SerializeField]
	private UILabel _label;

	[SerializeField]
	private UISprite _icon;

	public void SetRewardInfo(ActionRewardInfo reward)
	{
		GameObjectUtils.ChangeActive(gameObject, reward != null);
		if(reward == null) return;

		if(_label != null)
		{
			_label.text = reward.GetTitle();
		}
		if(_icon != null)
		{
			UIGameUtils.UpdateSpriteByAsset(_icon, reward);
		}
	}
}
