using System.Collections.Generic;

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

        private int currentHappiness;

        public virtual int Happiness
        {
            get { return currentHappiness; }
            protected set { currentHappiness = value; }
        }

        /// <summary>
        /// The happiness added on top of Happiness once the building reaches toLevel; none here,
        /// the game's buildings set their own.
        /// </summary>
        protected virtual int UpgradeHappiness(int toLevel)
        {
            return 0;
        }

        /// <summary>
        /// A finished building gives its base happiness.
        /// </summary>
        protected override void OnConstructionCompleted()
        {
            base.OnConstructionCompleted();
            Happiness = baseHappinessValue;
        }

        protected override void OnUpgradeCompleted(double upgradedTime)
        {
            base.OnUpgradeCompleted(upgradedTime);
            Happiness += UpgradeHappiness(CurrentLevel);
        }

        /// <summary>
        /// A building being demolished takes its happiness away.
        /// </summary>
        protected override void OnDemolishStarted()
        {
            base.OnDemolishStarted();
            Happiness = 0;
        }

        protected override void OnSerialize(Dictionary<string, object> values)
        {
            base.OnSerialize(values);
            values["happiness"] = currentHappiness;
        }

        /// <summary>
        /// Sets the field directly, so loading adds nothing to the game state's happiness.
        /// </summary>
        protected override void OnDeserialize(Dictionary<string, object> values)
        {
            base.OnDeserialize(values);
            if (values.ContainsKey("happiness"))
            {
                currentHappiness = (int)values["happiness"];
            }
        }
    }
}
