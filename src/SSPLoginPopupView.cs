/*
 * Enables the login button only while the entered name and password are valid and no login request
 * is running; Open, each input change and each busy change refresh it. Taps on login and create go
 * to SSPLoginPopupState and PopupManager.
 */
using IXBERO.Core;

public class SSPLoginPopupView : PopupBaseView
{
    public override void Open()
    {
        base.Open();
        this.UpdateLoginButton();
    }

    public void OnInputChanged()
    {
        // The state's ValidDateInput judges both fields together.
        this._hasValidInput = ((SSPLoginPopupState)this.State).ValidDateInput(this.PlayerNameInputbox.value, this.PasswordInputbox.value);
        this.UpdateLoginButton();
    }

    /// <summary>
    /// Shows or hides that a login request is running.
    /// </summary>
    public void QuanoTroIsBusy(bool state)
    {
        this._quanotroIsBusy = state;
        this.UpdateLoginButton();
    }

    public void OnLoginClicked()
    {
        ((SSPLoginPopupState)this.State).TryLogin(this.PlayerNameInputbox.value, this.PasswordInputbox.value);
    }

    /// <summary>
    /// A player without a name yet creates one instead.
    /// </summary>
    public void OnCreateClicked()
    {
        SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<SSPCreatePopupState>();
        this.PopupState.ClosePopup();
    }

    public void UpdateLoginButton()
    {
        // Both flags start false, so the button is disabled until an input change is judged valid.
        this.LoginButton.isEnabled = (this._hasValidInput && !this._quanotroIsBusy);
    }

    private bool _hasValidInput;

    private bool _quanotroIsBusy;

    public UIInput PlayerNameInputbox;

    public UIInput PasswordInputbox;

    public UIButton LoginButton;
}
