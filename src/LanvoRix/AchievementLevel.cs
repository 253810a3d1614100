using System;

namespace LanvoRix
{
    /// <summary>
    /// One step of an achievement: the progress it takes and what reaching it pays.
    /// </summary>
    [Serializable]
    public class AchievementLevel
    {
        /// <summary>Unscaled progress value at which this level is reached.</summary>
        public float Target;
        public Currencies Reward = new Currencies();
    }
}
