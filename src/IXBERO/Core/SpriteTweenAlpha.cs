using UnityEngine;

namespace IXBERO.Core
{
    /// <summary>
    /// An alpha tween for a SpriteRenderer. Tweens jump to their end: PlayForward sets the end
    /// alpha at once.
    /// </summary>
    public class SpriteTweenAlpha : MonoBehaviour
    {
        /// <summary>
        /// The renderer to fade; the one on this object when not set.
        /// </summary>
        public SpriteRenderer target;

        public float to;

        public void PlayForward()
        {
            SpriteRenderer spriteRenderer = target != null ? target : GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                Color color = spriteRenderer.color;
                color.a = to;
                spriteRenderer.color = color;
            }
        }
    }
}
