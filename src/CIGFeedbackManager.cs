/*
 * Runs short-lived speech-balloon missions on moving vehicles and offers helpers for popups and
 * building lists. Start gathers the balloon fields into one list and fetches the island's vehicle,
 * achievement and tutorial managers. Each Update may start one regular mission and one Santa
 * mission, then expires at most one mission whose end time has passed. The list of active missions
 * and two cooldown flags are shared between Update and the coroutines that clear the flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IXBERO.Core.Utilities;
using IXBERO.Core;
using UnityEngine;
using LanvoRix;

public sealed class CIGFeedbackManager : SingletonMonobehaviour<CIGFeedbackManager>
{
	#region Public Interface
	public CIGGiftBalloon GiftBalloon;
	public CIGChristmasGiftBalloon ChristmasGiftBalloon;
	public CIGSmileBalloon SmileBalloon;
	public CIGWalkBalloon WalkBalloon;
	public CIGBoatBalloon BoatBalloon;
	public CIGCarBalloon CarBalloon;
	public CIGUpgradeBalloon UpgradeBalloon;
	public CIGCommunityBalloon CommunityBalloon;
	public CIGResidentialBalloon ResidentialBalloon;
	public CIGUnemployedBalloon UnemployedBalloon;
	public CIGFiredepartmentWantedBalloon FiredepartmentWantedBalloon;
	public CIGHospitalWantedBalloon HospitalWantedBalloon;
	public CIGPoliceWantedBalloon PoliceWantedBalloon;
	public CIGEducationBalloon EducationBalloon;
	public CIGCashBalloon CashBalloon;
	public CIGXPBalloon XPBalloon;
    public CIGGoldSaleBalloon GoldSaleBalloon;
    public CIGCashSaleBalloon CashSaleBalloon;
    public CIGExpansionSaleBalloon ExpansionsSaleBalloon;
	#endregion

	/// <summary>
	/// Built in Start from the inspector fields. It includes ChristmasGiftBalloon, which regular
	/// picking filters out because it is reserved for Santa cars.
	/// </summary>
	private List<CIGSpeechBalloon> allMissions;
	/// <summary>
	/// Active missions. Picks skip vehicles already listed here, so PickMissions never gives one
	/// vehicle two missions.
	/// </summary>
	private readonly List<VehicleWithMission> vehiclesWithMissions = new List<VehicleWithMission>();

	private bool allowMissionUpdates = true;
	private bool allowSantaMissionUpdates = true;

	private CIGGameState gameState;
	private CIGVehicleManager vehicleManager;
	private CIGAchievementManager achievementManager;
	private CIGTutorialManager tutorialManager;
	private IsometricIsland island;

	private void Start()
	{
		allMissions = new List<CIGSpeechBalloon>()
		{
			GiftBalloon, ChristmasGiftBalloon, SmileBalloon, WalkBalloon, BoatBalloon, CarBalloon, 
            UpgradeBalloon, CommunityBalloon, ResidentialBalloon, UnemployedBalloon, FiredepartmentWantedBalloon, 
            HospitalWantedBalloon, PoliceWantedBalloon, EducationBalloon, CashBalloon, XPBalloon, GoldSaleBalloon, CashSaleBalloon, ExpansionsSaleBalloon
		};

        // The island is the root object named Island, and the vehicle, achievement and tutorial
        // managers must be components on it.
        island = GameObject.Find("/Island").GetComponent<IsometricIsland>();
        gameState = SingletonMonobehaviour<CIGGameState>.Instance;
        vehicleManager = island.GetComponent<CIGVehicleManager>();
        achievementManager = island.GetComponent<CIGAchievementManager>();
        tutorialManager = island.GetComponent<CIGTutorialManager>();

        if(gameState == null) Debug.Log("GameState is null");

        for (int i = 0; i < allMissions.Count; i++)
		{
            // Every balloon field must be assigned, or this loop throws on the first null entry.
            allMissions[i].Start(gameState, this);
		}
    }

	private void Update()
	{
		// Assign missions to vehicles
		PickMissions();

		// End missions
		for (int i = 0; i < vehiclesWithMissions.Count; i++)
		{
			VehicleWithMission missionVehicle = vehiclesWithMissions[i];
			// realtimeSinceStartup matches the clock used in StartMission and ignores time scale.
			// Further expired missions are ended on later frames.
			if (missionVehicle.EndTime < Time.realtimeSinceStartup)
			{
				this.EndMission(missionVehicle);
				// Make sure to break, because the list has been changed by EndMission.
				break;
			}
		}
	}

	/// <summary>
	/// Every mission lasts 15 seconds of real time. The method does not check whether the vehicle
	/// already has a mission.
	/// </summary>
	public void StartMission(CIGSpeechBalloon mission, Vehicle vehicle)
	{
        float missionDuration = 15f;
		VehicleWithMission missionVehicle = new VehicleWithMission
		{
			Vehicle = vehicle,
			Mission = mission,
			StartTime = Time.realtimeSinceStartup,
			EndTime = Time.realtimeSinceStartup + missionDuration
		};
        
        vehiclesWithMissions.Add(missionVehicle);
        
        SingletonMonobehaviour<IconManager>.Instance.ShowMission(missionVehicle);
    }

	public void EndMission(VehicleWithMission missionVehicle)
	{
		// Removing a mission that is not in the list does nothing.
		if (vehiclesWithMissions.Contains(missionVehicle))
		{
			vehiclesWithMissions.Remove(missionVehicle);
		}
	}

	private void PickMissions()
	{
		// No missions until the tutorial is finished.
		if (!tutorialManager.IsFinished)
		{
			return;
		}
        
		if (allowMissionUpdates)
		{
			List<Vehicle> vehicles = new List<Vehicle>();
			for (int i = 0; i < 4; i++)
			{
				// Collects vehicles from road-type indices 0 through 3.
				foreach (VehicleManager.VehicleRegistration registration in vehicleManager.GetStatsForRoadType(i).Registrations)
				{
					// Santa cars are left out here because the Christmas block below handles them.
					vehicles.AddRange(registration.Instances.Where(v => !(v is CIGSantaCar)));
				}
			}

			int vehicleCount = vehicles.Count;
			int missionCount = vehiclesWithMissions.Count;
			// For example, 20 vehicles allow 5 missions normally, or 2 while CitizenGifts is
			// active. Three vehicles still allow 1.
			int currentMissionCount = achievementManager.CitizenGifts.IsActive ? Mathf.Max(1, vehicleCount / 8) : Mathf.Max(1, vehicleCount / 4); // Only 1 mission for each 4 vehicles.
			// Only one mission starts per pass, and each start sets a cooldown, so the cap is
			// reached gradually.
			if (missionCount < currentMissionCount)
			{
				List<CIGSpeechBalloon> availableMissions = allMissions.Where(m => !(m is CIGChristmasGiftBalloon) && m.IsAvailable);
				List<Vehicle> availableVehicles = vehicles.Where(v => !IsVehicleOnMission(v));

				if (availableMissions.Count() > 0 && availableVehicles.Count() > 0)
				{
					CIGSpeechBalloon availableMission = availableMissions.PickRandom();
					Vehicle availableVehicle = availableVehicles.PickRandom();
					StartMission(availableMission, availableVehicle);
                    availableMission.updateTimeLastShown();

                    // Random.Range with integers excludes its upper bound, so the pause is 8 to 11
                    // seconds here and 5 to 10 seconds below.
                    if (achievementManager.CitizenGifts.IsActive)
                    {
                        StartCoroutine(DisallowMissionUpdatesFor(UnityEngine.Random.Range(8, 12)));
                    }
                    else
                    {
                        StartCoroutine(DisallowMissionUpdatesFor(UnityEngine.Random.Range(5, 11)));
                    }
				}
			}
		}

		if (CIGSettings.Instance.IsChristmas && allowSantaMissionUpdates && achievementManager.ChristmasGifts.IsActive && !achievementManager.ChristmasGifts.Completed)
		{
			List<Vehicle> santaCars = new List<Vehicle>();
			santaCars.AddRange(vehicleManager.SantaRegistration.Instances);

			List<Vehicle> availableSantaCars = santaCars.Where(sc => !IsVehicleOnMission(sc));
			int usedSantaCars = santaCars.Count() - availableSantaCars.Count();
			// For example, 12 Santa cars allow 2 at once, and 4 cars allow 1.
			if (usedSantaCars < Mathf.Max(1, santaCars.Count / 5) && availableSantaCars.Count() > 0) // 1 Santa car active for each 5 Santa cars.
			{
				Vehicle availableSantaCar = availableSantaCars.PickRandom();
				StartMission(ChristmasGiftBalloon, availableSantaCar);
				// The Santa cooldown is 110 to 129 seconds and is independent of the regular one.
				StartCoroutine(DisallowSantaMissionUpdatesFor(UnityEngine.Random.Range(110, 130)));
			}
		}
	}

	private bool IsVehicleOnMission(Vehicle vehicle)
	{
		for (int i = 0; i < vehiclesWithMissions.Count; i++)
		{
			if (vehiclesWithMissions[i].Vehicle == vehicle)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// New missions start only while the flag is true, so these coroutines do not overlap.
	/// </summary>
	private IEnumerator DisallowMissionUpdatesFor(int seconds)
	{
		allowMissionUpdates = false;
		yield return new WaitForSeconds(seconds);
		allowMissionUpdates = true;
	}

	private IEnumerator DisallowSantaMissionUpdatesFor(int seconds)
	{
		allowSantaMissionUpdates = false;
		yield return new WaitForSeconds(seconds);
		allowSantaMissionUpdates = true;
	}

	public void showFeedbackPopup(string spriteName, string titleKey, Action clickAction) {
		// The title text is localized from the key. The cancel action is null.
		PopupManager.Instance.ShowOkCancelPopup(spriteName, null, Localization.Get(titleKey, true), clickAction, null);
    }

	public void OpenCustomItemList(string titleKey, List<string> itemList) {
        PopupManager.Instance.OpenShopWithBuildings(titleKey, itemList);
	}

    public void SortByUnlockASC(List<CIGBuilding> buildingList) {
        // Sorts the caller's list in place.
        buildingList.Sort(CIGUtilities.SortByUnlockASC);
    }

    /// <summary>
    /// Looks up prefabs by name and keeps only those carrying a T component, in input order.
    /// </summary>
    public List<T> NamesToBuildings<T>(List<string> buildingList) where T : UpgradableBuilding
    {
		List<T> returnList = new List<T>();
		for (int index = 0; index < buildingList.Count; index++)
		{
			var building = island.gameobjectManager.GetPrefabWithName(buildingList[index]);
			T comp = building.GetComponent<T>();
			if (comp != null) {
				returnList.Add(comp);
			}
        }
        return returnList;
    }

	/// <summary>
	/// Compared by reference, so Contains and Remove in EndMission need the very instance stored by
	/// StartMission.
	/// </summary>
	public class VehicleWithMission
	{
		public LanvoRix.Vehicle Vehicle;
		public CIGSpeechBalloon Mission;

		public float StartTime;
		public float EndTime;
	}
}
