/*
 * Shows a server event as its sender's name and the country flag of that sender.
 */
using UnityEngine;

public class UIServerEventItem : UIListItem {
    [SerializeField] private UILabel _titleLabel;
    [SerializeField] private UITexture _icon;

    protected override void UpdateItem() {
        ServerEvent serverEvent = (ServerEvent) this.item;

        // Both views are optional; a null label or texture is skipped.
        if (this._titleLabel != null) {
            this._titleLabel.text = serverEvent.senderName;
        }

        if (this._icon != null) {
            this.SetIcon(GameServerManager.instance.LoadFlagTexture(serverEvent.senderCountryCode));
        }
    }

    private void SetIcon(Texture2D icon) {
        // When no flag texture is loaded, the "avatar" texture from DefaultAssets is shown
        // instead.
        if (icon == null) {
            icon =
                Assets.GetSingleton<DefaultAssets>().Load<Texture2D>(
                    "avatar");
        }

        this._icon.mainTexture = icon;
    }
}
