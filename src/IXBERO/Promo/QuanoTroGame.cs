/*
 * Represents one promoted game by its package name; checking whether it is installed and opening
 * its store page are left to callbacks passed in, each handed that package name.
 */
using System;
using UnityEngine;

namespace IXBERO.Promo
{
    /// <summary>
    /// One of the studio's other games in the cross-promotion catalogue.
    /// </summary>
    public class QuanoTroGame
    {
        /// <summary>
        /// The only value passed to both callbacks; DisplayName is never given to them.
        /// </summary>
        private readonly string _packageName;
        private readonly Action<string> _openAppInStore;
        private readonly Func<string, bool> _isAppInstalled;

        public QuanoTroGame(string packageName, string displayName, Action<string> openAppInStore, Func<string, bool> isAppInstalled)
        {
            _packageName = packageName;
            DisplayName = displayName;
            _openAppInStore = openAppInStore;
            _isAppInstalled = isAppInstalled;
        }

        public string DisplayName { get; private set; }

        public Texture AppIcon { get; private set; }

        public Texture PromoImage { get; private set; }

        /// <summary>
        /// Not cached: every read calls the installed check again, so the answer reflects installs
        /// made after this object was created.
        /// </summary>
        public bool IsInstalled
        {
            get { return _isAppInstalled(_packageName); }
        }

        public void OpenInAppStore()
        {
            _openAppInStore(_packageName);
        }
    }
}
