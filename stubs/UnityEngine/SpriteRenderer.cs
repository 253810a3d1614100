// Stand-in for UnityEngine.SpriteRenderer (Unity engine): keeps its sprite and colour; bounds come from position and sprite size.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        /// <summary>Tint of the sprite; white unless set.</summary>
        public Color color { get; set; } = Color.white;

        /// <summary>Centred on the transform's position, as wide and high as the sprite's rect (no sprite: no size).</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.zero;
                if (sprite != null)
                {
                    size = new Vector3(sprite.rect.width, sprite.rect.height, 0f);
                }
                return new Bounds(transform.position, size);
            }
        }
    }
}
