using System;
using UnityEngine;

namespace IXBERO.Core
{
    /// <summary>
    /// Passes the engine's OnApplicationPause on to whoever subscribed.
    /// </summary>
    public class ApplicationPauseListener : MonoBehaviour
    {
        public event Action<bool> applicationPauseEvent;

        private void OnApplicationPause(bool paused)
        {
            if (applicationPauseEvent != null)
            {
                applicationPauseEvent(paused);
            }
        }
    }
}
