using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// The hub of the island, on the root object /Island: its grid, builder, destroyer, game
    /// state, prefab registry, input, camera, bounds and traffic.
    /// </summary>
    public class IsometricIsland : MonoBehaviour
    {
        public IsometricGrid grid;
        public Builder builder;
        public Destroyer destroyer;
        public CIGGameState gameState;
        public GameObjectManager gameobjectManager;
        public IslandInput input;
        public Camera islandCamera;
        public Bounds islandWorldBounds;
        public VehicleManager vehicleManager;

        /// <summary>
        /// The island that owns the component: the root object is tried first; otherwise the
        /// top-level object named "Island" is used, and null is returned if neither exists.
        /// </summary>
        public static IsometricIsland Current(Component child)
        {
            IsometricIsland current = child.transform.root.gameObject.GetComponent<IsometricIsland>();
            if (current != null)
            {
                return current;
            }
            GameObject island = GameObject.Find("/Island");
            if (island == null)
            {
                return null;
            }
            return island.GetComponent<IsometricIsland>();
        }
    }
}
