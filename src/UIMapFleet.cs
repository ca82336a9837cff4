/*
 * Drives the fleet panel's two tabs: the ship list, and the hold, which lists cargo goods. In the
 * hold, selecting a good shows its description in place of the capacity view, and selecting the
 * same good again clears the selection. To remove cargo, ClickRemoveGood opens _countView limited
 * to the amount carried. AcceptRemoveGood then removes the chosen count and rebuilds the list
 * while keeping the selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMapFleet : MonoBehaviour {
    [SerializeField] private GameObject _shipsRoot;
    [SerializeField] private UIListBase _shipsList;

    [SerializeField] private GameObject _goodsRoot;
    [SerializeField] private UIListBase _goodsList;

    [SerializeField] private GameObject _goodDescriptionRoot;
    [SerializeField] private UILabel _goodDescription;

    [SerializeField] private GameObject _capacityRoot;

    [SerializeField] private UICountView _countView;

    /// <summary>
    /// The good whose description is shown; null means the capacity view is shown instead.
    /// </summary>
    GoodInfo _selectedGood;
    bool _recreatedList;

    /// <summary>
    /// The ships tab shows the capacity view and hides the good description and the count view.
    /// </summary>
    private void Ships() {
        _shipsRoot.SetActive(true);
        _countView.gameObject.SetActive(false);
        _goodsRoot.SetActive(false);
        _capacityRoot.SetActive(true);
        _goodDescriptionRoot.SetActive(false);

        this._shipsList.UpdateListImmediate(Profile.instance.ships);
    }

    /// <summary>
    /// The hold tab leaves the description and capacity roots to OnGoodChange, and it resets the
    /// list's scroll position.
    /// </summary>
    private void Hold() {
        _shipsRoot.SetActive(false);
        _countView.gameObject.SetActive(false);
        _goodsRoot.SetActive(true);

        this.UpdateGoods(true);
    }

    private void ClickRemoveGood() {
        MapGoodItem good = (MapGoodItem) this._goodsList.selectedItem;
        if (good == null) {
            Debug.LogWarning("no good selected!!");
        } else {
            ProfileCargo cargo = Profile.instance.GetComponent<ProfileCargo>();
            // The count view's maximum is the amount carried at the moment of the click.
            int goodCount = cargo.GetCount(good.good);

            this._countView.gameObject.SetActive(true);
            this._countView.maxCount = goodCount;
            this._countView.UpdateCount();
        }
    }

    private void DiscardRemoveGood() {
        this._countView.gameObject.SetActive(false);
    }

    /// <summary>
    /// The count view is closed before anything else, whether or not a good is selected.
    /// </summary>
    private void AcceptRemoveGood() {
        this._countView.gameObject.SetActive(false);
        
        MapGoodItem good = (MapGoodItem) this._goodsList.selectedItem;
        if (good == null) {
            Debug.LogWarning("no good selected!!");
        } else {
            ProfileCargo cargo = Profile.instance.GetComponent<ProfileCargo>();
            cargo.Remove(good.good, this._countView.count);
            // The list is rebuilt without resetting its scroll position, so the view stays where
            // it was after a removal.
            this.UpdateGoods(false);
        }
    }

    private void UpdateGoods(bool resetPosition) {
        ProfileCargo cargo = Profile.instance.GetComponent<ProfileCargo>();
        // Only goods with a count above zero are listed, so a good removed completely drops out of
        // the list.
        List<MapGoodItem> list = ClrUnityUtils.ToList(ClrUnityUtils.Select(ClrUnityUtils.Where(cargo.goods,
                                                                                   (KeyValuePair<GoodInfo, int> kvp) =>
                                                                                   kvp.Value >
                                                                                   0),
                                                     (KeyValuePair<GoodInfo, int> kvp) =>
                                                     new MapGoodItem {
                                                         good = kvp.Key,
                                                         count = kvp.Value
                                                     }));

        GoodInfo oldGood = this._selectedGood;

        // The remembered good is cleared before rebuilding, and its new index is passed so the
        // list can select it again. If the list reports that reselection through
        // SelectedItemChanged, the cleared field sends it to OnGoodChange rather than treating it
        // as a repeat click.
        this._selectedGood = null;
        this._goodsList.UpdateListImmediate(list, resetPosition, ClrUnityUtils.FirstIndexOf(list, (MapGoodItem g) => g.good == oldGood));
    }

    private void SelectedItemChanged(UIListBase list) {
        if (list == this._goodsList) {
            MapGoodItem item = (MapGoodItem) list.selectedItem;

            // Picking the good that is already selected sets the list's selection to null, so a
            // second click toggles the selection off.
            if (item != null && item.good == this._selectedGood) {
                list.selectedItem = null;
            }
            else {
                this.OnGoodChange(item);
            }
        }
    }

    /// <summary>
    /// A null item shows the capacity view and hides the description. Any other item does the
    /// reverse and fills in the description text.
    /// </summary>
    private void OnGoodChange(MapGoodItem item) {
        bool null_item = item == null;

        this._selectedGood = null_item ? null : item.good;

        this._goodDescriptionRoot.SetActive(!null_item);

        this._capacityRoot.SetActive(null_item);

        if (null_item) {
            return;
        }

        this._goodDescription.text = AssetUtils.GetDescription(item.good);
    }
}
