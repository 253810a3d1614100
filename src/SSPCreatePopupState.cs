/*
 * Creates a player name from a username and password through the QuanoTro services, which it
 * fetches lazily from their singleton. TryCreate does nothing for invalid input and otherwise
 * starts CoCreate. CoCreate marks the view busy for the length of the request and turns an error
 * into a localized info popup.
 */
using UnityEngine;
using System.Collections;
using LanvoRix;
using IXBERO;
using IXBERO.Cloud;
using IXBERO.Core;
using IXBERO.Tracking;


public class SSPCreatePopupState : PopupBaseState 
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

		
	public void TryCreate(string username, string password)
	{
		if( QuanoTro.IsValidUsernameAndPassword(username, password))
		{
			StartCoroutine( CoCreate( username, password ) );
		}
	}

	private IEnumerator CoCreate(string username, string password)
	{
		((SSPCreatePopupView)View).QuanoTroIsBusy(true);
		CloudRequest<PlayernameErrors?> create = QuanoTro.Playernames.CreatePlayerName(username, password);
		yield return create;
		((SSPCreatePopupView)View).QuanoTroIsBusy(false);

		if( create.Error != null )
		{
			CloseWithPopup( QuanoTro.LocalizeServerErrorCode( (PlayernameErrors)create.Error ) );
		}

		ClosePopup();
	}

	public bool ValidDateInput(string username, string password)
	{
		return QuanoTro.IsValidUsernameAndPassword(username, password);
	}

	private void CloseWithPopup(string text)
	{
		// The info popup is shown from the close callback, so it opens after this popup closes.
		ClosePopup(
			() => SingletonMonobehaviour<PopupManager>.Instance.ShowInfoPopup(null, text)
		);
	}
}
