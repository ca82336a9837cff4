/*
 * Result-screen entry for a BattleRoomPlayerData. It shows the name and the avatar's bundled icon
 * at once, then swaps in the texture that CheckAvatar passes to its callback.
 */
using Vellatix;
using UnityEngine;

public class UIListItemGameCompletePlayer : UIListItem
{
    [SerializeField] private UILabel _userName;
    [SerializeField] private UITexture _icon;

    protected override void UpdateItem()
    {
        var data = (BattleRoomPlayerData)item;
        UpdatePlayer(data);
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
