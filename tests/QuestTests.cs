using System;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Drives quests as the player does: the start window's Play button, the windows' close buttons.</summary>
static class QuestFlow
{
	public static QuestInfo Get(string name) => Assets.GetItem<QuestInfo>(name);

	/// <summary>A new device, booted until the start quest's window is up.</summary>
	public static void Boot()
	{
		World.Boot();
		World.RunUntil(() => Shown("QuestStart"));
	}

	/// <summary>The app closed and started again on the same device (its saved data read back).</summary>
	public static void Restart()
	{
		foreach (FieldInfo field in typeof(RegistryGame).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			if (field.FieldType == typeof(Node)) field.SetValue(null, null);
		GameHost.Boot(RuntimePlatform.WindowsEditor, Application.persistentDataPath);
		World.RunUntil(() => Shown("QuestStart"));
	}

	public static bool Shown(string frame) => UI.instance.IsShowed(Assets.GetItem<UIFrameInfo>(frame));

	/// <summary>Waits for the frame and presses its close button.</summary>
	public static void Close(string frame)
	{
		World.RunUntil(() => Shown(frame));
		UI.instance.GetCurrentFrame(Assets.GetItem<UIFrameInfo>(frame).layer).SendMessage("Hide");
	}

	/// <summary>Plays a quest that wins at once and closes its complete window.</summary>
	public static void Win(QuestInfo quest, string window = "QuestComplete")
	{
		Storyline.instance.StartPlayQuest(quest);
		Close(window);
	}
}

public class QuestTests
{
	[Fact]
	public void WinningAQuestPaysItsRewardsAndPrizesAndOpensItsBranches()
	{
		QuestFlow.Boot();
		Profile profile = Profile.instance;
		QuestInfo fork = QuestFlow.Get("Fork");
		int money = profile.money, experience = profile.experiense;
		AAbility unlocked = null;
		Action<AAbility> onUnlock = a => unlocked = a;
		Messenger.AddListener(AAbility.EventType.Unlock, onUnlock);
		try { QuestFlow.Win(fork); }
		finally { Messenger.RemoveListener(AAbility.EventType.Unlock, onUnlock); }

		Assert.Equal(QuestState.Completed, fork.state);
		Assert.Equal((money + 30, experience + 10), (profile.money, profile.experiense));
		Assert.Single(profile.ships);
		Assert.Equal(3, profile.GetComponent<ProfileCargo>().GetCount(Assets.GetItem<GoodInfo>("Rum")));
		Assert.Same(Assets.GetItem<AAbility>("Tornado"), unlocked);
		Assert.Equal(QuestState.Active, QuestFlow.Get("Left").state);
		Assert.Equal(QuestState.Active, QuestFlow.Get("Right").state);
		Assert.False(fork.canPlay);
	}

	[Theory, InlineData(true), InlineData(false)]
	public void AnAlternativeClosesTheOtherBranchAndWhatFollowsIt(bool takeLeft)
	{
		QuestFlow.Boot();
		QuestInfo left = QuestFlow.Get("Left"), right = QuestFlow.Get("Right"), join = QuestFlow.Get("Join"), cove = QuestFlow.Get("Cove");
		QuestCellInfo cell = Assets.GetItem<QuestCellInfo>("CoveCell");
		Assert.False(left.canPlay);
		QuestFlow.Get("Fork").Complete();
		Assert.True(left.canPlay && right.canPlay);
		Assert.False(join.canPlay);
		Assert.NotNull(cell.GetItem()); // Right waits at the cove

		(takeLeft ? left : right).Complete();

		Assert.False((takeLeft ? right : left).canPlay);
		Assert.True(join.canPlay); // a closed prev does not hold its follower back
		Assert.Equal(QuestState.Active, join.state);
		Assert.Equal(!takeLeft, cove.canPlay); // Cove follows Right only
		Assert.Equal(takeLeft ? null : Assets.GetItem<CellItemInfo>("IslandItem"), cell.GetItem());
	}

	[Fact]
	public void SideQuestsAreSailedToAndPlayedFromTheMap()
	{
		World.Boot();
		StartTests.CloseFrame("QuestStart"); // on to the map
		World.RunUntil(() => !Scenes.instance.sceneLoading && QuestFlow.Shown("MapMain"));
		Map map = Map.instance;
		QuestInfo fork = QuestFlow.Get("Fork"), right = QuestFlow.Get("Right");
		foreach ((QuestInfo quest, int col, int row) in new[] { (fork, 6, 2), (right, 3, 1) })
		{
			MapTestWorld.Tap(map, col, row);
			World.RunUntil(() => QuestFlow.Shown("QuestStart"));
			Assert.Equal(map.mapInfo.ToIndex(col, row), map.playerShip.mapIndex);
			UI.instance.GetCurrentFrame(null).SendMessage("Play");
			QuestFlow.Close(quest == fork ? "QuestComplete" : "CompleteGroup");
			Assert.Equal(QuestState.Completed, quest.state);
			Map won = map; // a won quest loads the map again
			World.RunUntil(() => Map.instance != won && !Scenes.instance.sceneLoading && QuestFlow.Shown("MapMain"));
			map = Map.instance;
		}
		Assert.Same(QuestFlow.Get("Join"), Assert.Single(QuestInfo.GetActiveQuests(fork.cell, false))); // back at the fork
		Assert.Same(QuestFlow.Get("Cove"), Assert.Single(QuestInfo.GetActiveQuests(right.cell, false)));
	}

	[Fact]
	public void ARepeatableQuestComesBackOnlyAfterItsDelay()
	{
		QuestFlow.Boot();
		QuestInfo daily = QuestFlow.Get("Daily");
		int money = Profile.instance.money;

		QuestFlow.Win(daily);

		Assert.Equal((QuestState.Active, 1, money + 10), (daily.state, daily.completeCount, Profile.instance.money));
		Assert.False(daily.canPlay);
		daily.lastCompleteTime = TimeManager.now.AddSeconds(-daily.secondsToRepeat - 1);
		Assert.True(daily.canPlay);
	}
}
