using UnityEngine;

namespace CooId
{
    /// <summary>
    /// A cross-sell card shown on the loading screen: hidden from Initialise until Show, with its
    /// label (the localized "ad" marker) on the card's label widget. The promoted game would come
    /// from the promo service, which is not part of this project, so the card carries no game.
    /// </summary>
    public class SingleItemLoadingScreenController : MonoBehaviour
    {
        /// <summary>Optional: the card's "ad" label.</summary>
        [SerializeField] private UILabel _label;

        public void Initialise(string appIdentifier, string label)
        {
            if (_label != null)
            {
                _label.text = label;
            }
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }
    }
}
