using System;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// An object placed on the grid. Its index is the footprint's maximum corner: a 2x3 tile at
    /// (10, 7) covers u 9..10 and v 5..7. A mirrored tile has its footprint swapped.
    /// </summary>
    public class GridTile : MonoBehaviour
    {
        public enum Status
        {
            /// <summary>
            /// Not placed yet (a fresh prefab instance).
            /// </summary>
            None,
            Preview,
            Created,
            Moving
        }

        /// <summary>
        /// Footprint along u before mirroring.
        /// </summary>
        public int gridSizeU = 1;

        /// <summary>
        /// Footprint along v before mirroring.
        /// </summary>
        public int gridSizeV = 1;

        public bool canMirror;

        /// <summary>
        /// The terrain type (IsometricGridTileType) this tile must stand on; 1 is road land.
        /// </summary>
        public int requiredGridType;

        private Status _status;
        private bool _hidden;

        /// <summary>
        /// Raised with the new value when hidden changes, after the tile's own renderer was
        /// switched off or on.
        /// </summary>
        public event Action<bool> HiddenEvent;

        /// <summary>
        /// The footprint before mirroring.
        /// </summary>
        public GridSize size
        {
            get { return new GridSize(gridSizeU, gridSizeV); }
        }

        public bool mirrored { get; set; }

        /// <summary>
        /// The grid element at index, or null while the tile is not on the grid.
        /// </summary>
        public GridElement element { get; set; }

        public GridIndex index
        {
            get { return element != null ? element.Index : GridIndex.invalid; }
        }

        /// <summary>
        /// Each change sends OnGridTileStatusChanged(oldStatus) to this object's components.
        /// </summary>
        public Status status
        {
            get { return _status; }
            set
            {
                if (value == _status)
                {
                    return;
                }
                Status oldStatus = _status;
                _status = value;
                gameObject.SendMessage("OnGridTileStatusChanged", oldStatus, SendMessageOptions.DontRequireReceiver);
            }
        }

        public bool hidden
        {
            get { return _hidden; }
            set
            {
                if (value == _hidden)
                {
                    return;
                }
                _hidden = value;
                if (TileRenderer != null)
                {
                    TileRenderer.enabled = !value;
                }
                if (HiddenEvent != null)
                {
                    HiddenEvent(value);
                }
            }
        }

        public Renderer TileRenderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Collider2D TileCollider2D
        {
            get { return GetComponent<Collider2D>(); }
        }
    }
}
