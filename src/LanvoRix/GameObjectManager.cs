using System.Collections.Generic;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// A registry of prefabs by name, used to re-create saved objects. Components on this
    /// GameObject register theirs when sent PrefabRegistrationRequest(GameObjectManager), which
    /// happens once, in Start or at the first lookup if that comes first.
    /// </summary>
    public class GameObjectManager : MonoBehaviour
    {
        /// <summary>
        /// Prefabs the scene registers directly (ones no component registers, such as the
        /// special buildings and the bridge).
        /// </summary>
        public GameObject[] prefabs = new GameObject[0];

        private readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        private bool _requested;

        private void Start()
        {
            RequestRegistrations();
        }

        /// <summary>
        /// A later prefab with the same name replaces the earlier one.
        /// </summary>
        public void Register(GameObject prefab)
        {
            if (prefab != null)
            {
                _prefabs[prefab.name] = prefab;
            }
        }

        /// <summary>
        /// Null when no prefab has that name.
        /// </summary>
        public GameObject GetPrefabWithName(string name)
        {
            RequestRegistrations();
            GameObject prefab;
            _prefabs.TryGetValue(name, out prefab);
            return prefab;
        }

        private void RequestRegistrations()
        {
            if (!_requested)
            {
                _requested = true;
                foreach (GameObject prefab in prefabs)
                {
                    Register(prefab);
                }
                gameObject.SendMessage("PrefabRegistrationRequest", this, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
