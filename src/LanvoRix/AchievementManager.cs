using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// Holds the island's achievements and raises the events the HUD and the list popup follow.
    /// </summary>
    public class AchievementManager : MonoBehaviour
    {
        public event Action AchievementOrderChanged;
        public event Action<AchievementDefinition> AchievementShownChanged;
        public event Action<IEnumerable<AchievementDefinition>> AchievementsActiveChanged;

        public List<AchievementDefinition> Achievements { get; private set; } = new List<AchievementDefinition>();

        /// <summary>The achievements in the order the HUD and the list show them.</summary>
        public List<AchievementDefinition> SortedAchievements { get; protected set; } = new List<AchievementDefinition>();

        /// <summary>Takes over the definitions, so that their level and shown changes reach this manager.</summary>
        protected void SetAchievements(List<AchievementDefinition> achievements)
        {
            Achievements = achievements;
            foreach (AchievementDefinition achievement in achievements)
            {
                achievement.Manager = this;
            }
        }

        /// <summary>Called by AchievementDefinition.Add for each level its value reaches.</summary>
        protected internal virtual void OnLevelReached(AchievementDefinition achievement, int level)
        {
        }

        /// <summary>Called by AchievementDefinition.Add once the value has changed.</summary>
        protected internal virtual void OnValueChanged(AchievementDefinition achievement)
        {
        }

        /// <summary>Called when an achievement's Shown changes; raises AchievementShownChanged.</summary>
        protected internal virtual void OnShownChanged(AchievementDefinition achievement)
        {
            if (AchievementShownChanged != null)
            {
                AchievementShownChanged(achievement);
            }
        }

        protected void RaiseAchievementOrderChanged()
        {
            if (AchievementOrderChanged != null)
            {
                AchievementOrderChanged();
            }
        }

        protected void RaiseAchievementsActiveChanged(IEnumerable<AchievementDefinition> changed)
        {
            if (AchievementsActiveChanged != null)
            {
                AchievementsActiveChanged(changed);
            }
        }
    }
}
