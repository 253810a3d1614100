using System;
using IXBERO.Core;

/// <summary>
/// Asks for community buildings while happiness falls short of housing (the smile balloon's
/// opposite, which wants happiness of at least 105% of housing).
/// </summary>
[Serializable]
public class CIGCommunityBalloon : CIGSpeechBalloon
{
    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.Community;
    }

    public override bool IsAvailable
    {
        get
        {
            if (base.IsAvailable == false)
            {
                return false;
            }

            // E.g. housing 200 and happiness 150 shows the balloon; happiness 200 does not.
            return gameState.Happiness < gameState.Housing;
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        base.OnIconClicked(vehicleWithMission);
        feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "feedback_community_needed", new Action(() =>
        {
            SingletonMonobehaviour<PopupManager>.Instance.OpenShopMenu(CIGEnums.ShopType.shop_community);
        }));
    }
}
