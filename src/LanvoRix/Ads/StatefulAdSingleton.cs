/*
 * Base class for ad singletons that persist state under their runtime class name with the Forever
 * lifecycle. CycleNext rotates through an id list, storing the last index under a caller-chosen
 * key, such as one built by KeyForType.
 */
using LanvoRix;
using IXBERO.Security;
using IXBERO.Storage;

namespace LanvoRix.Ads
{
    public class StatefulAdSingleton <T> : StatefulSingleton<T> where T : StatefulAdSingleton<T>, new()
    {
        protected override void OnNewGameState() { }
        protected override string GetStorageKey()
        {
            return GetType().Name;
        }
        protected override StorageLifecycle GetLifecycle()
        {
            return StorageLifecycle.Forever;
        }

        protected static string KeyForType(InterstitialType type)
        {
            return string.Format("Index_{0}", type);
        }

        /// <summary>
        /// Returns null for an empty list without storing anything. A missing index (the -1
        /// default) or one out of range picks a random start. Otherwise it advances and wraps, so
        /// with three ids a stored 2 gives index 0. The stored value must be an int for the cast.
        /// </summary>
        public Tid CycleNext<Tid> (string key, Tid[] ids) where Tid : class
        {
            if (ids.Length == 0)
            {
                return null;
            }

            int lastIndex = (int)GetValue(key, -1);

            if (lastIndex < 0 || lastIndex >= ids.Length)
            {
                lastIndex = UnityEngine.Random.Range(0, ids.Length);
            }
            else
            {
                lastIndex = (lastIndex + 1) % ids.Length;
            }

            SetValue(key, lastIndex);
            return ids[lastIndex];
        }

        public void Save(bool background = false)
        {
            Storage.SaveLifecycle(GetLifecycle(), background);
        }
    }
}
