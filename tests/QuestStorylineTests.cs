/*
 * Tests of the storyline's quest flow after a fresh boot through QuestFlow: the first battle and
 * the tutorial, repairs before the complete window, pay and video quests, battle and mini-game
 * scenes, and the shown quest across a restart. Outcomes are checked on the Profile singleton and
 * on QuestInfo states. Quest events are caught with Messenger listeners that finally blocks
 * remove.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestStorylineTests
{
	/// <summary>
	/// The scene must be Ready, not only named, and == on object compares references, so the args
	/// must be the very quest handed to the scene.
	/// </summary>
	static bool InScene(string name, object args) =>
		Scenes.instance.state == Scenes.SceneState.Ready && Scenes.instance.currentScene.name == name && Scenes.instance.args == args;

	[Fact]
	public void TheFirstBattleIsWonThenTheMapLoadsAndTheTutorialStartsThere()
	{
		QuestFlow.Boot();
		QuestInfo start = DefaultAssets.startQuest, tutorial = QuestFlow.Get("Quest_MQ_Tutorial_1");
		Assert.Same(start, Storyline.instance.activeQuest);
		string tutorialPlayed = null;
		// The scene name and state are recorded only when the tutorial plays; any other quest
		// leaves the earlier value.
		Action<QuestInfo> onPlay = q => tutorialPlayed = q == tutorial ? Scenes.instance.currentScene.name + " " + Scenes.instance.state : tutorialPlayed;
		Messenger.AddListener(QuestInfo.EventType.QuestPlay, onPlay);
		try { StartTests.WinTheFirstBattle(); } // stats, complete window, loading frame, map
		finally { Messenger.RemoveListener(QuestInfo.EventType.QuestPlay, onPlay); }

		Assert.Equal("Map Ready", tutorialPlayed); // auto-started once the map was up
		Assert.Single(Profile.instance.ships); // the first quest's own ship
	}

	[Fact]
	public void AWinWithTwoDamagedShipsStillShowsTheCompleteWindowAfterTheirRepairs()
	{
		QuestFlow.Boot();
		Profile profile = Profile.instance;
		profile.AddShip(Assets.GetItem<ShipInfo>("Brig"));
		profile.AddShip(Assets.GetItem<ShipInfo>("Brig"));
		// Each ship takes a hit of power 10, which puts both ships into teamInDanger.
		foreach (Ship ship in profile.ships) ship.SendMessage("OnDamage", new Damage { power = 10f }); // hits kept from earlier battles
		Assert.Equal(2, profile.teamInDanger.Count());
		QuestFlow.Win(QuestFlow.Get("Daily")); // a repair pass for each ship, then the complete window
	}

	[Fact]
	public void APayQuestDeductsBothPricesOnlyAfterBothChecksPass()
	{
		QuestFlow.Boot();
		Profile profile = Profile.instance;
		QuestFlow.Get("Fork").Complete();
		QuestInfo left = QuestFlow.Get("Left"); // pays 60 money and 5 special resource
		// Each pair is short by one, first 59 money with 5 special and then 60 money with 4.
		// Either check failing deducts nothing and leaves the quest active.
		foreach ((int money, int spec) in new[] { (59, 5), (60, 4) })
		{
			profile.money = money;
			profile.specRes = spec;
			Storyline.instance.StartPlayQuest(left);
			Assert.True(QuestFlow.Shown("Question")); // offers the store
			Assert.Equal((money, spec, QuestState.Active), (profile.money, profile.specRes, left.state));
			QuestFlow.Close("Question");
		}
		// With 61 money and 5 special, both checks pass, and paying 60 and 5 leaves 1 and 0.
		profile.money = 61;
		profile.specRes = 5;
		QuestFlow.Win(left, "CompleteGroup"); // PlayQuest(QuestPayInfo) is picked; Fork, of its group, is done
		Assert.Equal((1, 0, QuestState.Completed), (profile.money, profile.specRes, left.state));
	}

	[Fact]
	public void AVideoAdvertQuestWinsAfterTheAdvert()
	{
		QuestFlow.Boot();
		QuestFlow.Get("Fork").Complete();
		QuestInfo right = QuestFlow.Get("Right");
		int spec = Profile.instance.specRes;

		Storyline.instance.StartPlayQuest(right);
		Assert.Equal(QuestState.Active, right.state);
		// The advert finishes over later frames, and the quest then pays 2 special resource.
		World.RunUntil(() => right.state == QuestState.Completed);
		Assert.Equal(spec + 2, Profile.instance.specRes);
	}

	[Fact]
	public void BattleAndMiniGameQuestsLoadTheirScenesWithTheQuest()
	{
		QuestFlow.Boot();
		Profile profile = Profile.instance;
		QuestInfo endless = QuestFlow.Get("Endless"), cove = QuestFlow.Get("Cove");

		// With no battle resource, the quest only shows a message and the Start scene stays
		// loaded.
		profile.battleRes = 0;
		Storyline.instance.StartPlayQuest(endless); // no battle resource left
		Assert.True(QuestFlow.Shown("Message"));
		Assert.Equal("Start", Scenes.instance.currentScene.name);

		// With a ship and full battle resource, the same quest loads the Battle scene.
		profile.AddShip(Assets.GetItem<ShipInfo>("Brig"));
		profile.battleRes = profile.maxBattleRes;
		Storyline.instance.StartPlayQuest(endless);
		World.RunUntil(() => InScene("Battle", endless));

		int money = profile.money;
		Storyline.instance.StartPlayQuest(cove); // affordable: loads, pays nothing yet
		World.RunUntil(() => InScene("MiniGame", cove));
		Assert.Equal(money, profile.money);
	}

	[Fact]
	public void TheShownQuestFollowsActivationsAndLossesAndSurvivesARestart()
	{
		QuestFlow.Boot();
		QuestInfo left = QuestFlow.Get("Left");
		QuestFlow.Get("Fork").Complete();
		// Left takes over the view; Right, of the same group, does not take it from Left
		Assert.Same(left, Storyline.instance.activeQuest);

		// A loss shows the loss window but leaves the quest playable.
		Messenger.Invoke(QuestInfo.EventType.QuestLose, left);
		Assert.True(QuestFlow.Shown("QuestLose"));
		Assert.True(left.canPlay);

		// The save before the restart carries the active quest and Fork's completion over to the
		// new boot.
		Profile.instance.Save();
		QuestFlow.Restart();
		Assert.Same(left, Storyline.instance.activeQuest);
		Assert.Equal(QuestState.Completed, QuestFlow.Get("Fork").state);
	}
}
