/*
 * Friend list entry that shows a friend's avatar and name and tracks two kinds of invitation: a
 * chat invite into a battle room, and a server game invite with a lifetime. UpdateItem starts a
 * status watcher, and RefreshStatus decides which roots are visible. Each countdown coroutine runs
 * while its invite lasts and calls RefreshStatus when it ends, and the button handlers send or
 * discard invites and refresh at once. RefreshStatus stops both countdowns first, so at most one
 * runs.
 */
using System;
using Vellatix;
using Vellatix.Social;
using System.Collections;
using UnityEngine;

public class UIListItemGameFriendPlayer : UIListItem
{
    [SerializeField] private UILabel _userName;

    [SerializeField] private GameObject _playerOfflineRoot;
    [SerializeField] private GameObject _playerInRoomRoot;
    [SerializeField] private GameObject _readyRoot;

    [SerializeField] private GameObject _inviteInRoomRoot;
    [SerializeField] private UILabel _iviteInRoomTimeLifeLabel;

    [SerializeField] private GameObject _invitedInGameRoot;
    [SerializeField] private GameObject _notInvitedInGameRoot;
    [SerializeField] private UILabel _iviteInGameTimeLifeLabel;

    [SerializeField] private UITexture _avatar;
    [SerializeField] private BattleRoomInfo _duelRoomInfo;
    [SerializeField] private BattleRoomInfo _infiniteBattleRoomInfo;
    protected override void UpdateItem()
    {
        var player = (GameFriendPlayer)item;
        var facebookId = player.facebookId;
        _avatar.mainTexture = SocialController.instance.defaultAvatar;
        // The placeholders stay until the Facebook callbacks arrive. The name is fetched only when
        // the platform object is a FacebookSocialMobile, and a null avatar keeps the default.
        _userName.text = "---";

        if (SocialController.GetFacebookPlatform().Supported())
        {
            var facebook = SocialPlatforms.GetSocial(SocialController.GetFacebookPlatform());
            if (!string.IsNullOrEmpty(facebookId))
            {
                facebook.GetAvatar(facebookId, t =>
                {

                    if (t != null)
                        _avatar.mainTexture = t;

                });

                var fcb = facebook as FacebookSocialMobile;
                if (fcb != null)
                {
                    fcb.GetFriendHash(facebookId, h =>
                    {
                        if (h != null)
                        {
                            _userName.text = h.GetString("name", string.Empty);

                        }
                    });
                }
            }
        }

        this.RestartCoroutine(C_UpdateStatus);
        RefreshStatus();
    }

    void RefreshStatus()
    {
        var player = (GameFriendPlayer)item;

        var invite = GameChatMessenger.instance.GetInviteTo(player);
        var timeLeft = OnlineGameServerManager.instance.GetTimeleftForGameInvite(player);
        var isOnline = player.gameStatus == GameChatStatus.Online;
        var isInRoom = player.gameStatus == GameChatStatus.InRoom;

        this.StopCoroutine(C_UpdateInviteInRoomTime);
        this.StopCoroutine(C_UpdateInviteInGameTime);

        // Branches are checked in priority order: a live invite from this user, then a pending
        // game invite to an offline friend, then the in-room state. The first two branches leave
        // the invited-in-game roots alone; in the second, the countdown sets them.
        if (invite != null)
        {
            _playerOfflineRoot.ChangeActive(false);
            _playerInRoomRoot.ChangeActive(false);
            _readyRoot.ChangeActive(false);

            _inviteInRoomRoot.ChangeActive(true);
            this.StartCoroutine(C_UpdateInviteInRoomTime);
        }
        else if (!isOnline && timeLeft > 0)
        {
            _playerOfflineRoot.ChangeActive(true);
            _playerInRoomRoot.ChangeActive(false);
            _readyRoot.ChangeActive(false);

            _inviteInRoomRoot.ChangeActive(false);
            this.StartCoroutine(C_UpdateInviteInGameTime);
        }
        else if (isInRoom)
        {
            _playerOfflineRoot.ChangeActive(false);
            _invitedInGameRoot.ChangeActive(false);
            _notInvitedInGameRoot.ChangeActive(false);

            _playerInRoomRoot.ChangeActive(true);
            _readyRoot.ChangeActive(false);

            _inviteInRoomRoot.ChangeActive(false);
        }
        else
        {
            _playerOfflineRoot.ChangeActive(!isOnline);
            _invitedInGameRoot.ChangeActive(false);
            _notInvitedInGameRoot.ChangeActive(true);
            _playerInRoomRoot.ChangeActive(false);
            _readyRoot.ChangeActive(isOnline);

            _inviteInRoomRoot.ChangeActive(false);
        }
    }

    IEnumerator C_UpdateInviteInRoomTime()
    {
        var player = (GameFriendPlayer)item;
        var oldInvite = GameChatMessenger.instance.GetInviteTo(player);
        // With no invite it refreshes and stops. RefreshStatus then takes another branch, so this
        // coroutine does not restart itself.
        if (oldInvite == null)
        {
            RefreshStatus();
            yield break;
        }
        // Runs until the invite expires or is viewed. It shows whole seconds rounded up, so 12.3 s
        // shows as 13 s, and updates twice a second.
        while (oldInvite.isAlive && !oldInvite.viewed)
        {
            var timeLeft = TimeSpan.FromSeconds(Mathf.CeilToInt((float)oldInvite.timeLeft));
            _iviteInRoomTimeLifeLabel.text = UIPortShipBuildView.TimeToText(timeLeft);
            yield return new WaitForSeconds(0.5f);
        }
        RefreshStatus();
    }

    IEnumerator C_UpdateInviteInGameTime()
    {
        var player = (GameFriendPlayer)item;
        var server = OnlineGameServerManager.instance;
        var timeLeft = server.GetTimeleftForGameInvite(player);
        _invitedInGameRoot.ChangeActive(timeLeft > 0);
        _notInvitedInGameRoot.ChangeActive(timeLeft <= 0);
        // Rounds up like the room countdown, so 4.2 s shows as 5 s. Once the server reports zero
        // or less, the loop ends and the entry falls back to not invited.
        while (timeLeft > 0)
        {
            timeLeft = Mathf.CeilToInt(server.GetTimeleftForGameInvite(player));
            _iviteInGameTimeLifeLabel.text = UIPortShipBuildView.TimeToText(TimeSpan.FromSeconds(timeLeft));
            yield return new WaitForSeconds(0.5f);
        }
        _invitedInGameRoot.ChangeActive(false);
        _notInvitedInGameRoot.ChangeActive(true);
        RefreshStatus();
    }

    IEnumerator C_UpdateStatus()
    {
        var player = (GameFriendPlayer)item;
        var oldStatus = player.status;
        // Checks player.status every frame and calls RefreshStatus only when it changes.
        while (true)
        {
            if (oldStatus != player.status)
            {
                oldStatus = player.status;
                RefreshStatus();
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Sends a chat invite for the duel room type. The refresh right after shows the invite state
    /// without waiting for the status watcher.
    /// </summary>
    public void G_InviteDuel()
    {
        var player = (GameFriendPlayer)item;
        GameChatMessenger.instance.SendInvite(player, _duelRoomInfo);
        RefreshStatus();
    }

    public void G_InviteInfiniteBattle()
    {
        var player = (GameFriendPlayer)item;
        GameChatMessenger.instance.SendInvite(player, _infiniteBattleRoomInfo);
        RefreshStatus();
    }

    /// <summary>
    /// Cancels this user's own invite to the friend and refreshes, so the entry leaves the invite
    /// state.
    /// </summary>
    public void G_DiscardInvite()
    {
        var player = (GameFriendPlayer)item;
        GameChatMessenger.instance.DiscardMyInivte(player);
        RefreshStatus();
    }

    /// <summary>
    /// Logs an analytics event, then runs the server invite through a coroutine that is restarted
    /// on each press.
    /// </summary>
    public void G_InviteGame()
    {
        AnalyticsHelper.FireGoogleAnalyticEvent(new GAMultiplayer { action = GAMultiplayer.ActionType.DuelVSFriend, label = "Invite" });
        this.RestartCoroutine(C_InviteGame);
    }

    /// <summary>
    /// The waiting overlay covers the server call. The entry refreshes before the overlay is
    /// hidden, so the new invite state is already showing.
    /// </summary>
    IEnumerator C_InviteGame()
    {
        var player = (GameFriendPlayer)item;
        UIGame.instance.ShowWaiting();
        yield return OnlineGameServerManager.instance.InvitePlayer(player, null);
        RefreshStatus();
        UIGame.instance.HideWaiting();
    }

}
