/*
 * Checks when battle, port, mini-game and streak achievements unlock, on a fresh device each time.
 * The Sea helpers play quests and sink enemies, and World.RunUntil advances frames until a
 * condition holds. The achievement assets (read through Get) and Profile.instance are the state
 * each test changes and then checks. Most tests first call BootPastTutorial, because the trackers
 * only start counting after the tutorial.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BattleAchievementTests
{
	/// <summary>
	/// Returns the shared achievement asset, so its isCompleted and currentValue reflect everything
	/// done since the boot.
	/// </summary>
	static AAchievment Get(string name) => Assets.GetItem<AAchievment>(name);

	/// <summary>A new device past the first quest and the tutorial, its trackers listening.</summary>
	static void BootPastTutorial()
	{
		Sea.Boot();
		Sea.Quest("_Start").Play(); // its ship
		Sea.Quest("_Start").Complete();
		Sea.Quest("Quest_MQ_Tutorial_1").Complete();
		// Waiting for this unlock is what the tests use as the sign that the trackers now count.
		World.RunUntil(() => Get("QuestUnlock").isCompleted); // the tutorial's own achievement
	}

	[Fact]
	public void TheTutorialAndAFlawlessBattleUnlockTheirAchievements()
	{
		Sea.Boot();
		Profile profile = Profile.instance;
		Sea.Play(DefaultAssets.startQuest);
		Sea.SinkEnemy(); // before the tutorial is done the trackers don't listen
		Sea.Close("QuestComplete");
		World.RunUntil(() => Get("QuestUnlock").isCompleted);
		// The sink before the tutorial ended must not have counted toward Commander.
		Assert.False(Get("Commander").isCompleted);
		string unlocked = TextGame.AchievmentUnlocked(Get("QuestUnlock"));
		World.RunUntil(() => Object.FindObjectsOfType<UILabel>().Any(l => l.text == unlocked)); // its splash
		int specRes = profile.specRes;

		Sea.Play(Sea.Quest("Join"));
		Sea.SinkEnemy(); // no ship lost, no hit taken, no cannon fired, in time
		string[] won = { "Commander", "DryVictory", "SpecialForces", "ThunderBolt" };
		World.RunUntil(() => won.All(n => Get(n).isCompleted));
		Assert.Equal(specRes + 20, profile.specRes);
		Assert.Equal(1, Get("Leader").currentValue);
		Assert.Equal(11, Object.FindObjectsOfType<Achievment>().Length); // the unlocked ones' trackers are gone
	}

	[Fact]
	public void EnteringAPortFromTheMapCountsItOnce()
	{
		BootPastTutorial();
		PortCellInfo red = Assets.GetItem<PortCellInfo>("PortRed");
		// Two map-to-port round trips; the (1, 1) check below proves the second entry adds
		// nothing.
		for (int visit = 0; visit < 2; visit++)
		{
			ScenesGame.instance.LoadMap();
			// Tapping before the map scene has loaded and shows its screen could miss the tap.
			World.RunUntil(() => Map.instance != null && !Scenes.instance.sceneLoading && MapTestWorld.Shows("MapMain"));
			MapTestWorld.Tap(Map.instance, red.col, red.row);
			World.RunUntil(() => Port.instance != null && Scenes.instance.state == Scenes.SceneState.Ready);
		}
		Assert.Equal((1, 1), (Get("Explorer").currentValue, Get("WindCatcher").currentValue));
	}

	[Fact]
	public void AWinAfterTheTimeLimitIsNoThunderBolt()
	{
		BootPastTutorial();
		QuestInfo join = Sea.Quest("Join");
		Sea.Play(join);
		// Runs one second past ThunderBolt's maxValue, used here as the time limit in seconds.
		PlayerLoop.RunSeconds(Get("ThunderBolt").maxValue + 1);
		Sea.SinkEnemy();
		World.RunUntil(() => join.state == QuestState.Completed);
		Assert.False(Get("ThunderBolt").isCompleted);
		Assert.True(Get("Commander").isCompleted);
	}

	[Fact]
	public void ThePlayersShotsAndTheHitsTakenSpoilTheirAchievements()
	{
		BootPastTutorial();
		QuestInfo join = Sea.Quest("Join");
		Sea.Play(join);
		Sea.Enemy.GetComponentInChildren<Battery>().FireAt(Sea.Player.transform.position); // the enemy's shots don't count
		Sea.Use<TornadoAbility>();
		Life life = Sea.Player.GetComponentInParent<Life>();
		DropPoint mortar = Object.FindObjectOfType<DropPoint>();
		float before = life.damage; // hits from the battles before may remain
		// Keeps dropping cannonballs, at most 30 times with 1.5 seconds each, until a hit lands.
		for (int i = 0; i < 30 && life.damage == before; i++)
		{
			mortar.Drop(Resources.Load<CannonBall>("Prefabs/Battle/CannonBall"), 10f, 10f);
			PlayerLoop.RunSeconds(1.5f);
		}
		Assert.True(life.damage > before);
		Battery gun = Sea.Player.GetComponentInChildren<Battery>();
		// Fires only once the player's battery is ready, so that a shot is really made.
		World.RunUntil(() => gun.readyToFire);
		gun.FireAt(Sea.Enemy.transform.position);
		Sea.SinkEnemy(); // abilities used after a shot still don't count
		World.RunUntil(() => join.state == QuestState.Completed);
		Assert.False(Get("DryVictory").isCompleted);
		Assert.False(Get("SpecialForces").isCompleted);
		Assert.True(Get("Commander").isCompleted);
	}

	[Fact]
	public void AnAbilityUsedInALostBattleDoesNotCountForTheNextWin()
	{
		BootPastTutorial();
		QuestInfo join = Sea.Quest("Join");
		Sea.Play(join);
		Sea.Use<TentacleAbility>();
		Life life = Sea.Player.GetComponentInParent<Life>();
		DropPoint mortar = Object.FindObjectOfType<DropPoint>();
		// Keeps dropping cannonballs until the player's ship sinks, at most 30 times, to lose the
		// battle.
		for (int i = 0; i < 30 && life.isAlive; i++)
		{
			mortar.Drop(Resources.Load<CannonBall>("Prefabs/Battle/CannonBall"), 1000f, 10f);
			PlayerLoop.RunSeconds(1.5f);
		}
		Sea.Close("QuestLose");
		Sea.Play(join);
		// Sinks the enemy by sending damage directly, so no ability and no player shot is used in
		// this win.
		Sea.Enemy.GetComponentInParent<Life>().SendMessage("OnDamage", new Damage { power = 1000f }); // sunk with no ability
		World.RunUntil(() => join.state == QuestState.Completed);
		Assert.False(Get("SpecialForces").isCompleted);
		Assert.True(Get("ThunderBolt").isCompleted);
	}

	[Fact]
	public void AnInfiniteBattleUnlocksCoolFighterAndIsNotWonBySinking()
	{
		BootPastTutorial();
		QuestInfo endless = Sea.Quest("Endless");
		// Fills the battle supply to its maximum before the endless quest starts.
		Profile.instance.battleRes = Profile.instance.maxBattleRes;
		Sea.Play(endless);
		World.RunUntil(() => Get("CoolFighter").isCompleted);
		Sea.SinkEnemy();
		// Gives any completion ten frames to happen before checking that sinking did not win the
		// quest.
		PlayerLoop.RunFrames(10);
		Assert.NotEqual(QuestState.Completed, endless.state);
	}

	[Fact]
	public void ProgressOnlyRisesAndTheRewardIsPaidOnce()
	{
		BootPastTutorial();
		AAchievment lucky = Get("Lucky"); // a money total won in mini-games
		int specRes = Profile.instance.specRes;
		// Trace: the 200 win gives current 200 and previous 0; setting 150 is ignored because
		// progress only rises; the next 400 gives 600 and previous 200, which completes the
		// achievement.
		Messenger.Invoke(LuckyAchievment.EventType.MiniGameWin, 200);
		lucky.currentValue = 150;
		Assert.Equal((200, 0), (lucky.currentValue, lucky.previousValue));
		Messenger.Invoke(LuckyAchievment.EventType.MiniGameWin, 400);
		Assert.Equal((600, 200), (lucky.currentValue, lucky.previousValue));
		Assert.True(lucky.isCompleted);
		// After two frames a further win changes neither the total nor the paid reward.
		PlayerLoop.RunFrames(2);
		Messenger.Invoke(LuckyAchievment.EventType.MiniGameWin, 400);
		Assert.Equal((600, specRes + lucky.specialResourceReward), (lucky.currentValue, Profile.instance.specRes));
	}

	[Fact]
	public void ABrokenStreakStartsAgainFromNothing()
	{
		BootPastTutorial();
		Get("PirateLegend").currentValue = 3; // days played in a row
		Get("PirateLegend").fields["lastDate"].dateTime = DateTime.Now.AddYears(-1); // then a year away
		// Saved before the restart, so the year-old date is what gets read back.
		Profile.instance.Save();
		StartProfileTests.Restart();
		// The restarted game stamps today's date and, since the streak broke, resets current to 0
		// and keeps 3 as previous.
		World.RunUntil(() => Get("PirateLegend").fields["lastDate"].dateTime.Year == DateTime.Now.Year);
		Assert.Equal((0, 3), (Get("PirateLegend").currentValue, Get("PirateLegend").previousValue));
	}
}
