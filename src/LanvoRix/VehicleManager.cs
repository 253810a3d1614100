using System.Collections.Generic;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// Keeps the island's traffic: per road type (a RoadType flag: 1 road, 2 walkway, 4 river,
    /// 8 rail) it counts the road cells and holds the registered vehicle kinds, and each frame
    /// spawns or removes vehicles until every registration has its PreferredCount. The Builder
    /// calls the public callbacks when roads and tiles are built or destroyed.
    /// </summary>
    public class VehicleManager : MonoBehaviour
    {
        protected IsometricIsland island;

        private readonly Dictionary<int, RoadStats> roadStats = new Dictionary<int, RoadStats>();

        /// <summary>
        /// The stats of one road type, made empty on first use (so any number is accepted).
        /// </summary>
        public RoadStats GetStatsForRoadType(int roadType)
        {
            RoadStats stats;
            if (!roadStats.TryGetValue(roadType, out stats))
            {
                stats = new RoadStats(roadType);
                roadStats.Add(roadType, stats);
            }
            return stats;
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            island = IsometricIsland.Current(this);
        }

        protected virtual void Update()
        {
            foreach (RoadStats stats in roadStats.Values)
            {
                foreach (VehicleRegistration registration in stats.Registrations)
                {
                    registration.UpdateInstances(transform);
                }
            }
        }

        public virtual void WillBeginBuildingRoads(int type)
        {
        }

        /// <summary>
        /// Counts the new road cell in the Area of its road type.
        /// </summary>
        public virtual void DidBuildRoadAt(GridIndex index, Road road)
        {
            GetStatsForRoadType((int)road.type).Area++;
        }

        public virtual void WillDestroyRoadAt(GridIndex index, Road road)
        {
            GetStatsForRoadType((int)road.type).Area--;
        }

        public virtual void DidFinishBuildingRoads(int type)
        {
        }

        public virtual void DidBuildTileAt(GridIndex index, GridTile tile)
        {
        }

        public virtual void WillDestroyTileAt(GridIndex index, GridTile tile)
        {
        }

        /// <summary>
        /// The road cells of one road type and the vehicle kinds that drive on them.
        /// </summary>
        public class RoadStats
        {
            private readonly int roadType;

            public RoadStats(int roadType)
            {
                this.roadType = roadType;
                Registrations = new List<VehicleRegistration>();
            }

            /// <summary>
            /// Number of road cells of this type on the island.
            /// </summary>
            public int Area { get; set; }

            public List<VehicleRegistration> Registrations { get; private set; }

            /// <summary>
            /// Adds a vehicle kind; each spawned instance is one of the prefabs, picked at random.
            /// </summary>
            public VehicleRegistration RegisterVehicle(GameObject[] prefabs)
            {
                VehicleRegistration registration = new VehicleRegistration(prefabs, roadType);
                Registrations.Add(registration);
                return registration;
            }
        }

        /// <summary>
        /// One vehicle kind on one road type, with its live instances.
        /// </summary>
        public class VehicleRegistration
        {
            private readonly GameObject[] prefabs;
            private readonly int roadType;

            public VehicleRegistration(GameObject[] prefabs, int roadType)
            {
                this.prefabs = prefabs;
                this.roadType = roadType;
                Instances = new List<Vehicle>();
            }

            /// <summary>
            /// How many instances there should be.
            /// </summary>
            public int PreferredCount { get; set; }

            public List<Vehicle> Instances { get; private set; }

            /// <summary>
            /// Drops destroyed instances, then spawns one (under parent) or destroys the oldest
            /// one while the count differs from PreferredCount.
            /// </summary>
            internal void UpdateInstances(Transform parent)
            {
                Instances.RemoveAll(v => v == null);
                while (Instances.Count < PreferredCount)
                {
                    GameObject go = (GameObject)Object.Instantiate(prefabs[Random.Range(0, prefabs.Length)]);
                    go.transform.parent = parent;
                    Vehicle vehicle = go.GetComponent<Vehicle>();
                    Instances.Add(vehicle);
                    vehicle.Spawn(roadType);
                }
                while (Instances.Count > PreferredCount)
                {
                    Vehicle vehicle = Instances[0];
                    Instances.RemoveAt(0);
                    Object.Destroy(vehicle.gameObject);
                }
            }
        }
    }
}
