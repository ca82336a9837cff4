/*
 * Checks that a click on the port HUD's music toggle reaches the analytics service only while the
 * AnalyticsController object is active. The analytics calls are observed as log lines captured
 * through Debug.onLog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class QuestAnalyticsTests
{
	[Fact]
	public void AToggleViewsClickReachesTheRegisteredServiceWhileTheControllerIsOn()
	{
		World.Boot();
		var log = new List<string>();
		Action<string, string, LogType> onLog = (text, stack, type) => log.Add(text);
		Debug.onLog += onLog;
		try
		{
			ScenesGame.instance.LoadPort(null, null);
			World.RunUntil(() => UnityEngine.Object.FindObjectOfType<UIMusicView>() != null);
			GameObject view = UnityEngine.Object.FindObjectOfType<UIMusicView>().gameObject; // the port HUD's music toggle
			view.SendMessage("ChangeEnable"); // the toggle's button
			Assert.False(Music.Enabled);
			Assert.Contains("[GoogleAnalyticsService] GAClick:Settings:Music Off:0", log);

			// With the controller's object turned off, the same click toggles music but writes no
			// service line.
			UnityEngine.Object.FindObjectOfType<AnalyticsController>().gameObject.SetActive(false);
			log.Clear();
			view.SendMessage("ChangeEnable");
			Assert.DoesNotContain(log, l => l.StartsWith("[GoogleAnalyticsService]"));
		}
		finally { Debug.onLog -= onLog; }
	}
}
