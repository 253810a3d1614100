using System;
using LanvoRix;

/// <summary>
/// A service building (police, fire department, hospital, school...), bought for the happiness it
/// gives.
/// </summary>
public class CIGCommunityBuilding : CIGBuilding
{
    protected override decimal MaxFacilitiesConstructionGold
    {
        get
        {
            // Four gold plus the happiness it gives in gold, at least one, as for decorations.
            CIGVariables vars = CIGVariables.Instance;
            return 4 + Math.Max(1, vars.TranslateCashToGold(vars.HappinessCostCash * baseHappinessValue));
        }
    }

    /// <summary>
    /// A finished one tells of a missing road, else its happiness and its level, and while it can
    /// be upgraded what the next level costs.
    /// </summary>
    public override string InfoText(out bool requireRefresh, out bool canSpeedup)
    {
        if (state != BuildingState.Normal || IsUpgrading)
        {
            return base.InfoText(out requireRefresh, out canSpeedup);
        }
        requireRefresh = canSpeedup = false;
        if (checkForRoad && !HasRoad)
        {
            return Localization.Get("building_needs_road");
        }
        string text = string.Format(Localization.Get("happiness_points"), Happiness);
        text += "\n" + string.Format(Localization.Get("building_current_upgrade_level"), CurrentLevel, maximumLevel);
        if (CanUpgrade)
        {
            text += "\n" + string.Format(Localization.Get("building_upgrade_option"), CurrentLevel + 1, CIGUtilities.LocalizedString(UpgradeCost));
        }
        return text;
    }
}
