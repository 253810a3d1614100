/*
 * Keeps one promo game preloaded and shows it as a popup when the scheduler raises its
 * ShowPromoPopup event. Init sets up ssGames, starts the first preload and subscribes
 * TryShowPromoPopup, and OnDestroy removes that subscription. The game field is cleared at each
 * preload and filled later by a callback, so IsPreloaded is false until the callback arrives.
 * Enter passes the stored game to the view, and ClosePopup starts a fresh preload for the next
 * showing.
 */
using System;
using UnityEngine;
using IXBERO;
using IXBERO.Core;
using IXBERO.Promo;
using LanvoRix;

public class PromoPopupState : PopupBaseState
{
    //------------------------------------------------------------------
    [SerializeField]
    private QuanoTroGames ssGames;
    private QuanoTroGame game;

    private INativeBindings native;

    //------------------------------------------------------------------
    public override void Init()
    {
        base.Init();

        native = Singleton<MultiplatformManager>.Instance.NativeBindings;
        ssGames.Initialise(CIGGameConstants.PackageName, native.OpenAppInStore, native.IsAppInstalled);

        PreloadPromo();
        SingletonMonobehaviour<QuanoTroGamesPopupScheduler>.Instance.ShowPromoPopup += TryShowPromoPopup;
    }

    //------------------------------------------------------------------
    public void OnDestroy()
    {
        // The handler is removed only while the scheduler singleton is available, so teardown does
        // not reach for a scheduler that is gone.
        if (SingletonMonobehaviour<IXBERO.Promo.QuanoTroGamesPopupScheduler>.IsAvailable) {
            SingletonMonobehaviour<IXBERO.Promo.QuanoTroGamesPopupScheduler>.Instance.ShowPromoPopup -= TryShowPromoPopup;
        }
    }

    //------------------------------------------------------------------
    public void TryShowPromoPopup()
    {
        CIGGameState gameState = SingletonMonobehaviour<CIGGameState>.Instance;

        // Promo will show after 10s, if a user is at least level 10
        if (IsPreloaded && Time.timeSinceLevelLoad > 10.0f && gameState != null && gameState.Level >= 10)
        {
            // All four conditions must hold: at 12 s after level load and level 10 with a promo
            // loaded, the popup is requested and the scheduler is told it was shown, but at level
            // 9 nothing happens.
            SingletonMonobehaviour<PopupManager>.Instance.RequestPopup<PromoPopupState>(null);
            SingletonMonobehaviour<QuanoTroGamesPopupScheduler>.Instance.DidShowPromo();
        }
    }

    //------------------------------------------------------------------
    public override void Enter(State oldState, bool openView)
    {
        base.Enter(oldState, openView);

        ((PromoPopupView)View).SetPromoGame(game);
    }

    //------------------------------------------------------------------
    public override void ClosePopup(Action callback, bool animate, bool synchronous)
    {
        base.ClosePopup(callback, animate, synchronous);

        // The new preload first sets game to null, so TryShowPromoPopup cannot request the popup
        // again until another promo has arrived.
        PreloadPromo();
    }

    //------------------------------------------------------------------
    public void OpenPromoInStore()
    {
        if (game != null)
        {
            game.OpenInAppStore();
        }
    }

    //------------------------------------------------------------------
    private void PreloadPromo()
    {
        // Until the callback runs, IsPreloaded stays false and OpenPromoInStore does nothing.
        game = null;

        ssGames.GetPromoItem(delegate(IXBERO.Promo.QuanoTroGame promoGame) 
        {
            game = promoGame;
        });
    }

	public bool IsPreloaded
	{
		get { return game != null; }
	}

    //------------------------------------------------------------------    
}
