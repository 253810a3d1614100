using System;
using LanvoRix;

/// <summary>
/// A house: it gives the city housing and people.
/// </summary>
public class CIGResidentialBuilding : CIGBuilding
{
    protected override decimal MaxFacilitiesConstructionGold
    {
        get
        {
            // Four gold plus the cash price in gold, at least one, as for power buildings.
            CIGVariables vars = CIGVariables.Instance;
            return 4 + Math.Max(1, vars.TranslateCashToGold(initialPurchasePrice.GetValue("Cash")));
        }
    }
}
