/*
 * Menu popup that shows the player's friend code and passes each menu button to
 * QuanoTroMenuPopupState. The handlers cast State, which throws if the popup is bound to another
 * state type.
 */
using UnityEngine;

public class QuanoTroMenuPopupView : PopupBaseView
{
	[SerializeField]
	protected UILabel friendcodeLabel;

	public override void Init()
	{
		base.Init();
	}

    public void SetFriendcode(string friendcode)
    {
        // A null or empty code shows the localized loading text in place of the code.
        if (string.IsNullOrEmpty(friendcode))
        {
            friendcode = Localization.Get("social_loading", true);
        }
        // The localized string is used as a format pattern, with the code as its only argument.
        this.friendcodeLabel.text = string.Format(Localization.Get("loading_screen.social_your_friendcode", true), friendcode);
    }

    public void OnYouClicked()
    {
        ((QuanoTroMenuPopupState)this.State).OpenYouPopup();
    }

    public void OnFriendsClicked()
    {
        ((QuanoTroMenuPopupState)this.State).OpenFriendsPopup();
    }

    public void OnGiftsClicked()
    {
        ((QuanoTroMenuPopupState)this.State).OpenGiftsPopup();
    }

    public void OnMoreGamesClicked()
    {
        ((QuanoTroMenuPopupState)this.State).OpenMoreGamesPopup();
    }

    public void OnNewsletterClicked()
    {
        ((QuanoTroMenuPopupState)this.State).OpenNewsletterPopup();
    }

    public void OnFAQClicked()
    {
        ((QuanoTroMenuPopupState)this.State).ShowFAQ();
    }
}
