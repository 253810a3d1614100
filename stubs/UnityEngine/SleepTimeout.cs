// Stand-in for UnityEngine.SleepTimeout (Unity engine): special values for Screen.sleepTimeout.
namespace UnityEngine
{
    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
    }
}
