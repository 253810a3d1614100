/*
 * Hands out SSPStorage objects backed by a two-level dictionary: the shared storage is keyed by
 * the current player's UUID, and each player's dictionary is keyed by storage key. Missing levels
 * are created on demand, so every SSPStorage for the same player and key wraps the same inner
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IXBERO.Cloud
{
    public class SSPStorageController : ISSPStorageController
    {
        IMessageController _messageController;
        IPlayernameController _playernameController;

        private Dictionary<string, object> _storage;

        public SSPStorageController(IMessageController messageController, IPlayernameController playernameController, Dictionary<string, object> storage)
        {
            _messageController = messageController;
            _playernameController = playernameController;
            _storage = storage;
        }

        private Dictionary<string, object> PlayerStorage
        {
            get
            {
                // An entry that exists but is not a Dictionary<string, object> is overwritten with
                // an empty one, and its old value is lost.
                if (!_storage.ContainsKey(_playernameController.PlayerUuid) || !(_storage[_playernameController.PlayerUuid] is Dictionary<string, object>))
                    _storage[_playernameController.PlayerUuid] = new Dictionary<string, object>();

                // PlayerUuid is read on every access, so a different player value selects a
                // different sub-dictionary.
                return _storage[_playernameController.PlayerUuid] as Dictionary<string, object>;
            }
        }

        public SSPStorage Get(string key)
        {
            return new SSPStorage(key, GetStorageDict(key), _messageController, _playernameController);
        }

        private Dictionary<string, object> GetStorageDict(string key)
        {
            if (!PlayerStorage.ContainsKey(key) || !(PlayerStorage[key] is Dictionary<string, object>))
                PlayerStorage[key] = new Dictionary<string, object>();

            return PlayerStorage[key] as Dictionary<string, object>;
        }
    }
}
