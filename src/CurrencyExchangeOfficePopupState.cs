/*
 * Popup state that passes currency exchange deals to its view for display.
 */
using UnityEngine;

public class CurrencyExchangeOfficePopupState : PopupBaseState
{
    public void LoadDeals(CIGCurrencyExchangeOffice.ExchangeDeal[] deals)
    {
        ((CurrencyExchangeOfficePopupView)this.View).DisplayDeals(deals);
    }
}
