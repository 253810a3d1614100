// Part of the engine stand-in (not Unity's API): the copying behind Object.Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Clones a game object tree: names, tags, active flags, local positions and scales, and each
    /// component with its serialized fields. A game script's serialized fields are its public or
    /// [SerializeField] ones; an engine stand-in's are all its fields (they stand for the engine's
    /// own state). References to objects inside the tree point at their clones; arrays, lists
    /// and [Serializable] classes are copied; other kinds of fields keep their initial values.
    /// </summary>
    internal static class Cloner
    {
        private static readonly object Skip = new object();

        internal static Object Clone(Object original, Vector3? position)
        {
            if ((object)original == null || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if ((object)source == null)
            {
                return original.CloneShallow();
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, null, map);
            copy.isPrefab = true;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, pair.Value, from.GetType(), map);
                }
            }
            copy.name = source.name + "(Clone)";
            // Only position and scale are set on the clone here, and no rotation is copied,
            // whereas Unity's Instantiate also gives the clone the original's rotation.
            copy.transform.localPosition = position ?? source.transform.position;
            copy.transform.localScale = source.transform.WorldScale();
            copy.isPrefab = false;
            copy.RefreshTree();
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.isPrefab = true;
            copy.tag = source.tag;
            copy.SetActive(source.activeSelf);
            if ((object)parent != null)
            {
                copy.transform.SetParent(parent, false);
                copy.isPrefab = false;
            }
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components)
            {
                if (!(component is Transform) && !component.destroyed)
                {
                    Component added = copy.Attach(component.GetType());
                    if (component is Behaviour behaviour)
                    {
                        ((Behaviour)added).enabled = behaviour.enabled;
                    }
                    map[component] = added;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                if (!child.destroyed)
                {
                    CopyTree(child.gameObject, copy.transform, map);
                }
            }
            return copy;
        }

        /// <summary>Copies the serialized fields declared by type and its bases, stopping at the engine's component classes.</summary>
        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!engine && !field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    object value = Copy(field.GetValue(from), map, 0);
                    if (value != Skip)
                    {
                        field.SetValue(to, value);
                    }
                }
            }
        }

        private static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object reference)
            {
                return map.TryGetValue(reference, out Object clone) ? clone : reference;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string)
            {
                return value;
            }
            if (depth > 8)
            {
                return Skip;
            }
            if (value is Array array && type.GetArrayRank() == 1)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element = Copy(array.GetValue(i), map, depth + 1);
                    copy.SetValue(element == Skip ? null : element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    object item = Copy(element, map, depth + 1);
                    copy.Add(item == Skip ? null : item);
                }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !type.FullName.StartsWith("System.", StringComparison.Ordinal))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, type, map);
                return copy;
            }
            return Skip;
        }
    }
}
