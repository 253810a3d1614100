using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// A car, pedestrian, boat or train car that drives over the island's roads of one road type
    /// (a RoadType flag: 1 road, 2 walkway, 4 river, 8 rail), one cell at a time, turning at
    /// random where roads branch. VehicleManager instantiates the registered prefabs.
    /// </summary>
    public class Vehicle : MonoBehaviour
    {
        /// <summary>
        /// Speed in cells per second.
        /// </summary>
        [SerializeField]
        protected float minSpeed = 1f;

        /// <summary>
        /// One sprite per Direction, indexed by (int)direction.
        /// </summary>
        [SerializeField]
        protected Sprite[] sprites = new Sprite[4];

        protected Direction direction;
        protected GridPoint location;
        protected GridPoint targetLocation;
        protected int roadType;

        private SpriteRenderer spriteRenderer;

        /// <summary>
        /// Set when the vehicle found no way to go on.
        /// </summary>
        public bool Stuck { get; set; }

        public Direction CurrentDirection
        {
            get { return direction; }
        }

        /// <summary>
        /// The cell the vehicle is in now.
        /// </summary>
        public GridIndex CurrentLocationIndex
        {
            get { return new GridIndex(location); }
        }

        protected virtual void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        protected virtual void Update()
        {
            UpdatePosition(Time.deltaTime);
        }

        /// <summary>
        /// Turns the vehicle and shows the sprite for that direction.
        /// </summary>
        public void SetDirection(Direction d)
        {
            direction = d;
            if (spriteRenderer != null && sprites != null && (int)d < sprites.Length)
            {
                spriteRenderer.sprite = sprites[(int)d];
            }
        }

        /// <summary>
        /// Puts the vehicle on the roads of that type and starts it driving. A vehicle whose
        /// location was already set (CIGTrain.CreateWagon calls InitializeMoving first) keeps it.
        /// </summary>
        public void Spawn(int roadType)
        {
            this.roadType = roadType;
            if (location.u == 0f && location.v == 0f)
            {
                List<GridTile> roads = new List<GridTile>(Array.FindAll(IsometricIsland.Current(this).grid.Tiles, tile => IsRoad(tile.element)));
                if (roads.Count == 0)
                {
                    Stuck = true;
                    return;
                }
                GridIndex start = roads[UnityEngine.Random.Range(0, roads.Count)].index;
                location = targetLocation = new GridPoint(start.u + 0.5f, start.v + 0.5f);
                Stuck = !FindDirection(false);
            }
            SetDirection(direction);
            Place();
        }

        /// <summary>
        /// Moves dt seconds of travel toward targetLocation; on arrival picks the next direction
        /// with FindDirection(true). A stuck vehicle waits for a way, turning back if need be.
        /// </summary>
        protected virtual void UpdatePosition(float dt)
        {
            if (Stuck)
            {
                Stuck = !FindDirection(false);
                return;
            }
            float travel = minSpeed * dt;
            while (travel > 0f)
            {
                float du = targetLocation.u - location.u;
                float dv = targetLocation.v - location.v;
                float distance = Math.Abs(du) + Math.Abs(dv);
                if (distance > travel)
                {
                    location = new GridPoint(location.u + du / distance * travel, location.v + dv / distance * travel);
                    break;
                }
                location = targetLocation;
                travel -= distance;
                if (!FindDirection(true))
                {
                    Stuck = true;
                    break;
                }
            }
            Place();
        }

        /// <summary>
        /// Picks one of FindPossibleDirections at random, turns to it and aims at the centre of
        /// the next cell; false when there is no way to go.
        /// </summary>
        protected virtual bool FindDirection(bool dontTurnBack)
        {
            List<Direction> possible = FindPossibleDirections(dontTurnBack);
            if (possible.Count == 0)
            {
                return false;
            }
            SetDirection(possible[UnityEngine.Random.Range(0, possible.Count)]);
            GridIndex next = Next(CurrentLocationIndex, direction);
            targetLocation = new GridPoint(next.u + 0.5f, next.v + 0.5f);
            return true;
        }

        /// <summary>
        /// The directions whose neighbouring cell holds a road of this vehicle's road type,
        /// without the way back when dontTurnBack is set.
        /// </summary>
        protected virtual List<Direction> FindPossibleDirections(bool dontTurnBack)
        {
            List<Direction> possible = new List<Direction>();
            IsometricGrid grid = IsometricIsland.Current(this).grid;
            foreach (Direction d in Enum.GetValues(typeof(Direction)))
            {
                if (!(dontTurnBack && DirectionsAreOpposite(d, direction)) && IsRoad(grid[Next(CurrentLocationIndex, d)]))
                {
                    possible.Add(d);
                }
            }
            return possible;
        }

        /// <summary>
        /// Whether the cell holds a placed road of this vehicle's road type.
        /// </summary>
        private bool IsRoad(GridElement element)
        {
            Road road = element != null && element.Tile != null ? element.Tile.GetComponent<Road>() : null;
            return road != null && ((int)road.type & roadType) != 0;
        }

        private static GridIndex Next(GridIndex index, Direction d)
        {
            switch (d)
            {
                case Direction.North:
                    return new GridIndex(index.u, index.v - 1);
                case Direction.East:
                    return new GridIndex(index.u + 1, index.v);
                case Direction.South:
                    return new GridIndex(index.u, index.v + 1);
                default:
                    return new GridIndex(index.u - 1, index.v);
            }
        }

        /// <summary>
        /// Stands the vehicle at its location, sorted with the cell it is in.
        /// </summary>
        private void Place()
        {
            IsometricGrid grid = IsometricIsland.Current(this).grid;
            Vector2 position = grid.GetPositionForGridPoint(location);
            Vector3 origin = grid.transform.position;
            transform.position = new Vector3(origin.x + position.x, origin.y + position.y, origin.z + grid.GetZForGridIndex(CurrentLocationIndex));
        }

        protected static bool DirectionsAreOpposite(Direction a, Direction b)
        {
            return GetOppositeDirection(a) == b;
        }

        protected static Direction GetOppositeDirection(Direction d)
        {
            switch (d)
            {
                case Direction.North:
                    return Direction.South;
                case Direction.South:
                    return Direction.North;
                case Direction.East:
                    return Direction.West;
                default:
                    return Direction.East;
            }
        }
    }
}
