// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine; yielding it waits until it ends.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs on its MonoBehaviour until the routine ends, is stopped, or the object is destroyed
    /// or deactivated. A yielded IEnumerator (a CustomYieldInstruction too) runs nested in it.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal bool done;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private int _waitFrame;
        private double _waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            this.owner = owner;
            this.root = root;
            this.methodName = methodName;
            _stack.Push(root);
        }

        internal void Stop()
        {
            done = true;
            _stack.Clear();
        }

        /// <summary>Whether what it waits for is over; WaitForEndOfFrame is over only in the end-of-frame pass.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (done)
            {
                return false;
            }
            if (_wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (_wait is WaitForSeconds)
            {
                return Time.game + Time.Epsilon >= _waitUntil;
            }
            if (_wait is Coroutine other)
            {
                return other.done;
            }
            if (_wait is AsyncOperation operation)
            {
                return operation.isDone;
            }
            return Time.frameCount > _waitFrame;
        }

        /// <summary>Runs the routine up to its next yield.</summary>
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        done = true;
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = yielded;
                _waitFrame = Time.frameCount;
                if (yielded is WaitForSeconds seconds)
                {
                    _waitUntil = Time.game + seconds.seconds;
                }
                return;
            }
        }
    }
}
