using System;
using CIGEnums;
using IXBERO.Core;
using LanvoRix;

/// <summary>
/// The "you need more" popup driving MoreCashGoldPopupView; opened outside the state machine.
/// Where gold may stand in for cash, it offers to pay the missing cash (and gold) with gold;
/// the purchase callback then gets true and that gold, which the caller spends in place of what
/// was missing. A pack bought from the store (BuyIAP) stands in for it the same way. Closed
/// otherwise, the callback gets false.
/// </summary>
public sealed class MoreCashGoldPopupState : SingletonMonobehaviour<MoreCashGoldPopupState>
{
    private Action<bool, Currencies> _purchaseCallback;
    private Currencies _chosen = new Currencies();
    private Currencies _missing = new Currencies();

    public void ShowPopup(Currencies missing, bool enableGoldAsAlternativeForCash, Action<bool, Currencies> purchaseCallback)
    {
        _purchaseCallback = purchaseCallback;
        _chosen = new Currencies();
        _missing = missing;
        BuyMoreCurrencyButton.BuyMoreCurrency[] options = new BuyMoreCurrencyButton.BuyMoreCurrency[0];
        if (enableGoldAsAlternativeForCash && missing.ContainsPositive("Cash"))
        {
            Currencies gold = new Currencies("Gold", CIGVariables.Instance.TranslateCashToGold(missing.GetValue("Cash")) + missing.GetValue("Gold"));
            options = new[] { new BuyMoreCurrencyButton.BuyMoreCurrency(gold, option =>
            {
                _chosen = option.Currency;
                ClosePopup(true, false);
            }) };
        }
        MoreCashGoldPopupView view = MoreCashGoldPopupView.Instance;
        view.gameObject.SetActive(true);
        view.UpdateInfo(string.Format(Localization.Get("you_need_more", true), CIGUtilities.LocalizedString(missing)), missing.ContainsPositive("Cash") ? "cash" : "gold", string.Empty, options);
    }

    /// <summary>
    /// Buys the cheapest pack of the store that holds all that is missing; once it is paid, it
    /// stands in for what was missing.
    /// </summary>
    public void BuyIAP()
    {
        CIGStoreManager store = CIGStoreManager.InstanceIfAvailable;
        CIG.TROTOStoreProduct pack = store == null || store.Store == null ? null
            : store.Store.Products.Find(product => product.IsShopProduct && product.Currencies.MissingCurrencies(_missing).IsEmpty());
        if (pack == null)
        {
            OpenBank();
            return;
        }
        store.PurchaseHandler.Purchase(pack, paid =>
        {
            if (paid)
            {
                _chosen = _missing;
                ClosePopup(true, false);
            }
        });
    }

    public void OpenBank()
    {
        ClosePopup(false, true);
    }

    public void ClosePopup(bool purchased, bool openBank)
    {
        MoreCashGoldPopupView.Instance.gameObject.SetActive(false);
        Action<bool, Currencies> callback = _purchaseCallback;
        _purchaseCallback = null;
        if (openBank)
        {
            PopupManager.Instance.OpenShopMenu(ShopType.shop_currencies);
        }
        if (callback != null)
        {
            callback(purchased, purchased ? _chosen : new Currencies());
        }
    }
}
