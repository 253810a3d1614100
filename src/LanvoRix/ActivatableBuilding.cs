using CIGEnums;
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// A building that may have to be activated before it works: activation is its upgrade from
    /// level 0 to level 1 (costing activationCost and taking activationTime seconds in the buildings
    /// that say so), and only then is it offered real upgrades.
    /// </summary>
    public class ActivatableBuilding : UpgradableBuilding
    {
        public bool activatable;
        public Currencies activationCost;

        /// <summary>
        /// Seconds the activation takes.
        /// </summary>
        public int activationTime;

        public GameObject activateHintIconPrefab;

        private const string ActivateHintIconKey = "ActivateHint";

        /// <summary>
        /// A building that needs no activation counts as activated; the others are once they are
        /// past level 0.
        /// </summary>
        public bool Activated
        {
            get { return !activatable || CurrentLevel > 0; }
        }

        public virtual bool CanActivate
        {
            get { return activatable && !Activated; }
        }

        /// <summary>
        /// Shows the activation hint over the building while it can be activated, and removes it
        /// otherwise.
        /// </summary>
        protected void UpdateActivateHintIcon()
        {
            if (CanActivate && state == BuildingState.Normal)
            {
                GridTileIcon.Instance(this).SetIcon(ActivateHintIconKey, BuildingIcon.Idle, activateHintIconPrefab);
            }
            else
            {
                GridTileIcon.Instance(this).RemoveIcon(ActivateHintIconKey);
            }
        }

        /// <summary>
        /// The activation takes activationTime; later upgrades take their own time.
        /// </summary>
        public override int UpgradeTime
        {
            get { return CanActivate ? activationTime : base.UpgradeTime; }
        }

        protected override void OnConstructionCompleted()
        {
            base.OnConstructionCompleted();
            UpdateActivateHintIcon();
        }

        protected override void OnDeserialized()
        {
            base.OnDeserialized();
            if (this != null)
            {
                UpdateActivateHintIcon();
            }
        }

        protected override void OnUpgradeCompleted(double upgradedTime)
        {
            base.OnUpgradeCompleted(upgradedTime);
            UpdateActivateHintIcon();
        }
    }
}
