using System;
using IXBERO.Core;

namespace IXBERO.Promo
{
    /// <summary>
    /// Decides when a promo popup is due and raises ShowPromoPopup; the game reports back with
    /// DidShowPromo.
    /// </summary>
    public class QuanoTroGamesPopupScheduler : SingletonMonobehaviour<QuanoTroGamesPopupScheduler>
    {
        public event Action ShowPromoPopup;

        public void DidShowPromo()
        {
            throw new NotImplementedException();
        }
    }
}
