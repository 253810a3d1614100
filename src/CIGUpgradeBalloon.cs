/*
 * Speech balloon suggesting a home upgrade. IsAvailable picks a random built residential building
 * that is in the normal state, at level 0 and not already upgrading, and stores it in a field.
 * OnIconClicked then uses that stored building, so a click acts on the choice made by the most
 * recent availability check, including one run through IsNeeded. The popup action centres the
 * camera on the building and opens its building popup.
 */
using System;
using System.Collections.Generic;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class CIGUpgradeBalloon : CIGSpeechBalloon
{
    /// <summary>
    /// Rewritten by every IsAvailable read that passes the base check, and left null when no
    /// candidate is found.
    /// </summary>
    private CIGBuilding residentialBuilding;

    public override void Start(CIGGameState state, CIGFeedbackManager feedbackManager)
    {
        base.Start(state, feedbackManager);
        type = CIGEnums.SpeechBaloonType.Upgrade;
    }

    public override bool IsAvailable
    {
        get
        {
            if (base.IsAvailable == false)
            {
                return false;
            }

            // upgrade available if at least one residential building can be upgraded
            List<CIGResidentialBuilding> residentialBuildings = new List<CIGResidentialBuilding>();
            
            for (int i = 0; i < stats.BuildingsBuilt.Count; i++)
            {
                Building building = stats.BuildingsBuilt[i];
                if (building is CIGResidentialBuilding)
                {
                    CIGResidentialBuilding residential = building as CIGResidentialBuilding;
                    if (residential != null)
                    {
                        residentialBuildings.Add(residential);
                    }
                }                
            }

            // Cleared first so that a pick from an earlier check is not kept when no building
            // qualifies now.
            residentialBuilding = null;
            bool foundResidentialBuilding = false;
            while (residentialBuildings.Count > 0 && foundResidentialBuilding == false)
            {
                // Random.Range with integers excludes the upper bound, so any index in the list
                // can be drawn. Rejected buildings are removed, so the loop runs at most once per
                // residential building.
                CIGResidentialBuilding target = residentialBuildings[Random.Range(0, residentialBuildings.Count)];
                if (target.state == BuildingState.Normal && target.CurrentLevel == 0 && target.IsUpgrading == false)
                {
                    residentialBuilding = target;
                    foundResidentialBuilding = true;
                }
                else
                {
                    // remove; has been checked for upgradability already
                    residentialBuildings.Remove(target);
                }
            }

            if (residentialBuilding == null)
            {
                return false;
            }
            
            return true;
        }
    }

    public override void OnIconClicked(CIGFeedbackManager.VehicleWithMission vehicleWithMission)
    {
        base.OnIconClicked(vehicleWithMission);
        
        // if there is no residentialBuilding, that means this balloon cannot be shown and thus can not be clicked: no handling
        if (residentialBuilding != null)
        {
            feedbackManager.showFeedbackPopup(vehicleWithMission.Mission.SpriteName, "feedback_upgrade_home", new Action(() =>
            {
                if (island != null)
                {                    
                    GridTile residentialBuildingGridTile = residentialBuilding.GetComponent<GridTile>();
                    if (residentialBuildingGridTile != null)
                    {
                        island.input.CenterViewOn(residentialBuildingGridTile.gameObject, true);
                        // The popup state receives the building that is stored in the field at the
                        // moment the action runs.
                        SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<BuildingPopupState>(state =>
                        {
                            (state as BuildingPopupState).Building = residentialBuilding;
                        });
                    }
                }
            }));
        }
    }
}
