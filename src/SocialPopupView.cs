/*
 * Social popup that passes the redeem, Facebook and Twitter buttons to SocialPopupState and shows
 * the player's friend code.
 */
using UnityEngine;

public class SocialPopupView : PopupBaseView
{
	public UIInput RedeemInputbox;

	public UILabel FriendcodeLabel;

	public UIButton RedeemButton;

	public GameObject facebookButton;

	public GameObject twitterButton;

	public UIWidget panelBackground;

	public override void Open()
	{
		base.Open();
	}

	public void OnRedeemClicked()
	{
		((SocialPopupState)this.State).RedeemCode(this.RedeemInputbox.value);
	}

	public void OnFacebookClicked()
	{
		((SocialPopupState)this.State).OpenFacebook();
	}

	public void OnTwitterClicked()
	{
		((SocialPopupState)this.State).OpenTwitter();
	}

	public void SetFriendCode(string code)
	{
		// The label is the localized prefix, a space and the code; an empty code leaves just the
		// prefix and the trailing space.
		this.FriendcodeLabel.text = Localization.Get("social_your_friendcode", true) + " " + code;
	}
}
