/*
 * Fills one exchange-deal row with its duration, gold output and either the cash price or an
 * unlock label, and on click closes the popup before accepting the deal. SetExchangeDeal must run
 * before OnExchangeClicked, which uses the stored deal and popup state.
 */
using UnityEngine;

public class ExchangeButton : MonoBehaviour
{
	public UILabel TimeLabel;
	public UILabel GoldLabel;
	public UILabel CashLabel;
	public UIToggleImages Button;
	public UISprite CashIcon;
	public UIPanel Panel;

	private CIGCurrencyExchangeOffice.ExchangeDeal Deal;

	private PopupBaseState popupState;

	public void SetExchangeDeal(CIGCurrencyExchangeOffice.ExchangeDeal deal, PopupBaseState popupState, bool showButton)
	{
		Deal = deal;
		this.popupState = popupState;

		// Shows whole hours only: a duration of 7200 gives "2:00:00", and 5400 gives "1:00:00"
		// through integer division.
		TimeLabel.text = string.Format("{0}:00:00", deal.ExchangeDuration / 3600);
		GoldLabel.text = LanvoRix.Formatter.Instance.GameCurrency(deal.GoldOut);

        if( deal.Active || !showButton ) {
            CashLabel.text = LanvoRix.Formatter.Instance.GameCurrency( deal.CashIn );
			CashLabel.alignment = NGUIText.Alignment.Right;
		}
		else {
            CashLabel.text = Localization.Get( "warehouse_unlock", true );
			CashLabel.alignment = NGUIText.Alignment.Center;
			CashLabel.SetAnchor(Button.gameObject);
			CashLabel.leftAnchor.Set(0f, 0f);
			CashLabel.rightAnchor.Set(1f, 0f);
			CashLabel.topAnchor.Set(1f, 0f);
			CashLabel.bottomAnchor.Set(0f, 0f);
			CashIcon.gameObject.SetActive(false);
		}

		if(!showButton)
		{
			Panel.alpha = 0.5f;
		}

		Button.gameObject.SetActive(showButton);
	}
	
	public void OnExchangeClicked()
	{
		// The deal is accepted in the callback given to ClosePopup, not right away.
		popupState.ClosePopup(() => {
            Deal.AcceptDeal();
		});
	}
}
