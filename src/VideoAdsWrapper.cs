/*
 * Shows a video advert for a video-advert quest; when the advert reports that it was watched to
 * the end, the quest is won. This build has no advert network: its stand-in shows no video and
 * reports it watched on the next frame.
 */
using System;
using UnityEngine;

public static class VideoAdsWrapper
{
	public static void ShowVideoAds(QuestVideoAdvertInfo quest)
	{
		ShowVideo(watched =>
		{
			if (watched)
			{
				Messenger.Invoke<QuestInfo>(QuestInfo.EventType.QuestWin, quest);
			}
			else
			{
				Debug.Log("Video advert not watched: " + quest);
			}
		});
	}

	/// <summary>
	/// The advert stand-in: no video, reported watched one frame later.
	/// </summary>
	static void ShowVideo(Action<bool> completed)
	{
		Runtime.instance.DoNextUpdate(() => completed(true));
	}
}
