// Stand-in for UnityEngine.AudioClip (Unity engine): a blank placeholder sound that keeps its name.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        /// <summary>A silent clip of that name (Unity fills one with samples; here there are none).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            return clip;
        }
    }
}
