/*
 * Runs a community building whose activation and upgrades depend on the world bank. The world bank
 * must exist and be in Normal state. It must have no power shortage and must be at least this
 * building's level. It overrides the upgrade cost, time, happiness and power formulas. CanUpgrade
 * and ReasonWhyCantUpgrade test the same conditions in the same order, and StartUpgrade matches
 * the returned reason text to offer a road or shop popup. InfoText builds the panel text for three
 * cases: upgrading, not yet activated, and active. The sprite is greyed while the building is
 * neither activated nor upgrading.
 */
using UnityEngine;
using System.Collections.Generic;
using IXBERO.GeneratedDataTypes;
using IXBERO.Core;
using IXBERO.Events;
using LanvoRix;

public class CIGTradingCenter: CIGCommunityBuilding
{	
	MagicalReference<CIGExpansions> expansions = new MagicalReference<CIGExpansions> ();	
	MagicalReference<CIGWorldBank> worldBank = new MagicalReference<CIGWorldBank> ();	
	protected override void OnUpgradeStarted ()
	{
		base.OnUpgradeStarted ();
		// Activation runs as an upgrade, so the grey look is removed as soon as any upgrade
		// starts.
		SetGreyShader (false);
	}

	protected override void OnDeserialized ()
	{
		base.OnDeserialized ();
		// After loading, the grey look is restored only for a building that is inactive and has no
		// activation in progress.
		SetGreyShader (!Activated && !IsUpgrading);
	}
	
	void SetGreyShader (bool enabled)
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer> ();
		// Each call creates a new material and destroys the one it replaces.
		Destroy (spriteRenderer.material);
		if (enabled)
		{
			spriteRenderer.material = new Material (Shader.Find ("Sprites/Greyscale"));
		}
		else
		{
			spriteRenderer.material = new Material (Shader.Find ("Sprites/Default"));
		}
	}

	public override Currencies UpgradeCost {
		get {
			// Level 0 is the activation price. From level 1 to 4 the cost rises by 437500 per
			// level, and every level above 3 costs 2625000.
			if (CurrentLevel < 1)
				return new Currencies ("Cash", 250000);
			else if (CurrentLevel == 1)
				return new Currencies ("Cash", 1312500);
			else if (CurrentLevel == 2)
				return new Currencies ("Cash", 1750000);
			else if (CurrentLevel == 3)
				return new Currencies ("Cash", 2187500);
			else
				return new Currencies ("Cash", 2625000);
		}
	}

	protected override int UpgradeHappiness (int toLevel)
	{
		// This returns how much happiness must be added to reach the target total. For example,
		// toLevel 2 gives 200 + 200*1/6 = 233 (integer division) minus the current Happiness.
		if (toLevel == 1)
			return 200 - Happiness;
		return 200 + 200 * (toLevel - 1) / 6 - Happiness;
	}

	public override int UpgradeTime {
		get {
			// Times are in seconds. Activation takes 7200 s; level 3 takes 12*3*3600 = 129600 s.
			if (CurrentLevel < 1)
				return 2 * 3600;
			return 12 * CurrentLevel * 3600;
		}
	}
	
	protected override int UpgradePowerNeeded (int toLevel)
	{
		// The target total power is 50 + 50*toLevel, returned as the difference from current
		// PowerNeeded. For example, toLevel 2 needs 150 - PowerNeeded more.
		return 50 + 50 * toLevel - PowerNeeded;
	}
	
	public override bool CanUpgrade
	{
		get
		{
			// These checks run in the same order as in ReasonWhyCantUpgrade, so the reason
			// reported there matches the first condition that fails here.
			CIGExpansions.ExpansionBlock expansionBlock = expansions.reference.GetBlockForIndex (Tile.index);
			if (!expansionBlock.Unlocked) 
			{
				return false;
			}
			
			if (!HasRoad)
			{
				return false;
			}
			
			if (CIGGameStats.Instance.NumberOf("world_bank") == 0)
			{
				return false;
			}
			
			CIGWorldBank compWorldBank = GameObject.FindObjectOfType<CIGWorldBank>();
			if (compWorldBank == null || compWorldBank.state != BuildingState.Normal)
			{
				return false;
			}
			
			if (compWorldBank.PowerShortagePercentage > 0)
			{
				return false;
			}
			
			if (!base.CanUpgrade)
			{
				return false;
			}
			
			// The world bank's level must be at least this building's current level before this
			// building can go further.
			if (compWorldBank.CurrentLevel < CurrentLevel)
			{
				return false;
			}
			
			return true;
		}
	}

	public override bool StartUpgrade()
	{
		if (CanUpgrade) 
		{
			return base.StartUpgrade();
		}
		else
		{
			string title;
			// Reasons are matched by comparing localized text, so these keys must stay the same as
			// the ones ReasonWhyCantUpgrade returns.
			string reason = ReasonWhyCantUpgrade( out title );
			
			// buy road option
			if (reason == Localization.Get ("building_needs_road")) 
			{
				PopupManager.Instance.RequestFirstGenericPopup (string.Empty, 
				                                               title, 
				                                               reason,
				                                               Localization.Get("ok"),
				                                               null,
				                                               delegate() {
																	PopupManager.Instance.OpenRoadMenu();
				                                               },
				                                               null,
				                                               null,
				                                               true);
				// Returns true after showing the popup even though no upgrade started. Other
				// failure reasons fall through and return false without a popup.
				return true;
			}
			
			// buy world bank option
			if (reason == Localization.Get ("build_world_bank")) 
			{
				PopupManager.Instance.RequestFirstGenericPopup (string.Empty, 
				                                               title, 
				                                               reason,
				                                               Localization.Get("ok"),
				                                               null,
				                                               delegate() {
																	 // Opens the commercial shop filtered to the world
																	 // bank building.
																	 PopupManager.Instance.OpenShopWithBuildings("shop_commercial", new List<string>{"world_bank"});
				                                               },
				                                               null,
				                                               null,
				                                               true);
				return true;
			}
		}
		
		return false;
	}
	
	public override string ReasonWhyCantUpgrade( out string title )
	{
		CIGExpansions.ExpansionBlock expansionBlock = expansions.reference.GetBlockForIndex (Tile.index);
		if (!expansionBlock.Unlocked) 
		{
			// The title uses activation wording while the building is inactive and upgrade wording
			// once it is active.
			title = Localization.Get ( Activated ? "steps_to_complete_to_be_able_to_upgrade_this_building" : "steps_to_complete_to_activate_this_building");
			return Localization.Get ("buy_expansion_first");
		}
		
		if (!HasRoad)
		{
			title = Localization.Get ( Activated ? "steps_to_complete_to_be_able_to_upgrade_this_building" : "steps_to_complete_to_activate_this_building");
			return Localization.Get ("building_needs_road");
		}
		
		if (CIGGameStats.Instance.NumberOf("world_bank") == 0)
		{
			title = Localization.Get ( Activated ? "steps_to_complete_to_be_able_to_upgrade_this_building" : "steps_to_complete_to_activate_this_building");
			return Localization.Get ("build_world_bank");
		}
		
		// A world bank that exists but is not in Normal state gives the same reason as a missing
		// one, so StartUpgrade offers the shop popup in this case too.
		if (worldBank.reference == null || worldBank.reference.state != BuildingState.Normal)
		{
			title = Localization.Get ( Activated ? "steps_to_complete_to_be_able_to_upgrade_this_building" : "steps_to_complete_to_activate_this_building");
			return Localization.Get ("build_world_bank");
		}
		
		if (worldBank.reference.PowerShortagePercentage > 0)
		{
			title = Localization.Get ( Activated ? "steps_to_complete_to_be_able_to_upgrade_this_building" : "steps_to_complete_to_activate_this_building");
			return Localization.Get ("world_bank_needs_power");
		}
		
		if (!base.CanUpgrade)
		{
			// Blocks that the base class finds are reported with the base class's own reason and
			// title.
			return base.ReasonWhyCantUpgrade( out title );
		}
		
		if (worldBank.reference.CurrentLevel < CurrentLevel)
		{
			title = Localization.Get ( "steps_to_complete_to_be_able_to_upgrade_this_building");
			// The required world bank level shown to the player is this building's CurrentLevel.
			return string.Format (Localization.Get ("upgrade_world_bank_to_level"), CurrentLevel);
		}
		
		return base.ReasonWhyCantUpgrade( out title );
	}
	
	public override string InfoText(out bool requireRefresh, out bool canSpeedup)
	{
		requireRefresh = false;
		canSpeedup = false;
		
		// If upgrading, show upgrading state
		if (IsUpgrading)
		{
			// Both flags are set so the panel keeps refreshing the countdown and offers a speedup.
			requireRefresh = canSpeedup = true;
			// A CurrentLevel above 0 means a real upgrade is in progress. Level 0 means activation
			// is in progress.
			if (CurrentLevel > 0)
			{
				double upgradeTimeLeft = (double) UpgradeTimeLeft;
				canSpeedup = requireRefresh = true;
				string result = string.Format(Localization.Get("upgrading_to_level"), CurrentLevel);
				result += "\n" + string.Format(Localization.Get("upgrade_time_left"), upgradeTimeLeft.TimeLeftString());
				result += "\n\n" + string.Format(Localization.Get("building_speedup_cash_gold"), Formatter.Instance.GameCurrency(SpeedupCostGold), Formatter.Instance.GameCurrency(SpeedupCostCash));
				return result;
			}
			else
			{
				return string.Format(Localization.Get("remaining_time_to_activate_this_building"), ((double) UpgradeTimeLeft).TimeLeftString()) + "\n\n" + string.Format(Localization.Get("building_speedup_cash_gold"), Formatter.Instance.GameCurrency(SpeedupCostGold), Formatter.Instance.GameCurrency(SpeedupCostCash));
			}
		}
		
		string s = string.Empty;
		
		// Show activation option if not activated
		if (!Activated)
		{
			// Shows the happiness that activation would add, together with the activation cost and
			// time.
			s = string.Format(Localization.Get("happiness_points"), UpgradeHappiness(1));
			s += "\n\n" + Localization.Get("exchange_office_dependency");
			s += "\n\n" + string.Format(Localization.Get("activation_cost"), CIGUtilities.LocalizedString(UpgradeCost), activationTime);
			return s;
		}
		
		s = string.Format(Localization.Get("happiness_points"), Happiness);
		
		// Without a road, the panel shows only the road message and drops the happiness and power
		// text built so far.
		if (CurrentLevel > 0 && !CheckForRoad())
		{
			return Localization.Get ("building_needs_road");
		}
		
		if (PowerNeeded > 0)
		{
			s += "\n" + string.Format(Localization.Get("power_points_consumption"), PowerConsumed, PowerNeeded);
		}
		
		// Activation counts as level 1 internally, so both numbers are shown minus one. For
		// example, CurrentLevel 2 with maximumLevel 5 shows 1 of 4.
		string strCurrentUpgradeLevel = string.Format(Localization.Get("building_current_upgrade_level"), (CurrentLevel - 1), (maximumLevel - 1));
		string strUpgradeCashCost = Formatter.Instance.GameCurrency(UpgradeCost.GetValue("Cash")) + " " + Localization.Get("cash");
		string strHappinessUpgrade = string.Empty;
		// The next-upgrade cost and happiness are listed only below maximumLevel.
		if (CurrentLevel < maximumLevel)
		{
			strHappinessUpgrade = string.Format(Localization.Get("building_upgrade_option"), CurrentLevel, strUpgradeCashCost) + "\n" + string.Format(Localization.Get("building_upgrade_option_happiness"), UpgradeHappiness(CurrentLevel + 1));
		}
		
		s += "\n" + strCurrentUpgradeLevel + "\n" + strHappinessUpgrade;
		
		return s;
	}
}
