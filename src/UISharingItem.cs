/*
 * Fills a sharing list entry from its SharingInfo: the reward button and every sprite in _sprites.
 */
using UnityEngine;

public class UISharingItem : UIListItem {
    [SerializeField] private UIButtonResource _rewardButton;
    [SerializeField] private UISprite[] _sprites;

    [SerializeField] private Transform _itemRoot;

    protected override void UpdateItem() {
        SharingInfo info = (SharingInfo) this.item;

        this._rewardButton.SetRewardInfo(info.reward);

        // Each sprite is updated from the same SharingInfo, so all of them show that one asset.
        ClrUnityUtils.ForEach(this._sprites, (UISprite s) => UIGameUtils.UpdateSpriteByAsset(s, info));
    }
}
