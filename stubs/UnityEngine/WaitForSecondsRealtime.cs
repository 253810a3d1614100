// Stand-in for UnityEngine.WaitForSecondsRealtime (Unity engine): a coroutine waits this much unscaled time.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly double _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.unscaled + time;
        }

        public override bool keepWaiting
        {
            get { return Time.unscaled + Time.Epsilon < _until; }
        }
    }
}
