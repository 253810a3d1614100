using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// The tint drawn over grid elements (GridElement.Color).
    /// </summary>
    public static class GridOverlay
    {
        /// <summary>
        /// No overlay.
        /// </summary>
        public static readonly Color TransparentColor = new Color(0f, 0f, 0f, 0f);
    }
}
