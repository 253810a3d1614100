using System;
using IXBERO.Core;
using LanvoRix;

/// <summary>
/// The "you need more" popup driving MoreCashGoldPopupView; opened outside the state machine.
/// </summary>
public sealed class MoreCashGoldPopupState : SingletonMonobehaviour<MoreCashGoldPopupState>
{
    public void ShowPopup(Currencies missing, bool enableGoldAsAlternativeForCash, Action<bool, Currencies> purchaseCallback)
    {
        throw new NotImplementedException();
    }

    public void BuyIAP()
    {
        throw new NotImplementedException();
    }

    public void OpenBank()
    {
        throw new NotImplementedException();
    }

    public void ClosePopup(bool purchased, bool openBank)
    {
        throw new NotImplementedException();
    }
}
