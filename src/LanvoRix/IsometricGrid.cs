using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// The island's cells, addressed [u, v]. Outside the grid the indexers give null.
    /// </summary>
    public class IsometricGrid : MonoBehaviour
    {
        private GridElement[,] _elements;

        public GridSize Size
        {
            get { return new GridSize(_elements.GetLength(0), _elements.GetLength(1)); }
        }

        public GridElement this[int u, int v]
        {
            get
            {
                if (u < 0 || v < 0 || u >= _elements.GetLength(0) || v >= _elements.GetLength(1))
                {
                    return null;
                }
                return _elements[u, v];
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
                foreach (GridElement element in _elements)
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
        /// Removals between StartImport and FinishImport are handled as one batch.
        /// </summary>
        public void StartImport()
        {
            throw new NotImplementedException();
        }

        public void FinishImport()
        {
            throw new NotImplementedException();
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
            throw new NotImplementedException();
        }

        /// <summary>
        /// The depth that sorts a cell's sprites against its neighbours'.
        /// </summary>
        public float GetZForGridIndex(GridIndex index)
        {
            throw new NotImplementedException();
        }
    }
}
