using System;

// Stand-in for UnityEngine.AudioSource (Unity engine): no sound device; a played clip is printed
// to stdout ("Sound: name"), as OpenURL prints its address.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
            {
                Console.WriteLine("Sound: " + clip.name);
            }
        }
    }
}
