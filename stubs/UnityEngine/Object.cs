// Stand-in for UnityEngine.Object (Unity engine): base of what the engine owns; a destroyed object equals null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of engine objects. Once Destroy has taken effect the object compares equal to null.</summary>
    public class Object
    {
        private string _name;

        internal bool destroyed;

        /// <summary>A component shares the name of its game object.</summary>
        public string name
        {
            get
            {
                if (this is Component c && (object)c.gameObject != null)
                {
                    return c.gameObject.name;
                }
                return _name;
            }
            set
            {
                if (this is Component c && (object)c.gameObject != null)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        /// <summary>Takes effect at the end of the frame: OnDisable and OnDestroy run then.</summary>
        public static void Destroy(Object obj)
        {
            if ((object)obj != null && !obj.destroyed)
            {
                Engine.pendingDestroy.Add(obj);
            }
        }

        /// <summary>Keeps a root game object (or the one a component is on) across scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if ((object)go != null)
            {
                go.keep = true;
            }
        }

        /// <summary>Clones a game object's tree (or the tree a component is on) with its components' serialized fields.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null);
        }

        /// <summary>As Instantiate(original), placed at position. Rotations are not kept by this stand-in.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, position);
        }

        /// <summary>The first component of that type on an active game object, or null.</summary>
        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        /// <summary>
        /// Every component (or game object) of that type on active game objects, in creation order;
        /// as in Unity, the array is of that type (so `as T[]` works).
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(typed);
            return typed;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        }

        /// <summary>A plain copy, for objects that are not game objects or components.</summary>
        internal Object CloneShallow()
        {
            Object copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        public static bool operator ==(Object x, Object y)
        {
            if ((object)y == null)
            {
                return (object)x == null || x.destroyed;
            }
            if ((object)x == null)
            {
                return y.destroyed;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return exists != null;
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }
    }
}
