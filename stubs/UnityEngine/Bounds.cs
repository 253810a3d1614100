// Stand-in for UnityEngine.Bounds (Unity engine): an axis-aligned box from a centre and a size.
namespace UnityEngine
{
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 center { get; set; }

        public Vector3 size { get; set; }

        public Vector3 min
        {
            get { return new Vector3(center.x - size.x * 0.5f, center.y - size.y * 0.5f, center.z - size.z * 0.5f); }
        }

        public Vector3 max
        {
            get { return new Vector3(center.x + size.x * 0.5f, center.y + size.y * 0.5f, center.z + size.z * 0.5f); }
        }

        /// <summary>True when the boxes overlap or touch on all three axes.</summary>
        public bool Intersects(Bounds other)
        {
            Vector3 aMin = min;
            Vector3 aMax = max;
            Vector3 bMin = other.min;
            Vector3 bMax = other.max;
            return aMin.x <= bMax.x && aMax.x >= bMin.x
                && aMin.y <= bMax.y && aMax.y >= bMin.y
                && aMin.z <= bMax.z && aMax.z >= bMin.z;
        }

        public override string ToString()
        {
            return string.Format("Center: {0}, Extents: {1}", center, size * 0.5f);
        }
    }
}
