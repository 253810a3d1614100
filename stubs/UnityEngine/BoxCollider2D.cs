// Stand-in for UnityEngine.BoxCollider2D (Unity engine): a 2D box collider; no physics runs.
namespace UnityEngine
{
    public sealed class BoxCollider2D : Collider2D
    {
    }
}
