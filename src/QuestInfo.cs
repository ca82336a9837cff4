/*
 * Defines the quest asset. Its links, rewards, dialogs and actions are configured fields, while
 * its progress (state, completion time, repeat count, view flags) is kept in the asset's node.
 * Availability comes from canPlay, which combines completion, the repeat delay and the
 * alternative-branch rules walked through prev and next. Activate, Play, Complete and Repeat
 * change state, run configured actions, pay rewards and broadcast EventType messages through
 * Messenger. Complete activates eligible next quests and, for repeatable quests, immediately calls
 * Repeat. Prizes are handed to UsePrize methods by name through TryInvoke.
 */
using Vellatix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestInfo : Asset
{
    public enum EventType
    {
        QuestActivate,
        QuestPlay,
        QuestComplete,
        QuestRepeat,
        QuestWin,
        QuestLose,
        QuestViewChange,
    }

    public enum QuestShowDialogMode
    {
        Show,               // normal
        DontShow,           // don't show dialog
        ShowSimple,         // show dialog in simple mode
    }

    public enum QuestDifficult
    {
        Easy,
        Medium,
        Hard,
    }

    /// <summary>
    /// Prize entry. Decode and Encode use the same two hash keys, asset and count, so they must be
    /// changed together.
    /// </summary>
    [Serializable]
    public class PrizeInfo : ICodingJsonHash
    {
        public Asset asset;
        public int count;

        public void Decode(Hash hash)
        {
            asset = hash.GetDBItem<Asset>("asset");
            count = hash.GetInt32("count");
        }

        public void Encode(Hash hash)
        {
            hash.Set("asset", asset);
            hash.Set("count", count);
        }
    }
    /// <summary>
    /// Кватсы, после выполнения которых открывается этот квест
    /// </summary>
    public QuestInfo[] prev;

    /// <summary>
    /// Квесты, которые автоматически активируются после выполнения квеста.
    /// В результате становятся доступными для игрока в журнале задач.
    /// </summary>
    public QuestInfo[] next;

    /// <summary>
    /// Объект на карте, при взаимодействии с которым можно запустить квест
    /// </summary>
    public MapObjectInfo cell;

    /// <summary>
    /// Minimum number of seconds between a completion and the next play of a repeatable quest.
    /// canPlay checks it against lastCompleteTime.
    /// </summary>
    public float secondsToRepeat = 180.0f;

    public bool viewJournal = true;

    public bool repeat = false;
    /// <summary>
    /// Marks a branching quest. Once any quest in its next list is completed, the other quests in
    /// that list lose canPlayAlternative and become unplayable.
    /// </summary>
    public bool alternative;
    /// <summary>
    /// Read after a quest win, when the playable autoStart quest with the lowest treeHeight in the
    /// group is started automatically.
    /// </summary>
    public bool autoStart;

	public bool viewActiveDefault;

	public bool viewMinimap;

    public ActorInfo author;

    public int experience;
    public int money;

    // resources
    public int battleRes;
    public int travelRes;
    public int specRes;

    public PrizeInfo[] prizes;

    public ActorInfo[] startDialogActors;
    public ActorInfo[] endDialogActors;
    public QuestShowDialogMode startDialogMode;
    public QuestShowDialogMode endDialogMode;

    public int priceSkip;

	public ActionInfo[] activateActions;
	public ActionInfo[] completeActions;

	//Высота квеста в дереве квестов
	public int treeHeight;

    /// <summary>
    /// Lazy cache of quests grouped by map cell. It is built once by questByCell and never cleared
    /// here.
    /// </summary>
    private static Dictionary<MapObjectInfo, List<QuestInfo>> _questByCell;

    public QuestState state
    {
        // A missing key reads as None. Setting None removes the key instead of storing it, so the
        // node only holds non-default states.
        get { return GetInNode("state", n => n.GetEnum<QuestState>(), QuestState.None); }
        set
        {
            if (value == QuestState.None)
            {
                RemoveInNode("state");
            }
            else
            {
                node["state"].SetEnum(value);
            }
        }
    }

    public DateTime lastCompleteTime
    {
        // An unset value reads as TimeManager.now, which would make the repeat delay in canPlay
        // count as not yet elapsed.
        get { return GetInNode("lastCompleteTime", n => n.dateTime, TimeManager.now); }
        set { node["lastCompleteTime"].dateTime = value; }
    }

    public bool isViewed
    {
        // Stored under the key isNew. OnRepeat resets it to false on every repeat.
        get { return node["isNew"].boolean; }
        set { node["isNew"].boolean = value; }
    }

    public int completeCount
    {
        // For repeatable quests this is the stored counter, defaulting to 0. For one-off quests it
        // is derived from state: 1 when Completed, otherwise 0.
        get { return repeat ? GetInNode("completeCount", n => n.int32, 0) : (state == QuestState.Completed ? 1 : 0); }
        protected set
        {
            // Only positive counts of repeatable quests are stored. Any other write removes the
            // key, so for a one-off quest a write never changes what the getter returns.
            if (repeat && value > 0)
            {
                node["completeCount"].int32 = value;
            }
            else
            {
                RemoveInNode("completeCount");
            }
        }
    }

	public bool viewActive
	{
        // Only a value that differs from viewActiveDefault is stored. Every assignment, even one
        // that changes nothing, sends QuestViewChange.
        get { return GetInNode("viewActive", n => n.boolean, viewActiveDefault); }
        set 
        {
            if (value == viewActiveDefault)
            {
                RemoveInNode("viewActive");
            }
            else
            {
                node["viewActive"].boolean = value;
            }
            Messenger.Invoke(EventType.QuestViewChange, this);
        }
	}

    public virtual bool canPlay
    {
        // Checks in order. A completed quest never plays. A repeatable quest waits secondsToRepeat
        // after its last completion. The quest must not be blocked by the alternative rules. Every
        // prev quest must be completed, unless that prev is itself blocked. Example: prev is {A,
        // B} and B was cut off because an alternative sibling of B was completed. Then A being
        // completed is enough.
        get
        {
            // Repeatable quests are set back to Active by Repeat inside Complete, so they get past
            // this check and reach the delay check.
            if (state == QuestState.Completed)
            {
                return false;
            }

            if (repeat && completeCount > 0)
            {
                // check time elapsed
                if ((TimeManager.now - lastCompleteTime).TotalSeconds < secondsToRepeat)
                {
                    return false;
                }
            }

            if (!canPlayAlternative)
            {
                return false;
            }

            // conitioue if no uncompleted alternative quests
            for (int i = 0; i < prev.Length; ++i)
            {
                QuestInfo pq = prev[i];
                if (pq.state != QuestState.Completed && pq.canPlayAlternative)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// The base difficulty is always Medium, whatever the profile.
    /// </summary>
    public virtual QuestDifficult GetDifficult(Profile profile)
	{
		return QuestDifficult.Medium;
	}

	public bool canPlayAlternative
	{
		// Recursive. With no prev quests the result is true. It is false when an alternative prev
		// already has a different next quest completed. Otherwise it is true only if at least one
		// prev is itself canPlayAlternative, so a block anywhere up the chain reaches every
		// descendant.
		get
		{
			// no prevs, ok
			if (prev == null || prev.Length == 0)
			{
				return true;
			}

			// for each prev quest if it's alternative then check that other sibling
			// quests are not completed
			for (int i = 0; i < prev.Length; ++i)
			{
				QuestInfo pq = prev[i];
                if (!pq.alternative)
                {
                    continue;
                }
                foreach (QuestInfo spq in pq.next)
                {
                    if (spq != this && spq.state == QuestState.Completed)
                    {
                        return false;
                    }
                }
			}

			// check any of prev is playable
			for (int i = 0; i < prev.Length; ++i)
			{
				QuestInfo pq = prev[i];
				if (pq.canPlayAlternative)
				{
					return true;
				}
			}

			return false;
		}
	}

	public static Dictionary<MapObjectInfo, List<QuestInfo>> questByCell
	{
		// Built from all QuestInfo assets on first access. Quests without a cell are left out.
		get
		{
			if (_questByCell != null)
			{
				return _questByCell;
			}

			_questByCell = Assets.GetItems<QuestInfo>().Where(q => q.cell != null).ToGroupDictionary(q => q.cell);
			return _questByCell;
		}
	}

	/// <summary>
	/// Lazy iterator that yields the playable quests on a cell. When activateHided is set, quests
	/// still in None are activated just before they are yielded, so that side effect happens only
	/// as the caller enumerates. A cell with no quests yields nothing.
	/// </summary>
	public static IEnumerable<QuestInfo> GetActiveQuests(MapObjectInfo cell, bool activateHided)
	{
		var quests = questByCell.GetValue(cell);

		if (quests == null)
		{
			yield break;
		}

		foreach (var quest in quests.Where(q => q.canPlay))
		{
			if (activateHided && quest.state == QuestState.None)
			{
				quest.Activate();
			}

			yield return quest;
		}
	}

    public void Activate()
    {
        // State becomes Active before activateActions run and before QuestActivate is sent, so
        // actions and listeners such as Storyline already see the new state.
        state = QuestState.Active;
		foreach(ActionInfo action in activateActions)
		{
			action.Inoke();
		}
        OnActivate();
        Messenger.Invoke(EventType.QuestActivate, this);
    }

    protected virtual void OnActivate()
    {
        // nop
    }

    public void Play()
    {
        OnPlay();
        Messenger.Invoke(EventType.QuestPlay, this);
    }

    protected virtual void OnPlay()
    {
        // nop
    }

    public void Complete()
    {
        // Completed is set first so that the canPlay checks on the next quests below already treat
        // this quest as done. Then come actions, rewards, prizes and OnComplete, then activation
        // of next quests that are still None and playable, then the QuestComplete message.
        state = QuestState.Completed;
		foreach(ActionInfo action in completeActions)
		{
			action.Inoke();
		}
        // add resources
        Profile profile = Profile.instance;

        profile.money += money;
        profile.experiense += experience;
        profile.specRes += specRes;
        profile.battleRes += battleRes;
        profile.travelRes += travelRes;

        // add prizes
        foreach (PrizeInfo prize in prizes)
        {
            TryUsePrize(prize.asset, prize.count);
        }
        OnComplete();

        //Автоматически активируем следующие за текущим квесты.
		foreach(QuestInfo nextQuestInfo in next.Where(q => q.state == QuestState.None && q.canPlay))
		{
			nextQuestInfo.Activate();
		}
        
		Messenger.Invoke(EventType.QuestComplete, this);
        // The count is raised after QuestComplete is sent, so listeners still see the old count.
        // Repeat then stamps lastCompleteTime, which starts the secondsToRepeat wait.
        if (repeat)
        {
            ++completeCount;
            Repeat();
        }
    }

    protected virtual void OnComplete()
    {
        // nop
    }

    protected void TryUsePrize(Asset asset, int count)
    {
        // Null prize assets are skipped. Otherwise TryInvoke calls a method named UsePrize with
        // the asset and count, and a warning is logged when it reports failure.
        if (asset == null)
        {
            return;
        }

        if (!this.TryInvoke("UsePrize", asset, count))
        {
            Debug.LogWarning("Can't add prize", asset);
        }
    }

    public void UsePrize(GoodInfo goodInfo, int count)
    {
        Profile profile = Profile.instance;
        ProfileCargo cargo = profile.GetComponent<ProfileCargo>();
        // Positive counts are added to the profile's cargo. Zero or negative counts are passed
        // unchanged to Remove.
        if (count > 0)
        {
            cargo.Add(goodInfo, count);
        }
        else
        {
            cargo.Remove(goodInfo, count);
        }
    }

    public void UsePrize(AAbility ability, int count)
    {
        // The count is ignored, and the ability is only unlocked.
        ability.isUnlock = true;
    }

    public void UsePrize(ShipInfo shipInfo, int count)
    {
        Profile profile = Profile.instance;
        // Adds the ship count times, so a count of zero or less adds nothing.
        for (int i = 0; i < count; ++i)
        {
            profile.AddShip(shipInfo);
        }
    }

    public void Repeat()
    {
        // Only Complete calls this, and only for repeatable quests. It records the completion
        // time, then re-activates: state goes back to Active, activateActions run again and
        // QuestActivate is sent. OnRepeat and QuestRepeat follow.
        Debug.Log("Repeat quest " + name, this);
        lastCompleteTime = TimeManager.now;
        Activate();
        OnRepeat();
        Messenger.Invoke(EventType.QuestRepeat, this);
    }

    protected virtual void OnRepeat()
    {
        isViewed = false;
    }
}
