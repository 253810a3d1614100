using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// A piece of road, walkway, river or rail on a grid tile. A building next to one has a road
    /// (Building.CheckForRoad).
    /// </summary>
    public class Road : MonoBehaviour
    {
        public ROADTYPE type;

        /// <summary>
        /// The cell of the tile this piece lies on.
        /// </summary>
        public GridIndex gridIndex
        {
            get { return GetComponent<GridTile>().index; }
        }
    }
}
