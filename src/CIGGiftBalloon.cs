/*
 * Speech balloon for citizen gifts that is available exactly while the achievement manager's gift
 * counter is active. It does not consult the base check, so cooldowns do not apply to it. A click
 * adds one gift and shows a gift pling reading "1" above the vehicle, and then the base class
 * records the click and ends the mission.
 */
using System;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

[Serializable]
public class CIGGiftBalloon : CIGSpeechBalloon
{
    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.Gift;
    }

    public override bool IsAvailable
    {
        get
        {
            return achievementManager.CitizenGifts.IsActive;
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        achievementManager.CitizenGifts.Add(1);
        SingletonMonobehaviour<IconManager>.Instance.Show(CIGEnums.PlingType.Gift, "1", vehicleWithMission.Vehicle.transform.position);
        
        base.OnIconClicked(vehicleWithMission);
    }
}
