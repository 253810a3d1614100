/*
 * Speech balloon asking for hospitals. It is available once either hospital type is unlocked at
 * the player's level and there are fewer hospitals than one per 800 citizens. A click ends the
 * mission and shows a popup whose action lists both hospital types.
 */
using System;
using System.Collections.Generic;
using LanvoRix;
using UnityEngine;

[Serializable]
public class CIGHospitalWantedBalloon : CIGSpeechBalloon
{
	public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
	{
		base.Start(state, feedbackManager);
		type = CIGEnums.SpeechBaloonType.HospitalWanted;	
	}

	public override bool IsAvailable
	{
		get
		{
			
			if (base.IsAvailable == false)
			{
				return false;
			}

			int hospitalMinimumCitymapLevel = Mathf.Min(GetUnlockLevel("hospital"), GetUnlockLevel("hospital_2"));
			if (gameState.Level < hospitalMinimumCitymapLevel)
			{
				return false;
			}

			// A population of 2400 wants 3 hospitals: two of either kind keep the balloon
			// available, and three hide it.
			int numberOfHospitals = stats.NumberOf("hospital") + stats.NumberOf("hospital_2");
			int desiredHospitalCount = Mathf.CeilToInt(gameState.Population / 800);

			if (numberOfHospitals >= desiredHospitalCount)
			{
				return false;
			}

			return true;		     
		}
	}

	public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
	{
		base.OnIconClicked(vehicleWithMission);
		feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "feedback_hospitals_needed", new Action(() =>
		{
			List<string> categories = new List<string>();
			categories.Add("hospital_2");
			categories.Add("hospital");

			feedbackManager.OpenCustomItemList("feedback_medical_care", categories);
		}));
	}    
}
