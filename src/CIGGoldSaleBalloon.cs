/*
 * Speech balloon for a gold sale: it is offered only while the base balloon is available and the
 * current sale includes gold. Clicking it shows a feedback popup whose action leads to the
 * currency shop.
 */
using IXBERO.Core;
using LanvoRix;

/// <summary>
/// Tells the player about a running gold sale and leads to the currency shop.
/// </summary>
[System.Serializable]
public class CIGGoldSaleBalloon : CIGSpeechBalloon
{
    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.GoldSale;
    }

    public override bool IsAvailable
    {
        get
        {
            if (!base.IsAvailable)
            {
                return false;
            }

            // The sale is read again on every check, so the balloon follows the sale as it starts
            // or ends.
            return SingletonMonobehaviour<CIGSaleManager>.Instance.CurrentSale.Gold;
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        base.OnIconClicked(vehicleWithMission);
        feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "sale_gold_description", delegate
        {
            // Open popups are closed first, then the currency shop opens.
            SingletonMonobehaviour<PopupManager>.Instance.CloseRecursive();
            SingletonMonobehaviour<PopupManager>.Instance.OpenShopMenu(CIGEnums.ShopType.shop_currencies);
        });
    }
}
