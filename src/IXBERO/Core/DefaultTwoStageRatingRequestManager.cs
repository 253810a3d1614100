/*
 * Runs the rating request as a coroutine on the MonoBehaviour it is given. The constructor starts
 * that coroutine only when PlayerPrefs does not already hold this build number. Choosing yes calls
 * AskForRating, which shows a second popup whose button opens the platform rating through the
 * native bindings. Subclasses decide when a popup is convenient and how popups look.
 */
using System;
using System.Collections;
using UnityEngine;

namespace IXBERO.Core
{
    /// <summary>
    /// Asks "do you like the game?" first: yes leads to the store rating, no ends it. It asks once
    /// per build, FirstAskDelay seconds into the game and then at the first check (every
    /// RetryDelay seconds) when IsRatingRequestPopupConvenient.
    /// </summary>
    public abstract class DefaultTwoStageRatingRequestManager
    {
        private const string AskedForBuildKey = "RatingRequestedForBuild";
        private const float FirstAskDelay = 120f;
        private const float RetryDelay = 10f;

        private readonly INativeBindings _nativeBindings;
        private readonly string _appIdentifier;
        private readonly int _buildNumber;
        private readonly string _gameName;

        protected DefaultTwoStageRatingRequestManager(MonoBehaviour anyMonobehaviour, INativeBindings nativeBindings, Messenger messenger, string appIdentifier, int buildNumber, string gameName)
        {
            _nativeBindings = nativeBindings;
            _appIdentifier = appIdentifier;
            _buildNumber = buildNumber;
            _gameName = gameName;
            // The test is for equality, so any other stored build number, older or newer, leads to
            // asking again.
            if (PlayerPrefs.GetInt(AskedForBuildKey, 0) != buildNumber)
            {
                anyMonobehaviour.StartCoroutine(AskRoutine());
            }
        }

        protected abstract bool IsRatingRequestPopupConvenient { get; }

        protected abstract void ShowPopup(string title, string iconKey, string description, string yesButtonText, string noButtonText, Action yesButtonAction, Action noButtonAction, Action dissmissAction);

        private IEnumerator AskRoutine()
        {
            yield return new WaitForSeconds(FirstAskDelay);
            while (!IsRatingRequestPopupConvenient)
            {
                yield return new WaitForSeconds(RetryDelay);
            }
            // The build is recorded before the popup is shown, so a popup that is dismissed or
            // ignored still counts as asked for this build.
            PlayerPrefs.SetInt(AskedForBuildKey, _buildNumber);
            // The no and dismiss actions are null, so only yes leads any further.
            ShowPopup(_gameName, "troto_150", string.Format(Localization.Get("rate_do_you_like", true), _gameName), Localization.Get("yes", true), Localization.Get("no", true), AskForRating, null, null);
        }

        private void AskForRating()
        {
            string description = string.Format(Localization.Get("rate_game_description", true), _gameName);
            // The rating button passes the same translated title and description on to the native
            // rating call.
            ShowPopup(Localization.Get("thank_you", true), "troto_150", description, Localization.Get("rate_game", true), Localization.Get("not_now", true),
                () => _nativeBindings.RateThisApp(_appIdentifier, Localization.Get("rate_game", true), description), null, null);
        }
    }
}
