/*
 * Shows one quest prize in a list: the asset's title, its icon and its count.
 */
using UnityEngine;

public class UIQuestPrizeItem : UIListItem {
    [SerializeField] private UISprite _icon;
    [SerializeField] private UILabel _header;
    [SerializeField] private UILabel _count;
    [SerializeField] private GameObject _abilityRoot;
    [SerializeField] private GameObject _otherRoot;

    protected override void UpdateItem() {
        QuestInfo.PrizeInfo item = (QuestInfo.PrizeInfo) this.item;

        Asset asset = item.asset;
        int count = item.count;

        this._header.text = AssetUtils.GetTitle(asset);

        // An ability prize activates the ability layout and hides the other layout. Any other
        // asset does the reverse, so exactly one of the two roots is shown.
        if (asset is AAbility) {
            GameObjectUtils.ChangeActive(this._abilityRoot, true);
            this._otherRoot.SetActive(false);
        }
        else {
            GameObjectUtils.ChangeActive(this._abilityRoot, false);
            this._otherRoot.SetActive(true);
        }

        UIGameUtils.UpdateSpriteByAsset(this._icon, asset);
        this._count.text = count.ToString();
    }
}
