using System;
using LanvoRix;

/// <summary>
/// A house: it gives the city housing and people. Its homes count once it stands, and its people
/// move in when it has a road (if it needs one); the city totals are summed again whenever that
/// changes (CIGGameState.LoadValuesFromBuildings).
/// </summary>
public class CIGResidentialBuilding : CIGBuilding
{
    /// <summary>
    /// The homes at the first level; each level adds a tenth.
    /// </summary>
    public int basePeople;

    protected override decimal MaxFacilitiesConstructionGold
    {
        get
        {
            // Four gold plus the cash price in gold, at least one, as for power buildings.
            CIGVariables vars = CIGVariables.Instance;
            return 4 + Math.Max(1, vars.TranslateCashToGold(initialPurchasePrice.GetValue("Cash")));
        }
    }

    public int Housing
    {
        get { return state == BuildingState.Normal ? basePeople + CurrentLevel * basePeople / 10 : 0; }
    }

    public int Population
    {
        get { return checkForRoad && !HasRoad ? 0 : Housing; }
    }

    public override string InfoText(out bool requireRefresh, out bool canSpeedup)
    {
        if (state != BuildingState.Normal || IsUpgrading)
        {
            return base.InfoText(out requireRefresh, out canSpeedup);
        }
        requireRefresh = canSpeedup = false;
        if (Population == 0 && Housing > 0)
        {
            return Localization.Get("building_needs_road");
        }
        string text = string.Format(Localization.Get("residents"), Population, Housing);
        text += "\n" + string.Format(Localization.Get("building_current_upgrade_level"), CurrentLevel, maximumLevel);
        if (CanUpgrade)
        {
            text += "\n" + string.Format(Localization.Get("building_upgrade_option"), CurrentLevel + 1, CIGUtilities.LocalizedString(UpgradeCost));
        }
        return text;
    }

    protected override void OnConstructionCompleted()
    {
        base.OnConstructionCompleted();
        gameState.LoadValuesFromBuildings();
    }

    protected override void OnUpgradeCompleted(double upgradedTime)
    {
        base.OnUpgradeCompleted(upgradedTime);
        gameState.LoadValuesFromBuildings();
    }

    protected override void OnDemolishStarted()
    {
        base.OnDemolishStarted();
        gameState.LoadValuesFromBuildings();
    }

    public override void OnAdjacentRoadsChanged(GridTile road)
    {
        base.OnAdjacentRoadsChanged(road);
        gameState.LoadValuesFromBuildings();
    }
}
