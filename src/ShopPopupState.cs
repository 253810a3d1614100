/*
 * Runs the shop menu popup: on entry it shows whether a sale is running, and it opens the item
 * list for a chosen shop type.
 */
using UnityEngine.Purchasing;
using CIGEnums;
using UnityEngine;

public class ShopPopupState : PopupBaseState
{
    //------------------------------------------------------------------
    public override void Enter(State oldState)
    {
        base.Enter(oldState);

        // The sale icon is set only when /Island has a CIGSaleManager; otherwise it keeps its
        // previous state.
        CIGSaleManager saleManager = GameObject.Find("/Island").GetComponent<CIGSaleManager>();
        if (saleManager != null)
        {
            ((ShopPopupView)View).SetSaleIcon(saleManager.CurrentSale.HasSale);
        }
    }

    //------------------------------------------------------------------
    public void OpenShop(ShopType forType)
    {
        // SwitchState returns the new state, which then receives the shop type to display.
        ShopItemsPopupState shopPopupState = this._fsm.SwitchState<ShopItemsPopupState>();
        shopPopupState.EnterShopType(forType);
    }

    //------------------------------------------------------------------
}
