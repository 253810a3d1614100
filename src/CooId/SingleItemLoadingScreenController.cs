using System;
using UnityEngine;

namespace CooId
{
    /// <summary>
    /// A cross-sell card shown on the loading screen.
    /// </summary>
    public class SingleItemLoadingScreenController : MonoBehaviour
    {
        public void Initialise(string appIdentifier, string label)
        {
            throw new NotImplementedException();
        }

        public void Show()
        {
            throw new NotImplementedException();
        }
    }
}
