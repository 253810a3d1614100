/*
 * Singleton holding fixed economy values and formulas for currency conversion and upgrade factors.
 * Only the speedup cost factor depends on a setting fetched through CIGWebService.
 */
using UnityEngine;
using LanvoRix;
using IXBERO.Core;
using System;

public sealed class CIGVariables : SingletonMonobehaviour<CIGVariables>
{
	public decimal FactorForExpansionCostsCash {
		get {
			return 1.25m;
		}
	}

	public bool AllowDifferentTimewarpSettings {
		get {
			return true;
		}
	}

	public decimal ConstructionCostGoldPenalty {
		get {
			return 2;
		}
	}

	public decimal GoldToCashRatio {
		get {
			return 20000;
		}
	}

	/// <summary>
	/// Zero maps to 0, and any other amount gives at least 1 gold. For example, 50000 gives 2 and
	/// 5000 gives 1.
	/// </summary>
	public decimal TranslateCashToGold(decimal cash)
	{
		if (cash == 0) {
			return 0;
		}

		return Math.Max(1, Math.Floor(cash / GoldToCashRatio));
	}

	public decimal CitizenCostCash {
		get {
			return 1000;
		}
	}

	public decimal HappinessCostCash {
		get {
			return 750;
		}
	}

	public double FactorForUpLevellingSpeed {
		get {
			return 1.0d;
		}
	}

	public float FactorForSpeedupCostCash() {
		// Only the values "50%" and "150%" change the factor; anything else, or nothing, gives 1.
		string _costfactor = CIGWebService.Instance.GetApiProperty("succf");
		if (string.IsNullOrEmpty(_costfactor)) return 1;
		if (_costfactor == "50%") {
			return 0.5f;
		} else if (_costfactor == "150%") {
			return 1.5f;
		} else {
			return 1;
		}
	}

	/// <summary>
	/// 6 plus 1.5 to the power level + 1, rounded to two places; level 1 gives 8.25.
	/// </summary>
	public float UpgradeCommercialROI(int level) {
		return (float)Math.Round(6.0 + UnityEngine.Mathf.Pow(1.5f, (level + 1)), 2);
	}

	public float UpgradeResidentialMultiplier(int level) {
		return (float)Math.Round(UnityEngine.Mathf.Pow(1.5f, (level + 1)), 2);
	}

	public float UpgradeEnvironmentalMultiplier(int level) {
		// Level 1 gives 1.3 squared, which is 1.69.
		return (float)Math.Round(UnityEngine.Mathf.Pow(1.3f, (level + 1)), 2);
	}

	public float UpgradeCostFactorPowerBuilding(int level) {
		var indexedCostFactors = new float[]{1.1f, 1.2f, 1.3f, 1.45f, 1.6f, 1.75f, 1.9f, 2.1f, 2.3f, 2.5f, 2.7f, 2.8f, 3};
		// Levels up to 12 read the table; above that each level adds 0.2, so level 13 gives 3.2.
		if (level <= 12) {
			return indexedCostFactors[level];
		} else {
			level -= 12;
			return 0.2f * (float)level + 3;
		}
	}

	public float UpgradeCostFactorGoldBuildings {
		get {
			return 0.55f;
		}
	}

	public float UpgradeCostPerCitizen {
		get {
			return 1000;
		}
	}

	public float UpgradeCostPerHappiness {
		get {
			return 1000;
		}
	}
}
