// Stand-in for UnityEngine.GameObject (Unity engine): a named node of the scene holding components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>The game object a component being added attaches to (read by Component's constructor).</summary>
        internal static GameObject attaching;

        internal readonly List<Component> components = new List<Component>();
        private bool _active = true;

        /// <summary>Kept across scene loads (DontDestroyOnLoad).</summary>
        internal bool keep;

        /// <summary>Root of a prefab (see Engine.CreatePrefab): never in the scene, its tree is never active.</summary>
        internal bool isPrefab;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            attaching = this;
            try
            {
                transform = new Transform();
            }
            finally
            {
                attaching = null;
            }
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return _active; }
        }

        /// <summary>Active itself and all its parents, and in the scene (not a prefab, not destroyed).</summary>
        public bool activeInHierarchy
        {
            get
            {
                if (!_active || destroyed)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return (object)parent == null ? !isPrefab : parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>Sends OnEnable/OnDisable down the tree where that changes; deactivating stops coroutines.</summary>
        public void SetActive(bool value)
        {
            if (_active != value)
            {
                _active = value;
                RefreshTree();
            }
        }

        /// <summary>Runs Awake at once and OnEnable if the object is active (Awake waits until it first is).</summary>
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in require.types)
                {
                    if (needed != null && Find(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component component = Attach(componentType);
            component.Refresh();
            return component;
        }

        /// <summary>Creates and attaches a component without running any of its messages.</summary>
        internal Component Attach(Type componentType)
        {
            Component component;
            attaching = this;
            try
            {
                component = (Component)Activator.CreateInstance(componentType, true);
            }
            finally
            {
                attaching = null;
            }
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal Component Find(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        /// <summary>Depth first from this object, active objects only.</summary>
        public T GetComponentInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found, false);
            return found.Count > 0 ? found[0] : default(T);
        }

        internal void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        /// <summary>Calls the method (with value when it takes one argument) on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            MonoBehaviour.Deliver(GetComponents<MonoBehaviour>(), methodName, true, value, options);
        }

        /// <summary>An active object by name, or by path: "A/B" (B a child of any A) or "/A/B" (A a root).</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/", StringComparison.Ordinal);
            int first = rooted ? 1 : 0;
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.name != parts[first] || !go.activeInHierarchy || (rooted && (object)go.transform.parent != null))
                {
                    continue;
                }
                Transform at = go.transform;
                for (int i = first + 1; i < parts.Length && (object)at != null; i++)
                {
                    at = at.Find(parts[i]);
                }
                if ((object)at != null && at.gameObject.activeInHierarchy)
                {
                    return at.gameObject;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }

        /// <summary>Brings every component of the tree in step with its active state, parents first.</summary>
        internal void RefreshTree()
        {
            foreach (Component c in components.ToArray())
            {
                c.Refresh();
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.RefreshTree();
            }
        }
    }
}
