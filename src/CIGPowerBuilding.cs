/*
 * Keeps a power building's output in step with the game-wide power total. Each change to
 * PowerProduction reports only the difference to the game state. Construction sets production to
 * the base value, each upgrade adds the increment from UpgradePowerProduction, and demolition
 * subtracts the whole value. The upgrade cost scales the purchase price by the next increment over
 * base production and by a per-level factor.
 */
using System;
using System.Collections.Generic;
using LanvoRix;

/// <summary>
/// Building which produces power
/// </summary>
public class CIGPowerBuilding : CIGBuilding 
{
   public int basePowerProduction;
   private int currentPowerProduction;
   public int PowerProduction
   {
      //Power production of current level
      get { return currentPowerProduction; }
      protected set
      {
         // A change from 100 to 110 adds 10 to the game total, and setting the same value again
         // adds nothing.
         int delta = value - currentPowerProduction;
         currentPowerProduction = value;
         if (delta != 0)
         {
            gameState.AddPowerProduction(delta);
         }
      }
   }
	
   protected override decimal MaxFacilitiesConstructionGold
   {
      get
      {
         CIGVariables vars = CIGVariables.Instance;

         // The converted cash price is raised to at least 1, so a zero cash price still yields 5.
         return 4 + Math.Max(1, vars.TranslateCashToGold((int)initialPurchasePrice.GetValue("Cash")));
      }
   }
	
   public override string InfoText(out bool requireRefresh, out bool canSpeedup)
   {
      if (state == BuildingState.Constructing)
      {
         string text = base.InfoText(out requireRefresh, out canSpeedup);
         text += "\n" + string.Format(Localization.Get("power_points"), this.basePowerProduction);
         text += "\n" + string.Format(Localization.Get("happiness_points"), this.baseHappinessValue);
         text += "\n" + Localization.Get("construction_time") + ": " + Extensions.TimeLeftString(constructionTime);
		 return text;
      }

      if (state != BuildingState.Normal || IsUpgrading) 
         return base.InfoText(out requireRefresh, out canSpeedup);

      requireRefresh = canSpeedup = false;

      if (checkForRoad) if (!CheckForRoad()) return Localization.Get("building_needs_road");

      string returnValue = string.Format(Localization.Get("power_points"), PowerProduction);
      returnValue += "\n" + string.Format(Localization.Get("happiness_points"), Happiness);
      returnValue += "\n" + string.Format(Localization.Get("building_current_upgrade_level"), CurrentLevel, maximumLevel);
      if (CanUpgrade)
      {
         returnValue += "\n" + string.Format(Localization.Get("building_upgrade_option"), CurrentLevel + 1, CIGUtilities.LocalizedString(this.UpgradeCost));
         returnValue += "\n" + string.Format(Localization.Get("building_upgrade_option_powergenerator"), UpgradePowerProduction(CurrentLevel + 1));
      }

      return returnValue;
   }
	
   protected override decimal ConstructionCostGoldPenalty
   {
      get
      {
         return 0;
      }
   }

   public override Currencies UpgradeCost
   {
      get
      {
         CIGVariables vars = CIGVariables.Instance;
         decimal remainder = 0;
         // A positive cash price is used as is; otherwise the gold price is converted to cash and
         // taken at 15 percent.
         if (initialPurchasePrice.ContainsPositive("Cash")) remainder = initialPurchasePrice.GetValue("Cash");
         else remainder = vars.GoldToCashRatio * 0.15M * initialPurchasePrice.GetValue("Gold");

         // For example, cash 1000, base 100 and a next increment of 10 give 1000 * 10 / 100 = 100,
         // which is then multiplied by the level factor and rounded up.
         remainder *= UpgradePowerProduction(CurrentLevel + 1);
         remainder /= basePowerProduction;

         remainder *= (decimal)vars.UpgradeCostFactorPowerBuilding(CurrentLevel);

         return new Currencies("Cash", System.Math.Ceiling(remainder));
      }
   }

   protected override void OnConstructionCompleted()
   {
      base.OnConstructionCompleted();
      PowerProduction = basePowerProduction;
   }

   protected override void OnSerialize(Dictionary<string, object> values)
   {
      base.OnSerialize(values);
      values["powerProduction"] = currentPowerProduction;
   }

   protected override void OnDeserialize(Dictionary<string, object> values)
   {
      base.OnDeserialize(values);
      if (values.ContainsKey("powerProduction"))
      {
         // Assigning the field skips the setter, so loading does not report this production to the
         // game state again.
         currentPowerProduction = (int)values["powerProduction"];
      }
   }

   protected override void OnUpgradeCompleted(double upgradedTime)
   {
      base.OnUpgradeCompleted(upgradedTime);
      PowerProduction += UpgradePowerProduction(CurrentLevel);
   }

   protected override void OnDemolishStarted()
   {
      base.OnDemolishStarted();
      PowerProduction -= currentPowerProduction;
   }
	
   protected virtual int UpgradePowerProduction(int toLevel)
   {
      // Returns an increment, not a total: base plus a tenth of base per level, minus current
      // production. Base 100, current 100 and level 1 give 100 + 10 - 100 = 10.
      return (maximumLevel == 0) ? 0 : basePowerProduction + toLevel * basePowerProduction / 10 - PowerProduction;
   }
}
