// Stand-in for UnityEngine.Rigidbody2D (Unity engine): keeps its settings; no physics runs.
namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public bool isKinematic { get; set; }
    }
}
