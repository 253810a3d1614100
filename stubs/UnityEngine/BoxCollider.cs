// Stand-in for UnityEngine.BoxCollider (Unity engine): keeps its size; bounds are that size at the transform's position.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; }

        public override Bounds bounds
        {
            get { return new Bounds(transform.position, size); }
        }
    }
}
