// Stand-in for UnityEngine.Component (Unity engine): something attached to a game object.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        /// <summary>Picks up the game object that AddComponent is attaching it to.</summary>
        public Component()
        {
            gameObject = GameObject.attaching;
        }

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            gameObject.Collect(found, includeInactive);
            return found.ToArray();
        }

        /// <summary>Searches this game object and then its parents, active ones only.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; (object)t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        /// <summary>Calls the method on every MonoBehaviour of this game object and its active children.</summary>
        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            List<MonoBehaviour> receivers = new List<MonoBehaviour>();
            gameObject.Collect(receivers, false);
            MonoBehaviour.Deliver(receivers, methodName, false, null, options);
        }

        /// <summary>Keeps Awake/OnEnable/OnDisable in step with the object's state; only MonoBehaviours act.</summary>
        internal virtual void Refresh()
        {
        }
    }
}
