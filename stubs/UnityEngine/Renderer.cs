// Stand-in for UnityEngine.Renderer (Unity engine): keeps enabled and material; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        /// <summary>Whether it would be drawn; true unless set.</summary>
        public bool enabled { get; set; } = true;

        public Material material { get; set; }

        /// <summary>World box of what is drawn; a plain renderer has no size and sits at its transform's position.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }
}
