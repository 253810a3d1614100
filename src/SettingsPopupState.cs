/*
 * Drives the settings popup: the music, sound effects, notifications and Christmas toggles, the
 * language and version display, the new-game confirmation, and the links to other popups and
 * external pages. Each toggle inverts a CIGSettings flag and then refreshes its own button from
 * the new value. Enter refreshes every button from the current settings, so the view matches
 * CIGSettings each time the popup opens. Button labels are set through localisation keys, which
 * SetButtonText resolves and also stores on any UILocalize component.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using IXBERO.Core;

public class SettingsPopupState : PopupBaseState
{
    //------------------------------------------------------------------
    private CityIsland island;

    //------------------------------------------------------------------
    public override void Init()
    {
        base.Init();

        // Get the Island object if existing
        GameObject islandObj = GameObject.Find("/Island");
        // A missing object or component only logs a warning and leaves island null.
        if (islandObj != null)
        {
            this.island = islandObj.GetComponent<CityIsland>();
            if (this.island == null)
            {
                Debug.LogWarning(string.Format("{0} has no CityIsland", islandObj.name));
            }
        }
        else
        {
            Debug.LogWarning(string.Format("/Island not found"));
        }
    }

    //------------------------------------------------------------------
    public override void Enter(State oldState, bool openView)
    {
        base.Enter(oldState, openView);

        ShowVersionInfo();
        CheckMusicButton();
        CheckSoundEffectsButton();
        CheckNotificationsButton();
        CheckChristmasButton();
        // UpdateLanguage writes the version label a second time, after the language has been
        // pushed to the view.
        UpdateLanguage(CIGSettings.Instance.Language);
    }

    //------------------------------------------------------------------
    public void ToggleMusic()
    {
        // The check runs after the flag is inverted, so turning music off shows the label for
        // "option_music_off".
        CIGSettings.Instance.MusicEnabled = !CIGSettings.Instance.MusicEnabled;
        CheckMusicButton();
    }

    //------------------------------------------------------------------
    public void ToggleSoundEffects()
    {
        CIGSettings.Instance.SoundEffectsEnabled = !CIGSettings.Instance.SoundEffectsEnabled;
        CheckSoundEffectsButton();
    }

    //------------------------------------------------------------------
    public void ToggleNotifications()
    {
        CIGSettings.Instance.NotificationsEnabled = !CIGSettings.Instance.NotificationsEnabled;
        CheckNotificationsButton();
    }

    //------------------------------------------------------------------
    public void ToggleChristmas()
    {
        CIGSettings.Instance.ChristmasSettingEnabled = !CIGSettings.Instance.ChristmasSettingEnabled;
        CheckChristmasButton();
    }

    //------------------------------------------------------------------
    public void OpenLanguages()
    {
        // The state machine switches straight to the language popup instead of closing this one
        // first.
        this._fsm.SwitchState<LanguagePopupState>();
    }

    //------------------------------------------------------------------
    private void NewGameConfirmed()
    {
        // The mark is made before LoadScene, so it is in place when the loading scene starts.
        CIGLoadingScreen.MarkNewGame();
        SceneManager.LoadScene("LoadingScreen");
    }

    //------------------------------------------------------------------
    public void NewGame()
    {
        // The confirmation is requested in the close callback, after this popup has closed; OK
        // runs NewGameConfirmed, and cancel has no handler.
        ClosePopup(delegate()
        {
            SingletonMonobehaviour<PopupManager>.Instance.RequestFirstGenericPopup(
                "option_demolish",
                Localization.Get("option_start_new_game", true),
                Localization.Get("option_start_new_game_confirm", true),
                Localization.Get("ok", true),
                Localization.Get("cancel", true),
                NewGameConfirmed,
                null,
                null,
                true
            );
        });
    }

    //------------------------------------------------------------------
    public void OpenOtherGames()
    {
        this._fsm.SwitchState<OtherGamesPopupState>();
    }

    //------------------------------------------------------------------
    public void OpenTermsOfService()
    {
        // Application.OpenURL opens the terms page outside the game.
        Application.OpenURL("https://www.studio.example/terms-of-service/");
    }

    //------------------------------------------------------------------
    public void OpenPrivacyPolicy()
    {
        Application.OpenURL("http://www.studio.example/privacy-policy/");
    }

    //------------------------------------------------------------------
    public void UpdateLanguage(CIGEnums.Language language)
    {
        ((SettingsPopupView)this.View).SetLanguage(language);
        // The version label's format string is localised, so it must be rebuilt after the language
        // changes.
        ShowVersionInfo();
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Shows the version number
    /// </summary>
    private void ShowVersionInfo()
    {
        UILabel versionLabel = ((SettingsPopupView)View).VersionLabel;
        // The localised text serves as the format string, and CityIsland.VersionString fills its
        // first placeholder.
        versionLabel.text = string.Format(Localization.Get("game_version", true), CityIsland.VersionString);
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Checks state of Music button
    /// </summary>
    private void CheckMusicButton()
    {
        // This is a localisation key rather than visible text; SetButtonText resolves it because
        // localize is true.
        string text = CIGSettings.Instance.MusicEnabled ? "option_music_on" : "option_music_off";
        this.SetButtonText(((SettingsPopupView)View).MusicButton, text, true);
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Checks state of Sound Effects button
    /// </summary>
    private void CheckSoundEffectsButton()
    {
        string text = CIGSettings.Instance.SoundEffectsEnabled ? "option_sfx_on" : "option_sfx_off";
        this.SetButtonText(((SettingsPopupView)View).EffectsButton, text, true);
    }

    //------------------------------------------------------------------
    private void CheckChristmasButton()
    {
        // The Christmas button shows its state through the icon's opacity rather than a label:
        // fully opaque when enabled, half transparent when disabled.
        UISprite icon = ((SettingsPopupView)View).ChristmasButton.transform.Find("Icon").GetComponent<UISprite>();
        icon.alpha = CIGSettings.Instance.ChristmasSettingEnabled ? 1f : 0.5f;
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Checks state of Notifications button
    /// </summary>
    private void CheckNotificationsButton()
    {
        string text = CIGSettings.Instance.NotificationsEnabled ? "option_push_notifications_on" : "option_push_notifications_off";
        this.SetButtonText(((SettingsPopupView)View).NotificationsButton, text, true);
    }

    //------------------------------------------------------------------
    /// <summary>
    /// Utility method to set the text of a button.
    /// </summary>
    /// <param name="button">The button to set the text of.</param>
    /// <param name="text">The text to display on the button, or if localize is set to
    ///   true the key for a localised string.</param>
    /// <param name="localize">If true the text param will be treated as a key for the
    ///   localisation service.</param>
    private void SetButtonText(UIButton button, string text, bool localize)
    {
        // A null button or a button without a label throws instead of being skipped, so a broken
        // view reference fails loudly when the popup is entered.
        if (button == null)
        {
            throw new ArgumentException("Button is null.", "button");
        }

        UILabel label = button.GetComponentInChildren<UILabel>();

        if (label == null)
        {
            throw new InvalidOperationException("Button does not have a label.");
        }

        if (localize)
        {
            label.text = Localization.Get(text, true);
            // Setting the UILocalize key means that when the component localises the label again,
            // it uses the new key instead of restoring the old text.
            UILocalize localizeComponent = label.GetComponent<UILocalize>();
            if (localizeComponent != null)
            {
                localizeComponent.key = text;
            }
        }
        else
        {
            // With localize false the text is shown exactly as given.
            label.text = text;
        }
    }

    //------------------------------------------------------------------
}
