// Stand-in for UnityEngine.Texture (Unity engine): a blank placeholder image; nothing is drawn.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
