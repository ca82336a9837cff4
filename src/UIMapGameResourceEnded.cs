/*
 * Prompts the player when travel or battle resources reach zero on the map. They can pay to refill
 * both, or return to the last port they visited.
 */
using UnityEngine;

public class UIMapGameResourceEnded : MonoBehaviour {
    [SerializeField] Asset _noTravelResourceIconAsset;
    [SerializeField] Asset _noBattleResourceIconAsset;

    [SerializeField] UILabel _priceContinueLabel;

    [SerializeField] UILabel _messageLabel;

    [SerializeField] UITexture _resourceTexture;

    private void OnShow() {
        Profile playerProfile = Profile.instance;
        bool isNoTravelRes = playerProfile.travelRes <= 0;
        bool isNoBattleRes = playerProfile.battleRes <= 0;

        // When neither resource is used up, the screen goes straight back to the previous one.
        if (!isNoTravelRes && !isNoBattleRes) {
            Debug.Log("U don't need resources");
            UI.instance.ShowPrev(ShowOptions.HideImmediate | ShowOptions.Force);
            return;
        }

        _priceContinueLabel.text = string.Format("-{0}", playerProfile.continueMapPrice);

        PortCellInfo lastVisitedPort = Map.instance.GetLastVisitedPort();

        // When both resources are used up, the battle message and icon take precedence over the
        // travel ones.
        _messageLabel.text = isNoBattleRes ? TextGame.NoMoreBattleResource(lastVisitedPort) : TextGame.NoMoreTravelResource(lastVisitedPort);

        _resourceTexture.mainTexture = isNoBattleRes ? AssetUtils.LoadTexIcon(_noBattleResourceIconAsset) : AssetUtils.LoadTexIcon(_noTravelResourceIconAsset);
    }

    /// <summary>
    /// Paying costs continueMapPrice in specRes and refills both resources to their maximum. With
    /// specRes 80 and a price of 50, 30 is left; with specRes 30, the purchase screen opens and
    /// this prompt's choice is not made.
    /// </summary>
    private void Accept() {
        Profile profile = Profile.instance;
        int price = profile.continueMapPrice;

        if (profile.specRes < price) {
            UIGame.instance.ShowGetMoreSpecRes(ShowOptions.None);
        } else {
            profile.specRes -= price;

            profile.battleRes = profile.maxBattleRes;
            profile.travelRes = profile.maxTravelRes;

            UI.instance.ShowPrev(ShowOptions.HideImmediate | ShowOptions.Force);
        }
    }

    /// <summary>
    /// Declining closes the prompt and sends the ship back to the last port it visited.
    /// </summary>
    private void Discard() {
        UI.instance.ShowPrev(ShowOptions.HideImmediate | ShowOptions.Force);

        Map map = Map.instance;
        map.BackToPort(map.GetLastVisitedPort());
    }
}
