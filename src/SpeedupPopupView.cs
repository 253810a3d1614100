/// <summary>
/// Speed-up confirmation popup that shows cost and time and passes confirm or cancel to
/// SpeedupPopupState.
/// </summary>
public class SpeedupPopupView : PopupBaseView
{
    public void OnConfirmClicked()
    {
        // Clicks after the popup has closed, such as a double tap, are ignored.
        if (!this.PopupState.Closed)
        {
            ((SpeedupPopupState)this.State).Confirm();
        }
    }

    public void OnCancelClicked()
    {
        if (!this.PopupState.Closed)
        {
            ((SpeedupPopupState)this.State).Cancel();
        }
    }

    public void UpdateInfo(string cost, string time)
    {
        this.CostLabel.text = cost;
        this.TimeLabel.text = time;
    }

    public UILabel CostLabel;

    public UILabel TimeLabel;
}
