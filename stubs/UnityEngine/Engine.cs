// Not Unity's: the host-facing side of the engine stand-in, for the host program and the tests to drive the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs what Unity's player would: scenes registered by name, one frame at a time on a
    /// simulated clock (Starts, Update, invokes, coroutines, LateUpdate, end of frame, destroys,
    /// scene loads), the app going to the background, quitting. Not part of Unity's API.
    /// </summary>
    public static class Engine
    {
        /// <summary>Game time one frame moves the clock by (before timeScale).</summary>
        public const float FrameStep = 1f / 30f;

        private static bool paused;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static string pendingScene;
        internal static AsyncOperation pendingLoad;
        internal static bool quitPending;
        private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        private static string s_dataPath;

        /// <summary>Folder of Application.persistentDataPath and of the PlayerPrefs file.</summary>
        public static string DataPath
        {
            get { return s_dataPath; }
            set
            {
                s_dataPath = value;
                PlayerPrefs.Unload();
            }
        }

        /// <summary>Set once the app has quit (Application.Quit or Quit); frames then do nothing.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>Raised at the end of each frame, before destroys (for stand-ins with per-frame state).</summary>
        internal static event Action FrameEnded;

        /// <summary>Every game object in the scene (not prefabs), active or not, in creation order.</summary>
        public static GameObject[] AllObjects
        {
            get { return objects.FindAll(go => !go.destroyed && !go.transform.root.gameObject.isPrefab).ToArray(); }
        }

        /// <summary>What SceneManager.LoadScene(name) builds after the old scene's objects are gone.</summary>
        public static void RegisterScene(string name, Action build)
        {
            s_scenes[name] = build;
        }

        /// <summary>
        /// A root game object outside the scene, to fill and then Instantiate: it and its children
        /// are never active (no messages), Find does not see them, scene loads keep them. Parent
        /// children to it before adding their components.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject prefab = new GameObject(name);
            prefab.isPrefab = true;
            return prefab;
        }

        /// <summary>Runs one frame of FrameStep.</summary>
        public static void Frame()
        {
            Frame(FrameStep);
        }

        /// <summary>
        /// Runs frames until that many seconds of unscaled time have passed; waits over a minute
        /// use frames of one second. Stops early when the app quits. While the app is in the
        /// background no frame runs: only the real-time clock moves.
        /// </summary>
        public static void Run(float seconds)
        {
            if (paused)
            {
                Time.unscaled += seconds;
                return;
            }
            float step = seconds > 60f ? 1f : FrameStep;
            double end = Time.unscaled + seconds;
            while (!QuitRequested && Time.unscaled + Time.Epsilon < end)
            {
                Frame(step);
            }
        }

        /// <summary>The app goes to the background (true) or comes back (false): OnApplicationPause to every script.</summary>
        public static void Pause(bool paused)
        {
            Engine.paused = paused;
            foreach (MonoBehaviour behaviour in Woken())
            {
                behaviour.Send("OnApplicationPause", paused);
            }
        }

        /// <summary>The player quits: OnApplicationQuit to every script, then every object is destroyed.</summary>
        public static void Quit()
        {
            if (QuitRequested)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in Woken())
            {
                behaviour.Send("OnApplicationQuit");
            }
            DestroyAll(false);
            QuitRequested = true;
        }

        /// <summary>Back to a fresh start: every object (prefabs too) destroyed, scenes, timers, log handlers and PlayerPrefs cache dropped, clock at 0.</summary>
        public static void Reset()
        {
            paused = false;
            DestroyAll(true);
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            invokes.Clear();
            pendingDestroy.Clear();
            s_scenes.Clear();
            pendingScene = null;
            pendingLoad = null;
            quitPending = false;
            QuitRequested = false;
            Time.game = 0;
            Time.unscaled = 0;
            Time.levelLoaded = 0;
            Time.deltaTime = 0f;
            Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Application.ClearHandlers();
            PlayerPrefs.Unload();
        }

        private static void Frame(float step)
        {
            if (QuitRequested)
            {
                return;
            }
            LoadPendingScene();
            Time.frameCount++;
            Time.unscaledDeltaTime = step;
            Time.deltaTime = step * Time.timeScale;

            MonoBehaviour[] present = behaviours.ToArray();
            foreach (MonoBehaviour behaviour in present)
            {
                if (behaviour.live && !behaviour.started)
                {
                    behaviour.started = true;
                    if (behaviour.Send("Start") is System.Collections.IEnumerator routine)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
            foreach (MonoBehaviour behaviour in present)
            {
                if (behaviour.live && behaviour.started)
                {
                    behaviour.Send("Update");
                }
            }
            RunInvokes();
            RunRoutines(false);
            foreach (MonoBehaviour behaviour in present)
            {
                if (behaviour.live && behaviour.started)
                {
                    behaviour.Send("LateUpdate");
                }
            }
            RunRoutines(true);
            FrameEnded?.Invoke();
            DestroyPending();
            AdvanceLoad();
            LoadPendingScene();
            if (quitPending)
            {
                Quit();
            }
            Time.game += Time.deltaTime;
            Time.unscaled += step;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeatRate)
        {
            if (MonoBehaviour.FindMethod(owner.GetType(), method, false) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            invokes.Add(new Invocation { owner = owner, method = method, time = Time.game + time, repeatRate = repeatRate });
        }

        private static void RunInvokes()
        {
            foreach (Invocation invoke in invokes.ToArray())
            {
                if (invoke.owner.destroyed)
                {
                    invokes.Remove(invoke);
                }
                else if (invoke.time <= Time.game + Time.Epsilon)
                {
                    if (invoke.repeatRate > 0f)
                    {
                        invoke.time += invoke.repeatRate;
                    }
                    else
                    {
                        invokes.Remove(invoke);
                    }
                    invoke.owner.Send(invoke.method);
                }
            }
        }

        private static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine routine in routines.ToArray())
            {
                if (!routine.done && (routine.owner.destroyed || !routine.owner.gameObject.activeInHierarchy))
                {
                    routine.Stop();
                }
                if (routine.Ready(endOfFrame))
                {
                    routine.Step();
                }
            }
            routines.RemoveAll(r => r.done);
        }

        /// <summary>Destroys now what Destroy asked for this frame (and what their OnDestroy asks for).</summary>
        private static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object target in batch)
                {
                    DestroyNow(target);
                }
            }
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            if (target is GameObject go)
            {
                if ((object)go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                DisableTree(go);
                DestroyTree(go);
            }
            else if (target is Transform)
            {
                Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead.");
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    Finish(behaviour, true);
                }
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
            else
            {
                target.destroyed = true;
            }
        }

        private static void DisableTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour behaviour)
                {
                    Finish(behaviour, false);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DisableTree(child.gameObject);
            }
        }

        /// <summary>
        /// OnDestroy reaches the whole tree before any of it counts as destroyed, so a child's
        /// OnDestroy still finds the components of its parents, as in Unity.
        /// </summary>
        private static void DestroyTree(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            Collect(go, tree);
            foreach (GameObject part in tree)
            {
                foreach (Component c in part.components.ToArray())
                {
                    if (c is MonoBehaviour behaviour && !behaviour.destroyed)
                    {
                        SendDestroy(behaviour);
                    }
                }
            }
            foreach (GameObject part in tree)
            {
                foreach (Component c in part.components)
                {
                    c.destroyed = true;
                }
                part.destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                Collect(child.gameObject, tree);
            }
        }

        /// <summary>OnDisable if it was live, stops its coroutines and invokes; then OnDestroy if it had woken.</summary>
        private static void Finish(MonoBehaviour behaviour, bool destroy)
        {
            if (behaviour.live)
            {
                behaviour.live = false;
                behaviour.Send("OnDisable");
            }
            if (destroy && !behaviour.destroyed)
            {
                SendDestroy(behaviour);
                behaviour.destroyed = true;
            }
        }

        private static void SendDestroy(MonoBehaviour behaviour)
        {
            behaviour.StopAllCoroutines();
            behaviour.CancelInvoke();
            if (behaviour.awoken)
            {
                behaviour.Send("OnDestroy");
            }
        }

        private static void DestroyAll(bool prefabsToo)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && (object)go.transform.parent == null && (prefabsToo || !go.isPrefab))
                {
                    DestroyNow(go);
                }
            }
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        /// <summary>The scripts that get app-wide messages: those that have woken and are on active objects.</summary>
        private static List<MonoBehaviour> Woken()
        {
            return behaviours.FindAll(b => b.awoken && !b.destroyed && b.gameObject.activeInHierarchy);
        }

        /// <summary>An async load climbs to 0.9 in three frames, then loads once allowSceneActivation is set.</summary>
        private static void AdvanceLoad()
        {
            AsyncOperation load = pendingLoad;
            if (load == null)
            {
                return;
            }
            if (load.progress < 0.9f)
            {
                load.progress = Math.Min(0.9f, load.progress + 0.3f);
            }
            else if (load.allowSceneActivation)
            {
                pendingLoad = null;
                LoadScene(load.scene);
                load.progress = 1f;
                load.isDone = true;
            }
        }

        private static void LoadPendingScene()
        {
            string scene = pendingScene;
            if (scene != null)
            {
                pendingScene = null;
                LoadScene(scene);
            }
        }

        /// <summary>Destroys every root object not kept by DontDestroyOnLoad, then builds the scene.</summary>
        private static void LoadScene(string scene)
        {
            if (!s_scenes.TryGetValue(scene, out Action build))
            {
                Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            DestroyPending();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && !go.keep && !go.isPrefab && (object)go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            DestroyPending();
            Time.levelLoaded = Time.game;
            build();
        }

        /// <summary>A pending Invoke or InvokeRepeating.</summary>
        internal sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double time;
            internal float repeatRate;
        }
    }
}
