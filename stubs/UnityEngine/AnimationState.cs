// Stand-in for UnityEngine.AnimationState (Unity engine): a clip's name and length in seconds (the host may set the length).
using System;

namespace UnityEngine
{
    [Serializable]
    public sealed class AnimationState
    {
        internal AnimationState(string name)
        {
            this.name = name;
        }

        public string name { get; private set; }

        public float length { get; set; }
    }
}
