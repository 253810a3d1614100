/*
 * Speech balloon asking for fire stations. It is available once either station type is unlocked at
 * the player's level and there are fewer built stations than one per 700 citizens. A click ends
 * the mission and shows a popup whose action lists both station types.
 */
using System;
using System.Collections.Generic;
using LanvoRix;
using UnityEngine;

[Serializable]
public class CIGFiredepartmentWantedBalloon : CIGSpeechBalloon
{
	public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
	{
		base.Start(state, feedbackManager);
		type = CIGEnums.SpeechBaloonType.FiredepartmentWanted;	
	}

	public override bool IsAvailable
	{
		get
		{
			if (base.IsAvailable == false)
			{
				return false;
			}

			int fireStationMinimumCitymapLevel = Mathf.Min(GetUnlockLevel("fire_department"), GetUnlockLevel("2_fire_department"));
			if (gameState.Level < fireStationMinimumCitymapLevel)
			{
				return false;
			}

			// Both station prefabs count toward the same total. A population of 1400 wants 2
			// stations, so with 2 built the balloon stays hidden and with 1 built it shows.
			int numberOfFireDepartments = stats.NumberOf("fire_department") + stats.NumberOf("2_fire_department");
			int desiredFireDepartmentCount = Mathf.CeilToInt(gameState.Population / 700);

			if (numberOfFireDepartments >= desiredFireDepartmentCount)
			{
				return false;
			}

			return true;
		}
	}

	public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
	{
		base.OnIconClicked(vehicleWithMission);
		feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "feedback_firedepartment_needed", new Action(() =>
		{
			List<string> categories = new List<string>();
			categories.Add("fire_department");
			categories.Add("2_fire_department");
						
			feedbackManager.OpenCustomItemList("feedback_firedepartments", categories);
		}));
	}    
}
