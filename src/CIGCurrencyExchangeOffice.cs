/*
 * Runs a building that trades cash for gold over time. A fixed table of six deals is gated by the
 * building's level. Accepting a deal spends cash and starts a scheduled coroutine. The coroutine
 * waits out the deal's duration, shows a profit icon and waits for a click, then pays the gold and
 * returns the building to idle. profitRoutine, clickRoutine, selectedDeal and exchangeFinishTime
 * hold that progress, and serialization stores the finish time and gold amount so OnDeserialized
 * can restart the coroutine after a reload. Upgrading depends on the expansion block, a road and
 * the trading center's activation and level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using IXBERO.Core;
using IXBERO.Scheduling;
using LanvoRix;
using LanvoRix.Tracking;
using CIGEnums;

public class CIGCurrencyExchangeOffice : CIGBuilding
{
	/// <summary>
	/// One offer in the table. Its values are fixed at construction, and Active compares
	/// RequiredLevel with the office's level each time it is read, so it changes as the office
	/// upgrades.
	/// </summary>
	public class ExchangeDeal
	{
		public ExchangeDeal(CIGCurrencyExchangeOffice office, int requiredLevel, long cashIn, long goldOut, long exchangeDuration)
		{
			Office = office;
			RequiredLevel = requiredLevel;
			CashIn = cashIn;
			GoldOut = goldOut;
			ExchangeDuration = exchangeDuration;
		}

		public CIGCurrencyExchangeOffice Office { get; private set; }
		public long CashIn { get; private set; }
		public long GoldOut { get; private set; }
		/// <summary>
		/// Added to Timing.UtcNow in ProfitBehaviour, so it is in the same unit; the table builds
		/// it from products such as 24*3600.
		/// </summary>
		public long ExchangeDuration { get; private set; }
		public int RequiredLevel { get; private set; }
		public bool Active { get { return RequiredLevel <= Office.CurrentLevel; } }

		/// <summary>
		/// All checks (running exchange, level, cash) happen in the office's AcceptDeal, not here.
		/// </summary>
		public void AcceptDeal()
		{
			Office.AcceptDeal(this);
		}
	}

	public const string ProfitIconKey = "Profit";
	public const string IdleIconKey = "ExchangeIdle";

	public const int ProfitIconPriority = 0;

	public GameObject goldProfitPrefab;

	private ExchangeDeal[] exchangeDeals;

	private IsometricIsland island;
	/// <summary>
	/// Non-null from acceptance or reload until the payout finishes. It allows only one exchange at
	/// a time, makes IsExchanging true and blocks upgrades.
	/// </summary>
	private IEnumerator profitRoutine;

	/// <summary>
	/// Non-null only while a finished exchange waits for the player's click. Stopping it lets
	/// ProfitBehaviour go on to pay out.
	/// </summary>
	private IEnumerator clickRoutine;

	private ExchangeDeal selectedDeal;
	private Currencies currentProfit = Currencies.Zero;
	/// <summary>
	/// -1 means no pending absolute finish time. A value of 0 or more is only held between
	/// acceptance or deserialization and the moment ProfitBehaviour reads it.
	/// </summary>
	private double exchangeFinishTime = -1;

	private MagicalReference<CIGExpansions> expansions = new MagicalReference<CIGExpansions>();
	private MagicalReference<CIGTradingCenter> tradingCenter = new MagicalReference<CIGTradingCenter>();

	protected void Start()
	{
		// The island is kept so StartUpgrade can centre the view on the trading center.
		island = GameObject.Find("/Island").GetComponent<IsometricIsland>();
	}

	/// <summary>
	/// Built lazily because each deal needs this office. Row example: level 1 costs 1,875,000 cash
	/// for 5 gold over 24*3600 = 86400.
	/// </summary>
	public ExchangeDeal[] ExchangeDeals {
		get {
			if(exchangeDeals == null)
			{
				exchangeDeals = new ExchangeDeal[] {
					new ExchangeDeal(this, 1, 1875000l,  5l,     24*3600),
					new ExchangeDeal(this, 2, 3250000l,  10l,  2*24*3600),
					new ExchangeDeal(this, 3, 6250000l,  20l,  84*3600),
					new ExchangeDeal(this, 4, 8750000l,  30l, 5*24*3600),
					new ExchangeDeal(this, 5, 11250000l, 50l, 150*3600),
					new ExchangeDeal(this, 6, 35000000l, 60l, 75*3600),
				};
			}

			return exchangeDeals;
		}
	}

	/// <summary>
	/// Used as the confirm callback of the "upgrade first" popup in AcceptDeal.
	/// </summary>
	public void AcceptUpgrade() {
		if (!CanUpgrade)
		{
			string title;
			string text = ReasonWhyCantUpgrade(out title);

			SingletonMonobehaviour<PopupManager>.Instance.ShowInfoPopup(title, text);
		}
		else
		{
			StartUpgrade();
		}
	}

	public void AcceptDeal(ExchangeDeal deal)
	{
		if(profitRoutine != null)
		{
			Debug.LogWarning("AcceptDeal: should not start another profitRoutine.");
			return;
		}

		// The level is too low, so offer an upgrade; the popup shows the cash of UpgradeCost for
		// the current level.
		if(deal.RequiredLevel > CurrentLevel)
		{
			SingletonMonobehaviour<PopupManager>.Instance.RequestGenericPopup("option_upgrade", 
				LocalName, 
				string.Format(Localization.Get("upgrade_your_building_first", true), Formatter.Instance.GameCurrency(UpgradeCost.GetValue("Cash"))), 
				Localization.Get("ok", true), 
				Localization.Get("not_now", true), 
				AcceptUpgrade);
		}
		else
		{
			// The deal only starts inside the success callback, so a failed spend leaves the
			// office idle.
			gameState.SpendCurrencies(new Currencies("Cash", deal.CashIn), true, (bool succes, Currencies spent) => {
				if (succes)
				{
					selectedDeal = deal;
					// profitRoutine is assigned before StartRoutine runs, so IsExchanging is
					// already true when the coroutine starts.
					SingletonMonobehaviour<Scheduler>.Instance.StartRoutine(profitRoutine = ProfitBehaviour(), gameObject);
					GridTileIcon.Instance(this).RemoveIcon(IdleIconKey);

					// Any gold the spend reports is tracked separately from the cash price.
					if(spent.GetValue("Gold") > 0)
					{
						Singleton<Trackers>.Instance.Track(new MinGold("Exchange", (int) spent.GetValue("Gold"), "Buy menu"));
					}
				}
			});
		}
	}

	public bool IsExchanging { get { return profitRoutine != null; } }
	/// <summary>
	/// Reports 0 while profit waits to be claimed, because the coroutine is then waiting on
	/// clickRoutine rather than a time.
	/// </summary>
	public double ExchangeTimeLeft { 
		get { 
			if(profitRoutine == null)
				Debug.LogWarning("profitRoutine is null");
		
			if(clickRoutine != null)
				return 0; // no time left, you must claim the profit

			return Scheduler.TimeLeft(profitRoutine);
		} 
	}	

	protected override decimal MaxFacilitiesConstructionGold { get { return 0; } }

	/// <summary>
	/// Clears the grey look as soon as the upgrade (or activation) begins.
	/// </summary>
	protected override void OnUpgradeStarted ()
	{
		base.OnUpgradeStarted ();

		SetGreyShader(false);
	}

	/// <summary>
	/// Only runs on an activated office. It adds the positive gap between the current level's power
	/// target and PowerNeeded, caps PowerConsumed at PowerNeeded, then saves.
	/// </summary>
	public void FixPowerStats()
	{
		if(!Activated)
			return;

		if(UpgradePowerNeeded(CurrentLevel) > 0)
		{
			currentPowerNeeded += UpgradePowerNeeded(CurrentLevel);
		}

		if(PowerConsumed > PowerNeeded)
		{
			PowerConsumed = PowerNeeded;
		}

		serializing.Serialize();
	}

	#region consistency

	/// <summary>
	/// Each rule here has a matching message, in the same order, in ReasonWhyCantUpgrade. Example
	/// of the last rule: at level 2 the trading center must be level 3 or higher; from level 5 up
	/// it must exceed 5.
	/// </summary>
	public override bool CanUpgrade {
		get {
			if(profitRoutine != null)
				return false;
			CIGExpansions.ExpansionBlock block = expansions.reference.GetBlockForIndex(Tile.index);
			if(!block.Unlocked)
				return false;
			if(!HasRoad)
				return false;
			if(tradingCenter.reference == null || !tradingCenter.reference.Activated)
				return false;
			if(!base.CanUpgrade)
				return false;
			if(tradingCenter.reference.CurrentLevel <= Math.Min(5, CurrentLevel))
				return false;

			return true;
		}
	}

	/// <summary>
	/// Returns the text for the first failing condition, using the order of CanUpgrade; the title
	/// depends on whether this is an activation or an upgrade.
	/// </summary>
	public override string ReasonWhyCantUpgrade (out string title)
	{
		CIGExpansions.ExpansionBlock block = expansions.reference.GetBlockForIndex(Tile.index);
		if(!block.Unlocked) {
			title = Activated ? Localization.Get("steps_to_complete_to_be_able_to_upgrade_this_building", true) : Localization.Get("steps_to_complete_to_activate_this_building", true);
			return Localization.Get("buy_expansion_first", true);
		}
		if(!HasRoad) {
			title = Activated ? Localization.Get("steps_to_complete_to_be_able_to_upgrade_this_building", true) : Localization.Get("steps_to_complete_to_activate_this_building", true);
			return Localization.Get("building_needs_road", true);
		}
		if(tradingCenter.reference == null || !tradingCenter.reference.Activated)
		{
			title = Activated ? Localization.Get("steps_to_complete_to_be_able_to_upgrade_this_building", true) : Localization.Get("steps_to_complete_to_activate_this_building", true);
			return Localization.Get("activate_trading_center", true);
		}
		if(!base.CanUpgrade) {
			return base.ReasonWhyCantUpgrade (out title);
		}
		if(tradingCenter.reference.CurrentLevel <= Math.Min(5, CurrentLevel)) {
			title = Localization.Get("steps_to_complete_to_be_able_to_upgrade_this_building", true);
			// Example: at level 3 the message asks for trading center level 4.
			return string.Format(Localization.Get("upgrade_trading_center_to_level", true), Math.Min(5, CurrentLevel) + 1);
		}

		return base.ReasonWhyCantUpgrade(out title);
	}
	#endregion

	#region factory
	/// <summary>
	/// Priced by the current level. Level 0 is the activation price of 1,250,000; level 5 and above
	/// cost 4,875,000.
	/// </summary>
	public override Currencies UpgradeCost { get { 
			if(CurrentLevel < 1) 
				return new Currencies("Cash", 1250000);
			else if(CurrentLevel == 1)
				return new Currencies("Cash", 1500000);
			else if(CurrentLevel == 2)
				return new Currencies("Cash", 1750000);
			else if(CurrentLevel == 3)
				return new Currencies("Cash", 2187500);
			else if(CurrentLevel == 4)
				return new Currencies("Cash", 2625000);
			return new Currencies("Cash", 4875000);
		} }

	/// <summary>
	/// Returns the target total for toLevel minus the current PowerNeeded. Targets are 75, 125,
	/// 200, 300 and 400, and 500 from level 6. Example: toLevel 2 with PowerNeeded 75 gives 50.
	/// </summary>
	protected override int UpgradePowerNeeded(int toLevel)
	{
			if (toLevel == 0) {
				Debug.LogWarning ("Upgrade power needed for level 0 is 0!");
				return 0;
			}
			else if (toLevel == 1)
				return 75 - PowerNeeded;
			else if (toLevel == 2)
				return 125 - PowerNeeded;
			else if (toLevel == 3)
				return 200 - PowerNeeded;
			else if (toLevel == 4)
				return 300 - PowerNeeded;
			else if (toLevel == 5)
				return 400 - PowerNeeded;
			return 500 - PowerNeeded;
	}

	public override int UpgradeTime { get { 
			// Example: level 0 gives 3600*24 = 86400; level 2 gives 3600*48; from level 4 on it
			// stays at 3600*72 = 259200.
			return (int) (3600 * (24 + 12 * Math.Min (CurrentLevel, 4)));
		} }
	#endregion

	#region overrides
	/// <summary>
	/// There are three cases: inactive and not upgrading shows the activation cost, upgrading shows
	/// the time left and speed-up cost, and otherwise it shows power use and any running exchange.
	/// </summary>
	public override string InfoText(out bool requireRefresh, out bool canSpeedup)
	{
		if(!Activated && !IsUpgrading)
		{
			requireRefresh = false;
			canSpeedup = false;
			
			return Localization.Get("exchange_office_description", true) + "\n\n" + 
				string.Format(Localization.Get("activation_cost", true), Formatter.Instance.GameCurrency(UpgradeCost.GetValue("Cash")) + " " + Localization.Get("cash", true));
		}

		requireRefresh = true;
		
		if(IsUpgrading)
		{
			canSpeedup = true;
			
			string upgradeText = string.Empty;
			if(CurrentLevel > 0) {
				double timeLeft = UpgradeTimeLeft;
				canSpeedup = requireRefresh = true;
				upgradeText = string.Format(Localization.Get("upgrading_to_level", true), CurrentLevel);
				upgradeText += "\n" + string.Format(Localization.Get("upgrade_time_left", true), timeLeft.TimeLeftString());
			} else {
				upgradeText = string.Format(Localization.Get("remaining_time_to_activate_this_building", true), UpgradeTimeLeft.TimeLeftString());
			}
			upgradeText += "\n\n" + string.Format(Localization.Get("building_speedup_cash_gold", true), Formatter.Instance.GameCurrency(SpeedupCostGold), Formatter.Instance.GameCurrency(SpeedupCostCash));
				
			return upgradeText;
		}
		
		canSpeedup = false;
		
		string text = Localization.Get("exchange_office_description", true);
		
		if(PowerNeeded > 0)
			text += "\n\n" + string.Format(Localization.Get("power_points_consumption", true), PowerConsumed, PowerNeeded);

		if(profitRoutine != null)
		{
			text += "\n\n" + string.Format(Localization.Get("current_profit", true), currentProfit.LocalizedString(), Scheduler.TimeLeft(profitRoutine).TimeLeftString());
		}
		
		return text;
	}

	/// <summary>
	/// A click while profit waits claims it, because stopping clickRoutine resumes ProfitBehaviour.
	/// An idle, activated office opens the exchange window, and every other state falls back to the
	/// base handler.
	/// </summary>
	protected override void ClickHandler (GameObject target)
	{
		if(clickRoutine != null)
		{
			Scheduler.Instance.StopRoutine(clickRoutine);
			clickRoutine = null;
		}
		else if(Activated && profitRoutine == null && !IsUpgrading)
		{
			SingletonMonobehaviour<PopupManager>.Instance.OpenExchangeOffice(ExchangeDeals);

			Singleton<Trackers>.Instance.Track(new ScreenView("ExchangeWindow"));
		}
		else
		{
			base.ClickHandler(target);
		}
	}

	/// <summary>
	/// The reason is found by comparing localized strings. It returns true when a help popup was
	/// queued, and false when nothing was shown for other reasons.
	/// </summary>
	public override bool StartUpgrade ()
	{
		if(CanUpgrade)
			return base.StartUpgrade();
	
		string title;
		string text = ReasonWhyCantUpgrade(out title);
		if(text == Localization.Get("building_needs_road", true))
		{
			SingletonMonobehaviour<PopupManager>.Instance.RequestFirstGenericPopup(string.Empty, title, text, Localization.Get("ok", true), null, delegate() {
				SingletonMonobehaviour<PopupManager>.Instance.OpenRoadMenu();
			});
			return true;
		}
		else if(text == Localization.Get("activate_trading_center", true))
		{
			SingletonMonobehaviour<PopupManager>.Instance.RequestFirstGenericPopup(string.Empty, title, text, Localization.Get("ok", true), null, delegate() {
				// The trading center is checked again inside the callback because the popup closes
				// later.
				if(this.tradingCenter.reference != null)
					island.input.CenterViewOn(this.tradingCenter.reference.gameObject, true);
			});
			return true;
		}

		return false;
	}
	#endregion

	#region private methods
	/// <summary>
	/// A new material is made on each call.
	/// </summary>
	private void SetGreyShader(bool enabled)
	{
		SpriteRenderer renderer = GetComponent<SpriteRenderer>();
		if(enabled)
		{
			renderer.material = new Material(Shader.Find("Sprites/Greyscale"));
		}
		else
		{
			renderer.material = new Material(Shader.Find("Sprites/Default"));
		}
	}

	/// <summary>
	/// This coroutine is the whole exchange: wait until the finish time, show the profit icon, wait
	/// for the click, pay, then reset and show the idle icon.
	/// </summary>
	private IEnumerator ProfitBehaviour()
	{
		if(selectedDeal == null)
		{
			Debug.LogWarning("Cannot run ProfitBehaviour without selected deal.");
			yield break;
		}
		
		// A fresh deal computes its absolute finish time and saves at once, so a restart resumes
		// the same timer; after a reload the saved time is used instead.
		if(exchangeFinishTime < 0) {
			exchangeFinishTime = Timing.UtcNow + selectedDeal.ExchangeDuration;
			serializing.Serialize();
		}
		double tleft = exchangeFinishTime - Timing.UtcNow;
		// Cleared so OnSerialize derives the finish time from ExchangeTimeLeft while the routine
		// runs.
		exchangeFinishTime = -1;
		
		currentProfit = new Currencies("Gold", selectedDeal.GoldOut); 

		// A finish time already passed (say, during a long absence) skips the wait and shows the
		// icon at once.
		if(tleft > 0)
			yield return Timing.time + tleft;
		
		GridTileIcon.Instance(this).SetIcon(ProfitIconKey, CIGEnums.BuildingIcon.Currency, goldProfitPrefab, ProfitIconPriority, ClickProfitIcon);

		// WaitForClick never ends by itself; the exchange only goes on once ClickHandler or
		// ClickProfitIcon stops it.
		yield return clickRoutine = WaitForClick();
		clickRoutine = null;
		
		GridTileIcon.Instance(this).RemoveIcon(ProfitIconKey);
		
		ShowIcon(PlingType.Gold, Formatter.Instance.GameCurrency(currentProfit.GetValue("Gold")));
		
		gameState.EarnCurrencies(currentProfit);
		
		Singleton<Trackers>.Instance.Track(new CurrencyExchanged(selectedDeal.GoldOut));
		
		currentProfit = null;
		selectedDeal = null;
		exchangeFinishTime = -1;
		profitRoutine = null;
		
		// Shows the idle hint again so the player sees the office can take a new deal.
		GridTileIcon.Instance(this).SetIcon(IdleIconKey, CIGEnums.BuildingIcon.Idle, activateHintIconPrefab, 0);
		
		serializing.Serialize();
	}
	
	/// <summary>
	/// Loops forever in 60-unit waits, so it is only a handle that the click handlers stop.
	/// </summary>
	private IEnumerator WaitForClick()
	{
		while(true)
		{
			yield return Timing.time + 60;
		}
	}

	/// <summary>
	/// Callback for the profit icon; it does the same claim as ClickHandler.
	/// </summary>
	private void ClickProfitIcon(GameObject target)
	{
		if(clickRoutine != null)
		{
			Scheduler.Instance.StopRoutine(clickRoutine);
			clickRoutine = null;
		}
	}
	#endregion

	#region serialization
	/// <summary>
	/// Rebuilds the pending exchange from the saved finish time and gold amount; selectedDeal stays
	/// null when no exchange was running.
	/// </summary>
	protected override void OnDeserialize (Dictionary<string, object> values)
	{
		base.OnDeserialize (values);
		
		selectedDeal = null;
		currentProfit = null;
		
		if (values.ContainsKey("exchangeFinishTime"))
		{
			// The cast needs the stored value to be a double, which is why OnSerialize writes
			// -1.0.
			exchangeFinishTime = (double)values["exchangeFinishTime"];
			
			if(exchangeFinishTime >= 0 && values.ContainsKey("exchangeProfit"))
			{
				long profit = (long) values["exchangeProfit"];
				// The deal is matched by its gold amount. Table values 5, 10, 20, 30, 50 and 60
				// are all different, so at most one matches.
				foreach(CIGCurrencyExchangeOffice.ExchangeDeal deal in ExchangeDeals) {
					if(profit == deal.GoldOut)
					{
						selectedDeal = deal;
						break;
					}
				}
				
				if(selectedDeal == null) {
					Debug.LogWarning(string.Format("Did not find deal with {0} profit.", profit));
					// The fallback deal's duration goes unused here, because exchangeFinishTime is
					// 0 or more and ProfitBehaviour only reads the duration when it is negative.
					selectedDeal = new CIGCurrencyExchangeOffice.ExchangeDeal(this, 0, 0, profit, 24*3600);
				}
			}
		}
		else
		{
			exchangeFinishTime = -1;
		}
	}

	protected override void OnSerialize (Dictionary<string, object> values)
	{
		base.OnSerialize (values);
		
		// While profit waits to be claimed, ExchangeTimeLeft is 0, so the saved time is "now" and
		// a reload goes straight to the claim icon.
		if(IsExchanging)
		{
			if(exchangeFinishTime < 0) {
				values["exchangeFinishTime"] = Timing.UtcNow + ExchangeTimeLeft;
			} else {
				values["exchangeFinishTime"] = exchangeFinishTime;
			}
			values["exchangeProfit"] = selectedDeal.GoldOut;
		}
		else
		{
			values["exchangeFinishTime"] = -1.0;
			if(values.ContainsKey("exchangeProfit"))
			{
				values.Remove("exchangeProfit");
			}
		}
	}

	/// <summary>
	/// Runs after OnDeserialize has set the fields. It restarts the coroutine for a pending
	/// exchange, otherwise it shows the idle icon.
	/// </summary>
	protected override void OnDeserialized()
	{
		base.OnDeserialized ();

		if(exchangeFinishTime >= 0 && selectedDeal != null)
		{
			SingletonMonobehaviour<Scheduler>.Instance.StartRoutine(profitRoutine = ProfitBehaviour(), gameObject);
			GridTileIcon.Instance(this).RemoveIcon(IdleIconKey);
		}
		else
		{
			GridTileIcon.Instance(this).SetIcon(IdleIconKey, CIGEnums.BuildingIcon.Idle, activateHintIconPrefab, 0);
		}

		SetGreyShader(!Activated && !IsUpgrading);
	}
	#endregion
}
