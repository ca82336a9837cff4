/*
 * Profile component that tracks which quest the interface shows and launches quests by type.
 * StartPlayQuest calls Play, then dispatches to the PlayQuest overload that matches the quest's
 * type: battles load a scene, navigation and pay quests broadcast QuestWin at once, and
 * mini-games, video adverts and network battles hand off elsewhere. While enabled it listens to
 * quest messages: activation and completion reselect the shown quest, a loss shows the lose
 * screen, and a win runs CoCompleteQuest. That coroutine shows results, repairs damaged ships,
 * rebuilds the quest group and may auto-start the next quest. Encode and Decode store the shown
 * quest in a node.
 */
using System.Collections;
using System.Linq;
using Tacticsoft;
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Storyline : MonoBehaviour
{
	/// <summary>
	/// Groups that UpdateActiveQuest searches, in array order, when it needs a new quest to show.
	/// </summary>
	[SerializeField]
	QuestGroupInfo[] _activeQuestGroups;

	[SerializeField]
	Asset _aWinMainLine;

	[SerializeField]
	Asset _aBattleLoseTeam;

	[SerializeField]
	Asset _aLoseQuest;

    [SerializeField]
    UIFrameInfo _networkBattleFrame;

    QuestInfo _activeQuest;

    /// <summary>
    /// Built in Awake from this component's PlayQuest methods, so Awake must run before
    /// StartPlayQuest is used.
    /// </summary>
    MethodDictionary _playMethods;

    public static event Action activeQuestChanged;

    public QuestInfo activeQuest
    {
        get
        {
            return _activeQuest;
        }
        set
        {
            // Assigning the same non-null quest is ignored. Assigning null always raises
            // activeQuestChanged, even when the value was already null.
            if (_activeQuest != value || value == null)
            {
                _activeQuest = value;
                CommonUtils.SafeInvoke(activeQuestChanged);
            }
        }
    }

    public static Storyline instance
    {
        get
        {
            // Looked up on the profile object on every access, not cached.
            return Profile.instance.GetComponent<Storyline>();
        }
    }

    private void Awake()
    {
        _playMethods = new MethodDictionary( this, "PlayQuest" );
    }

    private void Encode( Node node )
    {
        node["activeQuest"].SetAsset( activeQuest );
    }

    private void Decode( Node node )
    {
        // First activates every None quest that has prev links and can now be played. Each
        // activation sends QuestActivate, and OnQuestActivate may then change activeQuest if this
        // component is enabled. The saved quest read afterwards overrides that, and
        // UpdateActiveQuest replaces it if it can no longer be played.
        foreach ( QuestInfo quest in Assets.GetItems<QuestInfo>() )
        {
            if ( quest.state == QuestState.None && !ArrayUtils.IsNullOrEmpty( quest.prev ) && quest.canPlay)
            {
                quest.Activate();
            }
        }

        activeQuest = node["activeQuest"].GetAsset<QuestInfo>();

        UpdateActiveQuest();
    }

    public void OnEnable()
    {
		// Must stay matched with OnDisable, or a disabled component keeps receiving quest
		// messages.
		Messenger.AddListener<QuestInfo>( QuestInfo.EventType.QuestLose, OnQuestLose );
		Messenger.AddListener<QuestInfo>( QuestInfo.EventType.QuestWin, OnQuestWin );
		Messenger.AddListener<QuestInfo>( QuestInfo.EventType.QuestComplete, OnQuestComplete );
        Messenger.AddListener<QuestInfo>(QuestInfo.EventType.QuestActivate, OnQuestActivate);
    }

    public void OnDisable()
    {
        Messenger.RemoveListener<QuestInfo>( QuestInfo.EventType.QuestLose, OnQuestLose );
        Messenger.RemoveListener<QuestInfo>( QuestInfo.EventType.QuestWin, OnQuestWin );
		Messenger.RemoveListener<QuestInfo>( QuestInfo.EventType.QuestComplete, OnQuestComplete );
        Messenger.RemoveListener<QuestInfo>(QuestInfo.EventType.QuestActivate, OnQuestActivate);
    }

    private void OnQuestActivate( QuestInfo quest )
    {
		// A newly activated quest takes over the view only when its viewActiveDefault is set and
		// the shown quest is not a playable quest of the same group. Example: Q1 is shown and
		// playable in group G, and Q2 of G is activated, so Q1 stays shown.
		bool viewActive = quest.viewActiveDefault;
        // if has active quest and this quest is in the same group then don't view
		if ( activeQuest != null && activeQuest.canPlay && quest.IsSameGroup( activeQuest ) )
        {
            viewActive = false;
        }

		if ( viewActive )
        {
            activeQuest = quest;
        }
    }

	private void OnQuestComplete(QuestInfo quest)
	{
		UpdateActiveQuest();
	}

	private void UpdateActiveQuest()
	{
		// no active changes
		if (activeQuest != null && activeQuest.canPlay)
		{
			return;
		}

		activeQuest = _activeQuestGroups.SelectMany(g => g.quests).FirstOrDefault(q => q.viewActiveDefault && q.canPlay);
	}

    private void OnQuestLose( QuestInfo questInfo)
    {
        UIGame.instance.ShowLoseQuest(questInfo, ShowOptions.Force);
    }

    private void OnQuestWin(QuestInfo questInfo)
    {
        // The completion flow runs as a coroutine on this component, so destroying or deactivating
        // its object stops it midway.
        StartCoroutine(CoCompleteQuest(questInfo));
    }

    private Coroutine CheckCustomSceneAfterBattle(BattleInfo battleInfo)
    {
        // Returns non-null only for a battle on a port cell whose next list holds a quest on that
        // same cell. In that case it starts loading that port with the completion window as
        // follow-up. Callers treat non-null as meaning the port scene is handled, and skip
        // rebuilding the group.
        if (battleInfo == null)
        {
            return null;
        }
        PortCellInfo portCellInfo = battleInfo.cell as PortCellInfo;
        if (portCellInfo == null)
        {
            return null;
        }

        if (battleInfo.next.Any(q => q.cell == battleInfo.cell))
        {
            return ScenesGame.instance.LoadPort(portCellInfo, C_ShowQuestComplete(battleInfo));
        }

        return null;
    }

    private IEnumerator C_ShowQuestComplete(QuestInfo questInfo)
    {
        yield return UIGame.instance.ShowCompleteQuest(questInfo, ShowOptions.HideImmediate | ShowOptions.Force);
    }

    public void StartPlayQuest(QuestInfo quest)
    {
        // Play and its QuestPlay message happen before dispatch, so they run even when no overload
        // matches or when the chosen overload refuses, for example for lack of battle resource.
        quest.Play();

        if ( !_playMethods.TryInvoke( quest ) )
        {
            Debug.LogWarning( "No play method for " + quest );
        }
    }
    
    public void PlayQuest(BattleInfo quest)
    {
        Profile profile = Profile.instance;
        // Zero or negative battle resource stops the battle with a message.
        if (profile.battleRes <= 0)
        {
            UIGame.instance.ShowMessage(TextGame.NeedBattleRes(0), ShowOptions.Force);
            return;
        }

        // The profile is saved here only after the start quest is completed.
        if (DefaultAssets.startQuest.state == QuestState.Completed)
        {
            profile.Save();
        }

        ScenesGame.instance.LoadBattle(quest);
    }

    public void PlayQuest(QuestNavigationInfo quest)
    {
        // Navigation quests win at once, and the rest of completion runs through OnQuestWin.
        Messenger.Invoke(QuestInfo.EventType.QuestWin, quest);
    }

    public void PlayQuest(QuestPayInfo quest)
    {
        int money = quest.payMoney;
        int specRes = quest.paySpecialResource;

        Profile profile = Profile.instance;
        // Money is checked before special resource, and a shortfall offers the matching store.
        // Example: payMoney 100 with 60 on hand asks for 40 more.
        if (profile.money < money)
        {
            UIGame.instance.ShowQuestion(TextGame.NeedMoreMoney(money - profile.money), new StaticCodingCommand(ShowMoneyStore), null);
            return;
        }

        if (profile.specRes < specRes)
        {
            UIGame.instance.ShowQuestion(TextGame.NeedMoreSpecialResource(specRes - profile.specRes), new StaticCodingCommand(ShowSpecialResourceStore), null);
            return;
        }

        // Both amounts are deducted only after both checks pass, then QuestWin follows.
        profile.money -= money;
        profile.specRes -= specRes;
        AnalyticsHelper.CheckResourceReplenished("Pay Quest");
         
        Messenger.Invoke(QuestInfo.EventType.QuestWin, quest);
    }

    public void PlayQuest(QuestMiniGameInfo quest)
    {
        int money = quest.moneyPrice;
        int specRes = quest.specResPrice;

        Profile profile = Profile.instance;
        if (profile.money < money)
        {
            UIGame.instance.ShowQuestion(TextGame.NeedMoreMoney(money - profile.money), new StaticCodingCommand(ShowMoneyStore), null);
            return;
        }

        if (profile.specRes < specRes)
        {
            UIGame.instance.ShowQuestion(TextGame.NeedMoreSpecialResource(specRes - profile.specRes), new StaticCodingCommand(ShowSpecialResourceStore), null);
            return;
        }

        // Same price checks as pay quests, but nothing is deducted here. The quest is passed as
        // the argument of the loaded scene.
        Scenes.instance.LoadSceneWithArgs(quest.scene, quest);
    }

    private static void ShowMoneyStore()
    {
        UIGame.instance.ShowGetMoreMoney(ShowOptions.HideImmediate | ShowOptions.Force);
    }

    private static void ShowSpecialResourceStore()
    {
        UIGame.instance.ShowGetMoreSpecRes(ShowOptions.HideImmediate | ShowOptions.Force);
    }

    public void PlayQuest(QuestVideoAdvertInfo quest)
    {
        //Отправка аналитики по нажатому просмотренному видео
        AnalyticsHelper.FireGameAnalyticsEvent(new GAVideoQuest()
        {
            action = GAVideoQuest.ActionType.VideoClick,
            label = SystemInfo.deviceUniqueIdentifier
        });

        VideoAdsWrapper.ShowVideoAds(quest);
    }

    public void PlayQuest(NetworkBattleQuestInfo quest)
    {
        // Only opens the network battle frame; the quest is not passed on.
        UI.instance.Show(_networkBattleFrame);
    }

    IEnumerator CoCompleteQuest(QuestInfo questInfo)
    {
        // groupAsComplete becomes true when any quest of the group is already in Completed state,
        // or the quest itself when it has no group.
        bool groupAsComplete = false;
        QuestGroupInfo group = questInfo.GetGroup();
        // prev is copied into a list to be handed to C_CreateQuestGroup when the group is rebuilt.
        List<QuestInfo> prevs = questInfo.prev.ToList();

        QuestInfo[] quests = group == null ? new[] { questInfo } : group.quests;

        foreach (QuestInfo q in quests)
        {
            if (q.state == QuestState.Completed)
            {
                groupAsComplete = true;
            }
        }
        questInfo.Complete();

        // teamInDanger is enumerated once. The first damaged ship, if any, is read now, and later
        // ones are read one per loop pass.
        IEnumerator<Ship> damagedShips = Profile.instance.teamInDanger.GetEnumerator();
        Ship damagedShip = null;
        if (damagedShips.MoveNext())
        {
            damagedShip = damagedShips.Current;
        }

        BattleInfo battle = questInfo as BattleInfo;
        if (battle != null)
        {
            // The stats screen is told whether any endangered ship's crew is dead.
            UIGame.instance.ShowBattleStats(battle, Profile.instance.teamInDanger.Any(s => !s.crew.IsAlive()));
        }

        while (true)
        {
            // Group path. The group result window is shown unless this is the active group, then
            // the group is rebuilt, and the coroutine ends without reaching the auto-start step.
            if (groupAsComplete)
            {
                // show complete
                if (!group.activeGroup)
                {
                    AnalyticsHelper.NotifyQuestComplete(group.name, Profile.instance.specRes, Profile.instance.money);
                    yield return UIGame.instance.ShowCompleteGroup(group, ShowOptions.HideImmediate | ShowOptions.Force);
                }

                // For non-sync groups the rebuild starts before the loading screen and is awaited
                // after it. For sync groups it starts only after the loading screen and is awaited
                // directly. Either way, a port load from CheckCustomSceneAfterBattle takes the
                // rebuild's place.
                Coroutine coGroup = null;
                if (!group.sync)
                {
                    if (CheckCustomSceneAfterBattle(battle) == null)
                    {
                        coGroup = StartCoroutine(Storyline.instance.C_CreateQuestGroup(group, prevs));
                    }
                }
                yield return UIGame.instance.ShowLoadingScreen(null);

                if (group.sync)
                {
                    if (CheckCustomSceneAfterBattle(battle) == null)
                    {
                        yield return StartCoroutine(Storyline.instance.C_CreateQuestGroup(group, prevs));
                    }
                }
                else
                {
                    if (coGroup != null)
                    {
                        yield return coGroup;
                    }
                }

                yield break;
            }

            // go to next damaged ship or complete play
            if (damagedShip == null)
            {
                // show complete
                if (!questInfo.viewJournal)
                {
                    // Quests hidden from the journal get only a notification, with no completion
                    // window, progression or analytics calls.
                    var questCaption = TextGame.QuestComplete(questInfo.caption);
                    Notification.Instance.Create(Notification.NotificationType.Quest, questCaption, null);
                }
                else
                {
                    // The window coroutine is created first, and the progression and analytics
                    // calls run before it is awaited.
                    Coroutine coCompleteQuest = UIGame.instance.ShowCompleteQuest(questInfo, ShowOptions.HideImmediate | ShowOptions.Force);
                    LevelProgression.QuestCompleteProfileData(questInfo, Profile.instance.experiense, Profile.instance.level);
                    AnalyticsHelper.NotifyQuestComplete(questInfo.caption, Profile.instance.specRes, Profile.instance.money);
                    yield return coCompleteQuest;
                }

                // Same rebuild order as the group path. Without a group, only the loading screen
                // is shown.
                Coroutine coGroup = null;
                if (group != null && !group.sync)
                {
                    if (CheckCustomSceneAfterBattle(battle) == null)
                    {
                        coGroup = StartCoroutine(Storyline.instance.C_CreateQuestGroup(group, prevs));
                    }
                }
                yield return UIGame.instance.ShowLoadingScreen(null);

                if (group != null && group.sync)
                {
                    if (CheckCustomSceneAfterBattle(battle) == null)
                    {
                        yield return StartCoroutine(Storyline.instance.C_CreateQuestGroup(group, prevs));
                    }
                }
                else
                {
                    if (coGroup != null)
                    {
                        yield return coGroup;
                    }
                }
                break;
            }
            else
            {
                AnalyticsHelper.CheckResourceReplenished("Travel");

                // Keeps the current ship and advances the enumerator before showing that ship's
                // repair window.
                Ship ship = damagedShip;
                if (damagedShips.MoveNext())
                {
                    damagedShip = damagedShips.Current;
                }
                else
                {
                    damagedShip = null;
                }

                if (damagedShips.Current == null)
                {
                    yield return ship.RepairWindow(Messenger.MessengerMode.DONT_REQUIRE_LISTENER);
                }
                else
                {
                    yield return ship.RepairWindow(Messenger.MessengerMode.DONT_REQUIRE_LISTENER);
                }
            }
        }

        // Reached only through the no-damaged-ship branch. Among the group's quests, or the quest
        // alone, the playable autoStart quest with the lowest treeHeight is started. Example:
        // treeHeights 3 and 1 start the one with 1.
        if (quests.Any(q => q.autoStart && q.canPlay))
        {
            QuestInfo autoStartQuest = quests.Where(q => q.autoStart && q.canPlay).OrderBy(q => q.treeHeight).FirstOrDefault();
            StartPlayQuest(autoStartQuest);
        }
    }
}
