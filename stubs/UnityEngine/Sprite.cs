// Stand-in for UnityEngine.Sprite (Unity engine): a blank placeholder image that keeps its name and size.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        /// <summary>The area of the sprite's texture, in pixels; its width and height are the sprite's size.</summary>
        public Rect rect { get; private set; }

        /// <summary>A placeholder sprite of that name and area (Unity builds sprites from a texture; here there is none).</summary>
        public static Sprite Create(string name, Rect rect)
        {
            Sprite sprite = new Sprite();
            sprite.name = name;
            sprite.rect = rect;
            return sprite;
        }
    }
}
