/*
 * Shows a menu popup whose view displays the web service's user key as the friend code. If that
 * key is still empty on entry, the popup subscribes to the service's pull-completed event and
 * fills the code in once a pull supplies it. A flag tracks that subscription so it is removed
 * once, either when the key arrives or when the state is left. The public methods are button
 * handlers: some request another popup first and close this one, two show a generic coming-soon
 * popup, and one opens the FAQ link.
 */
using IXBERO.Core; // For SingletonMonobehaviour
using UnityEngine;
using System; // For Action

public class QuanoTroMenuPopupState : PopupBaseState
{
    #region Variables

    [SerializeField]
    protected string faqURL;

    [SerializeField]
    private Sprite rewardSpeedups;

    /// <summary>
    /// True while OnPullRequestCompleted is subscribed; it stops Enter from subscribing twice and
    /// lets Leave or the handler unsubscribe only once.
    /// </summary>
    protected bool _pullRequestHandlerRegistered = false;

    #endregion Variables

    #region Callbacks

    public override void Enter(State oldState)
    {
        base.Enter(oldState);

        CIGWebService webService = CIGWebService.InstanceIfAvailable;
        if (webService != null)
        {
            string friendCode = webService.UserKey;
            ((QuanoTroMenuPopupView)View).SetFriendcode(friendCode);
            
            // A non-empty key is already final, so the event is only needed while the code is
            // blank.
            if (string.IsNullOrEmpty(friendCode) && !_pullRequestHandlerRegistered)
            {
                webService.PullRequestCompleted += OnPullRequestCompleted;
                _pullRequestHandlerRegistered = true;
            }
        }
    }

    public override void Leave(State newState)
    {
        base.Leave(newState);
        // If the service is gone by now, nothing is removed and the flag stays true.
        if (_pullRequestHandlerRegistered && CIGWebService.IsAvailable)
        {
            CIGWebService.Instance.PullRequestCompleted -= OnPullRequestCompleted;
            _pullRequestHandlerRegistered = false;
        }
    }

    #endregion Callbacks

    #region Implementation

    protected void OnPullRequestCompleted()
    {
        CIGWebService webService = CIGWebService.InstanceIfAvailable;
        // A pull that still leaves the key empty keeps the subscription, so a later pull can fill
        // the code in.
        if (webService != null && !string.IsNullOrEmpty(webService.UserKey))
        {
            ((QuanoTroMenuPopupView)View).SetFriendcode(webService.UserKey);
            if (_pullRequestHandlerRegistered)
            {
                webService.PullRequestCompleted -= OnPullRequestCompleted;
                _pullRequestHandlerRegistered = false;
            }
            else
            {
                 Debug.LogError("Pull request handler called, but not registered.");
            }
        }
    }

    protected void ComingSoon(string title)
    {
        string okLocaString = Localization.Get("ok", true);
        string comingLocaString = Localization.Get("quanotro.coming", true);
        // The title comes from the caller, and the body and button text are localized here, with
        // the rewardSpeedups sprite as the image.
        SingletonMonobehaviour<PopupManager>.Instance.ShowOrUpdateGenericPopup(rewardSpeedups, title, comingLocaString, okLocaString, null, null, null, null, true);
    }

    #endregion Implementation

    #region Callbacks

    public void OpenYouPopup()
    {
        // When the service is unavailable, the button does nothing and this popup stays open.
        CIGQuanoTroServices quanotroServices = CIGQuanoTroServices.InstanceIfAvailable;
        if (quanotroServices != null)
        {
            if (quanotroServices.IsLogedInAndLinked())
            {
                // The player name is wrapped in [b] tags before it is used as the popup body.
                string playerName = $"[b]{quanotroServices.GetPlayerName()}[/b]";
                string youLocaString = Localization.Get("SSP_MENU_YOU", true);
                string backLocaString = Localization.Get("back", true);
                string logoutLocaString = Localization.Get("settings_logout", true);

                System.Action backAction = delegate
                {
                    // Back reopens this menu as the first popup.
                    SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<QuanoTroMenuPopupState>();
                };

                System.Action logoutAction = delegate
                {
                    quanotroServices.LogoutQuanoTroPlayer();
                };

                SingletonMonobehaviour<PopupManager>.Instance.RequestFirstGenericPopup("SparklingIcon", youLocaString, playerName, backLocaString, logoutLocaString, backAction, logoutAction, null, true);
                ClosePopup();
            }
            else
            {
                // A player who is not both logged in and linked is sent to the login popup.
                SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<SSPLoginPopupState>();
                ClosePopup();
            }
        }
    }

    public void OpenFriendsPopup()
    {
        string friendsLocaString = Localization.Get("SSP_MENU_FRIENDS", true);
        ComingSoon(friendsLocaString);
    }

    public void OpenGiftsPopup()
    {
        SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<SocialPopupState>();
        ClosePopup();
    }

    public void OpenMoreGamesPopup()
    {
        SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<OtherGamesPopupState>();
        ClosePopup();
    }

    public void OpenNewsletterPopup()
    {
        string newsletterLocaString = Localization.Get("SSP_MENU_NEWSLETTER", true);
        ComingSoon(newsletterLocaString);
    }

    public void ShowFAQ()
    {
        // Opens faqURL, which is set in the inspector.
        Application.OpenURL(faqURL);
    }

    #endregion Callbacks
}
