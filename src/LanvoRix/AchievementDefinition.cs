using System;
using System.Collections.Generic;

namespace LanvoRix
{
    /// <summary>
    /// A progress counter with ascending levels. Level is the index of the next level to reach,
    /// so Level equal to Levels.Count means every level is done.
    /// </summary>
    [Serializable]
    public class AchievementDefinition
    {
        /// <summary>Name of the CIGEnums.AchievementType value this achievement stands for.</summary>
        public string Key;
        public string SpriteName;
        /// <summary>Localization keys of the title, with a {0} for the target.</summary>
        public string TitleSingular;
        public string TitlePlural;
        /// <summary>Factor from the stored value and targets to the shown ones.</summary>
        public float Scale = 1f;
        /// <summary>Levels in ascending order of target.</summary>
        public List<AchievementLevel> Levels = new List<AchievementLevel>();

        /// <summary>The manager told about level and shown changes; set by AchievementManager.</summary>
        internal AchievementManager Manager;

        private bool shown;

        public float Value { get; set; }

        public bool IsActive { get; set; }

        public float ScaledValue
        {
            get { return Value * Scale; }
        }

        /// <summary>Number of levels whose target the value has reached.</summary>
        public int Level
        {
            get
            {
                int level = 0;
                while (level < Levels.Count && Value >= Levels[level].Target)
                {
                    level++;
                }
                return level;
            }
        }

        public bool Completed
        {
            get { return Level >= Levels.Count; }
        }

        /// <summary>Setting a different value tells the manager, which raises AchievementShownChanged.</summary>
        public bool Shown
        {
            get { return shown; }
            set
            {
                if (shown == value)
                {
                    return;
                }
                shown = value;
                if (Manager != null)
                {
                    Manager.OnShownChanged(this);
                }
            }
        }

        public float ScaledTarget(int level)
        {
            return Levels[level].Target * Scale;
        }

        /// <summary>The level at that index, or null when there is none.</summary>
        public AchievementLevel GetLevel(int level)
        {
            if (level < 0 || level >= Levels.Count)
            {
                return null;
            }
            return Levels[level];
        }

        /// <summary>Adds to the value and tells the manager of each level reached by it, then of the change.</summary>
        public void Add(int n)
        {
            int oldLevel = Level;
            Value += n;
            int newLevel = Level;
            if (Manager != null)
            {
                for (int level = oldLevel; level < newLevel; level++)
                {
                    Manager.OnLevelReached(this, level);
                }
                Manager.OnValueChanged(this);
            }
        }
    }
}
