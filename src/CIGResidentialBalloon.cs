using System;
using IXBERO.Core;

/// <summary>
/// Asks for homes while the city offers more jobs than housing.
/// </summary>
[Serializable]
public class CIGResidentialBalloon : CIGSpeechBalloon
{
    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.Residential;
    }

    public override bool IsAvailable
    {
        get
        {
            if (base.IsAvailable == false)
            {
                return false;
            }

            // E.g. 300 jobs and housing for 250 shows the balloon; housing for 300 does not.
            return gameState.Housing < gameState.Jobs;
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        base.OnIconClicked(vehicleWithMission);
        feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "feedback_homes_needed", new Action(() =>
        {
            SingletonMonobehaviour<PopupManager>.Instance.OpenShopMenu(CIGEnums.ShopType.shop_residential);
        }));
    }
}
