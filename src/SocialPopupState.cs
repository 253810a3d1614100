/*
 * Runs the social popup: it shows the player's friend code, opens two external pages, and redeems
 * codes through CIGWebService. With no cached key on Enter, it shows a loading text, subscribes to
 * PullRequestCompleted and forces a pull; Leave drops that subscription. A redeem disables the
 * input and waits for the web request. It then maps known reply strings to localized messages, or
 * grants the parsed currencies and closes with a popup.
 */
using UnityEngine;
using System.Collections;
using LanvoRix;
using IXBERO.Core;
public class SocialPopupState : PopupBaseState
{
	private CIGWebService webService;

	public override void Init()
	{
		base.Init();

		// The instance may be null; every use below checks for that first.
		webService = SingletonMonobehaviour<CIGWebService>.Instance;
	}

	public override void Enter(State oldState)
	{
		base.Enter(oldState);

		// If the service is available, and has a cached friendcode, use that immediately. Else use a
		// 'loading' message and wait for updated data
		if(webService != null && webService.UserKey != null && webService.UserKey.Length > 0)
		{
			((SocialPopupView)View).SetFriendCode(webService.UserKey);
		}
		else
		{
			((SocialPopupView)View).SetFriendCode(Localization.Get("social_loading"));

			if(webService != null)
			{
				webService.PullRequestCompleted += UpdateView;
				webService.ForcePullRequest();
			}
		}
	}

	public override void Leave(State newState)
	{
		base.Leave(newState);
		if(webService != null)
		{
			// Removing a handler that was never added is harmless in C#, so this also runs when
			// Enter used the cached key.
			webService.PullRequestCompleted -= UpdateView;
		}
	}

	private void UpdateView()
	{
		// An empty key after the pull leaves the loading text in place.
		if(webService != null && webService.UserKey != null && webService.UserKey.Length > 0)
		{
			((SocialPopupView)View).SetFriendCode(webService.UserKey);
		}
	}

	public void OpenFacebook()
	{
		Application.OpenURL("https://www.facebook.com/ExampleCityStudio");
	}

	public void OpenTwitter()
	{
		Application.OpenURL("https://twitter.com/ExampleCityStudio");
	}

	public void RedeemCode(string code)
	{
		if(webService == null)
		{
			Debug.LogWarning("Cannot redeem code: null web service");
			return;
		}

		// Trimming first means a whitespace-only code counts as empty and sends no request.
		code = code.Trim();

		// Don't redeem empty string
		if(code.Length > 0)
		{
			StartCoroutine(RedeemRoutine(code));
		}
	}

	private void DisableInput()
	{
		((SocialPopupView)View).RedeemInputbox.enabled = false;
		((SocialPopupView)View).RedeemButton.enabled = false;
	}

	private void EnableInput()
	{
		// The request can finish after the popup has left its state, so input is re-enabled only
		// while it is still in state.
		if(_isInState)
		{
			((SocialPopupView)View).RedeemInputbox.enabled = true;
			((SocialPopupView)View).RedeemButton.enabled = true;
		}
	}

	private void CloseWithPopup(string text)
	{
		ClosePopup(
			() => SingletonMonobehaviour<PopupManager>.Instance.ShowInfoPopup(null, text)
		);
	}

	private void CloseWithRewardPopup(Currencies reward)
	{
		ClosePopup(
			() => SingletonMonobehaviour<PopupManager>.Instance.ShowReceiveRewardPopup(reward)
		);
	}

	private IEnumerator RedeemRoutine(string code)
	{
		DisableInput();

		WWW request = webService.RedeemCode(code);

		yield return request;

		// Handle error
		if(request.error != null && request.error.Length > 0)
		{
			Debug.LogError("Redeem code error: " + request.error);
			// Any request error ends the popup with a generic failure message; the reply text is
			// not inspected.
			CloseWithPopup(Localization.Get("social_code_error"));
		}
		else
		{
			string result = request.text;

			// Handle special messages
			if(result == "FRIENDCODE_ALREADY_USED")
			{
				CloseWithPopup(Localization.Get("social_code_already_used_friendcode"));
			}
			else if(result == "FRIENDCODE_LIMIT_REACHED")
			{
				CloseWithPopup(Localization.Get("social_code_maximum_reached"));
			}
			else if(result == "GIFTCODE_ALREADY_USED")
			{
				CloseWithPopup(Localization.Get("social_code_already_used_giftcode"));
			}
			else if(result == "GIFTCODE_EXPIRED")
			{
				CloseWithPopup(Localization.Get("social_code_expired"));
			}
			else if(result == "UNKNOWN_CODE")
			{
				CloseWithPopup(Localization.Get("social_code_unknown"));
			}
			else
			{
				// Assume the reply is a json dictionary with currency entries. Parse to extract them.
				Currencies reward = CIGWebService.ParseCurrencies(result);

				// Handle empty currencies (possibly just not a dictionary)
				if(reward.IsEmpty())
				{
					// When no currencies are found, nothing is granted and the popup stays open,
					// with input re-enabled below.
					Debug.LogWarning("Result did not have currencies: '" + result + "'");
				}
				else
				{
					// Grant player and show feedback
					CIGGameState gameState = SingletonMonobehaviour<CIGGameState>.Instance;
					// The currencies are added to the game state first; the reward popup then
					// opens after this one closes.
					gameState.EarnCurrencies(reward);
					CloseWithRewardPopup(reward);
				}
			}
		}

		request.Dispose();

		EnableInput();
	}
}
