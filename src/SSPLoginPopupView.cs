using System;

public class SSPLoginPopupView : PopupBaseView
{
    /// <summary>
    /// Shows or hides that a login request is running.
    /// </summary>
    public void QuanoTroIsBusy(bool state)
    {
        throw new NotImplementedException();
    }
}
