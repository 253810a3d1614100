using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IXBERO.Cloud
{
    /*
     * A Request that has a Result Value and an Error value.
     * When the Request is created the request auto-plays.
     */
    public class CloudRequest<TResult, TError> : CustomYieldInstruction
    {
        private TError _error;
        private TResult _result;

        private IEnumerator _routine;
        private CustomYieldInstruction _yieldable;

        public CloudRequest(IEnumerator coroutine)
        {
            // The coroutine starts inside the constructor, and Unity runs it up to its first yield
            // during that call, so the request may already be finished when the caller gets it.
            _routine = InternalRoutine(coroutine);
            _error = default(TError);
            _result = default(TResult);
            _yieldable = CloudRequestRunner.StartCoroutine(_routine);
        }

        /*
         * The result of the request, this is only valid when the `CloudRequest` yields `YieldResult<TResult>`.
         * It is an error to read this value before the request is completed!
         */
        public TResult Result
        {
            get
            {
                // Done only means the wrapped routine ended; if it ended without yielding a
                // YieldReturn, Result and Error both keep their default values.
                if (IsDone == false)
                {
                    throw new System.Exception(string.Format("{0}.Result was read before return value was set!", this));
                }
                return _result;
            }
        }

        /*
         * The error of the request, this is only valid when the `CloudRequest` yields a `YieldError<TError>`.
         * It is an error to read this value before the request is completed!
         */
        public TError Error
        {
            get
            {
                if (IsDone == false)
                {
                    throw new System.Exception(string.Format("{0}.Error was read before return error was set!", this));
                }
                return _error;
            }
        }

        /*
         * True if the operation has completed and `Result` / `Error` are valid.
         */
        public bool IsDone
        {
            get
            {
                return keepWaiting == false;
            }
        }

        /*
         * CustomYieldInstruction ( http://docs.unity3d.com/ScriptReference/CustomYieldInstruction.html ) override.
         */
        public override bool keepWaiting
        {
            get
            {
                return _yieldable.keepWaiting;
            }
        }

        // Internal routine that is being scheduled, this wrapper is responsible for updating the `Error` and `Result` with it's values.
        private IEnumerator InternalRoutine(IEnumerator coroutine)
        {
            while (coroutine.MoveNext())
            {
                // Only YieldReturn values are consumed here; anything else, null included, is
                // passed on to Unity to wait on.
                var returned = coroutine.Current as YieldReturn;
                if (returned != null)
                {
                    // The first YieldError or YieldResult ends the routine and the inner coroutine
                    // is never advanced again, so code after that yield in it does not run.
                    YieldError<TError> error = coroutine.Current as YieldError<TError>;
                    YieldResult<TResult> result = coroutine.Current as YieldResult<TResult>;
                    if (error != null)
                    {
                        _error = error.Value;
                        yield break;
                    }
                    else if (result != null)
                    {
                        _result = result.Value;
                        yield break;
                    }
                    else
                    {
                        // Any other YieldReturn, such as a YieldResult or YieldError whose type
                        // argument differs from TResult or TError, stops the routine with this
                        // exception.
                        throw new System.Exception(string.Format("Type missmatch! {0} returned a wrong value {1} to {2}!", coroutine, returned, this));
                    }
                }
                else
                {
                    yield return coroutine.Current;
                }
            }
        }

    }

    /// <summary>
    /// Marker base type: yielding any instance of it tells InternalRoutine that the inner coroutine
    /// has produced its outcome.
    /// </summary>
    public class YieldReturn {}

    /// <summary>
    /// Variant for requests that finish with only an error or with nothing; a YieldResult yielded
    /// here counts as a type mismatch.
    /// </summary>
    public class CloudRequest<TError> : CustomYieldInstruction
    {
        private TError _error;

        private IEnumerator _routine;
        private CustomYieldInstruction _yieldable;

        public CloudRequest(IEnumerator coroutine)
        {
            _routine = InternalRoutine(coroutine);
            _error = default(TError);
            _yieldable = CloudRequestRunner.StartCoroutine(_routine);
        }


        /*
         * The error of the request, this is only valid when the `CloudRequest` yields a `YieldError<TError>`.
         * It is an error to read this value before the request is completed!
         */
        public TError Error
        {
            get
            {
                if (IsDone == false)
                {
                    throw new System.Exception(string.Format("{0}.Error was read before return error was set!", this));
                }
                return _error;
            }
        }

        /*
         * True if the operation has completed and `Error` is valid.
         */
        public bool IsDone
        {
            get
            {
                return keepWaiting == false;
            }
        }

        /*
         * CustomYieldInstruction ( http://docs.unity3d.com/ScriptReference/CustomYieldInstruction.html ) override.
         */
        public override bool keepWaiting
        {
            get
            {
                return _yieldable.keepWaiting;
            }
        }

        // Internal routine that is being scheduled, this wrapper is responsible for updating the `Error` with it's value.
        private IEnumerator InternalRoutine(IEnumerator coroutine)
        {
            while (coroutine.MoveNext())
            {
                var returned = coroutine.Current as YieldReturn;
                if (returned != null)
                {
                    YieldError<TError> error = coroutine.Current as YieldError<TError>;
                    if (error != null)
                    {
                        _error = error.Value;
                        yield break;
                    }
                    else
                    {
                        throw new System.Exception(string.Format("Type missmatch! {0} returned a wrong value {1} to {2}!", coroutine, returned, this));
                    }
                }
                else
                {
                    yield return coroutine.Current;
                }
            }
        }
    }

    /*
     * A request that returned a value V.
     */
    public class YieldResult<T> : YieldReturn
    {
        public YieldResult(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }

    /*
     * A request that returned an error E.
     */
    public class YieldError<T> : YieldReturn
    {
        public YieldError(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }


    /*
     * Scheduler that manages executing coroutines.
     */
    public class CloudRequestRunner
    {
        private MonoBehaviour _executor;
        private string _executorName;
        /// <summary>
        /// Holds each IEnumerator from start until completion, so the same instance cannot be
        /// started twice at once.
        /// </summary>
        private HashSet<IEnumerator> _runningRoutines = new HashSet<IEnumerator>();
        private static CloudRequestRunner _instance;

        private CloudRequestRunner()
        {
            // Gives names like "__CloudRequestRunner4821"; the integer Random.Range excludes its
            // upper bound, so suffixes run from 1000 to 9998.
            _executorName = string.Format("__CloudRequestRunner{0}", UnityEngine.Random.Range(1000, 9999));
            CreateScheduleExecutor();
        }

        /// <summary>
        /// One runner is created on the first request and shared by every later one.
        /// </summary>
        public static CustomYieldInstruction StartCoroutine(IEnumerator routine)
        {
            if (_instance == null)
            {
                _instance = new CloudRequestRunner();
            }
            return _instance.StartRoutine(routine);
        }

        private CustomYieldInstruction StartRoutine(IEnumerator routine)
        {
            // A destroyed Unity object compares equal to null, so an executor whose GameObject is
            // gone gets rebuilt here.
            if (_executor == null)
            {
                CreateScheduleExecutor();
            }
            if (_executor != null)
            {
                if (_runningRoutines.Contains(routine))
                {
                    throw new System.Exception(string.Format(
                        "You are calling StartRoutine on a routine '{0}' that was already started.", routine));
                }
                _runningRoutines.Add(routine);

                return new CoroutineWapper(routine, this);
            }
            else
            {
                UnityEngine.Debug.LogError(string.Format("The schedule executor backing this scheduler is null! Can't start {0}", routine));
            }
            // Callers receive null when no executor could be created.
            return null;
        }

        private MonoBehaviour Executor
        {
            get
            {
                if (_executor == null)
                {
                    UnityEngine.Debug.LogError(string.Format("{0} is going to create a second GameObject to run coroutines! (Is the app quitting?) Any coroutines running before this may not have been completed! I hope you never see this error! :(", this));
                    CreateScheduleExecutor();
                    // The set is cleared together with the rebuild, because routines on the
                    // destroyed object will never report completion.
                    _runningRoutines.Clear();
                }
                return _executor;
            }
        }

        private bool IsSupportedYieldable(object yieldable)
        {
            // Unity treats a yielded null as a one-frame wait, so it counts as supported.
            return yieldable == null
                || yieldable is UnityEngine.WWW
                || yieldable is UnityEngine.YieldInstruction
                || yieldable is UnityEngine.CustomYieldInstruction;
        }

        private void CreateScheduleExecutor()
        {
            if (_executor == null)
            {
                // Find reuses an object that already has this name, so a rebuilt executor ends up
                // on the same GameObject.
                GameObject executorGO = UnityEngine.GameObject.Find(_executorName);
                if (executorGO == null)
                {
                    executorGO = new GameObject();
                    executorGO.name = _executorName;
                    // The executor and its coroutines survive scene loads.
                    GameObject.DontDestroyOnLoad(executorGO);
                }
                // Any MonoBehaviour already on the object can host the coroutines; one is added
                // only when none exists.
                _executor = executorGO.GetComponent<MonoBehaviour>();
                if (_executor == null)
                {
                    _executor = executorGO.AddComponent<CloudRequestRunnerMonoBehaviour>();
                }
            }
        }

        private void OnRoutineCompleted(IEnumerator routine)
        {
            _runningRoutines.Remove(routine);
        }

        /*
         * Wraps IEnumerator in a CustomYieldInstruction and checks for errors in it when enumerated.
         * User of this class can check if the routine is finished/running by calling keepWaiting.
         */
        private class CoroutineWapper : CustomYieldInstruction
        {
            private bool _isRunning;
            private IEnumerator _innerRoutine;
            private CloudRequestRunner _scheduler;
            private MonoBehaviour _executor;

            public CoroutineWapper(IEnumerator routine, CloudRequestRunner scheduler)
            {
                _scheduler = scheduler;
                _executor = _scheduler.Executor;
                _innerRoutine = routine;
                // Without an executor the flag stays false, so keepWaiting reports the routine as
                // done right away.
                if (_executor != null)
                {
                    // Set before StartCoroutine, because a routine that ends without yielding
                    // clears the flag inside that call; setting it afterwards would leave
                    // keepWaiting true forever.
                    _isRunning = true;
                    _executor.StartCoroutine(Routine(routine));
                }
            }

            public override bool keepWaiting
            {
                get
                {
                    return _isRunning;
                }
            }

            private IEnumerator Routine(IEnumerator routine)
            {
                try
                {
                    while (routine.MoveNext())
                    {
                        object yielded = routine.Current;
                        if (yielded != null && (_scheduler.IsSupportedYieldable(yielded) == false))
                        {
                            // Unsupported values only raise a warning and are still yielded to Unity.
                            UnityEngine.Debug.LogWarning(string.Format("The coroutine '{0}' yielded '{1}' which is not supported by '{2}'!", _innerRoutine, (yielded ?? "null"), _scheduler));
                        }
                        yield return yielded;
                    }
                }
                finally
                {
                    // Completion is reported before the flag clears, so the same routine can be
                    // started again by the time keepWaiting returns false; a routine that throws
                    // completes too.
                    _scheduler.OnRoutineCompleted(_innerRoutine);
                    _isRunning = false;
                }
            }
        }

        // Required because MonoBehaviour is an abstract class.
        private class CloudRequestRunnerMonoBehaviour : MonoBehaviour
        {
            public CloudRequestRunnerMonoBehaviour() {}
        }
    }
}
