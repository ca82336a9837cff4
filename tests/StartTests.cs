using System;
using System.Collections;
using System.Collections.Generic;
using Host;
using UnityEngine;
using Vellatix;
using Vellatix.Photon;
using Xunit;

public class StartTests
{
	static bool SceneIs(string name) => !Scenes.instance.sceneLoading && Scenes.instance.currentScene?.name == name;

	internal static void CloseFrame(string frame)
	{
		World.RunUntil(() => UI.instance.GetCurrentFrame(null)?.name == frame);
		UI.instance.GetCurrentFrame(null).SendMessage("Hide"); // the frame's close button
	}

	[Fact]
	public void BootShowsAutoStartQuestThenRestoresSavedSceneStack()
	{
		World.Boot();
		CloseFrame("QuestStart");
		Assert.Same(DefaultAssets.startQuest, Storyline.instance.activeQuest);
		World.RunUntil(() => SceneIs("Map"));

		ScenesGame.instance.LoadPort(null, null);
		World.RunUntil(() => SceneIs("Port"));
		Profile.instance.Save();
		ScenesGame.instance.LoadMap();
		World.RunUntil(() => SceneIs("Map"));

		Profile.instance.Continue();
		CloseFrame("QuestStart");
		World.RunUntil(() => SceneIs("Port"));
		Scenes.instance.ClearStack();
		Profile.instance.Save();
		Assert.Empty(RegistryGame.LoadProfileData()["profile"]["sceneStack"].children);
	}

	[Fact]
	public void RuntimeRunsQueuedJobsOneAtATimeAndWaits()
	{
		World.Boot();
		var log = new List<string>();
		IEnumerator Job(string name) { log.Add(name + "+"); yield return null; yield return null; log.Add(name + "-"); }
		Runtime.instance.EnqueueJob(null, Job("a"));
		Runtime.instance.EnqueueJob(null, Job("b"));
		Runtime.instance.Wait(new WaitForSeconds(0.5f), () => log.Add("waited"));
		World.RunUntil(() => log.Count == 5);
		Assert.Equal(new[] { "a+", "a-", "b+", "b-", "waited" }, log);
	}

	[Fact]
	public void CachedResourceLoadsOnceForWaitingCallersAndRetriesAfterNull()
	{
		int loads = 0;
		Action<string> finish = null;
		var cached = new CachedResource<string>(done => { loads++; finish = done; });
		string a = null, b = null;
		cached.Get(v => a = v);
		cached.Get(v => b = v);
		finish("x");
		Assert.Equal((1, "x", "x"), (loads, a, b));
		cached.Get(v => a = v + "!");
		Assert.Equal((1, "x!"), (loads, a));

		cached.Clear();
		cached.Get(v => a = v);
		finish(null);
		cached.Get(v => a = v);
		Assert.Equal(3, loads);
	}

	[Fact]
	public void AsyncFuncRunsOnceUntilFinishedAndFeedsEveryListener()
	{
		var func = new AsyncFunc<int>();
		int sum = 0;
		Assert.False(func.AddListner(v => sum += v));
		Assert.True(func.Start(v => sum += v));
		Assert.False(func.Start(v => sum += 100));
		Assert.True(func.AddListner(v => sum += v));
		Assert.True(func.Finish(2));
		Assert.Equal(4, sum);
		Assert.False(func.Finish(3));
	}

	[Fact]
	public void TestTimerLogsNamedIntervalOnceAndWebUtilsReportsServerRefusal()
	{
		World.Boot();
		var logs = new List<string>();
		Action<string, string, LogType> hook = (text, stack, type) => logs.Add(type + " " + text);
		Debug.onLog += hook;
		try
		{
			TestTimer.StartTest("boot");
			PlayerLoop.RunFrames(3);
			TestTimer.FinishTest("boot");
			TestTimer.FinishTest("boot");
			Assert.Single(logs, l => l.StartsWith("Log #### Test boot time: "));
			Assert.Contains("Warning No timer with name 'boot'", logs);
		}
		finally { Debug.onLog -= hook; }

		Web answer = null;
		var web = new Web(GameHost.server.gameServerUrl, "cmd");
		web.args["command"] = "login";
		web.args["data"] = "{}";
		web.args["md5"] = "forged";
		web.Post((Web w) => answer = w);
		World.RunUntil(() => answer != null);
		Assert.True(answer.hasError);
		Assert.Contains("403", answer.error);
	}
}
