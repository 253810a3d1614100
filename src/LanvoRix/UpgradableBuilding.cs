using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CIGEnums;
using IXBERO.Scheduling;

namespace LanvoRix
{
    /// <summary>
    /// A building with levels. An upgrade costs UpgradeCost, runs for UpgradeTime seconds like a
    /// construction and raises CurrentLevel, up to maximumLevel; each level can change the power the
    /// building needs (UpgradePowerNeeded).
    /// </summary>
    public class UpgradableBuilding : Building
    {
        public int maximumLevel;

        /// <summary>
        /// The power the building needs at its first level.
        /// </summary>
        public int basePowerNeeded;

        /// <summary>
        /// Backs PowerNeeded; changing it directly skips the game state's totals.
        /// </summary>
        protected int currentPowerNeeded;

        int currentPowerConsumed;

        /// <summary>
        /// The running upgrade wait; its Current is the absolute finish time.
        /// </summary>
        IEnumerator upgradeEnumerator;

        /// <summary>
        /// Whether the level badges on the island's buildings are hidden (toggled from the HUD).
        /// The badge is drawn from CurrentLevel while this is false.
        /// </summary>
        public static bool LevelIconsHidden { get; private set; }

        public static void SetLevelIconsHidden(bool hidden, IsometricGrid grid)
        {
            LevelIconsHidden = hidden;
        }

        public int CurrentLevel { get; protected set; }

        public bool IsUpgrading
        {
            get { return upgradeEnumerator != null; }
        }

        /// <summary>
        /// Seconds until the running upgrade finishes; 0 when none runs.
        /// </summary>
        public double UpgradeTimeLeft
        {
            get
            {
                if (upgradeEnumerator != null)
                {
                    return Scheduler.TimeLeft(upgradeEnumerator);
                }
                return 0;
            }
        }

        public virtual Currencies UpgradeCost
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Seconds an upgrade to the next level takes.
        /// </summary>
        public virtual int UpgradeTime
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// A standing building that is not upgrading and is below its maximum level.
        /// </summary>
        public virtual bool CanUpgrade
        {
            get { return state == BuildingState.Normal && !IsUpgrading && CurrentLevel < maximumLevel; }
        }

        /// <summary>
        /// The text telling why CanUpgrade is false, and the title of the popup that shows it.
        /// </summary>
        public virtual string ReasonWhyCantUpgrade(out string title)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Starts an upgrade to the next level; false when none was started.
        /// </summary>
        public virtual bool StartUpgrade()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Ends the running upgrade at once (a paid speed-up).
        /// </summary>
        public void FinishUpgrade()
        {
            if (upgradeEnumerator != null)
            {
                CIGAudioManager.Instance.PlayAudioClip(AudioClipType.SpeedUp);
                Scheduler.Instance.StopRoutine(upgradeEnumerator);
                upgradeEnumerator = null;
                BroadcastMessage("OnSpeedupPurchased", SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// The power the building gets, at most PowerNeeded.
        /// </summary>
        public virtual int PowerConsumed
        {
            get { return currentPowerConsumed; }
            protected set { currentPowerConsumed = value; }
        }

        public virtual int PowerNeeded
        {
            get { return currentPowerNeeded; }
            protected set { currentPowerNeeded = value; }
        }

        /// <summary>
        /// How much more power the city consumes than it produces.
        /// </summary>
        public virtual int GetGlobalPowerShortage()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The power needed on top of PowerNeeded once the building reaches toLevel.
        /// </summary>
        protected virtual int UpgradePowerNeeded(int toLevel)
        {
            throw new NotImplementedException();
        }

        protected virtual void OnUpgradeStarted()
        {
        }

        /// <summary>
        /// Called once CurrentLevel has been raised; upgradedTime is when the upgrade finished.
        /// </summary>
        protected virtual void OnUpgradeCompleted(double upgradedTime)
        {
            throw new NotImplementedException();
        }

        protected virtual void OnUpgradeIconClicked(GameObject go)
        {
        }

        protected override void OnSerialize(Dictionary<string, object> values)
        {
            base.OnSerialize(values);
            values["level"] = CurrentLevel;
            values["powerNeeded"] = currentPowerNeeded;
            values["powerConsumed"] = currentPowerConsumed;
        }

        /// <summary>
        /// Sets the fields directly, so loading adds nothing to the game state's totals
        /// (CIGGameState.LoadValuesFromBuildings sums them at start).
        /// </summary>
        protected override void OnDeserialize(Dictionary<string, object> values)
        {
            base.OnDeserialize(values);
            if (values.ContainsKey("level"))
            {
                CurrentLevel = (int)values["level"];
            }
            if (values.ContainsKey("powerNeeded"))
            {
                currentPowerNeeded = (int)values["powerNeeded"];
            }
            if (values.ContainsKey("powerConsumed"))
            {
                currentPowerConsumed = (int)values["powerConsumed"];
            }
        }

        /// <summary>
        /// A tile put down as a preview makes this a preview building, so that placing it starts
        /// construction (Building.OnGridTileStatusChanged).
        /// </summary>
        protected override void OnGridTileStatusChanged(GridTile.Status oldStatus)
        {
            if (Tile.status == GridTile.Status.Preview)
            {
                state = BuildingState.Preview;
            }
            base.OnGridTileStatusChanged(oldStatus);
        }
    }
}
