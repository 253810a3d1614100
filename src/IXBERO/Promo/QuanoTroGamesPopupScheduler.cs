using System;
using IXBERO.Core;

namespace IXBERO.Promo
{
    /// <summary>
    /// Decides when a promo popup is due and raises ShowPromoPopup; the game reports back with
    /// DidShowPromo. A promo is due every second until one is shown, then not again in this scene.
    /// </summary>
    public class QuanoTroGamesPopupScheduler : SingletonMonobehaviour<QuanoTroGamesPopupScheduler>
    {
        public event Action ShowPromoPopup;

        private void Start()
        {
            InvokeRepeating("RaiseShowPromoPopup", 1f, 1f);
        }

        private void RaiseShowPromoPopup()
        {
            if (ShowPromoPopup != null)
            {
                ShowPromoPopup();
            }
        }

        public void DidShowPromo()
        {
            CancelInvoke("RaiseShowPromoPopup");
        }
    }
}
