/*
 * Shows a ship entry with its title and icon, and a badge when the ship is the target of the
 * current special ship offer.
 */
using UnityEngine;

public class UISmallShipItem : UIListItem {
    [SerializeField] private UILabel _header;
    [SerializeField] private UISprite _icon;
    [SerializeField] private GameObject _offerRoot;

    private void OnEnable() {
        // The entry is redrawn whenever offers change, and only while it is enabled, so the badge
        // follows the offer.
        Messenger.AddListener(SpecialOffers.EventType.OfferChanged,
                           this.UpdateItem);
    }

    private void OnDisable() {
        Messenger.RemoveListener(SpecialOffers.EventType.OfferChanged,
                              this.UpdateItem);
    }

    protected override void UpdateItem() {
        ShipInfo info = (ShipInfo) this.item;

        if (this._header != null) {
            this._header.text = AssetUtils.GetTitle(info);
        }

        UIGameUtils.UpdateSpriteByAsset(this._icon, info);

        // The badge is hidden when there is no SpecialOfferShip offer at all. Otherwise it is
        // shown only on the entry whose ShipInfo is that offer's targetShipInfo.
        if (this._offerRoot != null) {
            SpecialOfferShip offer =
                SpecialOffers.instance.GetSpecialOffer<SpecialOfferShip>();

            if (offer == null)
                GameObjectUtils.ChangeActive(this._offerRoot, false);
            else
                GameObjectUtils.ChangeActive(this._offerRoot,
                                             info == offer.targetShipInfo);
        }
    }
}
