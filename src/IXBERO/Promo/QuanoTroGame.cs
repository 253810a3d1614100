using System;
using UnityEngine;

namespace IXBERO.Promo
{
    /// <summary>
    /// One of the studio's other games in the cross-promotion catalogue.
    /// </summary>
    public class QuanoTroGame
    {
        public string DisplayName { get; private set; }

        public Texture AppIcon { get; private set; }

        public Texture PromoImage { get; private set; }

        public bool IsInstalled
        {
            get { throw new NotImplementedException(); }
        }

        public void OpenInAppStore()
        {
            throw new NotImplementedException();
        }
    }
}
