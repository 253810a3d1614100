using System;

namespace LanvoRix
{
    /// <summary>
    /// An integer cell coordinate on the isometric grid. Negative coordinates are invalid.
    /// </summary>
    public struct GridIndex : IEquatable<GridIndex>
    {
        /// <summary>
        /// The index of no cell.
        /// </summary>
        public static readonly GridIndex invalid = new GridIndex(-1, -1);

        public int u;
        public int v;

        public GridIndex(int u, int v)
        {
            this.u = u;
            this.v = v;
        }

        /// <summary>
        /// The cell that contains the point.
        /// </summary>
        public GridIndex(GridPoint point)
        {
            u = (int)Math.Floor(point.u);
            v = (int)Math.Floor(point.v);
        }

        public bool isInvalid
        {
            get { return u < 0 || v < 0; }
        }

        public bool Equals(GridIndex other)
        {
            return u == other.u && v == other.v;
        }

        public override bool Equals(object obj)
        {
            return obj is GridIndex && Equals((GridIndex)obj);
        }

        public override int GetHashCode()
        {
            return (u * 397) ^ v;
        }

        public static bool operator ==(GridIndex a, GridIndex b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(GridIndex a, GridIndex b)
        {
            return !a.Equals(b);
        }

        public override string ToString()
        {
            return "(" + u + ", " + v + ")";
        }
    }
}
