// Stand-in for UnityEngine.ParticleSystem (Unity engine): keeps whether it emits; nothing is drawn.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool _emissionEnabled = true;

        /// <summary>A handle on this system's emission: setting enabled on a copy changes the system, as in Unity.</summary>
        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get { return _system._emissionEnabled; }
                set { _system._emissionEnabled = value; }
            }
        }
    }
}
