/*
 * Speech balloon asking for police stations. It is available once either station type is unlocked
 * at the player's level and there are fewer stations than one per 600 citizens. A click ends the
 * mission and shows a popup whose action lists both station types.
 */
using System;
using System.Collections.Generic;
using LanvoRix;
using UnityEngine;

[Serializable]
public class CIGPoliceWantedBalloon : CIGSpeechBalloon
{
	public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
	{
		base.Start(state, feedbackManager);
		type = CIGEnums.SpeechBaloonType.PoliceWanted;	
	}

	public override bool IsAvailable
	{
		get
		{
			if (base.IsAvailable == false)
			{
				return false;
			}

			int policeStationMinimumCitymapLevel = Mathf.Min(GetUnlockLevel("police_station"), GetUnlockLevel("police_station_2"));
			if (gameState.Level < policeStationMinimumCitymapLevel)
			{
				return false;
			}

			// Both station prefabs count toward one total. A population of 1800 wants 3 stations,
			// so two built keep the balloon available and three hide it.
			int numberOfPoliceStations = stats.NumberOf("police_station") + stats.NumberOf("police_station_2"); 
			int desiredPoliceStationsCount = Mathf.CeilToInt(gameState.Population / 600);

			if (numberOfPoliceStations >= desiredPoliceStationsCount)
			{
				return false;
			}

			return true;		     
		}
	}

	public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
	{
		base.OnIconClicked(vehicleWithMission);
		feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "feedback_policestations_needed", new Action(() =>
		{
			List<string> categories = new List<string>();
			categories.Add("police_station_2");
			categories.Add("police_station");

			feedbackManager.OpenCustomItemList("feedback_crime_fighting", categories);
		}));
	}

}
