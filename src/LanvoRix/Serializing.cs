using System.Collections.Generic;
using IXBERO.Storage;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// Saves and loads the state of the components on its GameObject in Game storage, under
    /// "Serializing" → key. Saving sends OnSerialize(values) and writes the Game file at once;
    /// loading sends OnDeserialize(values) (empty when nothing was saved) and then OnDeserialized().
    /// An object without a key is neither saved nor loaded.
    /// </summary>
    public class Serializing : MonoBehaviour
    {
        private const string StorageKey = "Serializing";

        /// <summary>
        /// Unique per object: the scene sets it on its own objects, the island on each building it
        /// places or restores.
        /// </summary>
        public string key;

        private bool _loadedOrSaved;

        /// <summary>
        /// Loads here unless the object was already loaded or saved, since then its state is live.
        /// </summary>
        private void Start()
        {
            if (!_loadedOrSaved && !string.IsNullOrEmpty(key))
            {
                Deserialize();
            }
        }

        public void Serialize()
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            _loadedOrSaved = true;
            var values = new Dictionary<string, object>();
            gameObject.SendMessage("OnSerialize", values, SendMessageOptions.DontRequireReceiver);
            Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey)[key] = values;
            Storage.SaveLifecycle(StorageLifecycle.Game, false);
        }

        public void Deserialize()
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            _loadedOrSaved = true;
            object stored;
            Storage.Get(StorageLifecycle.Game).GetDictionary(StorageKey).TryGetValue(key, out stored);
            var values = stored as Dictionary<string, object> ?? new Dictionary<string, object>();
            gameObject.SendMessage("OnDeserialize", values, SendMessageOptions.DontRequireReceiver);
            gameObject.SendMessage("OnDeserialized", null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
