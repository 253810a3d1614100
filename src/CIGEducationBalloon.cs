/*
 * Speech balloon asking for more education buildings. It becomes available once the player's level
 * reaches the earliest unlock level among the four school types and the combined capacity of the
 * built schools falls below the population. A click ends the mission and shows a popup whose
 * action lists those building types. Start must run first so that the inherited game state, stats
 * and feedback manager are set.
 */
using System;
using System.Collections.Generic;
using LanvoRix;
using UnityEngine;

[Serializable]
public class CIGEducationBalloon : CIGSpeechBalloon
{
    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.Education;
    }

    public override bool IsAvailable
    {
        get
        {
            if (base.IsAvailable == false)
            {
                return false;
            }

            // Mathf.Min gives the earliest level at which any of the four types unlocks, so one
            // unlocked type is enough to pass this check.
            int educationBuildingMinimumCitymapLevel = Mathf.Min(GetUnlockLevel("school"), GetUnlockLevel("school_2"), GetUnlockLevel("university"), GetUnlockLevel("highschool"));
            if (gameState.Level < educationBuildingMinimumCitymapLevel)
            {
                return false;
            }

            // Each built building counts as a fixed number of served citizens. For example, two
            // school and one highschool give 2*400 + 700 = 1500, so a population of 1600 makes the
            // balloon available and a population of 1500 does not.
            int educationPopulation = 400 * stats.NumberOf("school") +
                                      600 * stats.NumberOf("school_2") +
                                       700 * stats.NumberOf("highschool") +
                                      900 * stats.NumberOf("university");
            if (educationPopulation >= gameState.Population)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        base.OnIconClicked(vehicleWithMission);
        // The action passed to the popup opens the item list filtered to the four education
        // categories.
        feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "feedback_schools_needed", new Action(() =>
        {
            List<string> categories = new List<string>();
            categories.Add("school");
            categories.Add("school_2");
            categories.Add("highschool");
            categories.Add("university");

            feedbackManager.OpenCustomItemList("feedback_education", categories);
        }));
    }

}
