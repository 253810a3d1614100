using UnityEngine;

namespace IXBERO.Core
{
    /// <summary>
    /// The frame-rate overlay. Nothing is drawn here; Create only makes its object, once.
    /// </summary>
    public static class FPSCounter
    {
        private static GameObject _counter;

        public static void Create()
        {
            if (_counter != null)
            {
                return;
            }

            _counter = new GameObject("FPSCounter");
            Object.DontDestroyOnLoad(_counter);
        }
    }
}
