// Stand-in for UnityEngine.AudioClip (Unity engine): a blank placeholder sound; nothing is played.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }
}
