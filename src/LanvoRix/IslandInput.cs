using System;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// Camera pan and zoom over the island, and taps on it (island.input).
    /// </summary>
    public class IslandInput : MonoBehaviour
    {
        /// <summary>
        /// Moves the camera so the object is in the middle of the view.
        /// </summary>
        public void CenterViewOn(GameObject target, bool animated)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Whether input reaches the island now.
        /// </summary>
        protected virtual bool ShouldProcessInput()
        {
            return true;
        }

        /// <summary>
        /// The camera's zoom at start, in pixels per inch.
        /// </summary>
        protected virtual float GetInitialCameraPPI()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The camera's world position at start.
        /// </summary>
        protected virtual Vector2 GetInitialCameraPosition()
        {
            throw new NotImplementedException();
        }
    }
}
