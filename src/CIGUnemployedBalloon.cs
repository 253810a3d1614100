using System;
using IXBERO.Core;

/// <summary>
/// Asks for jobs while more citizens live in the city than it has jobs for.
/// </summary>
[Serializable]
public class CIGUnemployedBalloon : CIGSpeechBalloon
{
    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.Unemployed;
    }

    public override bool IsAvailable
    {
        get
        {
            if (base.IsAvailable == false)
            {
                return false;
            }

            // E.g. population 400 and 350 jobs shows the balloon; 400 jobs does not.
            return gameState.Population > gameState.Jobs;
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        base.OnIconClicked(vehicleWithMission);
        feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "feedback_jobs_needed", new Action(() =>
        {
            SingletonMonobehaviour<PopupManager>.Instance.OpenShopMenu(CIGEnums.ShopType.shop_commercial);
        }));
    }
}
