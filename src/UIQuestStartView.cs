/*
 * The view of the quest start frames: shows the quest's caption; the Play button closes the frame
 * and plays the quest through the Storyline.
 */
using UnityEngine;

public class UIQuestStartView : MonoBehaviour
{
	[SerializeField]
	UILabel _caption;

	QuestInfo _quest;

	void OnParams(object[] args)
	{
		_quest = args.Length > 0 ? args[0] as QuestInfo : null;
		_caption.text = _quest != null ? _quest.caption : null;
	}

	void Play()
	{
		GetComponent<UIFrame>().Hide();
		Storyline.instance.StartPlayQuest(_quest);
	}
}
