/*
 * Speech balloon that rewards a happy city. On top of the base checks, it needs at least one
 * minute played in the current session and happiness at or above 105 percent of the housing value.
 * A click adds one citizen smile, shows a smiley pling, and then ends the mission through the base
 * class.
 */
using System;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

[Serializable]
public class CIGSmileBalloon : CIGSpeechBalloon
{
    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.Smile;
    }

    public override bool IsAvailable
    {
        get
        {
            if (base.IsAvailable == false)
            {
                return false;
            }
            
            bool hasPlayerBeenPlayingMoreThanOneMinuteUninterrupted = gameState.MinutesPlayedInThisSession >= 1;
            // The threshold is housing scaled by 1.05: with Housing at 200, Happiness must reach
            // 210.
            bool hasCitizensHappinessRatioHigherThanCorrelatedHousingUnitRatio = gameState.Happiness >= gameState.Housing * 105 / 100f;

            if (hasPlayerBeenPlayingMoreThanOneMinuteUninterrupted && hasCitizensHappinessRatioHigherThanCorrelatedHousingUnitRatio)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        // The smile is counted and shown before the base call records the click and ends the
        // mission.
        achievementManager.CitizenSmiles.Add(1);
        SingletonMonobehaviour<IconManager>.Instance.Show(CIGEnums.PlingType.Smiley, "1", vehicleWithMission.Vehicle.transform.position);

        base.OnIconClicked(vehicleWithMission);
    }
}
