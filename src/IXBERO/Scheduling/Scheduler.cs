using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

namespace IXBERO.Scheduling
{
    /// <summary>
    /// Runs routines on game time (Timing.time). A routine may yield a boxed double, the absolute
    /// Timing.time to go on at; another IEnumerator, which runs nested (started at once) until it
    /// ends or is stopped; or anything else (null), to go on next frame.
    /// </summary>
    public class Scheduler : SingletonMonobehaviour<Scheduler>
    {
        private class Routine
        {
            public readonly List<IEnumerator> Stack = new List<IEnumerator>();
            public GameObject Owner;
            public bool Owned;
            public double WakeTime;
            public int YieldFrame;
            public bool Stepping;
            public bool Done;
        }

        private readonly List<Routine> _routines = new List<Routine>();

        /// <summary>
        /// Counts frames, moved on in LateUpdate, so a routine that yields null goes on next frame.
        /// </summary>
        private int _frame;

        public void StartRoutine(IEnumerator routine)
        {
            StartRoutine(routine, null);
        }

        /// <summary>
        /// Runs routine at once up to its first wait. With an owner, the routine ends when the owner
        /// is destroyed.
        /// </summary>
        public void StartRoutine(IEnumerator routine, GameObject owner)
        {
            var running = new Routine { Owner = owner, Owned = owner != null };
            running.Stack.Add(routine);
            _routines.Add(running);
            Step(running);
        }

        /// <summary>
        /// Ends routine, whether started or nested. When it ran nested, the routine that yielded it
        /// goes on at once.
        /// </summary>
        public void StopRoutine(IEnumerator routine)
        {
            var running = Find(routine);
            if (running == null)
            {
                return;
            }
            var index = running.Stack.IndexOf(routine);
            running.Stack.RemoveRange(index, running.Stack.Count - index);
            if (running.Stack.Count == 0)
            {
                running.Done = true;
            }
            else if (!running.Stepping)
            {
                Step(running);
            }
        }

        /// <summary>
        /// Seconds until the time that routine is waiting on (its Current), or 0 when it is not
        /// running or not waiting on a time.
        /// </summary>
        public static double TimeLeft(IEnumerator routine)
        {
            var scheduler = InstanceIfAvailable;
            if (routine == null || scheduler == null || scheduler.Find(routine) == null)
            {
                return 0;
            }
            return routine.Current is double until ? Math.Max(0, until - Timing.time) : 0;
        }

        private Routine Find(IEnumerator routine)
        {
            foreach (var running in _routines)
            {
                if (Alive(running) && running.Stack.Contains(routine))
                {
                    return running;
                }
            }
            return null;
        }

        private void Update()
        {
            var now = Timing.time;
            foreach (var running in _routines.ToArray())
            {
                if (!Alive(running) || running.Stepping)
                {
                    continue;
                }
                var ready = double.IsNaN(running.WakeTime) ? running.YieldFrame < _frame : now >= running.WakeTime;
                if (ready)
                {
                    Step(running);
                }
            }
            _routines.RemoveAll(running => running.Done);
        }

        /// <summary>
        /// False once the routine has ended or its owner is destroyed (which ends it).
        /// </summary>
        private static bool Alive(Routine running)
        {
            if (!running.Done && running.Owned && running.Owner == null)
            {
                running.Stack.Clear();
                running.Done = true;
            }
            return !running.Done;
        }

        private void LateUpdate()
        {
            _frame++;
        }

        /// <summary>
        /// Moves the innermost enumerator on until the routine waits or ends.
        /// </summary>
        private void Step(Routine running)
        {
            running.Stepping = true;
            try
            {
                while (running.Stack.Count > 0)
                {
                    var top = running.Stack[running.Stack.Count - 1];
                    bool more;
                    try
                    {
                        more = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        running.Stack.Clear();
                        break;
                    }
                    if (running.Stack.Count == 0 || !ReferenceEquals(running.Stack[running.Stack.Count - 1], top))
                    {
                        // top was stopped while it ran; what is left goes on.
                        continue;
                    }
                    if (!more)
                    {
                        running.Stack.RemoveAt(running.Stack.Count - 1);
                        continue;
                    }
                    var yielded = top.Current;
                    if (yielded is IEnumerator nested)
                    {
                        running.Stack.Add(nested);
                        continue;
                    }
                    running.WakeTime = yielded is double until ? until : double.NaN;
                    running.YieldFrame = _frame;
                    return;
                }
                running.Done = true;
            }
            finally
            {
                running.Stepping = false;
            }
        }
    }
}
