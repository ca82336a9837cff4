/*
 * Keeps one reference font pointed at the real font for the current language: Chinese and Korean
 * each get their own font, and every other language gets the European font. It applies the choice
 * once in Start and again on every LanguageInfo.LanguageChanged event while the component is
 * enabled.
 */
using UnityEngine;


using Vellatix;

public class LocalizationFontChanger : MonoBehaviour {
    [SerializeField] private UIFont _referencenFont;
    [SerializeField] private UIFont _europeFont;

    [SerializeField] private LanguageInfo _chinaLanguageInfo;
    [SerializeField] private UIFont _chinaFont;

    [SerializeField] private LanguageInfo _koreanLanguageInfo;
    [SerializeField] private UIFont _koreanFont;

    private void Start() {
        this.OnLanguageChanged();
    }

    private void OnEnable() {
        // The handler added here is removed in OnDisable, so a disabled changer never swaps fonts.
        LanguageInfo.LanguageChanged += OnLanguageChanged;
    }

    private void OnDisable() {
        LanguageInfo.LanguageChanged -= OnLanguageChanged;
    }

    /// <summary>
    /// Labels that use _referencenFont pick up whichever font is set as its replacement.
    /// </summary>
    private void OnLanguageChanged() {
        LanguageInfo currentLanguage = LanguageInfo.GetCurrentLanguage();

        if (currentLanguage == this._chinaLanguageInfo) {
            this._referencenFont.replacement = this._chinaFont;
        }
        else if (currentLanguage == this._koreanLanguageInfo) {
            this._referencenFont.replacement = this._koreanFont;
        }
        else if (this._referencenFont.replacement != this._europeFont) {
            this._referencenFont.replacement = this._europeFont;
        }
    }
}
