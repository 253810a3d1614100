using System.Collections.Generic;
using IXBERO.Storage;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// The island's cells, addressed [u, v]. Outside the grid the indexers give null.
    /// Projection: a cell is a diamond CellWidth wide and CellHeight high; u runs down to the
    /// right and v down to the left, so grid point (u, v) lies at
    /// x = (u - v) * CellWidth / 2, y = -(u + v) * CellHeight / 2 from the grid's transform,
    /// and cell (0, 0) is the top corner.
    /// </summary>
    public class IsometricGrid : MonoBehaviour
    {
        /// <summary>
        /// A cell's width in world units.
        /// </summary>
        public const float CellWidth = 64f;

        /// <summary>
        /// A cell's height in world units.
        /// </summary>
        public const float CellHeight = 32f;

        private const string StorageKey = "IsometricGrid";

        /// <summary>
        /// The number of cells along u and along v.
        /// </summary>
        public int sizeU;
        public int sizeV;

        /// <summary>
        /// The terrain type (IsometricGridTileType) of each cell, row by row: cell (u, v) is
        /// types[v * sizeU + u]. Missing entries are outside the island (-1).
        /// </summary>
        public int[] types;

        private GridElement[,] _elements;
        private int _imports;
        private bool _savePending;

        /// <summary>
        /// Made from sizeU, sizeV and types at first use, so the scene's fields are set by then.
        /// </summary>
        private GridElement[,] Elements
        {
            get
            {
                if (_elements == null)
                {
                    _elements = new GridElement[sizeU, sizeV];
                    for (int v = 0; v < sizeV; ++v)
                    {
                        for (int u = 0; u < sizeU; ++u)
                        {
                            int i = v * sizeU + u;
                            int type = types != null && i < types.Length ? types[i] : -1;
                            _elements[u, v] = new GridElement(this, new GridIndex(u, v), type);
                        }
                    }
                }
                return _elements;
            }
        }

        public GridSize Size
        {
            get { return new GridSize(Elements.GetLength(0), Elements.GetLength(1)); }
        }

        public GridElement this[int u, int v]
        {
            get
            {
                if (u < 0 || v < 0 || u >= Elements.GetLength(0) || v >= Elements.GetLength(1))
                {
                    return null;
                }
                return Elements[u, v];
            }
        }

        public GridElement this[GridIndex index]
        {
            get { return this[index.u, index.v]; }
        }

        /// <summary>
        /// Every tile on the grid, once each.
        /// </summary>
        public GridTile[] Tiles
        {
            get
            {
                List<GridTile> tiles = new List<GridTile>();
                foreach (GridElement element in Elements)
                {
                    if (element != null && element.Tile != null && !tiles.Contains(element.Tile))
                    {
                        tiles.Add(element.Tile);
                    }
                }
                return tiles.ToArray();
            }
        }

        /// <summary>
        /// The placed tiles as last saved in Game storage, one dictionary each: "prefab" (the
        /// prefab's name), "u" and "v" (its index), "mirrored", and "key" (its Serializing key,
        /// absent for a tile without one). Empty in a new game.
        /// </summary>
        public List<object> SavedTiles
        {
            get
            {
                object tiles;
                Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey).TryGetValue("tiles", out tiles);
                return tiles as List<object> ?? new List<object>();
            }
        }

        /// <summary>
        /// Saves the list of placed tiles (see SavedTiles) in Game storage, which the next save
        /// writes. Between StartImport and FinishImport it is saved once, at FinishImport.
        /// </summary>
        public void SaveTiles()
        {
            if (_imports > 0)
            {
                _savePending = true;
                return;
            }
            List<object> saved = new List<object>();
            foreach (GridTile tile in Tiles)
            {
                Dictionary<string, object> entry = new Dictionary<string, object>();
                entry["prefab"] = tile.name;
                entry["u"] = tile.index.u;
                entry["v"] = tile.index.v;
                entry["mirrored"] = tile.mirrored;
                Serializing serializing = tile.GetComponent<Serializing>();
                if (serializing != null && !string.IsNullOrEmpty(serializing.key))
                {
                    entry["key"] = serializing.key;
                }
                saved.Add(entry);
            }
            Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey)["tiles"] = saved;
        }

        /// <summary>
        /// Removals between StartImport and FinishImport are handled as one batch: the list of
        /// placed tiles is saved once, at the end. Imports may nest.
        /// </summary>
        public void StartImport()
        {
            _imports++;
        }

        public void FinishImport()
        {
            if (_imports > 0 && --_imports == 0 && _savePending)
            {
                _savePending = false;
                SaveTiles();
            }
        }

        /// <summary>
        /// The tiles touching the tile's footprint on its four sides, once each.
        /// </summary>
        public List<GridTile> GetNeighbourTiles(GridTile tile)
        {
            List<GridTile> tiles = new List<GridTile>();
            foreach (Direction direction in new[] { Direction.North, Direction.East, Direction.South, Direction.West })
            {
                foreach (GridTile neighbour in GetNeighbourTilesInDirection(tile, direction))
                {
                    if (!tiles.Contains(neighbour))
                    {
                        tiles.Add(neighbour);
                    }
                }
            }
            return tiles;
        }

        /// <summary>
        /// The tiles on the cells along one side of the tile's footprint, once each, in order of
        /// increasing u or v.
        /// </summary>
        public List<GridTile> GetNeighbourTilesInDirection(GridTile tile, Direction direction)
        {
            GridIndex index = tile.index;
            int sizeU = tile.mirrored ? tile.size.v : tile.size.u;
            int sizeV = tile.mirrored ? tile.size.u : tile.size.v;
            bool alongU = direction == Direction.North || direction == Direction.South;
            int fixedCoordinate;
            switch (direction)
            {
                case Direction.North:
                    fixedCoordinate = index.v - sizeV;
                    break;
                case Direction.South:
                    fixedCoordinate = index.v + 1;
                    break;
                case Direction.East:
                    fixedCoordinate = index.u + 1;
                    break;
                default:
                    fixedCoordinate = index.u - sizeU;
                    break;
            }
            int last = alongU ? index.u : index.v;
            int first = last - (alongU ? sizeU : sizeV) + 1;

            List<GridTile> tiles = new List<GridTile>();
            for (int i = first; i <= last; i++)
            {
                GridElement element = alongU ? this[i, fixedCoordinate] : this[fixedCoordinate, i];
                if (element != null && element.Tile != null && element.Tile != tile && !tiles.Contains(element.Tile))
                {
                    tiles.Add(element.Tile);
                }
            }
            return tiles;
        }

        /// <summary>
        /// The point's position relative to the grid's transform.
        /// </summary>
        public Vector2 GetPositionForGridPoint(GridPoint point)
        {
            return new Vector2((point.u - point.v) * CellWidth / 2f, -(point.u + point.v) * CellHeight / 2f);
        }

        /// <summary>
        /// The grid point at a position relative to the grid's transform (the reverse of
        /// GetPositionForGridPoint).
        /// </summary>
        public GridPoint GetGridPointForPosition(Vector2 position)
        {
            float uMinusV = position.x * 2f / CellWidth;
            float uPlusV = -position.y * 2f / CellHeight;
            return new GridPoint((uPlusV + uMinusV) / 2f, (uPlusV - uMinusV) / 2f);
        }

        /// <summary>
        /// The depth that sorts a cell's sprites against its neighbours': one unit nearer the
        /// camera (lower z) per row further down the screen, so z = -(u + v).
        /// </summary>
        public float GetZForGridIndex(GridIndex index)
        {
            return -(index.u + index.v);
        }
    }
}
