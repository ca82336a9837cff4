// Map screen (UIMapMain, UIMapMenu, UIMapGameResourceEnded) driven as the player does: taps on the sea and button messages.
using System.Linq;
using UnityEngine;
using Xunit;

static class MapTestWorld
{
	/// <summary>A new game whose start quests are done, with one brig: continuing goes on to the map.</summary>
	public static Map Boot(int col = 5, int row = 4)
	{
		World.Boot();
		World.RunUntil(() => Shows("QuestStart"));
		// The start window is hidden at once and forced, and every auto-start quest is marked
		// Completed.
		UI.instance.ShowPrev(ShowOptions.HideImmediate | ShowOptions.Force);
		foreach (QuestInfo quest in Assets.GetItems<QuestInfo>().Where(q => q.autoStart)) quest.state = QuestState.Completed;
		// A Brig is added, the saved game continues, and the player's coordinate is set to col and
		// row before the wait for the map. Later tests expect the map to start there.
		Profile.instance.AddShip(Assets.GetItem<ShipInfo>("Brig"));
		Profile.instance.ContinueSaved();
		Assets.GetItem<MapInfo>("MapInfo").SetPlayerCoord(col, row, 0);
		// The wait needs a Map instance, no scene loading, and MapMain shown.
		World.RunUntil(() => Map.instance != null && !Scenes.instance.sceneLoading && Shows("MapMain"));
		return Map.instance;
	}

	public static UIFrameInfo Frame(string name) { return Assets.GetItem<UIFrameInfo>(name); }
	public static bool Shows(string frame) { return UI.instance.IsShowed(Frame(frame)); }
	/// <summary>
	/// Top is the current frame, looked up with no layer.
	/// </summary>
	public static GameObject Top() { return UI.instance.GetCurrentFrame(null).gameObject; }

	/// <summary>Opens a frame as its button on the map screen does.</summary>
	public static GameObject Open(string frame)
	{
		UI.instance.Show(Frame(frame));
		PlayerLoop.RunFrame();
		return Top();
	}

	/// <summary>The player taps the sea over the cell: the pointer is there when the map screen gets MapPressed.</summary>
	public static void Tap(Map map, int col, int row)
	{
		// The map camera turns the cell's world position into a screen point. The mouse is moved
		// there, and MapPressed is sent to the current frame.
		Vector3 screen = map.mapCamera.camera.WorldToScreenPoint(map.CellPosition(col, row));
		Input.SetMousePosition(screen);
		UI.instance.GetCurrentFrame(null).SendMessage("MapPressed");
	}
}

public class MapScreenTests
{
	[Fact]
	public void TapOnFreeCellSailsThereSpendingTravel()
	{
		Map map = MapTestWorld.Boot();
		Profile profile = Profile.instance;
		MapPlayerShip ship = map.playerShip;
		// The default boot puts the ship on (5, 4).
		Assert.Equal(map.mapInfo.ToIndex(5, 4), ship.mapIndex);
		int travel = profile.travelRes;

		MapTestWorld.Tap(map, 8, 4);
		Assert.True(ship.isMoving);
		World.RunUntil(() => !ship.isMoving);

		int target = map.mapInfo.ToIndex(8, 4);
		Assert.Equal(target, ship.mapIndex);
		// Three steps, from column 5 to column 8, cost three times travelResPerStep and count as
		// three steps; the stored player index becomes the target.
		Assert.Equal(travel - 3 * profile.travelResPerStep, profile.travelRes);
		Assert.Equal(3, profile.steps);
		Assert.Equal(target, map.mapInfo.GetPlayerIndex());
		// After 30 more frames, the ship's transform must be exactly on the cell.
		PlayerLoop.RunFrames(30);
		Assert.Equal(map.CellPosition(target), ship.transform.position);
	}

	[Fact]
	public void TapWhileSailingStopsOnTheCurrentCell()
	{
		Map map = MapTestWorld.Boot();
		MapPlayerShip ship = map.playerShip;
		int start = ship.mapIndex, travel = Profile.instance.travelRes;
		MapTestWorld.Tap(map, 12, 4);
		// A changed index means the ship is mid-voyage.
		World.RunUntil(() => ship.mapIndex != start);

		// A second tap while sailing stops the ship instead of retargeting it: its target equals
		// its current index and its path is empty.
		MapTestWorld.Tap(map, 0, 0);
		Assert.False(ship.isMoving);
		Assert.Equal(ship.mapIndex, ship.targetIndex);
		Assert.Empty(ship.path);
		PlayerLoop.RunFrames(60);
		// After 60 frames it must rest on (6, 4), one step from the start, with travel down by 1.
		Assert.Equal(map.mapInfo.ToIndex(6, 4), ship.mapIndex);
		Assert.Equal(map.CellPosition(ship.mapIndex), ship.transform.position);
		Assert.Equal(travel - 1, Profile.instance.travelRes);
	}

	[Fact]
	public void ArrivingVisitsPortsAndQuestCells()
	{
		Map map = MapTestWorld.Boot();
		// (8, 5) is a quest cell, so arriving there shows QuestStart with the ship on that cell.
		MapTestWorld.Tap(map, 8, 5);
		World.RunUntil(() => MapTestWorld.Shows("QuestStart"));
		Assert.Equal(map.mapInfo.ToIndex(8, 5), map.playerShip.mapIndex);

		UI.instance.ShowPrev(ShowOptions.HideImmediate);
		PortCellInfo red = Assets.GetItem<PortCellInfo>("PortRed");
		// Tapping the red port's cell loads the Port scene with that port as its arguments and
		// records it as the last visited port.
		MapTestWorld.Tap(map, red.col, red.row);
		World.RunUntil(() => Scenes.instance.currentScene.name == "Port" && !Scenes.instance.sceneLoading);
		Assert.Same(red, Scenes.instance.args);
		Assert.Same(red, map.mapInfo.lastVisitedPort);
	}

	[Fact]
	public void NoTravelLeftShowsResourcesEndedAndPayingRefills()
	{
		Map map = MapTestWorld.Boot();
		Profile profile = Profile.instance;
		// Travel for one step of three: the ship stops on the way and the screen shows.
		profile.travelRes = profile.travelResPerStep;
		MapTestWorld.Tap(map, 8, 4);
		World.RunUntil(() => !map.playerShip.isMoving);
		Assert.Equal(map.mapInfo.ToIndex(6, 4), map.playerShip.mapIndex);
		Assert.True(MapTestWorld.Shows("ResourcesEnded"));
		// A tap with nothing left keeps it there.
		UI.instance.ShowPrev(ShowOptions.HideImmediate);
		MapTestWorld.Tap(map, 8, 4);
		Assert.False(map.playerShip.isMoving);
		Assert.True(MapTestWorld.Shows("ResourcesEnded"));

		// Not enough special resource: the store opens instead.
		profile.specRes = profile.continueMapPrice - 1;
		// Accept with one less than continueMapPrice opens Purchases instead of paying.
		MapTestWorld.Top().SendMessage("Accept");
		Assert.True(MapTestWorld.Shows("Purchases"));
		// Back from the store with travel bought, the screen is not needed any more.
		profile.travelRes = 5;
		// With travel set to 5, going back must leave MapMain showing.
		UI.instance.ShowPrev(ShowOptions.HideImmediate);
		Assert.True(MapTestWorld.Shows("MapMain"));

		profile.travelRes = 0;
		MapTestWorld.Tap(map, 8, 4);
		Assert.True(MapTestWorld.Shows("ResourcesEnded"));

		// Accept with the price plus 5 charges the price, leaving 5, and refills travel and battle
		// to their maxima.
		profile.specRes = profile.continueMapPrice + 5;
		MapTestWorld.Top().SendMessage("Accept");
		Assert.Equal(5, profile.specRes);
		Assert.Equal(profile.maxTravelRes, profile.travelRes);
		Assert.Equal(profile.maxBattleRes, profile.battleRes);
		Assert.True(MapTestWorld.Shows("MapMain"));
	}

	[Fact]
	public void NoBattleLeftAndDiscardGoesBackToLastPortWhichRefills()
	{
		Map map = MapTestWorld.Boot();
		PortCellInfo blue = Assets.GetItem<PortCellInfo>("PortBlue");
		// Before any visit, the last visited port is the nearest one, PortRed.
		Assert.Equal("PortRed", map.GetLastVisitedPort().name); // the nearest before any visit
		map.mapInfo.lastVisitedPort = blue;
		// A battle resource of 0 also blocks sailing and shows ResourcesEnded.
		Profile.instance.battleRes = 0;
		MapTestWorld.Tap(map, 8, 4);
		Assert.True(MapTestWorld.Shows("ResourcesEnded"));
		// Discard must move the player to the last visited port, set here to PortBlue, and load
		// its Port scene.
		MapTestWorld.Top().SendMessage("Discard");

		Assert.Equal(map.mapInfo.ToIndex(blue.col, blue.row), map.mapInfo.GetPlayerIndex());
		World.RunUntil(() => Scenes.instance.currentScene.name == "Port" && !Scenes.instance.sceneLoading);
		Assert.Same(blue, Scenes.instance.args);

		// The port refills what the frame did not, and the way out sails again.
		GameObject.Find("Hud/Refill").SendMessage("OnClick");
		Assert.Equal(Profile.instance.maxBattleRes, Profile.instance.battleRes);
		// Sea must lead back to a loaded Map scene, where a tap sets the ship moving again.
		GameObject.Find("Hud/Sea").SendMessage("OnClick");
		World.RunUntil(() => Scenes.instance.currentScene.name == "Map" && !Scenes.instance.sceneLoading && Map.instance != null);
		MapTestWorld.Tap(Map.instance, 8, 4);
		Assert.True(Map.instance.playerShip.isMoving);
	}

	[Fact]
	public void ExitAsksAndMenuPlaysQuestsOrQuits()
	{
		MapTestWorld.Boot();
		MapTestWorld.Top().SendMessage("Exit");
		Assert.True(MapTestWorld.Shows("Question"));
		UI.instance.ShowPrev(ShowOptions.HideImmediate);

		GameObject menu = MapTestWorld.Open("MapMenu");
		// Both quest entries must show QuestStart, and the online one must mark Duel as viewed.
		menu.SendMessage("G_PlayInfiniteBattle");
		Assert.True(MapTestWorld.Shows("QuestStart"));
		UI.instance.ShowPrev(ShowOptions.HideImmediate);

		QuestInfo duel = Assets.GetItem<QuestInfo>("Duel");
		menu.SendMessage("G_PlayOnlineQuest");
		Assert.True(MapTestWorld.Shows("QuestStart"));
		Assert.True(duel.isViewed);
		UI.instance.ShowPrev(ShowOptions.HideImmediate);

		menu.SendMessage("G_QuitGame");
		// Quitting is observed through PlayerLoop.quitRequested.
		Assert.True(PlayerLoop.quitRequested);
	}
}
