/*
 * Defines a car speech balloon that is offered only while the base balloon is available and roads
 * are scarce. Clicking it shows a roads-wanted feedback popup that opens the road menu.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CIGCarBalloon : CIGSpeechBalloon
{
    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.Car;
    }

    public override bool IsAvailable
    {
        get
        {
            if (!base.IsAvailable)
            {
                return false;
            }
            var numberOfRoads = stats.NumberOf("Road");
            // Roads must stay under 40 and under a fifth of unlocked land. For example, 100
            // elements allow at most 19 roads, and past 200 elements the cap of 40 is the tighter
            // limit.
            return numberOfRoads < 40 && numberOfRoads < stats.NumberOfUnlockedLandElements / 5f;
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        base.OnIconClicked(vehicleWithMission);
        feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "feedback_roads_wanted", delegate
        {
            IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.OpenRoadMenu();
        });
    }
}
