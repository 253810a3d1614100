using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace IXBERO.Promo
{
    /// <summary>
    /// Fetches the studio's cross-promotion catalogue (CIGGameConstants.ServerUrl + "/games", a
    /// JSON array of {package, name}) without this game itself; the platform answers "installed?"
    /// and opens the store.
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
        /// The callers pass (false, callback, true); what the two flags mean is not known, and the
        /// list is the same either way. The callback does not fire while the service is away.
        /// </summary>
        public void GetMoreGamesList(bool firstFlag, Action<QuanoTroGame[]> callback, bool secondFlag)
        {
            StartCoroutine(LoadGames(callback));
        }

        /// <summary>
        /// The first listed game that is not installed. The callback may never fire: the service
        /// is away, or every game is installed.
        /// </summary>
        public void GetPromoItem(Action<QuanoTroGame> callback)
        {
            StartCoroutine(LoadGames(games =>
            {
                QuanoTroGame game = Array.Find(games, g => !g.IsInstalled);
                if (game != null)
                {
                    callback(game);
                }
            }));
        }

        private IEnumerator LoadGames(Action<QuanoTroGame[]> callback)
        {
            WWW request = new WWW(CIGGameConstants.ServerUrl + "/games");
            yield return request;
            if (request.error != null)
            {
                Debug.LogWarning("QuanoTroGames: games not loaded (" + request.error + ").");
                yield break;
            }
            List<QuanoTroGame> games = new List<QuanoTroGame>();
            using (JsonDocument document = JsonDocument.Parse(request.text))
            {
                foreach (JsonElement element in document.RootElement.EnumerateArray())
                {
                    string package = element.GetProperty("package").GetString();
                    JsonElement name;
                    if (package != _packageName)
                    {
                        games.Add(new QuanoTroGame(package, element.TryGetProperty("name", out name) ? name.GetString() : package, _openAppInStore, _isAppInstalled));
                    }
                }
            }
            callback(games.ToArray());
        }
    }
}
