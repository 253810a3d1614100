using System.Collections.Generic;
using System.Reflection;
using IXBERO.Storage;

namespace LanvoRix
{
    /// <summary>
    /// A singleton whose state is a dictionary in Storage.Get(GetLifecycle()) under
    /// GetStorageKey(); its [Persistent] fields are kept there too, under their field names.
    /// </summary>
    public abstract class StatefulSingleton<T> : Singleton<T> where T : class, new()
    {
        /// <summary>
        /// Loads the [Persistent] fields that have a stored value; the others keep their
        /// initial values.
        /// </summary>
        protected StatefulSingleton()
        {
            var values = Values;
            foreach (FieldInfo field in PersistentFields())
            {
                object value;
                if (values.TryGetValue(field.Name, out value))
                {
                    field.SetValue(this, value);
                }
            }
            Storage.NewGameStarted += OnNewGameState;
            Storage.Saving += SavePersistentFields;
        }

        /// <summary>Called after a new game has emptied the Game storage.</summary>
        protected abstract void OnNewGameState();

        protected abstract string GetStorageKey();

        protected abstract StorageLifecycle GetLifecycle();

        /// <summary>Null when nothing is stored under key.</summary>
        protected object GetValue(string key)
        {
            return GetValue(key, null);
        }

        protected object GetValue(string key, object defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Kept in memory; the file is written by the next save of the lifecycle.
        /// </summary>
        protected void SetValue(string key, object value)
        {
            Values[key] = value;
        }

        /// <summary>
        /// Copies the [Persistent] fields into the stored dictionary before a lifecycle is written.
        /// </summary>
        private void SavePersistentFields()
        {
            var values = Values;
            foreach (FieldInfo field in PersistentFields())
            {
                values[field.Name] = field.GetValue(this);
            }
        }

        /// <summary>
        /// Looked up on each use, since Storage may be reloaded (another folder, a new session).
        /// </summary>
        private Dictionary<string, object> Values
        {
            get { return Storage.Get(GetLifecycle()).GetDictionary(GetStorageKey()); }
        }

        private IEnumerable<FieldInfo> PersistentFields()
        {
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.IsDefined(typeof(PersistentAttribute), true))
                {
                    yield return field;
                }
            }
        }
    }
}
