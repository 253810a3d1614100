using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace IXBERO.Storage
{
    /// <summary>
    /// Persistent nested dictionaries, one root per lifecycle, each kept in its own JSON file
    /// (StorageFormat) under Application.persistentDataPath and loaded on the first Get.
    /// </summary>
    public class Storage
    {
        private static readonly Dictionary<StorageLifecycle, Storage> _loaded =
            new Dictionary<StorageLifecycle, Storage>();

        /// <summary>
        /// Raised by NewGame once the Game storage has been emptied and written.
        /// </summary>
        public static event Action NewGameStarted;

        /// <summary>
        /// Raised before a lifecycle is written, so that values kept in fields can be put in first.
        /// </summary>
        public static event Action Saving;

        private readonly string _path;

        /// <summary>
        /// Write time of the file as this process last read or wrote it.
        /// </summary>
        private DateTime _fileTime;

        private Storage(string path)
        {
            _path = path;
            Root = new Dictionary<string, object>();
            Load();
        }

        public Dictionary<string, object> Root { get; }

        /// <summary>
        /// The storage of a lifecycle, read from its file the first time (and again when
        /// persistentDataPath has been pointed at another folder).
        /// </summary>
        public static Storage Get(StorageLifecycle lifecycle)
        {
            var path = Path.Combine(Application.persistentDataPath ?? string.Empty, "Storage" + lifecycle + ".json");
            Storage storage;
            if (!_loaded.TryGetValue(lifecycle, out storage) || storage._path != path)
            {
                storage = new Storage(path);
                _loaded[lifecycle] = storage;
            }
            return storage;
        }

        /// <summary>
        /// The dictionary stored under key in Root, created and stored there when missing.
        /// </summary>
        public Dictionary<string, object> GetDictionary(string key)
        {
            object value;
            if (Root.TryGetValue(key, out value))
            {
                return (Dictionary<string, object>)value;
            }
            var dictionary = new Dictionary<string, object>();
            Root[key] = dictionary;
            return dictionary;
        }

        /// <summary>
        /// Writes every loaded lifecycle. The write is done at once either way; background only
        /// says that the caller does not wait for it.
        /// </summary>
        public static void SaveAll(bool background)
        {
            foreach (var storage in _loaded.Values)
            {
                storage.Save();
            }
        }

        public static void SaveLifecycle(StorageLifecycle lifecycle, bool background)
        {
            Storage storage;
            if (_loaded.TryGetValue(lifecycle, out storage))
            {
                storage.Save();
            }
        }

        /// <summary>
        /// Empties the Game storage (the city) and writes it; Player and Forever are kept. Then
        /// raises NewGameStarted.
        /// </summary>
        public static void NewGame()
        {
            var game = Get(StorageLifecycle.Game);
            game.Root.Clear();
            game.Save();
            NewGameStarted?.Invoke();
        }

        /// <summary>
        /// Starts a new session after a resume: a lifecycle whose file was replaced while the app
        /// was away is read again, in place; the others keep what is in memory (saved on pause).
        /// </summary>
        public static void NewSession()
        {
            foreach (var storage in _loaded.Values)
            {
                if (File.Exists(storage._path) && File.GetLastWriteTimeUtc(storage._path) != storage._fileTime)
                {
                    storage.Load();
                }
            }
        }

        private void Load()
        {
            Root.Clear();
            _fileTime = DateTime.MinValue;
            if (!File.Exists(_path))
            {
                return;
            }
            try
            {
                foreach (var pair in StorageFormat.Read(File.ReadAllBytes(_path)))
                {
                    Root[pair.Key] = pair.Value;
                }
            }
            catch (Exception e)
            {
                // The unreadable file is kept aside, and the lifecycle starts empty.
                Debug.LogError(string.Format("Storage: cannot read {0}: {1}", _path, e.Message));
                File.Copy(_path, _path + ".corrupt", true);
                Root.Clear();
            }
            _fileTime = File.GetLastWriteTimeUtc(_path);
        }

        private void Save()
        {
            Saving?.Invoke();
            var bytes = StorageFormat.Write(Root);
            var directory = Path.GetDirectoryName(_path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // Written beside and moved over, so a crash mid-write leaves the old file whole.
            File.WriteAllBytes(_path + ".tmp", bytes);
            File.Move(_path + ".tmp", _path, true);
            _fileTime = File.GetLastWriteTimeUtc(_path);
        }
    }
}
