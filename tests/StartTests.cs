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

	/// <summary>
	/// The player plays the auto-start quest from its start frame, sinks the enemy, closes the
	/// complete window and waits, with no hand on the loading frame, until the map is up after the
	/// tutorial that starts by itself.
	/// </summary>
	internal static void WinTheFirstBattle()
	{
		World.RunUntil(() => UI.instance.GetCurrentFrame(null)?.name == "QuestStart");
		UI.instance.GetCurrentFrame(null).SendMessage("Play");
		World.RunUntil(() => SceneIs("Battle"));
		Sea.SinkEnemy();
		CloseFrame("QuestComplete");
		World.RunUntil(() => SceneIs("Map") && Sea.Quest("Quest_MQ_Tutorial_1").state == QuestState.Completed
			&& !UI.instance.ContainInStack(Assets.GetItem<UIFrameInfo>("Loading")));
	}

	[Fact]
	public void BootShowsAutoStartQuestThenContinuesWhereTheGameWasQuit()
	{
		World.Boot();
		WinTheFirstBattle();
		PlayerLoop.Quit();
		StartProfileTests.Restart(); // the same saved data
		World.RunUntil(() => SceneIs("Map"));
		Assert.Equal(QuestState.Completed, DefaultAssets.startQuest.state);
		Assert.Single(Profile.instance.ships); // the first quest's ship, saved on the map
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIQuestStartView>()); // no auto-start quest is left

		ScenesGame.instance.LoadPort(null, null);
		World.RunUntil(() => SceneIs("Port"));
		PlayerLoop.Quit(); // a port keeps its place in the saved scene stack
		StartProfileTests.Restart();
		World.RunUntil(() => SceneIs("Port"));
	}

	/// <summary>
	/// After the first win the player sails into Blue Port, refills from its stock for money (the
	/// store opens when short) and goes back to sea on the port's cell; the lowered stock is saved.
	/// </summary>
	[Fact]
	public void PortRefillsFromItsStockForMoneyAndLeadsBackToSea()
	{
		World.Boot();
		WinTheFirstBattle();
		Map map = Map.instance;
		PortCellInfo blue = Assets.GetItem<PortCellInfo>("PortBlue");
		int portIndex = map.mapInfo.ToIndex(blue.col, blue.row);
		MapTestWorld.Tap(map, blue.col, blue.row);
		World.RunUntil(() => SceneIs("Port"));
		Assert.Null(GameObject.Find("MapMain")); // the map's screen left with the map
		Profile p = Profile.instance;
		int money = p.money, used = p.maxTravelRes - p.travelRes;
		Assert.True(used > 0);
		GameObject.Find("Hud/Refill").SendMessage("OnClick");
		Assert.Equal((money - 20, p.maxTravelRes, p.maxBattleRes), (p.money, p.travelRes, p.battleRes));
		Assert.Equal(50 - used, blue.travelResValue.count);
		GameObject.Find("Hud/Refill").SendMessage("OnClick");
		Assert.Equal(money - 20, p.money); // nothing left to take costs nothing
		p.travelRes--;
		p.battleRes = p.maxBattleRes + 5;
		int battleStock = blue.battleResValue.count;
		GameObject.Find("Hud/Refill").SendMessage("OnClick");
		Assert.Equal((money - 40, p.maxTravelRes, p.maxBattleRes + 5, battleStock), (p.money, p.travelRes, p.battleRes, blue.battleResValue.count)); // a supply above its maximum stays

		p.money = 19;
		p.specRes = 100; // paid in money only
		p.travelRes = 0;
		GameObject.Find("Hud/Refill").SendMessage("OnClick");
		Assert.Equal((19, 0), (p.money, p.travelRes));
		CloseFrame("Purchases");
		p.travelRes = p.maxTravelRes;

		GameObject.Find("Hud/Sea").SendMessage("OnClick");
		World.RunUntil(() => SceneIs("Map") && Map.instance != null);
		PlayerLoop.RunFrames(30);
		Assert.True(SceneIs("Map")); // arriving does not enter the port
		Assert.Equal(portIndex, Map.instance.playerShip.mapIndex);
		Assert.NotNull(GameObject.Find("MapMain"));
		MapTestWorld.Tap(Map.instance, blue.col - 1, blue.row);
		World.RunUntil(() => Map.instance.playerShip.mapIndex != portIndex);

		PlayerLoop.Quit();
		StartProfileTests.Restart();
		World.RunUntil(() => SceneIs("Map"));
		Assert.Equal(50 - used - 1, blue.travelResValue.count);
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

		// A callback that asks again when the load gave null is answered by the next load.
		string again = null;
		cached.Get(v => { if (v == null) cached.Get(w => again = w); });
		finish(null);
		finish("y");
		Assert.Equal((4, "y"), (loads, again));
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
