using System;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// The island's demolition mode (island.destroyer): StartDestroying enters it, the player
    /// selects buildings, FinishDestroying demolishes the selection and CancelDestroying leaves
    /// it untouched.
    /// </summary>
    public class Destroyer : MonoBehaviour
    {
        public bool isDestroying { get; private set; }

        /// <summary>
        /// The buildings selected for demolition.
        /// </summary>
        public Building[] SelectedBuildings { get; private set; } = new Building[0];

        public void StartDestroying()
        {
            throw new NotImplementedException();
        }

        public void FinishDestroying()
        {
            throw new NotImplementedException();
        }

        public void CancelDestroying()
        {
            throw new NotImplementedException();
        }
    }
}
