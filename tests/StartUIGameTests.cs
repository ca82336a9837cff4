/*
 * Exercises the UI controller reached through UIGame.instance: popups stacked per frame layer,
 * reuse of frames that are already shown, the splash queue, the click marker and overlays, dialog
 * message keys and a debug key. Each test starts from World.Boot, which resets the shared static
 * game state, so tests must not run in parallel. BootToMap also closes the QuestStart frame and
 * waits for the map. Top and Label read the current frame name per layer and label text by
 * hierarchy path. Frames are driven by SendMessage, and time moves only through PlayerLoop frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartUIGameTests
{
	static UIGame G => UIGame.instance;
	/// <summary>
	/// A null layer asks UI for the default layer's current frame, and the result is null when that
	/// layer shows nothing.
	/// </summary>
	static string Top(string layer = null) => UI.instance.GetCurrentFrame(layer == null ? null : Assets.GetItem<UILayerInfo>(layer))?.name;
	static string Label(string path) => GameObject.Find(path)?.GetComponent<UILabel>().text;

	static void BootToMap()
	{
		World.Boot();
		// Boot ends on the QuestStart frame (the second test waits for it), so it is closed before
		// the map can become the top frame.
		StartTests.CloseFrame("QuestStart");
		// The scene name alone is not enough: the check also needs loading finished and MapMain on
		// top.
		World.RunUntil(() => !Scenes.instance.sceneLoading && Scenes.instance.currentScene.name == "Map" && Top() == "MapMain");
	}

	[Fact]
	public void PopupsStackOnTheirLayersAndAShownMessageIsReused()
	{
		BootToMap();
		Assert.NotNull(G.ShowQuestion("Sail?", null, null));
		Assert.Equal("Question", Top());
		Assert.True(GameObject.Find("MapMain").activeInHierarchy); // the question is an overlay

		// The message goes on the Messages layer, so Top() without a layer still reports the
		// Question.
		Assert.NotNull(G.ShowMessage("Ahoy"));
		Assert.Equal("Message", Top("Messages"));
		var errors = new List<string>();
		// Only Error logs are collected, and the handler is removed before the assert so it cannot
		// reach later tests.
		System.Action<string, string, LogType> onError = (m, s, t) => { if (t == LogType.Error) errors.Add(m); };
		Debug.onLog += onError;
		// A null return means no new frame was opened, which the Single check below confirms.
		Assert.Null(G.ShowMessage("Ahoy again")); // reuses the shown one, refreshed with the new text
		Debug.onLog -= onError;
		Assert.Empty(errors);
		Assert.Equal("Ahoy again", Label("Message/Text"));
		Assert.Single(Object.FindObjectsOfType<UIFrame>(), f => f.name == "Message");
		// Hiding goes layer by layer: first the message, then the question, with 10 frames for
		// each hide to finish.
		UI.instance.GetCurrentFrame(Assets.GetItem<UILayerInfo>("Messages")).SendMessage("Hide");
		PlayerLoop.RunFrames(10);
		Assert.Null(Top("Messages"));
		UI.instance.GetCurrentFrame(null).SendMessage("Hide");
		PlayerLoop.RunFrames(10);
		Assert.Equal("MapMain", Top());

		var island = Assets.GetItem<MapObjectInfo>("IslandCell"); // one quest there
		G.ShowMapObject(island, false);
		Assert.Equal("MapObject", Top());
		// With true, the same island opens QuestStart instead of MapObject.
		G.ShowMapObject(island, true);
		Assert.Equal("QuestStart", Top());
		G.ShowStartQuestDialog(DefaultAssets.startQuest);
		Assert.Equal("QuestDialog", Top());
		G.ShowCompleteQuest(Assets.GetItem<QuestInfo>("Quest_MQ_Tutorial_1"));
		Assert.Equal("QuestComplete", Top());
		G.ShowStartQuest(Assets.GetItem<QuestInfo>("Quest_MQ_Tutorial_1"));
		Assert.Equal("QuestStartSimple", Top());
	}

	[Fact]
	public void AQuestionRunsThePlayersAnswerAndPlayStartsTheQuest()
	{
		World.Boot();
		World.RunUntil(() => Top() == "QuestStart");
		string answer = null;
		G.ShowQuestion("Sail?", new StaticCodingCommand(() => answer = "yes"), new StaticCodingCommand(() => answer = "no"));
		Assert.Equal("Sail?", Label("Question/Text"));
		// Decline runs the second command; the question closes and leaves QuestStart on top.
		UI.instance.GetCurrentFrame(null).SendMessage("Decline");
		PlayerLoop.RunFrames(5);
		Assert.Equal("no", answer);
		Assert.Equal("QuestStart", Top());
		UI.instance.GetCurrentFrame(null).SendMessage("Play");
		World.RunUntil(() => !Scenes.instance.sceneLoading && Scenes.instance.currentScene.name == "Battle");
	}

	[Fact]
	public void SplashesShowFirstInFirstOutForTheirTime()
	{
		World.Boot();
		G.AddSplashMessage("first", 1f);
		// This overload takes a ship, and its splash uses the SplashSprite object instead of
		// Splash.
		G.AddSplashMessage("second", Assets.GetItem<ShipInfo>("Brig"), 1f);
		World.RunUntil(() => Label("Splash/Text") == "first");
		float shown = Time.realtimeSinceStartup;
		World.RunUntil(() => Label("SplashSprite/Text") == "second");
		// The second splash appears between 1 and 1.5 seconds after the first, so the first was
		// held for its own duration.
		Assert.InRange(Time.realtimeSinceStartup - shown, 1f, 1.5f);
		Assert.Null(GameObject.Find("Splash"));
		GameObject.Find("SplashSprite").SendMessage("OnClick"); // a tap skips it
		// The skip is allowed up to 20 frames.
		World.RunUntil(() => GameObject.Find("SplashSprite") == null, 20);
	}

	[Fact]
	public void SplashesGoOnAfterTheUIIsTurnedOffAndOn()
	{
		World.Boot();
		G.AddSplashMessage("first", 1f);
		World.RunUntil(() => Label("Splash/Text") == "first");
		GameObject ui = G.gameObject, shown = GameObject.Find("Splash");
		// One inactive frame interrupts the running splash.
		ui.SetActive(false);
		PlayerLoop.RunFrame();
		ui.SetActive(true);
		G.AddSplashMessage("second", 1f);
		// The interrupted one does not stay: it is shown again, then the next.
		World.RunUntil(() => GameObject.Find("Splash") != shown && Label("Splash/Text") == "first");
		World.RunUntil(() => Label("Splash/Text") == "second");
		Assert.Single(Object.FindObjectsOfType<UIMessageSplash>());
	}

	[Fact]
	public void ResourcesEndedFrameIsShownOnceOrBroughtBack()
	{
		BootToMap();
		// With no travel resource the ResourcesEnded frame is wanted.
		Profile.instance.travelRes = 0;
		Assert.NotNull(G.ShowMapGameResourcesEnded());
		Assert.Equal("ResourcesEnded", Top());
		// A second call while it is on top returns null.
		Assert.Null(G.ShowMapGameResourcesEnded());
		Assert.NotNull(G.ShowGetMoreSpecRes());
		Assert.Equal("Purchases", Top());
		// Once covered by Purchases, the frame is raised again as one instance, not duplicated.
		Assert.NotNull(G.ShowMapGameResourcesEnded());
		Assert.Equal("ResourcesEnded", Top());
		Assert.Single(Object.FindObjectsOfType<UIFrame>(), f => f.name == "ResourcesEnded");

		// Travel is back at 5, so the call returns non-null, but the frame closes and MapMain
		// stays on top.
		Profile.instance.travelRes = 5; // not needed any more: it closes itself
		UI.instance.GetCurrentFrame(null).SendMessage("Hide");
		PlayerLoop.RunFrames(10);
		Assert.NotNull(G.ShowMapGameResourcesEnded());
		Assert.Equal("MapMain", Top());
	}

	[Fact]
	public void GetMoreMoneyReusesTheShownPurchasesFrame()
	{
		World.Boot();
		Assert.NotNull(G.ShowGetMoreMoney());
		Assert.Equal("Purchases", Top());
		// Both purchase calls return null while Purchases is shown.
		Assert.Null(G.ShowGetMoreMoney());
		Assert.Null(G.ShowGetMoreSpecRes());
		Assert.Single(Object.FindObjectsOfType<UIFrame>(), f => f.name == "Purchases");
		G.ShowStartBattleServerProfile(new ServerProfile { userName = "Rival" });
		Assert.Equal("StartServerProfile", Top());
	}

	[Fact]
	public void ClickMarkerAndOverlaysShowAndHide()
	{
		World.Boot();
		G.ShowClickOnWorld(Vector3.one, "Here");
		Assert.Equal("Here", Label("UI/ClickObject/Message"));
		// An empty text keeps the marker but drops its Message child.
		G.ShowClickOnWorld(Vector3.one, "");
		Assert.True(GameObject.Find("UI/ClickObject").activeInHierarchy);
		Assert.Null(GameObject.Find("UI/ClickObject/Message"));
		G.HideClick();
		Assert.Null(GameObject.Find("UI/ClickObject"));

		G.ShowFade();
		G.ShowWaiting();
		Assert.NotNull(GameObject.Find("UI/Fade"));
		PlayerLoop.RunSeconds(1f);
		G.HideFade();
		G.HideWaiting();
		// HideFade starts a fade-out, so Fade stays for up to one more second.
		Assert.NotNull(GameObject.Find("UI/Fade")); // fades out first
		PlayerLoop.RunSeconds(1f);
		Assert.Null(GameObject.Find("UI/Fade"));
		Assert.Null(GameObject.Find("UI/Waiting"));
	}

	[Fact]
	public void QuestDialogMessagesAreKeyedByQuestAndIndex()
	{
		World.Boot();
		DialogMessage[] start = UIGameUtils.GetStartDialogMessages(DefaultAssets.startQuest);
		// The keys differ only by the trailing index, 0 and 1, one per start dialog line.
		Assert.Equal(new[] { "_Start_start_dialog_0", "_Start_start_dialog_1" }, start.Select(m => m.key));
		Assert.Equal("Captain", start[0].actor.name);
		Assert.Empty(UIGameUtils.GetEndDialogMessages(DefaultAssets.startQuest));
	}

	[Fact]
	public void DebugKeyShowsItsFrame()
	{
		World.Boot();
		World.RunUntil(() => Top() == "QuestStart");
		Input.SimulateKeyDown(KeyCode.F2);
		// F2 must bring Purchases up within 3 frames.
		World.RunUntil(() => Top() == "Purchases", 3);
	}
}
