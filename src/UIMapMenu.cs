/*
 * Handles the map menu's entries for the endless battle, the online quest and quitting.
 */
using UnityEngine;

public class UIMapMenu : MonoBehaviour {
    [SerializeField] private QuestInfo _infiniteBattleQuest;

    [SerializeField] private QuestInfo _onlineQuest;

    /// <summary>
    /// When the quest cannot be played yet, a message built from its prev quests is shown instead.
    /// </summary>
    private void G_PlayInfiniteBattle() {
        if (this._infiniteBattleQuest.canPlay) {
            UIGame.instance.ShowStartQuest(this._infiniteBattleQuest, ShowOptions.None);
        }
        else {
            UIGame.instance.ShowMessage(
                TextGame.LockInfiniteBattleByQuests(
                    this._infiniteBattleQuest.prev), ShowOptions.None);
        }
    }

    /// <summary>
    /// Only an online quest that can be played is marked viewed and has its multiplayer invitations
    /// cleared. Otherwise a lock message lists the quests returned by QuestUtils.GetPrevQuests.
    /// </summary>
    private void G_PlayOnlineQuest() {
        if (this._onlineQuest.canPlay) {
            UIGame.instance.ShowStartQuest(this._onlineQuest, ShowOptions.None);
            this._onlineQuest.isViewed = true;
            GameNetworkHelper.instance.ClearMultiplayerInvitations();
        }
        else {
            UIGame.instance.ShowMessage(
                TextGame.LockMultiplayerByQuests(
                    QuestUtils.GetPrevQuests(this._onlineQuest)), ShowOptions.None);
        }
    }

    /// <summary>
    /// Quits directly, without the confirmation that UIMapMain.Exit shows.
    /// </summary>
    private void G_QuitGame() {
        UIMapMain.ExitContinue();
    }
}
