/*
 * Clicking this balloon opens an untitled info popup with the localized railway-needed message.
 */
using System;
using IXBERO.Core;
using UnityEngine;

class MissingRailsIcon : Icon
{
    public override void OnIconClicked(GameObject go)
    {
        Debug.Log("Clicked rails balloon");
        PopupManager.Instance.ShowInfoPopup(String.Empty, Localization.Get("building_needs_railway", true));        
    }
}
