// Stand-in for UnityEngine.Time (Unity engine): the simulated clock that Engine.Frame moves.
namespace UnityEngine
{
    /// <summary>Each frame moves the clock by a fixed step without sleeping; timeScale scales game time.</summary>
    public static class Time
    {
        /// <summary>Slack for float steps adding up to a wait's end.</summary>
        internal const double Epsilon = 1e-6;

        internal static double game;
        internal static double unscaled;
        internal static double levelLoaded;

        /// <summary>Game (scaled) time at the start of this frame, in seconds.</summary>
        public static float time
        {
            get { return (float)game; }
        }

        public static float deltaTime { get; internal set; }

        public static float unscaledTime
        {
            get { return (float)unscaled; }
        }

        public static float unscaledDeltaTime { get; internal set; }

        /// <summary>Unscaled simulated time since the engine started.</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)unscaled; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(game - levelLoaded); }
        }

        public static int frameCount { get; internal set; }

        public static float timeScale { get; set; } = 1f;
    }
}
