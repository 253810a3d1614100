/*
 * Settings popup that passes each toggle and link button to SettingsPopupState. On every Open it
 * shows the Christmas button only while CIGSettings reports Christmas time. SetLanguage refreshes
 * the language button from the current localization.
 */
using UnityEngine;

public class SettingsPopupView : PopupBaseView
{
    public override void Open()
    {
        base.Open();
        // The check runs on each Open, so the button appears or hides as the season changes
        // between openings.
        ChristmasButton.gameObject.SetActive(CIGSettings.Instance.IsChristmasTime);
    }

    public void OnMusicClicked()
    {
        ((SettingsPopupState)this.State).ToggleMusic();
    }

    public void OnEffectsClicked()
    {
        ((SettingsPopupState)this.State).ToggleSoundEffects();
    }

    public void OnNotificationsClicked()
    {
        ((SettingsPopupState)this.State).ToggleNotifications();
    }

    public void OnLanguageClicked()
    {
        ((SettingsPopupState)this.State).OpenLanguages();
    }

    public void OnNewGameClicked()
    {
        ((SettingsPopupState)this.State).NewGame();
    }

    public void OnOtherGamesClicked()
    {
        ((SettingsPopupState)this.State).OpenOtherGames();
    }

    public void OnChristmasClicked()
    {
        ((SettingsPopupState)this.State).ToggleChristmas();
    }

    public void OnTermsOfServiceClicked()
    {
        ((SettingsPopupState)this.State).OpenTermsOfService();
    }

    public void OnPrivacyPolicyClicked()
    {
        ((SettingsPopupState)this.State).OpenPrivacyPolicy();
    }

    public void SetLanguage(CIGEnums.Language language)
    {
        UILabel component = LanguageButton.GetComponentInChildren<UILabel>();
        // The label comes from the active localization, not from the language argument.
        component.text = Localization.Get("current_language_name", true);
        // A null language clears the flag icon instead of reading FlagSprite.
        if (language == null)
        {
            this.LanguageIcon.spriteName = null;
        }
        else
        {
            this.LanguageIcon.spriteName = language.FlagSprite;
        }
    }

    public UIButton MusicButton;

    public UIButton EffectsButton;

    public UIButton NotificationsButton;

    public UIButton ChristmasButton;

    public UIButton LanguageButton;

    public UIButton NewGameButton;

    public UILabel VersionLabel;

    public UISprite LanguageIcon;
}
