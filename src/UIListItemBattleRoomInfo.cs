/*
 * List entry for a battle room type that fills in its price, resource icon, title, description and
 * icon. It then polls the random game finder once a second, and GetActive reports whether any open
 * room of this type has a free slot.
 */
using Vellatix;
using Vellatix.Photon;
using System.Collections;
using UnityEngine;

public class UIListItemBattleRoomInfo : UIListItem, IGetActive
{
    [SerializeField] private UILabel _price;
    [SerializeField] private UISprite _resourceIcon;
    [SerializeField] private UILabel _name;
    [SerializeField] private UILabel _description;
    [SerializeField] private UITexture _icon;

    private bool _hasRooms;

    protected override void UpdateItem()
    {
        var bri = (BattleRoomInfo)item;
        _price.text = bri.price.ToString();
        _resourceIcon.UpdateSpriteByAsset(bri.resource);
        _name.text = bri.GetTitle();
        _description.text = bri.GetDescription();
        _icon.mainTexture = bri.LoadTexIcon();
        this.RestartCoroutine(C_UpdateRooms);
    }

    IEnumerator C_UpdateRooms()
    {
        _hasRooms = false;
        var firstTime = true;
        var info = (BattleRoomInfo)item;
        var finder = GameNetworkHelper.instance.GetComponent<GameFinderRandom>();
        while (true)
        {
            var hasRooms = finder.GetRooms(info).Any(r => r.open && r.playerCount < r.maxPlayers);
            // RefreshActive runs only on a change or on the first pass after UpdateItem restarts
            // the loop, so visibility is not recomputed every second.
            if (hasRooms != _hasRooms || firstTime)
            {
                firstTime = false;
                _hasRooms = hasRooms;
                GetActiveUtils.RefreshActive(this);
            }
            yield return new WaitForSeconds(1f);
        }
    }

    public bool GetActive(ObjectActive objActive)
    {
        return _hasRooms;
    }
}
