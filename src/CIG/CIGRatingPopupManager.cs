/*
 * Overrides the convenience check and popup display of the base two-stage rating request manager,
 * configured with this game's app identifier, a fixed number and display name. A request counts as
 * convenient only in the plain HUD state while nothing is being built, and it is shown through the
 * shared generic popup.
 */
using IXBERO.Core;
using LanvoRix;
using System;
using LanvoRix;
using UnityEngine;

namespace CIG
{
    public class CIGRatingPopupManager : DefaultTwoStageRatingRequestManager
    {
        public CIGRatingPopupManager(MonoBehaviour anyMonobehaviour, INativeBindings nativeBindings, Messenger messenger)
            : base(
                anyMonobehaviour,
                nativeBindings,
                messenger,
                CIGGameConstants.AppIdentifier,
                21208,
                "Tropic Town - Island City Bay"
            )
        {
        }

        /// <summary>
        /// True only when a Builder is present in the scene, the PopupManager instance exists, its
        /// state machine is in HUDState, and the player is placing neither a building nor a road.
        /// Any missing object yields false rather than an error.
        /// </summary>
        protected override bool IsRatingRequestPopupConvenient
        {
            get
            {
                Builder builder = UnityEngine.Object.FindObjectOfType<Builder>();
                PopupManager popupManager = PopupManager.Instance;
                bool anyObjectNotFound = builder == null || popupManager == null;
                if (anyObjectNotFound)
                {
                    return false;
                }

                bool currentStateIsHUDState = popupManager.fsm.CurrentState is HUDState;
                bool playerIsCurrentlyBuilding = builder.isBuilding || builder.isBuildingRoad;
                return currentStateIsHUDState && !playerIsCurrentlyBuilding;
            }
        }

        protected override void ShowPopup(string title, string iconKey, string description, string yesButtonText, string noButtonText, Action yesButtonAction, Action noButtonAction, Action dissmissAction)
        {
            // When the popup system is unavailable, the request is logged and dropped, so none of
            // the yes, no or dismiss callbacks will ever run for it.
            if (!PopupManager.IsAvailable)
            {
                Debug.LogError("[CIGRatingPopupManager] Failed to show popup: PopupManager was unavailable.");
                return;
            }
            
            // The popup is configured inside the request callback. The state is cast to
            // GenericPopupState and filled with the caller's texts and the three actions.
            PopupManager.Instance.RequestPopup<GenericPopupState>(state =>
            {
                GenericPopupState genericPopupState = (GenericPopupState)state;
                genericPopupState.UpdateInfo(iconKey, null, title, description, yesButtonText, noButtonText, yesButtonAction, noButtonAction, dissmissAction, true);
            });
        }
    }
}
