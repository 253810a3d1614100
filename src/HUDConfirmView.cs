/// <summary>
/// Confirm bar for the HUD that sends OK, cancel and flip clicks to the HUDConfirmState in State
/// and lets that state toggle the flip button and set or hide a hint. Init, Open and Close only
/// defer to the base view.
/// </summary>
public class HUDConfirmView : GUIView
{
	public UILabel hintLabel;
	public UIButton okButton;
	public UIButton cancelButton;
	public UIButton flipButton;

	public override void Init()
	{
		base.Init();
	}

	public override void Open()
	{
		base.Open();
	}

	public override void Close()
	{
		base.Close();
	}

	public void SetFlipButtonVisible(bool visible)
	{
		flipButton.gameObject.SetActive(visible);
	}

	public void OnOKButtonClicked()
	{
		(this.State as HUDConfirmState).OKClicked();
	}

	public void OnCancelButtonClicked()
	{
		(this.State as HUDConfirmState).CancelClicked();
	}

	public void OnFlipButtonClicked()
	{
		(this.State as HUDConfirmState).FlipClicked();
	}

	public void HideHint()
	{
		hintLabel.gameObject.SetActive(false);
	}

	public void SetHintText(string text)
	{
		hintLabel.gameObject.SetActive(true);
		hintLabel.text = text;
	}
}
