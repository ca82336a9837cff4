/*
 * Central access point for the game's pop-ups. Message, question, quest, map and server frames go
 * to the shared UI stack through UI.instance.Show, each with its serialized UIFrameInfo and the
 * arguments that frame reads through OnParams. Splash notices take a separate path. Callers append
 * argument arrays to _splashQueue, and one loop started in OnEnable takes them out one at a time,
 * clones the frame under the splash root and destroys it after its time or a skip. Level-up and
 * ability-unlock events add to that queue while the object is enabled. The fade and waiting
 * overlays each run as a restartable coroutine that animates a smooth value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class UIGame : MonoBehaviour
{
	/// <summary>
	/// Set by CheckGlobalInstance in Awake and read through the instance property by other views,
	/// such as UIBuyButtonView when funds run short.
	/// </summary>
	private static UIGame _instance;

	[SerializeField]
	private UIFrameInfo _messageFrame;

	[SerializeField]
	private UIFrameInfo _questionFrame;

	[SerializeField]
	private UIFrameInfo _messageWithTextureFrame;

	[SerializeField]
	private Transform _splashRoot;

	[SerializeField]
	private UIFrameInfo _splashMessageFrame;

	[SerializeField]
	private UIFrameInfo _splashMessageWithSpriteFrame;

	[SerializeField]
	private UILayerInfo _splashMessageLayer;

	[SerializeField]
	private UIFrameInfo _purchasesFrame;

	[SerializeField]
	private UIFrameInfo _questDialogFrame;

	[SerializeField]
	private UIFrameInfo _questStartFrame;

	[SerializeField]
	private UIFrameInfo _questStartSimpleFrame;

	[SerializeField]
	private UIFrameInfo _questCompleteFrame;

	[SerializeField]
	private UIFrameInfo _questCompleteSimpleFrame;

	[SerializeField]
	private UIFrameInfo _questLoseFrame;

	[SerializeField]
	private UIFrameInfo _mapObjectFrame;

	[SerializeField]
	private UIFrameInfo _mapGameResourcesEndedFrame;

	[SerializeField]
	private UIFrameInfo _portQuestsPoint;

	[SerializeField]
	private UIFrameInfo _startServerProfile;

	[SerializeField]
	private UIFrameInfo _winServerProfile;

	[SerializeField]
	private UIFrameInfo _profileServerEvents;

	[SerializeField]
	private UIFrameInfo _startBattleServerEvent;

	[SerializeField]
	private UIFrameInfo _battleStatsFrame;

	[SerializeField]
	private UIFrameInfo _completeGroupFrame;

	[SerializeField]
	private UIFrameInfo _loadingScreenFrame;

	[SerializeField]
	private UIClickObjectView _clickObject;

	[SerializeField]
	private GameObject _fadeRoot;

	[SerializeField]
	private BaseSmoothValue _waitingSmoothValue;

	/// <summary>
	/// Each entry is an argument array, either {text, header, time} or {text, header, time, sprite
	/// asset}. C_ShowSplash picks the frame by the array length and reads the time at index 2, so
	/// this order must stay fixed.
	/// </summary>
	List<object[]> _splashQueue = new List<object[]>();

	public static UIGame instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
		MonoBehaviourUtils.CheckGlobalInstance(this, ref _instance);
		GameObjectUtils.ChangeActive(_fadeRoot, false);
		GameObjectUtils.ChangeActive(_clickObject.gameObject, false);
	}

	void OnEnable()
	{
		// Added here and removed in OnDisable, so level-ups and unlocks that happen while this
		// object is disabled queue no splash.
		Messenger.AddListener(Profile.EventType.LevelUp, OnLevelUp);
		Messenger.AddListener<AAbility>(AAbility.EventType.Unlock, OnAbilityUnlock);
		// Starts the loop that drains _splashQueue; deactivating the object stops it with the
		// splash it was showing, whose clone goes and whose entry is shown again.
		TransformUtils.DestroyChildren(_splashRoot);
		this.RestartCoroutine(CoCheckSplash);
	}

	void OnDisable()
	{
		Messenger.RemoveListener(Profile.EventType.LevelUp, OnLevelUp);
		Messenger.RemoveListener<AAbility>(AAbility.EventType.Unlock, OnAbilityUnlock);
	}

	void OnLevelUp()
	{
		int sp = Profile.instance.skillPointsPerLevel;
		string message = TextGame.LevelUp(sp);
		// The splash text is built from the skill points granted per level and is shown for 5
		// seconds.
		AddSplashMessage(message, 5f, ShowOptions.None);
	}

	void OnAbilityUnlock(AAbility ability)
	{
		string message = TextGame.AbilityUnlock(ability);
		// Passing the ability as the asset makes a four-element entry, so C_ShowSplash uses the
		// sprite splash frame.
		AddSplashMessage(message, ability, 5f, ShowOptions.None);
	}

	public Coroutine ShowMessage(string message, ShowOptions options = ShowOptions.None)
	{
		// The shorter overloads all end in the full one, with an empty header, no command or like
		// set to false where not given.
		return ShowMessage(message, string.Empty, null, false, options);
	}

	public Coroutine ShowMessage(string message, CodingCommand acceptCommand, ShowOptions options = ShowOptions.None)
	{
		return ShowMessage(message, string.Empty, acceptCommand, false, options);
	}

	public Coroutine ShowMessage(string message, string header, CodingCommand acceptCommand, ShowOptions options = ShowOptions.None)
	{
		return ShowMessage(message, header, acceptCommand, false, options);
	}

	public Coroutine ShowMessage(string message, string header, CodingCommand acceptCommand, bool like, ShowOptions options = ShowOptions.None)
	{
		// If the message layer already shows a frame, that frame is reused: OnParams replaces its
		// parameters and Refresh redraws it. In that case null is returned, so a caller yielding
		// on the result does not wait for the user.
		UIFrame currentFrame = UI.instance.GetCurrentFrame(_messageFrame.layer);
		if (currentFrame == null)
		{
			return UI.instance.Show(_messageFrame, options, message, header, acceptCommand, like);
		}
		else
		{
			Debug.Log("Refresh message");
			currentFrame.SendMessage("OnParams", new object[] { message, header, acceptCommand, like });
			currentFrame.SendMessage("Refresh");
			return null;
		}
	}

	public Coroutine ShowMessageWithTexture(string message, Asset aTexture, CodingCommand acceptCommand, ShowOptions options = ShowOptions.None)
	{
		// The texture asset takes the argument slot that the plain message frame uses for like,
		// after an empty header.
		return UI.instance.Show(_messageWithTextureFrame, options, message, string.Empty, acceptCommand, aTexture);
	}

	public Coroutine ShowQuestion(string message, CodingCommand yesAction, CodingCommand noAction)
	{
		// The literal false selects a Show overload taking a bool. The frame receives the message,
		// an empty header, then the yes and no commands in that order.
		return UI.instance.Show(_questionFrame, false, message, string.Empty, yesAction, noAction);
	}

	public Coroutine ShowQuestionWithTexture(string message, Asset aTexture, CodingCommand acceptCommand, CodingCommand discardCommand, ShowOptions options = ShowOptions.None)
	{
		return UI.instance.Show(_questionFrame, false, message, string.Empty, acceptCommand, discardCommand, aTexture);
	}

	public void AddSplashMessage(string text, float time = 5, ShowOptions options = ShowOptions.None)
	{
		// The entry is only queued here. The time is boxed as a float at index 2, which the cast
		// in C_ShowSplash depends on.
		object[] args = new object[] { text, string.Empty, time };
		_splashQueue.Add(args);
	}

	public void AddSplashMessage(string text, Asset spritedAsset, float time = 5, ShowOptions options = ShowOptions.None)
	{
		object[] args = new object[] { text, string.Empty, time, spritedAsset };
		_splashQueue.Add(args);
	}

	IEnumerator CoCheckSplash()
	{
		Scenes scenes = Scenes.instance;
		while (true)
		{
			while (_splashQueue.Count == 0)
			{
				// Polls once per frame while nothing is queued.
				yield return 0;
			}
			yield return 0;
			// While a scene is loading, the loop waits half a second once and then shows the
			// notice even if loading is still going on.
			if (scenes.sceneLoading)
			{
				yield return new WaitForSeconds(0.5f);
			}
			// Entries are shown first in, first out. The loop yields on each splash, so only one
			// is on screen at a time; an entry leaves the queue once its splash is over.
			object[] args = _splashQueue.First();
			yield return StartCoroutine(C_ShowSplash(args));
			_splashQueue.RemoveAt(0);
		}
	}

	IEnumerator C_ShowSplash(object[] args)
	{
		// Three arguments mean text, header and time; a fourth adds a sprite asset and selects the
		// sprite frame.
		UIFrameInfo frameInfo = args.Length == 3 ? _splashMessageFrame : _splashMessageWithSpriteFrame;
		GameObject prefab = AssetUtils.LoadPrefab(frameInfo);
		// Each splash is a fresh clone placed under _splashRoot with reset position, rotation and
		// scale, outside the UI stack.
		UIFrame frame = ObjectUtils.Clone(prefab).GetComponent<UIFrame>();
		GameObject go = frame.gameObject;
		UIMessageSplash message = go.GetComponent<UIMessageSplash>();
		TransformUtils.ResetPRS(go.transform, _splashRoot);
		// DontRequireReceiver lets a splash prefab lack any of these handlers without an error.
		go.SendMessage("OnParams", args, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnShow", SendMessageOptions.DontRequireReceiver);
		yield return frame.BeforeShow();
		float time = (float)args[2];
		// Real time is used, so the display length ignores Time.timeScale. For example, time 5
		// started at 100.0 s ends at 105.0 s unless the user skips it first.
		float endTime = Time.realtimeSinceStartup + time;
		while (Time.realtimeSinceStartup < endTime && !message.skiped)
		{
			yield return 0;
		}
		go.SendMessage("OnHide", SendMessageOptions.DontRequireReceiver);
		// The hide animation finishes before the clone is destroyed.
		yield return frame.BeforeHide();
		Destroy(go);
	}

	public Coroutine ShowCustomDialog(DialogMessage[] messages, UILayerInfo layerInfo, Asset customBackground = null,
		ShowOptions options = ShowOptions.None)
	{
		// The layer is given explicitly, and null takes the place of the quest that the quest
		// dialogs pass.
		return UI.instance.Show(_questDialogFrame, layerInfo, options, null, messages, customBackground);
	}

	public Coroutine ShowStartQuestDialog(QuestInfo questInfo, ShowOptions options = ShowOptions.None)
	{
		DialogMessage[] dialogMessages = UIGameUtils.GetStartDialogMessages(questInfo);
		// The background is loaded from the quest under the key back1; the end dialog uses back2.
		return UI.instance.Show(_questDialogFrame, options, questInfo, dialogMessages, questInfo.Load<Asset>("back1"));
	}

	public Coroutine ShowEndQuestDialog(QuestInfo questInfo, ShowOptions options = ShowOptions.None)
	{
		DialogMessage[] dialogMessages = UIGameUtils.GetEndDialogMessages(questInfo);
		return UI.instance.Show(_questDialogFrame, options, questInfo, dialogMessages, questInfo.Load<Asset>("back2"));
	}

	public Coroutine ShowStartQuest(QuestInfo questInfo, ShowOptions options = ShowOptions.None)
	{
		// The quest's start dialog mode chooses between the simple and the full start frame.
		if (questInfo.startDialogMode == QuestInfo.QuestShowDialogMode.ShowSimple)
		{
			return UI.instance.Show(_questStartSimpleFrame, options, questInfo);
		}
		else
		{
			return UI.instance.Show(_questStartFrame, options, questInfo);
		}
	}

	public Coroutine ShowCompleteQuest(QuestInfo questInfo, ShowOptions options = ShowOptions.None)
	{
		if (questInfo.endDialogMode == QuestInfo.QuestShowDialogMode.ShowSimple)
		{
			return UI.instance.Show(_questCompleteSimpleFrame, options, questInfo);
		}
		else
		{
			return UI.instance.Show(_questCompleteFrame, options, questInfo);
		}
	}

	public Coroutine ShowLoseQuest(QuestInfo questInfo, ShowOptions options = ShowOptions.None)
	{
		return UI.instance.Show(_questLoseFrame, options, questInfo);
	}

	public Coroutine ShowBattleStats(BattleInfo battle, bool crewDead)
	{
		return UI.instance.Show(_battleStatsFrame, ShowOptions.None, battle, crewDead);
	}

	public Coroutine ShowCompleteGroup(QuestGroupInfo group, ShowOptions options = ShowOptions.None)
	{
		return UI.instance.Show(_completeGroupFrame, options, group);
	}

	public Coroutine ShowLoadingScreen(object arg)
	{
		return UI.instance.Show(_loadingScreenFrame, ShowOptions.Force, arg);
	}

	public Coroutine ShowMapObject(MapObjectInfo mapObjectInfo, bool skipIfOne, ShowOptions options = ShowOptions.None)
	{
		IEnumerable<QuestInfo> activeQuests = QuestInfo.GetActiveQuests(mapObjectInfo, false);
		// With skipIfOne set and exactly one active quest, the map object frame is skipped and
		// that quest's start frame is forced. Two or more quests still show the map object frame.
		if (skipIfOne && activeQuests.Count() == 1)
		{
			return instance.ShowStartQuest(activeQuests.First(), ShowOptions.Force);
		}
		return UI.instance.Show(_mapObjectFrame, options, mapObjectInfo, skipIfOne);
	}

	public Coroutine ShowMapGameResourcesEnded(ShowOptions options = ShowOptions.None)
	{
		// There are three outcomes. An already visible frame returns null, a frame deeper in the
		// stack is brought back through ShowPrev, and otherwise a new frame is shown.
		if (UI.instance.IsShowed(_mapGameResourcesEndedFrame))
		{
			return null;
		}
		if (UI.instance.ContainInStack(_mapGameResourcesEndedFrame))
		{
			return UI.instance.ShowPrev(_mapGameResourcesEndedFrame);
		}
		return UI.instance.Show(_mapGameResourcesEndedFrame, options);
	}
	public Coroutine ShowPortQuestsPoint(PortQuestsPoint point, ShowOptions options = ShowOptions.None)
	{
		return UI.instance.Show(_portQuestsPoint, options, point);
	}

	public Coroutine ShowStartBattleServerProfile(ServerProfile sp, ShowOptions options = ShowOptions.None)
	{
		return UI.instance.Show(_startServerProfile, options, sp);
	}

	public Coroutine ShowWinBattleServerProfile(ServerBattleResult result, ShowOptions options = ShowOptions.None)
	{
		return UI.instance.Show(_winServerProfile, options, result);
	}

	public Coroutine ShowProfileServetEvents(IEnumerable<ServerEvent> events, ShowOptions options = ShowOptions.None)
	{
		return UI.instance.Show(_profileServerEvents, options, events);
	}

	public Coroutine ShowStartBattleServerEvent(ServerEventBattle serverEvent, ShowOptions options = ShowOptions.None)
	{
		return UI.instance.Show(_startBattleServerEvent, options, serverEvent);
	}

	void ShowMoreMoney()
	{
		// Parameterless wrapper with default options that discards the returned coroutine.
		ShowGetMoreMoney(ShowOptions.None);
	}

	public Coroutine ShowGetMoreMoney(ShowOptions options = ShowOptions.None)
	{
		UI ui = UI.instance;
		// For analytics events
		AnalyticsHelper.FireMoreResourcesEvent(ui, "Gold");
		// If the purchases frame is already current, it is told to switch to its money section
		// instead of being shown again, and null is returned.
		if (ui.currentFrameInfo != _purchasesFrame)
		{
			return ui.Show(_purchasesFrame, options, Profile.instance.moneyGameResource);
		}
		else
		{
			ui.SendMessageToCurrentFrame("ShowMoney");
			return null;
		}
	}

	void ShowMoreSpecRes()
	{
		ShowGetMoreSpecRes(ShowOptions.None);
	}

	public Coroutine ShowGetMoreSpecRes(ShowOptions options = ShowOptions.None)
	{
		UI ui = UI.instance;
		// For analytics events
		AnalyticsHelper.FireMoreResourcesEvent(ui, "Gold");
		// Same pattern as ShowGetMoreMoney, but it opens the special resource and sends
		// ShowSpecRes.
		if (ui.currentFrameInfo != _purchasesFrame)
		{
			return ui.Show(_purchasesFrame, options, Profile.instance.specGameResource);
		}
		else
		{
			ui.SendMessageToCurrentFrame("ShowSpecRes");
			return null;
		}
	}

	public void ShowClickOnWorld(Vector3 worldPosition, string message)
	{
		// The marker is activated before SetData, so its container receives the new target while
		// active.
		GameObjectUtils.ChangeActive(_clickObject.gameObject, true);
		_clickObject.SetData(worldPosition, message);
	}

	public void HideClick()
	{
		// Logs a warning instead of failing when no click object is assigned.
		if (_clickObject != null)
			GameObjectUtils.ChangeActive(_clickObject.gameObject, false);
		else
			Debug.LogWarning("No click object");
	}

	public Coroutine ShowFade()
	{
		// Show and hide both go through RestartCoroutine with CoChangeFade, so they are handled as
		// one restartable animation.
		return this.RestartCoroutine(CoChangeFade, 1.0f);
	}

	public Coroutine HideFade()
	{
		return this.RestartCoroutine(CoChangeFade, 0.0f);
	}

	IEnumerator CoChangeFade(float alpha)
	{
		GameObjectUtils.ChangeActive(_fadeRoot, true);
		BaseSmoothValue sv = _fadeRoot.GetComponentInChildren<BaseSmoothValue>();
		// Animates from 1 - alpha to alpha over 0.5 s: showing goes from 0 to 1 and hiding from 1
		// to 0.
		yield return sv.ChangeFromTo(1.0f - alpha, alpha, 0.5f);
		// The root is turned off only after a hide finishes, so the fade stays visible while it
		// fades out.
		if (alpha <= 0)
		{
			GameObjectUtils.ChangeActive(_fadeRoot, false);
		}
	}

	public Coroutine ShowWaiting()
	{
		return this.RestartCoroutine(CoChangeWait, 1.0f);
	}

	public Coroutine HideWaiting()
	{
		return this.RestartCoroutine(CoChangeWait, 0.0f);
	}

	IEnumerator CoChangeWait(float alpha)
	{
		// Same steps as CoChangeFade, applied to the waiting indicator's own object.
		GameObjectUtils.ChangeActive(_waitingSmoothValue.gameObject, true);
		yield return _waitingSmoothValue.ChangeFromTo(1.0f - alpha, alpha, 0.5f);
		if (alpha <= 0)
		{
			GameObjectUtils.ChangeActive(_waitingSmoothValue.gameObject, false);
		}
	}
}
