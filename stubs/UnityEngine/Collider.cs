// Stand-in for UnityEngine.Collider (Unity engine): a 3D collider's box; no physics runs.
namespace UnityEngine
{
    public class Collider : Component
    {
        /// <summary>World box of the collider; a plain collider has no size and sits at its transform's position.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }
}
