// Stand-in for UnityEngine.Transform (Unity engine): place in the hierarchy, position and scale of a game object.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Kept plain: a child's world position is its parent's position plus its local position
    /// scaled by the parent's world scale. Rotation is not modelled.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition;
        private Vector3 _localScale = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        /// <summary>Setting it keeps the world position, as SetParent does.</summary>
        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return (object)_parent == null ? this : _parent.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get
            {
                if ((object)_parent == null)
                {
                    return _localPosition;
                }
                Vector3 origin = _parent.position;
                Vector3 scale = _parent.WorldScale();
                return new Vector3(origin.x + scale.x * _localPosition.x, origin.y + scale.y * _localPosition.y, origin.z + scale.z * _localPosition.z);
            }
            set
            {
                if ((object)_parent == null)
                {
                    _localPosition = value;
                    return;
                }
                Vector3 origin = _parent.position;
                Vector3 scale = _parent.WorldScale();
                _localPosition = new Vector3(Divide(value.x - origin.x, scale.x), Divide(value.y - origin.y, scale.y), Divide(value.z - origin.z, scale.z));
            }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>Moves this under parent (null: to the root), then sends OnEnable/OnDisable where activity changed.</summary>
        internal void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _parent))
            {
                return;
            }
            for (Transform t = parent; (object)t != null; t = t._parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make " + name + " a child of itself or of its own child.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Vector3 worldScale = WorldScale();
            if ((object)_parent != null)
            {
                _parent.children.Remove(this);
            }
            _parent = parent;
            if ((object)parent != null)
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                Vector3 parentScale = (object)parent == null ? new Vector3(1f, 1f, 1f) : parent.WorldScale();
                _localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            gameObject.RefreshTree();
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException in this stub,
            // where Unity throws a UnityException for a child out of bounds.
            return children[index];
        }

        /// <summary>A child by name, or a descendant by path "a/b"; inactive ones too.</summary>
        public Transform Find(string n)
        {
            Transform at = this;
            foreach (string part in n.Split('/'))
            {
                at = at.children.Find(child => child.name == part && !child.destroyed);
                if ((object)at == null)
                {
                    return null;
                }
            }
            return at;
        }

        /// <summary>The children as they are when the loop starts.</summary>
        public IEnumerator GetEnumerator()
        {
            // Unity's enumerator reads the live child list by index at each step, so there a child
            // added or removed during the loop changes what is visited; this stub walks a copy
            // taken when the loop starts.
            return children.ToArray().GetEnumerator();
        }

        internal Vector3 WorldScale()
        {
            if ((object)_parent == null)
            {
                return _localScale;
            }
            Vector3 scale = _parent.WorldScale();
            return new Vector3(scale.x * _localScale.x, scale.y * _localScale.y, scale.z * _localScale.z);
        }

        private static float Divide(float value, float scale)
        {
            return scale == 0f ? value : value / scale;
        }
    }
}
