using System;

// Stand-in for UnityEngine.AudioSource (Unity engine): no sound device; a played clip is printed
// to stdout ("Sound: name"), as OpenURL prints its address, and so are a clip's start and stop
// ("Sound: name (looping)", "Sound stopped: name").
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool loop;

        public bool isPlaying { get; private set; }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
            {
                Console.WriteLine("Sound: " + clip.name);
            }
        }

        public void Play()
        {
            isPlaying = true;
            if (clip != null)
            {
                Console.WriteLine("Sound: " + clip.name + (loop ? " (looping)" : string.Empty));
            }
        }

        public void Stop()
        {
            if (isPlaying && clip != null)
            {
                Console.WriteLine("Sound stopped: " + clip.name);
            }
            isPlaying = false;
        }
    }
}
