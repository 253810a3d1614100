using System.Collections.Generic;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// The island's demolition mode (island.destroyer): StartDestroying enters it, the player
    /// selects buildings, FinishDestroying demolishes the selection and CancelDestroying leaves
    /// it untouched. The selection is kept until the next StartDestroying, so an OK whose cost is
    /// paid later (gold for missing cash, after the confirmation has closed) still demolishes it.
    /// </summary>
    public class Destroyer : MonoBehaviour
    {
        private readonly List<Building> _selected = new List<Building>();

        public bool isDestroying { get; private set; }

        /// <summary>
        /// The buildings selected for demolition.
        /// </summary>
        public Building[] SelectedBuildings
        {
            get { return _selected.ToArray(); }
        }

        public void StartDestroying()
        {
            _selected.Clear();
            isDestroying = true;
        }

        /// <summary>
        /// Selects the destructible building on the tile, or deselects it when it was selected.
        /// </summary>
        public void Select(GridTile tile)
        {
            Building building = tile.GetComponent<Building>();
            if (building == null || !building.destructible || _selected.Remove(building))
            {
                return;
            }
            _selected.Add(building);
        }

        public void FinishDestroying()
        {
            foreach (Building building in _selected)
            {
                if (building != null)
                {
                    building.StartDemolishing();
                }
            }
            _selected.Clear();
            CancelDestroying();
        }

        public void CancelDestroying()
        {
            isDestroying = false;
        }
    }
}
