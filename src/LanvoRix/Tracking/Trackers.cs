using System.Linq;
using IXBERO.Core;

namespace LanvoRix.Tracking
{
    /// <summary>
    /// Hands each event once to every tracker the game interface provides.
    /// </summary>
    public class Trackers : Singleton<Trackers>
    {
        /// <summary>
        /// A tracker listed twice gets the event once; without a registered game interface the
        /// event goes nowhere.
        /// </summary>
        public void Track(TrackingEvent trackingEvent)
        {
            IGameInterface gameInterface = ServiceLocator.Find<IGameInterface>();
            if (gameInterface == null)
            {
                return;
            }
            foreach (ITracker tracker in gameInterface.GetProviders<ITracker>().Where(t => t != null).Distinct())
            {
                tracker.Track(trackingEvent);
            }
        }
    }
}
