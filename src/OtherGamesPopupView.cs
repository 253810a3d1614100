/*
 * Popup whose scroll list draws above the popup panel and scrolls back to the start whenever it is
 * enabled.
 */
using UnityEngine;

public class OtherGamesPopupView : PopupBaseView
{
	public UIScrollView Scrollview;

	public override void Open()
	{
		base.Open();
		Scrollview.panel.depth = popupPanel.depth + 1;
	}

	private void OnEnable()
	{
		Scrollview.ResetPosition();
	}
}
