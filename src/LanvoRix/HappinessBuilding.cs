using System;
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
        /// The happiness added on top of Happiness once the building reaches toLevel.
        /// </summary>
        protected virtual int UpgradeHappiness(int toLevel)
        {
            throw new NotImplementedException();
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
