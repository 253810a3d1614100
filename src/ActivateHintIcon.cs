/*
 * Hint icon that, when clicked, opens the building popup for the CIGBuilding on its parent object.
 * With no building there, the click does nothing.
 */
using UnityEngine;
using CIG;
using IXBERO.Core;

public class ActivateHintIcon : Icon {

    protected override void Awake()
    {
        base.Awake();
    }

    public override void OnIconClicked(GameObject go)
    {
        CIGBuilding building = gameObject.transform.parent.gameObject.GetComponent<CIGBuilding>();
        if (building != null)
        {
            PopupManager.Instance.RequestFirstPopup<BuildingPopupState>(delegate (State state)
            {
                ((BuildingPopupState)state).Building = building;
            });
        }
            
    }
}
