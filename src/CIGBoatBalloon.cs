/*
 * Defines a boat speech balloon that is offered only while the base balloon is available and
 * rivers are scarce. Clicking its icon shows a rivers-wanted feedback popup whose action opens the
 * road menu.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CIGBoatBalloon : CIGSpeechBalloon
{
    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.Boat;
    }

    public override bool IsAvailable
    {
        get
        {
            if (!base.IsAvailable)
            {
                return false;
            }
            var numberOfRivers = stats.NumberOf("River");
            // Both limits must hold. With 200 unlocked land elements the ratio limit is 25, so 24
            // rivers qualify and 25 do not; above 320 elements the fixed cap of 40 decides.
            return numberOfRivers < 40 && numberOfRivers < stats.NumberOfUnlockedLandElements * 0.125f;
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        base.OnIconClicked(vehicleWithMission);
        feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "feedback_rivers_wanted", delegate
        {
             IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.OpenRoadMenu();
        });
    }
}
