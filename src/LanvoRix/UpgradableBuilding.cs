using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CIGEnums;
using IXBERO.Core;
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
        /// The finish time of the running upgrade (or of one restored from a save); -1 when none.
        /// </summary>
        double upgradedTime = -1;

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

        /// <summary>
        /// Free here; the game's buildings price their upgrades.
        /// </summary>
        public virtual Currencies UpgradeCost
        {
            get { return Currencies.Zero; }
        }

        /// <summary>
        /// Seconds an upgrade to the next level takes.
        /// </summary>
        public virtual int UpgradeTime
        {
            get { return constructionTime * (CurrentLevel + 1); }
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
            title = LocalName;
            return CurrentLevel >= maximumLevel ? Localization.Get("maxed_out", true) : string.Empty;
        }

        /// <summary>
        /// Starts an upgrade to the next level; false when none was started.
        /// </summary>
        public virtual bool StartUpgrade()
        {
            if (!CanUpgrade)
            {
                return false;
            }
            Scheduler.Instance.StartRoutine(UpgradeBehaviour(false), gameObject);
            return true;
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
            return 0;
        }

        /// <summary>
        /// The power needed on top of PowerNeeded once the building reaches toLevel.
        /// </summary>
        protected virtual int UpgradePowerNeeded(int toLevel)
        {
            return basePowerNeeded + toLevel * basePowerNeeded / 10 - PowerNeeded;
        }

        protected virtual void OnUpgradeStarted()
        {
        }

        /// <summary>
        /// Called once CurrentLevel has been raised; upgradedTime is when the upgrade finished.
        /// </summary>
        protected virtual void OnUpgradeCompleted(double upgradedTime)
        {
            PowerNeeded += UpgradePowerNeeded(CurrentLevel);
            PowerConsumed = PowerNeeded;
        }

        /// <summary>
        /// A finished building starts to use its power.
        /// </summary>
        protected override void OnConstructionCompleted()
        {
            base.OnConstructionCompleted();
            PowerNeeded = basePowerNeeded;
            PowerConsumed = PowerNeeded;
        }

        /// <summary>
        /// A building being demolished gives its share of the city's power use back.
        /// </summary>
        protected override void OnDemolishStarted()
        {
            base.OnDemolishStarted();
            PowerNeeded = 0;
            PowerConsumed = 0;
        }

        IEnumerator WaitForUpgrade()
        {
            yield return upgradedTime;
        }

        /// <summary>
        /// Waits out the upgrade (its finish time is saved, so a reload resumes it), then raises
        /// the level.
        /// </summary>
        IEnumerator UpgradeBehaviour(bool resumed)
        {
            IEnumerator wait = upgradeEnumerator = WaitForUpgrade();
            if (!resumed)
            {
                upgradedTime = Timing.time + UpgradeTime;
                OnUpgradeStarted();
            }
            serializing.Serialize();
            yield return wait;
            upgradeEnumerator = null;
            double finished = Math.Min(Timing.time, upgradedTime);
            upgradedTime = -1;
            CurrentLevel++;
            OnUpgradeCompleted(finished);
            serializing.Serialize();
        }

        protected override void OnDeserialized()
        {
            base.OnDeserialized();
            if (this != null && upgradedTime >= 0 && state == BuildingState.Normal)
            {
                Scheduler.Instance.StartRoutine(UpgradeBehaviour(true), gameObject);
            }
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
            if (upgradeEnumerator != null)
            {
                values["upgraded"] = upgradedTime;
            }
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
            upgradedTime = values.ContainsKey("upgraded") ? (double)values["upgraded"] : -1;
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
