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
}
