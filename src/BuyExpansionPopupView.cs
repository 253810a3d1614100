/*
 * Shows gold and cash prices for an expansion and passes the chosen currency name to
 * BuyExpansionPopupState, ignoring clicks after the popup has closed.
 */
using UnityEngine;
using LanvoRix;

public class BuyExpansionPopupView : PopupBaseView 
{
	public UILabel GoldLabel;
	public UILabel CashLabel;

	public void SetPrice(Currencies price)
	{
		string goldAmount = Formatter.Instance.GameCurrency(price.GetValue("Gold"));
		string cashAmount = Formatter.Instance.GameCurrency(price.GetValue("Cash"));
		
		// The formatted amount fills the localized template through string.Format.
		GoldLabel.text = string.Format(Localization.Get("buy_with_gold"), goldAmount);
		CashLabel.text = string.Format(Localization.Get("buy_with_cash"), cashAmount);
	}
	
	public void OnBuyWithGoldClicked()
	{
		if(PopupState.Closed) return;
		
		((BuyExpansionPopupState)State).BuyWith("Gold");
	}
	
	public void OnBuyWithCashClicked()
	{
		if(PopupState.Closed) return;
		
		((BuyExpansionPopupState)State).BuyWith("Cash");
	}
}
