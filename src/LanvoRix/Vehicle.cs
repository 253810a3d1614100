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
            throw new NotImplementedException();
        }

        /// <summary>
        /// Moves dt seconds of travel toward targetLocation; on arrival picks the next direction
        /// with FindDirection(true).
        /// </summary>
        protected virtual void UpdatePosition(float dt)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Picks one of FindPossibleDirections at random, turns to it and aims at the centre of
        /// the next cell; false when there is no way to go.
        /// </summary>
        protected virtual bool FindDirection(bool dontTurnBack)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The directions whose neighbouring cell holds a road of this vehicle's road type,
        /// without the way back when dontTurnBack is set.
        /// </summary>
        protected virtual List<Direction> FindPossibleDirections(bool dontTurnBack)
        {
            throw new NotImplementedException();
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
