/*
 * A commercial building that earns only when trains arrive. It checks for a railroad track along
 * one side, records that track's two end tiles as train stops with directions, and registers with
 * the island's vehicle manager once built. Profit is base profit scaled by a multiplier over 60,
 * and setting the multiplier stops any pending profit wait. The profit loop shows the profit icon
 * when scaled profit is non-empty, waits for a click, collects and serializes. Collecting, status
 * changes, upgrades and demolition each zero the multiplier and raise their matching event.
 */
using IXBERO.Core;
using IXBERO.Core.Utilities;
using IXBERO.Scheduling;
using IXBERO.Tasking;
using LanvoRix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CIGTrainStation : CIGCommercialBuilding {
	private const string MissingRailsBalloonKey = "MissingRailsBalloon";
	public GameObject MissingRailsBalloon;
	public Dictionary<GridIndex, Direction> TrainStops = new Dictionary<GridIndex, Direction>();

	private int _profitMultiplyer;
	/// <summary>
	/// Besides storing the value, the setter stops the pending WaitForProfit routine through the
	/// scheduler, if one is running.
	/// </summary>
	public int ProfitMultiplyer {
		get { return _profitMultiplyer; }
		set {
			_profitMultiplyer = value;
			if (profitRoutine != null) {
				Scheduler.Instance.StopRoutine(profitRoutine);
				profitRoutine = null;
			}
		}
	}

	public override Currencies Profit {
		get {
			Currencies profit = base.Profit;
			// Decimal division keeps fractions: a multiplier of 30 gives half the base profit, 60
			// gives all of it, and 0 scales it to zero.
			return profit * (ProfitMultiplyer / 60m);
		}
	}

	public event EventHandler ProfitCollected;
	public event EventHandler StatusChange;
	public event EventHandler StartUpgrading;
	public event EventHandler DemolishStart;
	
	// ----------------------------------------------------------------------

	public override bool CheckForRoad() {
		bool ret = base.CheckForRoad();

		bool show = false;
		// A fresh dictionary on every check, so stops from an earlier rail layout never linger,
		// and it stays empty while rails are missing.
		TrainStops = new Dictionary<GridIndex, Direction>();
		List<GridTile> tiles = Tile.element.Grid.GetNeighbourTilesInDirection(Tile, Tile.mirrored ? Direction.North : Direction.East);
		// A complete side needs exactly Tile.size.v neighbour tiles on the East side, or on the
		// North side when mirrored; any other count shows the balloon.
		if (tiles.Count != Tile.size.v) {
			show = true;
		} else {
			foreach (var tile in tiles) {
				var rail = tile.GetComponent<Road>();
				if (rail == null || rail.type != ROADTYPE.RAILROAD) {
					show = true;
					break;
				}
			}
		}

		if (show) {
			GridTileIcon.Instance(this).SetIcon(MissingRailsBalloonKey, CIGEnums.BuildingIcon.NoRails, MissingRailsBalloon);
		} else {
			GridTileIcon.Instance(this).RemoveIcon(MissingRailsBalloonKey);
			if (Tile.mirrored) {
				// The end tiles with the extreme u (mirrored) or v index become the two stops,
				// each tagged with a direction opposite to the other.
				TrainStops.Add(tiles.MinOrMaxObject((x) => x.index.u, false).index, Direction.East);
				TrainStops.Add(tiles.MinOrMaxObject((x) => x.index.u, true).index, Direction.West);
			} else {
				TrainStops.Add(tiles.MinOrMaxObject((x) => x.index.v, false).index, Direction.South);
				TrainStops.Add(tiles.MinOrMaxObject((x) => x.index.v, true).index, Direction.North);
			}
		}

		return ret;
	}

	public bool IsOperational() {
		// Operational only when staffed, with no power shortage, not upgrading and with the tile
		// fully created.
		return this.Employees > 0 && this.PowerShortagePercentage == 0 && !this.IsUpgrading && this.Tile.status == GridTile.Status.Created;
	}

	protected override string GetTimeUntilProfitString(string timeLeftString) {
		// While no train has set a multiplier, the time text reads as waiting for a train instead
		// of a countdown.
		return (_profitMultiplyer == 0) ? string.Format(Localization.Get("time_until_profit"), Localization.Get("trainstation_wait_for_train")) : base.GetTimeUntilProfitString(timeLeftString);
	}

	protected override string GetCurrentProfitString() {
		return (_profitMultiplyer == 0) ? string.Empty : base.GetCurrentProfitString();
	}

	protected override string GetUpgradeOptionCommercialString() {
		// E.g. if TriangularFactor gives 1 now and 3 next level, (1.3 / 1.1 - 1) * 100 ≈ 18.2,
		// shown as "18%".
		int increasePercent = Mathf.RoundToInt(((1f + TriangularFactor(CurrentLevel + 1) / 10f) / (1f + TriangularFactor(CurrentLevel) / 10f) - 1f) * 100f);
		return String.Format(Localization.Get("building_upgrade_option_commercial"), UpgradeJobs(CurrentLevel + 1), (increasePercent + "%"));
	}

	// ----------------------------------------------------------------------

	protected override void CollectProfit(Currencies profit, bool maxed, int percentageOfProfit = 100) {
		base.CollectProfit(profit, maxed, percentageOfProfit);

		// reset multiplyer
		_profitMultiplyer = 0;

		if (ProfitCollected != null) {
			ProfitCollected(this, EventArgs.Empty);
		}
	}

	protected override IEnumerator WaitForProfit() {
		// This wait never ends by itself; the loop moves on only once ProfitMultiplyer's setter
		// stops it.
		while (true)
			yield return Timing.time + 2;
	}

	protected override bool IsProfitMaxed(Currencies profit) {
		// Maxed means every employee slot is filled; the profit amount is ignored.
		return this.MaxEmployees - this.Employees == 0;
	}

	protected override void OnGridTileStatusChanged(GridTile.Status oldStatus) {
		base.OnGridTileStatusChanged(oldStatus);

		// reset multiplyer
		_profitMultiplyer = 0;

		if (StatusChange != null) {
			StatusChange(this, EventArgs.Empty);
		}
	}

	protected override void OnDemolishStarted() {
		base.OnDemolishStarted();

		// reset multiplyer
		_profitMultiplyer = 0;

		if (DemolishStart != null) {
			DemolishStart(this, EventArgs.Empty);
		}

		((CIGVehicleManager)IsometricIsland.Current(this).vehicleManager).UnregisterTrainStation(this);
	}

	protected override void OnUpgradeStarted() {
		base.OnUpgradeStarted();

		// reset multiplyer
		_profitMultiplyer = 0;

		if (StartUpgrading != null) {
			StartUpgrading(this, EventArgs.Empty);
		}
	}

	protected override void OnConstructionCompleted() {
		base.OnConstructionCompleted();
		((CIGVehicleManager)IsometricIsland.Current(this).vehicleManager).RegisterTrainStation(this);
	}

	protected override void OnDeserialized() {
		base.OnDeserialized();
		// Only constructed stations re-register after loading, matching OnConstructionCompleted.
		if (IsConstructed)
			((CIGVehicleManager)IsometricIsland.Current(this).vehicleManager).RegisterTrainStation(this);
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		((CIGVehicleManager)IsometricIsland.Current(this).vehicleManager).UnregisterTrainStation(this);
	}

	// ----------------------------------------------------------------------

	protected override IEnumerator ProfitLoopBehaviour() {
		// A non-positive profitTime logs a warning and ends the loop, so the station never pays
		// out.
		if(profitTime <= 0) {
			Debug.LogWarning(string.Format("{1}: profitTime({0}) should not be <= 0", profitTime, name));
			yield break;
		}

		while(true) {
			yield return profitRoutine = WaitForProfit();
			// Cleared so the setter does not try to stop a routine that has already finished.
			profitRoutine = null;

			Currencies profit = Profit;
			// An empty profit, such as one scaled by a zero multiplier, skips the icon and goes
			// back to waiting.
			if(!profit.IsEmpty()) {
				bool maxed = IsProfitMaxed(profit);
				ShowProfitIcon(maxed);
				yield return clickRoutine = WaitForClick();
				clickRoutine = null;

				HideProfitIcon();
				CollectProfit(profit, maxed);

				// save storage with updated values
				serializing.Serialize();
			}
		}
	}
}
