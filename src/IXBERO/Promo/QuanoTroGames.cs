using System;
using UnityEngine;

namespace IXBERO.Promo
{
    /// <summary>
    /// Fetches the studio's cross-promotion catalogue (other games, icons, promo images); the
    /// platform answers "installed?" and opens the store.
    /// </summary>
    public class QuanoTroGames : MonoBehaviour
    {
        private string _packageName;
        private Action<string> _openAppInStore;
        private Func<string, bool> _isAppInstalled;

        public void Initialise(string packageName, Action<string> openAppInStore, Func<string, bool> isAppInstalled)
        {
            _packageName = packageName;
            _openAppInStore = openAppInStore;
            _isAppInstalled = isAppInstalled;
        }

        /// <summary>
        /// The callers pass (false, callback, true); what the two flags mean is not known yet.
        /// </summary>
        public void GetMoreGamesList(bool firstFlag, Action<QuanoTroGame[]> callback, bool secondFlag)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The callback may never fire.
        /// </summary>
        public void GetPromoItem(Action<QuanoTroGame> callback)
        {
            throw new NotImplementedException();
        }
    }
}
