/*
 * Matchmaking slot entry whose item is a zero-based slot index; slot 0 is always the local player.
 * UpdateItem resolves the slot to a room player and either shows its data at once or waits for it
 * in a coroutine. It also toggles the ready and not-ready roots.
 */
using Vellatix;
using Vellatix.Photon;
using System.Collections;
using UnityEngine;

public class UIListItemGameFinderPlayer : UIListItem
{
    [SerializeField] private UILabel _userName;
    [SerializeField] private UILabel _indexLabel;
    [SerializeField] private UITexture _icon;
    [SerializeField] private GameObject _readyRoot;
    [SerializeField] private GameObject _notReadyRoot;
    protected override void UpdateItem()
    {
        var index = (int)item;

        var isLocal = index == 0;

        var player = GetPlayer(index);
        var hasData = false;
        // Stops any waiter left from a previous item, so it cannot overwrite this slot with
        // another player's data.
        this.StopCoroutine(C_WaitForData);
        _icon.mainTexture = SocialController.instance.defaultAvatar;
        _indexLabel.text = (index + 1).ToString();

        // The local slot is built from CreateLocalPlayerData, so it shows even outside a room. A
        // remote player without data still shows the ready root while the coroutine waits.
        if (isLocal)
        {
            var data = GameNetworkHelper.instance.CreateLocalPlayerData();
            UpdatePlayer(data);
            hasData = true;
        }
        else if (player != null && player.HasData())
        {
            UpdatePlayer(player.data);
            hasData = true;
        }
        else if (player != null)
        {
            this.StartCoroutine(C_WaitForData);
            hasData = true;
        }

        _readyRoot.ChangeActive(hasData);
        _notReadyRoot.ChangeActive(!hasData);
    }

    IBattleRoomPlayer GetPlayer(int index)
    {
        if (!Vellatix.Photon.GameNetwork.instance.inRoom)
            return null;
        var room = BattleRoom.instance;

        if (index == 0)
        {
            return room.localBattlePlayer;
        }
        else if (index >= room.playersAndBots.Count() || index >= room.maxPlayersCount)
        {
            return null;
        }
        else
        {
            // Remote slots follow playersAndBots order without the local player. With the local
            // player and two others, slot 2 maps to players[1].
            var players = room.playersAndBots.Except(room.localBattlePlayer).ToArray();
            return players[index - 1];
        }
    }

    IEnumerator C_WaitForData()
    {
        var index = (int)item;
        var player = GetPlayer(index);
        while (!player.HasData())
        {
            yield return 0;
        }
        UpdatePlayer(player.data);
    }

    void UpdatePlayer(BattleRoomPlayerData data)
    {
        _userName.text = data.userName;
        _icon.mainTexture = data.userAvatar.Load<Texture2D>("icon");
        data.CheckAvatar(tex =>
                         {
                             _icon.mainTexture = tex;
                         });
    }
}
