// Stand-in for UnityEngine.MonoBehaviour (Unity engine): a script component; its message methods are found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy and the other messages are
    /// found by name (private ones and those of base classes too) and called by the engine loop.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string, bool), MethodInfo> s_methods = new Dictionary<(Type, string, bool), MethodInfo>();

        internal bool awoken;
        internal bool live;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        /// <summary>Starts the method of that name (which returns an IEnumerator); StopCoroutine(name) stops it.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = FindMethod(GetType(), methodName, value != null);
            // As in Unity, a value needs a method that takes one.
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType) || (value != null && method.GetParameters().Length == 0))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine(Call(method, value) as IEnumerator, methodName);
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine, methodName);
            Engine.routines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            StopWhere(c => ReferenceEquals(c.root, routine));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if ((object)routine != null && ReferenceEquals(routine.owner, this))
            {
                routine.Stop();
            }
        }

        /// <summary>Stops the coroutines started by that method name.</summary>
        public void StopCoroutine(string methodName)
        {
            StopWhere(c => c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            StopWhere(c => true);
        }

        private void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine routine in Engine.routines)
            {
                if (ReferenceEquals(routine.owner, this) && match(routine))
                {
                    routine.Stop();
                }
            }
        }

        /// <summary>Calls the method of that name after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, 0f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.invokes.Exists(i => ReferenceEquals(i.owner, this) && i.method == methodName);
        }

        /// <summary>Awake once the object is first active; OnEnable/OnDisable when being active and enabled changes.</summary>
        internal override void Refresh()
        {
            if (destroyed)
            {
                return;
            }
            bool active = gameObject.activeInHierarchy;
            if (active && !awoken)
            {
                awoken = true;
                Send("Awake");
                active = !destroyed && gameObject.activeInHierarchy;
            }
            bool shouldLive = awoken && active && enabled;
            if (shouldLive != live)
            {
                live = shouldLive;
                Send(shouldLive ? "OnEnable" : "OnDisable");
            }
            if (!active && awoken)
            {
                StopAllCoroutines();
            }
        }

        /// <summary>Calls the message method of that name if this script has one; returns what it returned.</summary>
        internal object Send(string methodName)
        {
            MethodInfo method = FindMethod(GetType(), methodName, false);
            return method == null ? null : Call(method, null);
        }

        internal object Send(string methodName, object value)
        {
            MethodInfo method = FindMethod(GetType(), methodName, true);
            return method == null ? null : Call(method, value);
        }

        /// <summary>SendMessage and BroadcastMessage: an error when nobody receives it and a receiver is required.</summary>
        internal static void Deliver(IEnumerable<MonoBehaviour> receivers, string methodName, bool withValue, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour receiver in receivers)
            {
                MethodInfo method = FindMethod(receiver.GetType(), methodName, withValue);
                if (method != null && !receiver.destroyed)
                {
                    received = true;
                    receiver.Call(method, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>
        /// The method of that name taking at most one argument (one when withValue), declared by
        /// the type or a base class below MonoBehaviour; null when there is none.
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string methodName, bool withValue)
        {
            (Type, string, bool) key = (type, methodName, withValue);
            if (s_methods.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == methodName && count <= 1 && !m.ContainsGenericParameters && (found == null || count == (withValue ? 1 : 0)))
                    {
                        found = m;
                    }
                }
            }
            s_methods[key] = found;
            return found;
        }

        /// <summary>Calls the method; an exception it throws is logged, as Unity does, and null returned.</summary>
        internal object Call(MethodInfo method, object value)
        {
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = null;
            if (parameters.Length == 1)
            {
                Type type = parameters[0].ParameterType;
                args = new[] { value ?? (type.IsValueType ? Activator.CreateInstance(type) : null) };
            }
            try
            {
                return method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }
}
