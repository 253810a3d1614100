// Stand-in for UnityEngine.AsyncOperation (Unity engine): a scene load that finishes over frames.
namespace UnityEngine
{
    /// <summary>progress climbs to 0.9 over a few frames; the scene then activates once allowSceneActivation is true.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;

        public float progress { get; internal set; }

        public bool isDone { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }
}
