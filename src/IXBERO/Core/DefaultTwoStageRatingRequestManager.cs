using System;
using UnityEngine;

namespace IXBERO.Core
{
    /// <summary>
    /// Asks "do you like the game?" first: yes leads to the store rating, no to feedback. It asks
    /// only when IsRatingRequestPopupConvenient.
    /// </summary>
    public abstract class DefaultTwoStageRatingRequestManager
    {
        protected DefaultTwoStageRatingRequestManager(MonoBehaviour anyMonobehaviour, INativeBindings nativeBindings, Messenger messenger, string appIdentifier, int buildNumber, string gameName)
        {
            throw new NotImplementedException();
        }

        protected abstract bool IsRatingRequestPopupConvenient { get; }

        protected abstract void ShowPopup(string title, string iconKey, string description, string yesButtonText, string noButtonText, Action yesButtonAction, Action noButtonAction, Action dissmissAction);
    }
}
