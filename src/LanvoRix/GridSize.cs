/*
 * A footprint size in whole cells along u and v, compared by value; GridTile.size builds one from
 * gridSizeU and gridSizeV before mirroring.
 */
using System;

namespace LanvoRix
{
    /// <summary>
    /// A footprint in cells along u and v.
    /// </summary>
    public struct GridSize : IEquatable<GridSize>
    {
        public int u;
        public int v;

        public GridSize(int u, int v)
        {
            this.u = u;
            this.v = v;
        }

        public bool Equals(GridSize other)
        {
            return u == other.u && v == other.v;
        }

        public override bool Equals(object obj)
        {
            return obj is GridSize && Equals((GridSize)obj);
        }

        /// <summary>
        /// Scaling u by 397 before the xor keeps swapped footprints apart: 2x3 hashes to 794 ^ 3 =
        /// 793, while 3x2 hashes to 1191 ^ 2 = 1189.
        /// </summary>
        public override int GetHashCode()
        {
            return (u * 397) ^ v;
        }

        public static bool operator ==(GridSize a, GridSize b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(GridSize a, GridSize b)
        {
            return !a.Equals(b);
        }

        /// <summary>
        /// Footprint u 2, v 3 prints as "2x3".
        /// </summary>
        public override string ToString()
        {
            return u + "x" + v;
        }
    }
}
