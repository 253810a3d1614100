using UnityEngine;
using System.Collections.Generic;
using LanvoRix;

/// Represents a place in City Island.
public abstract class CIGBuilding : HappinessBuilding
{
	public const string MovingArrowIconKey = "MovingArrow";
	public const int MovingArrowIconPriority = 1010;
	
	public GameObject movingArrowPrefab;
	
	public LanvoRix.Currencies constructionXP;
	public int unlockLevel = 0;

	public int maxFacilities;

	/// Defines how the building is ordered in the build menu
	public int buildMenuOrdering;

	/// Reference to the prefab instance for the upgrade sign.
	public GameObject upgradeSignPrefab;
	/// Reference to the instanced upgrade sign.
	protected GameObject _upgradeSign;

	/// The prefab source of this island, if built from a prefab.
	private GameObject prefab;

	protected CIGGameState gameState;
	protected CIGFeedbackManager feedbackManager;

	protected CIGBuilding ()
	{
	}
	
	/// Returns the purchase price of this place.
	public override LanvoRix.Currencies PurchasePrice {
		get {
			if (feedbackManager == null) {
				feedbackManager = IXBERO.Core.SingletonMonobehaviour<CIGFeedbackManager>.Instance;
			}

			var price = base.PurchasePrice;
			
			// When maxFacilities is positive, the price switches to a fixed gold amount once the
			// cap is reached; there is no per-copy penalty in that case.
			if (maxFacilities > 0) { // If it's zero, there's no limit
				var numberOfInstances = IXBERO.Core.SingletonMonobehaviour<CIGGameStats>.Instance.NumberOf (name);
				if (numberOfInstances >= maxFacilities) {
					price = new LanvoRix.Currencies ("Gold", System.Math.Floor (MaxFacilitiesConstructionGold));
				}
			}
			else if (price.ContainsPositive ("Gold")) {		// Penalty for adding multiple facilities 
				var num = IXBERO.Core.SingletonMonobehaviour<CIGGameStats>.Instance.NumberOf (name);
				// The penalty grows with copies already owned, e.g. a penalty of 5 with 3 owned
				// adds 15 gold.
				var cost = ConstructionCostGoldPenalty * num;
			
				price += new LanvoRix.Currencies ("Gold", cost);
			}

			return price;
		}
	}

	protected abstract decimal MaxFacilitiesConstructionGold {
		get;
	}

	public override bool IsUnlocked {
		get {
			if (!base.IsUnlocked) {
				return false;
			}
			if (gameState != null) {
				return unlockLevel <= gameState.Level;
			} else {
				gameState = IXBERO.Core.SingletonMonobehaviour<CIGGameState>.Instance;
				return unlockLevel <= gameState.Level;
			}
		}
	}

	// We should always override the default upgrade price.
	public override LanvoRix.Currencies UpgradeCost {
		get {
			// Upgrades can be cash or gold based, depending on the purchased currency.
			// - Cash-based purchases have an upgrade cost in cash.
			// - Gold-based purchases have an upgrade cost in gold.
			decimal baseValue;
			if (initialPurchasePrice.ContainsApproximate ("Cash")) {
				// Prices with cash take priority; otherwise the gold price is scaled to cash at
				// 25000 per gold.
				baseValue = initialPurchasePrice.GetValue ("Cash");		// Can contain floats, in which case a float or double should be used for conversion
			}
			else {
				// Downgrade gold to cash pricing, with some scaling
				baseValue = initialPurchasePrice.GetValue ("Gold") * 25000;
			}

			// this is the current way to do upgradeprices, shall keep it for stuff that doesnt work like mansions
			baseValue *= (CurrentLevel + 1);
			// The cost grows in step with the next level, e.g. base 1000, level 2 of 5 gives
			// ceil(1000*3/5) = 600 cash; maximumLevel must not be 0.
			baseValue /= maximumLevel;
			baseValue = System.Math.Ceiling (baseValue);
			
			return new LanvoRix.Currencies ("Cash", baseValue);
		}
	}

	private long GetSecondsLeft() {
		if (state == BuildingState.Constructing) {
			// Adding 1 makes any time left count as at least one second, so part of a second is
			// still charged.
			return 1 + (long)ConstructionTimeLeft;
		} else if (IsUpgrading) {
			return 1 + (long)UpgradeTimeLeft;
		} else if (state == BuildingState.Demolishing) {
			return 1 + (long)DemolishTimeLeft;
		}

		return 0;
	}

	public virtual decimal SpeedupCostCash {
		get {
			// Works as follows: 
			// For every hour of build time left, the cost is approximately 10% of the full hourly profit (rounded up).
			var buildable_profit_per_hour = System.Math.Max(10000, gameState.CalculateProfitPerHour().GetValue("Cash"));
			// Speedup cash uses at least 10000 profit per hour and at least 60 seconds, e.g.
			// 10000/h with 2 hours left gives 2000 times the multiplier, and never less than 750.
			var seconds_left = System.Math.Max(60, GetSecondsLeft());
			return System.Math.Max(750, System.Math.Ceiling(1 * buildable_profit_per_hour * seconds_left / 3600 / 10) * IXBERO.Core.SingletonMonobehaviour<CIGWebService>.Instance.Multipliers.UpspeedCostCashMultiplier);
		}
	}

	public virtual decimal SpeedupCostGold {
		get {
			// Works as follows:
			// rounded_up_minutes = ceil(left_seconds / 60)
			// if rounded_up_minutes <= 15 -> 1 gold
			// else 1 + rounded_up_minutes / 50 = number of gold, this increases by 1 every 50 minutes.
			var left_seconds = GetSecondsLeft();
			// For example, 4000 s gives 67 minutes, so floor((1 + 1.34) * multiplier), which is 2
			// gold at a multiplier of 1.
			var rounded_up_minutes = System.Math.Ceiling((decimal)left_seconds / 60);
			if (rounded_up_minutes <= 15) {
				return 1;
			} else {
				return System.Math.Floor((1 + rounded_up_minutes / 50) * IXBERO.Core.SingletonMonobehaviour<CIGWebService>.Instance.Multipliers.UpspeedCostGoldMultiplier);
			}
		}
	}

	public virtual LanvoRix.Currencies SpeedupProfit {
		get {
			return LanvoRix.Currencies.Zero;
		}
	}

	/// Returns the prefab source of this place.
	public GameObject Prefab {
		get {
			// We might use this metho before Start() is run, so instead we have a property.
			if (prefab == null) {
				prefab = this.gameObject;
			}

			return prefab;
		}
	}

	public virtual bool IsBuildable() {
		// The two Christmas buildings can only be built while the Christmas setting is on.
		return CIGSettings.Instance.IsChristmas || (CachedName != "christmas_market" && CachedName != "reindeer_ride_center");
	}

	protected void ShowIcon(CIGEnums.PlingType type, string value)
	{
		Renderer renderer = GetComponent<Renderer>();

		var position = renderer.bounds.center;
		position.y = renderer.bounds.max.y;
		IXBERO.Core.SingletonMonobehaviour<IconManager>.Instance.Show(type, value, position);
	}

	protected void ShowIcon(CIGEnums.PlingType type, string value1, string value2)
	{
		Renderer renderer = GetComponent<Renderer>();

		var position = renderer.bounds.center;
		position.y = renderer.bounds.max.y;
		IXBERO.Core.SingletonMonobehaviour<IconManager>.Instance.Show(type, value1, value2, position);
	}

	protected void CheckUpgradePossible() {
		if (!IXBERO.Core.SingletonMonobehaviour<CIGGameState>.IsAvailable ||
			IXBERO.Core.SingletonMonobehaviour<CIGGameState>.Instance.Level < 10) {
			HideUpgradeSign();
			return;
		}

		bool canUpgrade = false;
		
		if (state == BuildingState.Normal) {
			// A building that can be activated must be activated before it is offered an upgrade.
			if (activatable == false || Activated == true) {
				if (CurrentLevel < maximumLevel && !IsUpgrading && CanUpgrade) {
					var balance = IXBERO.Core.SingletonMonobehaviour<CIGGameState>.Instance.Balance.GetValue("Cash");
					var neededForUpgrade = UpgradeCost.GetValue("Cash");
					
					if (neededForUpgrade <= balance)
						canUpgrade = true;					
				}
			}
		}

		if (canUpgrade) {
			ShowUpgradeSign();
		}
		else
		{
			HideUpgradeSign();
		}
	}

	/// Shows the upgrade sign using the prefab
	protected void ShowUpgradeSign()
	{
		if (_upgradeSign == null) {
			if (upgradeSignPrefab == null) {
				if (!errorSent) {
					// errorSent is static, so this error is logged once for all buildings.
					string name = (this != null) ? this.name : "(null)";
					Debug.LogError (string.Format ("Building {0} has no upgradeSignPrefab", name));
					errorSent = true;
				}
				return;
			}
			_upgradeSign = GameObject.Instantiate (upgradeSignPrefab) as GameObject;
			// The sign is created once and reused; later calls just show it again.
			_upgradeSign.transform.parent = this.transform;
		}

		_upgradeSign.SetActive (true);
		// The small negative z puts the sign just in front of the building.
		_upgradeSign.transform.localPosition = new Vector3 (0, 0, -0.01f);
	}
	
	/// Hides a possible instanced upgrade sign.
	protected void HideUpgradeSign()
	{
		if (_upgradeSign != null) {
			_upgradeSign.SetActive (false);
		}
	}

	private static bool errorSent = false;

	/// The cost of constructing additional facilities.
	protected virtual decimal ConstructionCostGoldPenalty {
		get {
			var variables = IXBERO.Core.SingletonMonobehaviour<CIGVariables>.Instance;
			return variables.ConstructionCostGoldPenalty;
		}
	}
	
	// Calculate the happiness needed for the buildings by the unit power needed for the new level.
	protected override int UpgradeHappiness(int toLevel)
	{
		if (maximumLevel != 0) {
			int levels_between = System.Math.Max(0, toLevel - CurrentLevel); 
			// The result is at least the number of levels gained, or for negative happiness at
			// most minus that number, so each level changes happiness by at least one.
			int baseValue = baseHappinessValue + toLevel * baseHappinessValue / 10 - Happiness;
			if (baseHappinessValue < 0)
				return System.Math.Min(-levels_between, baseValue);
			return System.Math.Max(levels_between, baseValue);
		}
		return 0;
	}

	protected override void OnConstructionStarted ()
	{
		base.OnConstructionStarted ();

		if (constructionXP.ContainsPositive("XP")) {
			gameState.EarnCurrencies(constructionXP);
			ShowIcon (CIGEnums.PlingType.XP, LanvoRix.Formatter.Instance.GameCurrency(constructionXP.GetValue("XP")));
		}

		// Only tiles larger than 1x1 that can't be activated count toward the buildings
		// achievement.
		if (!activatable && Tile.gridSizeU * Tile.gridSizeV > 1) {
			var achievementManager = CityIsland.Current(this).GetComponent<CIGAchievementManager>();
			achievementManager.Buildings.Add (1);	// Achievement cannot be earned when building custom roofs and fences.
		}

		CheckUpgradePossible();
	}

	protected override void OnConstructionCompleted()
	{
		base.OnConstructionCompleted ();

		HideMovingArrow ();
		CheckUpgradePossible();
}
	
	public override int GetGlobalPowerShortage() {
		return gameState.PowerConsumption - gameState.Power;
	}

	public override string InfoText(out bool requireRefresh, out bool canSpeedup) {
		if (IsUpgrading) {
			var timeLeft = UpgradeTimeLeft;
			requireRefresh = canSpeedup = true;
			
			var upgradingText = string.Format(Localization.Get("upgrading_to_level", true), CurrentLevel + 1);
			upgradingText += "\n" + string.Format(Localization.Get("upgrade_time_left", true), LanvoRix.Extensions.TimeLeftString(timeLeft));
			upgradingText += "\n\n" + string.Format(Localization.Get("building_speedup_cash_gold", true), LanvoRix.Formatter.Instance.GameCurrency(SpeedupCostGold), LanvoRix.Formatter.Instance.GameCurrency(SpeedupCostCash));

			return upgradingText;
		} else if (state == BuildingState.Constructing) {
			var timeLeft = ConstructionTimeLeft;
			requireRefresh = canSpeedup = true;
			
			var constructingText = string.Format(Localization.Get("construction_time_left", true), LanvoRix.Extensions.TimeLeftString(timeLeft));
			constructingText += "\n\n" + string.Format(Localization.Get("building_speedup_cash_gold", true), LanvoRix.Formatter.Instance.GameCurrency(SpeedupCostGold), LanvoRix.Formatter.Instance.GameCurrency(SpeedupCostCash));

			return constructingText;
		} else if (state == BuildingState.Demolishing) {
			var timeLeft = DemolishTimeLeft;
			requireRefresh = canSpeedup = true;
			
			var destroyingText = string.Format(Localization.Get("destroy_time_left", true), LanvoRix.Extensions.TimeLeftString(timeLeft));
			destroyingText += "\n\n" + string.Format(Localization.Get("building_speedup_cash_gold", true), LanvoRix.Formatter.Instance.GameCurrency(SpeedupCostGold), LanvoRix.Formatter.Instance.GameCurrency(SpeedupCostCash));

			return destroyingText;
		} else if (state == BuildingState.Available) {
			requireRefresh = canSpeedup = false;
			var availableText = Localization.Get("price", true) + ": " + CIGUtilities.LocalizedString(PurchasePrice);
			var grid_tile = GetComponent<GridTile>();
			if (grid_tile != null)
			{
				availableText += "\n" + Localization.Get("size", true) + ": " + grid_tile.gridSizeU + "x" + grid_tile.gridSizeV;
			}
			availableText += "\n" + Localization.Get("experience", true) + ": " + CIGUtilities.LocalizedString(constructionXP);
			return availableText;
		} else {
			return base.InfoText(out requireRefresh, out canSpeedup);
		}
	}
	
	protected override void ClickHandler (GameObject target) {
		// Show the building popup when clicked
		IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<BuildingPopupState> (state => {
			((BuildingPopupState)state).Building = this;
		});
		CheckUpgradePossible();
	}

	protected override void OnSpeedupPurchased() {
		var achievementManager = CityIsland.Current(this).GetComponent<CIGAchievementManager>();
		achievementManager.Speedups.Add (1);

		// This needs to be last, because onSpeedUpPurchased will cause the building to be destroyed
		// if constructiontime isn't zero
		base.OnSpeedupPurchased();
	}

	public override bool StartUpgrade() {
		var cost = UpgradeCost;
		if (CanUpgrade) {
			// Attempt to buy the upgrade price and upgrade when succesfull
			return gameState.SpendCurrencies(cost, true, (succes, spent) => {
				if (succes) {
					base.StartUpgrade();
					CheckUpgradePossible();
				}
			});
		} 

		CheckUpgradePossible();
		return false;
	}
					
	protected override void OnUpgradeStarted() {
		var achievementManager = CityIsland.Current(this).GetComponent<CIGAchievementManager>();
		achievementManager.Upgrades.Add (1);

		base.OnUpgradeStarted();
		CheckUpgradePossible();
	}
	
	protected override void OnUpgradeCompleted(double upgradedTime) {
		base.OnUpgradeCompleted(upgradedTime);
		if (CurrentLevel == 10) {
			var achievementManager = CityIsland.Current(this).GetComponent<CIGAchievementManager>();
			achievementManager.Upgrades_Level10.Add (1);
		}
		
		CheckUpgradePossible();
	}

	public override int Happiness {
		get {
			return base.Happiness;
		}
		protected set {
			// The difference is passed to the game state so its totals stay equal to the sum over
			// buildings.
			var change = value - base.Happiness;
			base.Happiness = value;
			if (change != 0) {
				gameState.AddHappiness(change);
			}
		}
	}

	public override int PowerConsumed {
		get {
			return base.PowerConsumed;
		}
		protected set {
			var change = value - base.PowerConsumed;
			base.PowerConsumed = value;
			if (change != 0) {
				gameState.AddPowerConsumption(change);
			}
		}
	}

	public override int PowerNeeded {
		get {
			return base.PowerNeeded;
		}
		protected set {
			var change = value - base.PowerNeeded;
			base.PowerNeeded = value;
			if (change != 0) {
				gameState.AddPowerNeeded(change);
			}
		}
	}

	protected override void OnUpgradeIconClicked (GameObject go)
	{
		// When clicking the upgrade button, we just show the building information
		base.OnUpgradeIconClicked (go);
		ClickHandler( go );
	}


	protected override void OnDeserialize (Dictionary<string, object> values)
	{
		base.OnDeserialize (values);
		CheckUpgradePossible ();
	}


	/// Shows a moving icon on top of this building
	public void ShowMovingArrow() {
		var i = GridTileIcon.Instance (this);
		i.SetIcon (MovingArrowIconKey, CIGEnums.BuildingIcon.MoveArrow, movingArrowPrefab, MovingArrowIconPriority);
	}

	/// Hides the moving icon on top of this building
	public void HideMovingArrow() {
		var i = GridTileIcon.Instance (this);
		i.RemoveIcon (MovingArrowIconKey);
	}

	protected override void Awake() {
		base.Awake ();
		gameState = IXBERO.Core.SingletonMonobehaviour<CIGGameState>.Instance;
		feedbackManager = IXBERO.Core.SingletonMonobehaviour<CIGFeedbackManager>.Instance;
	}

	
	protected override void OnGridTileStatusChanged (GridTile.Status oldStatus) {
		base.OnGridTileStatusChanged (oldStatus);

		// The arrow shows while the tile is Moving or Preview and is taken away when it leaves
		// either state.
		if (Tile.status == GridTile.Status.Moving || Tile.status == GridTile.Status.Preview) {
			ShowMovingArrow ();
		} else if (oldStatus == GridTile.Status.Moving || oldStatus == GridTile.Status.Preview) {
			HideMovingArrow ();
		}
	}
}
