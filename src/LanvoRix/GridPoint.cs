using System;

namespace LanvoRix
{
    /// <summary>
    /// A continuous position on the isometric grid; cell (u, v) spans u..u+1 and v..v+1.
    /// </summary>
    public struct GridPoint : IEquatable<GridPoint>
    {
        public float u;
        public float v;

        public GridPoint(float u, float v)
        {
            this.u = u;
            this.v = v;
        }

        /// <summary>
        /// The cell's corner with the lowest u and v.
        /// </summary>
        public GridPoint(GridIndex index) : this(index, false)
        {
        }

        /// <summary>
        /// The cell's centre when center is true, else its corner with the lowest u and v.
        /// </summary>
        public GridPoint(GridIndex index, bool center)
        {
            float offset = center ? 0.5f : 0f;
            u = index.u + offset;
            v = index.v + offset;
        }

        public bool Equals(GridPoint other)
        {
            return u == other.u && v == other.v;
        }

        public override bool Equals(object obj)
        {
            return obj is GridPoint && Equals((GridPoint)obj);
        }

        public override int GetHashCode()
        {
            return (u.GetHashCode() * 397) ^ v.GetHashCode();
        }

        public static bool operator ==(GridPoint a, GridPoint b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(GridPoint a, GridPoint b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return "(" + u + ", " + v + ")";
        }
    }
}
