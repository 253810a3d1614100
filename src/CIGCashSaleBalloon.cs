/*
 * Defines a speech balloon that advertises a running sale. It is offered while the sale manager's
 * current sale is a cash or private sale. Its popup action closes open popups, records a
 * sale-notification click, and opens the currency shop.
 */
using System;
using IXBERO.Core;
using LanvoRix;
using LanvoRix.Tracking;

[System.Serializable]
public class CIGCashSaleBalloon : CIGSpeechBalloon
{
    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.CashSale;
    }

    public override bool IsAvailable
    {
        get
        {
            if (!base.IsAvailable)
            {
                return false;
            }

            // Either sale flag is enough to show the balloon, and both are read from the same
            // current sale.
            return SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale.Cash || SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale.Private;
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        base.OnIconClicked(vehicleWithMission);
        feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "sale_cash_description", delegate
        {
            // Popups are closed first, so the shop menu opens without other popups still open.
            SingletonMonobehaviour<PopupManager>.Instance.CloseRecursive();
            // The click is tracked as a cash sale, whether the cash or the private flag made the
            // balloon available.
            Singleton<Trackers>.Instance.Track(new SaleNotificationClick(SaleNotificationClick.SaleTypes.CashSale));

            SingletonMonobehaviour<PopupManager>.Instance.OpenShopMenu(CIGEnums.ShopType.shop_currencies);
        });
    }
}
