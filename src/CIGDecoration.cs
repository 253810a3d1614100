/*
 * A building whose gold construction cap and info text come from baseHappinessValue, turned into
 * gold through CIGVariables.
 */
using UnityEngine;
using System;
using IXBERO.Core;
using LanvoRix;

public class CIGDecoration : CIGBuilding
{
	protected override decimal MaxFacilitiesConstructionGold
	{
		get 
		{
			CIGVariables vars = SingletonMonobehaviour<CIGVariables>.Instance;
			return 4 + Math.Max(1, vars.TranslateCashToGold(vars.HappinessCostCash * baseHappinessValue));
		}
	}

	/// <summary>
	/// An available building adds its base happiness to the base text, a normal, non-upgrading one
	/// shows only its current Happiness, and every other state uses the base text.
	/// </summary>
	public override string InfoText(out bool requireRefresh, out bool canSpeedup)
	{
		if(state == BuildingState.Available) {
			string text = base.InfoText(out requireRefresh, out canSpeedup);
			text += "\n" + string.Format(Localization.Get("happiness_points", true), baseHappinessValue);
			return text;
		}
		else if(state != BuildingState.Normal || IsUpgrading)
		{
			return base.InfoText(out requireRefresh, out canSpeedup);
		}

		requireRefresh = canSpeedup = false;
		return string.Format(Localization.Get("happiness_points", true), Happiness);
	}
}
