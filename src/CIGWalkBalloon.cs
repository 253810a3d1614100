using UnityEngine;
using System;

/// <summary>
/// Pedestrians asking for more walkways while there are few of them for the land unlocked.
/// </summary>
[System.Serializable]
public class CIGWalkBalloon : CIGSpeechBalloon
{
    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.Walk;
    }

    public override bool IsAvailable
    {
        get
        {
            if (!base.IsAvailable)
            {
                return false;
            }
            var numberOfWalkways = stats.NumberOf("Walkway");
            // Walkways must stay below both 40 and an eighth of the unlocked land. With 200 land
            // elements the limit is 25. Past 320 land elements the cap of 40 applies instead.
            return numberOfWalkways < 40 && numberOfWalkways < stats.NumberOfUnlockedLandElements * 0.125f;
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        base.OnIconClicked(vehicleWithMission);
        feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "feedback_walkways_wanted", delegate
        {
            IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.OpenRoadMenu();
        });
    }
}
