using System;
using UnityEngine;

namespace LanvoRix
{
    public static class Extensions
    {
        /// <summary>
        /// Seconds left, rounded up, in its two largest units: "2d 03h", "1h 05m", "5m 03s",
        /// "12s". Zero or less gives "0s".
        /// </summary>
        public static string TimeLeftString(this double seconds)
        {
            long total = seconds > 0 ? (long)Math.Ceiling(seconds) : 0;
            long days = total / 86400;
            long hours = total / 3600 % 24;
            long minutes = total / 60 % 60;
            long secs = total % 60;
            if (days > 0)
            {
                return string.Format("{0}d {1:00}h", days, hours);
            }
            if (hours > 0)
            {
                return string.Format("{0}h {1:00}m", hours, minutes);
            }
            if (minutes > 0)
            {
                return string.Format("{0}m {1:00}s", minutes, secs);
            }
            return string.Format("{0}s", secs);
        }

        /// <summary>
        /// Makes child a child of parent, placed at the parent's origin; the alignment is carried
        /// by the child's own sprite pivot.
        /// </summary>
        public static void AttachChildTransform(this GameObject parent, GameObject child, SpriteAlignment alignment)
        {
            child.transform.parent = parent.transform;
            child.transform.localPosition = Vector3.zero;
        }
    }
}
