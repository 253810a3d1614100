using UnityEngine;

namespace IXBERO.Core
{
    /// <summary>
    /// One scene instance per T: registered in Awake and cleared in OnDestroy. A class marked
    /// [PersistentManager] is kept across scene loads.
    /// </summary>
    public abstract class SingletonMonobehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        /// <summary>
        /// The registered instance, or else one found in the scene; null when there is none.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Object.FindObjectOfType<T>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// True while an instance is registered, i.e. after its Awake and before its OnDestroy.
        /// </summary>
        public static bool IsAvailable
        {
            get { return _instance != null; }
        }

        public static T InstanceIfAvailable
        {
            get { return IsAvailable ? _instance : null; }
        }

        protected virtual void Awake()
        {
            _instance = this as T;

            if (GetType().IsDefined(typeof(PersistentManagerAttribute), true))
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
