/*
 * Popup state for buying a building. On Enter, the static BuildingToBuy is shown in the view with
 * its name, info text and sprite, so it must be set before the state is entered. BuyBuilding
 * closes all popups and passes that building's prefab to the island found in Init.
 */
using UnityEngine;

public class BuyBuildingPopupState : PopupBaseState
{
    public static CIGBuilding BuildingToBuy;
    private CityIsland island;

    public override void Init()
    {
        base.Init();
        GameObject GO_Island = GameObject.Find("/Island");
        if (GO_Island != null)
        {
            this.island = GO_Island.GetComponent<CityIsland>();
        }
    }

    public override void Enter(State oldState)
    {
        base.Enter(oldState);
        this.SetBuildingToBuy(BuildingToBuy);
    }

    public void SetBuildingToBuy(CIGBuilding building)
    {
        bool isIncompatible, isDisallowed;
        string infoText = building.InfoText(out isIncompatible, out isDisallowed);
        ((BuyBuildingPopupView)this.View).SetInfo(building.LocalName, infoText, building.gameObject.GetComponent<SpriteRenderer>().sprite);
    }

    public void BuyBuilding()
    {
        // Queue suppression is saved and turned on so the recursive close does not open queued
        // popups, and it is turned off afterward only if it was off before.
        bool wasSuppressed = PopupManager.Instance.SuppressQueue;
        PopupManager.Instance.SuppressQueue = true;
        PopupManager.Instance.CloseRecursive();

        this.island.StartBuilding(BuyBuildingPopupState.BuildingToBuy.Prefab);

        if(!wasSuppressed)
        {
            PopupManager.Instance.SuppressQueue = false;
        }
    }
}
