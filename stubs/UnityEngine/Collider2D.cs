// Stand-in for UnityEngine.Collider2D (Unity engine): keeps its settings; no physics runs.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }
}
