using LanvoRix;
using UnityEngine;


using IXBERO.Core;
using IXBERO.Storage;
using IXBERO.Scheduling;

/// <summary>
/// Bank building limited to one per city; it cannot be activated until it has been upgraded to at
/// least level 1.
/// </summary>
public class CIGWorldBank : CIGCommercialBuilding
{
	/// <summary>
	/// Gets the price to pay to upgrade this <see cref="CIGWorldBank"/>, depending on its level.
	/// </summary>
	public override Currencies UpgradeCost
	{
		get
		{
			// Levels 0 to 3 have fixed cash prices; level 4 and above fall back to the base class
			// price.
			if (this.CurrentLevel < 1)
			{
				return new Currencies("Cash", 75000);
			}
			else if (this.CurrentLevel == 1)
			{
				return new Currencies("Cash", 187500);
			}
			else if (this.CurrentLevel == 2)
			{
				return new Currencies("Cash", 350000);
			}
			else if (this.CurrentLevel == 3)
			{
				return new Currencies("Cash", 500000);
			}
			else
			{
				return base.UpgradeCost;
			}
		}
	}

	/// <summary>
	/// Gets the time in seconds to upgrade this <see cref="CIGWorldBank"/>, depending on its level.
	/// </summary>
	public override int UpgradeTime
	{
		get
		{
			if (this.CurrentLevel < 1)
			{
				return 2 * 60 * 60;
			}
			// Below level 1 the upgrade takes a fixed 2 hours; otherwise it takes 12 hours per
			// level, e.g. level 3 takes 36 hours (129600 s).
			return 12 * this.CurrentLevel * 60 * 60;
		}
	}

	/// <summary>
	/// Gets if this <see cref="CIGWorldBank"/> instance can be activated.
	/// </summary>
	public override bool CanActivate
	{
		get
		{
			// A level 0 bank is never activatable, whatever the base class allows.
			return base.CanActivate && this.CurrentLevel > 0;
		}
	}

	/// <summary>
	/// Gets if this <see cref="CIGWorldBank"/> instance is buildable.
	/// </summary>
	/// <returns>True if it is buildable and if there are no other banks placed, otherwise false.</returns>
	public override bool IsBuildable()
	{
		// Only allow to place one WorldBank at a time
		return base.IsBuildable() && IXBERO.Core.SingletonMonobehaviour<CIGGameStats>.Instance.NumberOf(this.CachedName) == 0;
	}
}
