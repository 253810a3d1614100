using System;

namespace LanvoRix
{
    /// <summary>
    /// A building that adds to the city's happiness, more with each level.
    /// </summary>
    public class HappinessBuilding : ActivatableBuilding
    {
        /// <summary>
        /// The happiness the building gives at its first level (negative for a nuisance).
        /// </summary>
        public int baseHappinessValue;

        public virtual int Happiness { get; protected set; }

        /// <summary>
        /// The happiness added on top of Happiness once the building reaches toLevel.
        /// </summary>
        protected virtual int UpgradeHappiness(int toLevel)
        {
            throw new NotImplementedException();
        }
    }
}
