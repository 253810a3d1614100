/*
 * Account-creation popup. The create button is enabled only when the input is valid, the service
 * is not busy and the terms have been accepted. Each handler that changes one of those three flags
 * calls UpdateCreateButton at once, and Open refreshes the button too.
 */
using UnityEngine;

public class SSPCreatePopupView : PopupBaseView
{
    public override void Open()
    {
        base.Open();
        this.UpdateCreateButton();
    }

    public void OnTickClicked()
    {
        this.TOSTick.SetActive(true);
        // Nothing here ever clears the acceptance; once ticked it stays set while this view lives.
        this._TOSAccepted = true;
        this.UpdateCreateButton();
    }

    public void OnTOSClicked()
    {
        // Opens the terms-of-service page outside the game.
        Application.OpenURL("https://www.studio.example/terms-of-service/");
    }

    public void OnInputChanged()
    {
        // Validation is left to the state; the view only keeps the result.
        this._hasValidInput = ((SSPCreatePopupState)this.State).ValidDateInput(this.PlayerNameInputbox.value, this.PasswordInputbox.value);
        this.UpdateCreateButton();
    }

    public void QuanoTroIsBusy(bool state)
    {
        this._quanotroIsBusy = state;
        this.UpdateCreateButton();
    }

    public void OnCreateClicked()
    {
        ((SSPCreatePopupState)this.State).TryCreate(this.PlayerNameInputbox.value, this.PasswordInputbox.value);
    }

    public void UpdateCreateButton()
    {
        this.CreateButton.isEnabled = (this._hasValidInput && !this._quanotroIsBusy && this._TOSAccepted);
    }

    /// <summary>
    /// All three flags start false, so the first Open shows the button disabled.
    /// </summary>
    private bool _TOSAccepted;

    private bool _hasValidInput;

    private bool _quanotroIsBusy;

    public UIInput PlayerNameInputbox;

    public UIInput PasswordInputbox;

    public UIButton CreateButton;

    public GameObject TOSTick;

    public UIWidget panelBackground;
}
