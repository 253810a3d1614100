// Stand-in for UnityEngine.Animation (Unity engine): records the clip played; clips have a stored length (0 unless set).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        private List<AnimationState> _states = new List<AnimationState>();
        private string _playing;

        /// <summary>The state of the named clip, made (with length 0) the first time it is asked for.</summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState state = _states.Find(s => s.name == name);
                if (state == null)
                {
                    state = new AnimationState(name);
                    _states.Add(state);
                }
                return state;
            }
        }

        /// <summary>Records the clip as the one playing; nothing moves.</summary>
        public bool Play(string animation)
        {
            _playing = animation;
            return true;
        }
    }
}
