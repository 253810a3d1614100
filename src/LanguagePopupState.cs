/*
 * Stores the chosen language in settings, passes it to the settings popup and HUD states under the
 * state machine, then closes the popup.
 */
using IXBERO.Core;
using UnityEngine;

public class LanguagePopupState : PopupBaseState
{
    public LanguagePopupState()
    {
    }

    public void SelectLanguage(CIGEnums.Language language)
    {
        CIGSettings.Instance.Language = language;

        _fsm.GetComponentInChildren<SettingsPopupState>().UpdateLanguage(language);

        _fsm.GetComponentInChildren<HUDState>().UpdateLanguage(language);

        ClosePopup();
    }
}
