/*
 * Links the player to an existing player name from a username and password, using the QuanoTro
 * services fetched lazily from their singleton. Invalid input makes TryLogin do nothing. Valid
 * input starts CoLogin, which shows the view as busy while the request runs and turns a returned
 * error into a localized message shown after closing.
 */
using UnityEngine;
using System.Collections;
using LanvoRix;
using IXBERO;
using IXBERO.Cloud;
using IXBERO.Core;
using IXBERO.Tracking;


public class SSPLoginPopupState : PopupBaseState 
{
	private CIGQuanoTroServices _quanotro;
	public CIGQuanoTroServices QuanoTro
	{ 
		get 
		{
			if (_quanotro == null) 
			{
				_quanotro = SingletonMonobehaviour<CIGQuanoTroServices>.Instance;
			}
			return _quanotro;
		} 
	}
	
	public override void Init () 
	{
		base.Init ();
	}

	public override void Enter (State oldState)
	{
		base.Enter (oldState);


	}

		
	public void TryLogin(string username, string password)
	{
		if( QuanoTro.IsValidUsernameAndPassword(username, password))
		{
			StartCoroutine( CoLogin( username, password ) );
		}
	}

	private IEnumerator CoLogin(string username, string password)
	{
		((SSPLoginPopupView)View).QuanoTroIsBusy(true);
		CloudRequest<PlayernameErrors?> login = QuanoTro.Playernames.LinkToPlayerName(username, password);
		yield return login;
		((SSPLoginPopupView)View).QuanoTroIsBusy(false);

		if( login.Error != null )
		{
			CloseWithPopup( QuanoTro.LocalizeServerErrorCode( (PlayernameErrors)login.Error ) );
		}

		ClosePopup();
	}

	/// <summary>
	/// Runs the same check as TryLogin, letting the view test input without sending a request.
	/// </summary>
	public bool ValidDateInput(string username, string password)
	{
		return QuanoTro.IsValidUsernameAndPassword(username, password);
	}

	private void CloseWithPopup(string text)
	{
		ClosePopup(
			() => SingletonMonobehaviour<PopupManager>.Instance.ShowInfoPopup(null, text)
		);
	}
}
