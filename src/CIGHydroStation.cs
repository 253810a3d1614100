using System;
using System.Collections.Generic;
using UnityEngine;
using LanvoRix;

/// <summary>
/// Power building that has to be activated, optionally only once the land it stands on is unlocked.
/// </summary>
public class CIGHydroStation : CIGPowerBuilding 
{
   public int activatedPowerProduction; // Power production when activated
   public bool needsLand;
   private HashSet<CIGExpansions.ExpansionBlock> blocks;
   /// <summary>
   /// If needed land is bought
   /// </summary>
   public override bool CanUpgrade
   {
      get
      {
         bool baseVal = base.CanUpgrade;
         // Without needsLand the land check is skipped entirely; an empty block set also leaves
         // the base answer unchanged.
         if (!needsLand) return baseVal;
         foreach (CIGExpansions.ExpansionBlock block in blocks)
            baseVal &= block.Unlocked;
         return baseVal;
      }
   }

   /// <summary>
   /// The cost to activate the building, from constructing to normal building.
   /// </summary>
   /// <value>From constructing to normal building.</value>
   public override Currencies UpgradeCost
   {
      get
      {
         return activationCost;
      }
   }

   /// <summary>
   /// The time it takes to activate the building, from constructing to normal building.
   /// </summary>
   /// <value>Activation time in seconds.</value>
   public override int UpgradeTime
   {
      get
      {
         return activationTime;
      }
   }
	
   /// <summary>
   /// Returns the power production after activation
   /// </summary>
   protected override int UpgradePowerProduction(int toLevel) 
	{
      return activatedPowerProduction;
   }
	
   protected override int UpgradeHappiness(int toLevel) 
	{
      return 0;
   }

   protected override void Awake()
   {
      base.Awake();

      blocks = new HashSet<CIGExpansions.ExpansionBlock>();
   }

   protected virtual void Start()
   {
      CIGExpansions expansions = CityIsland.Current(this).GetComponent<CIGExpansions>();

      if (expansions == null)
      {
         Debug.LogWarning("Couldn't find CIGExpansions component, cannot determine on which blocks the " + GetType().Name + " is built");
         // Returning here leaves blocks empty, so the land requirement never blocks activation.
         return;
      }

      GridTile tile = Tile;
      GridIndex blockMax = tile.element.Index;
      // The tile index is its maximum corner, so a 2x3 tile at (10,7) covers u 9..10 and v 5..7.
      int uStart = blockMax.u - tile.size.u + 1;
      int uStop = blockMax.u;
      int vStart = blockMax.v - tile.size.v + 1;
      int vStop = blockMax.v;

      // Reused as a fresh loop cursor; the HashSet collapses cells that share one expansion block.
      blockMax = new GridIndex();
      for (blockMax.u = uStart; blockMax.u <= uStop; ++blockMax.u)
      {
         for (blockMax.v = vStart; blockMax.v <= vStop; ++blockMax.v)
            blocks.Add(expansions.GetBlockForIndex(blockMax));
      }

   }

   public override string InfoText(out bool requireRefresh, out bool canSpeedup)
   {
      // Only a finished, idle station shows activation info; other states use the power building
      // text.
      if (state != BuildingState.Normal || IsUpgrading) 
         return base.InfoText(out requireRefresh, out canSpeedup);

      requireRefresh = canSpeedup = false;

      string returnValue = string.Empty;

      // Level 0 means not yet activated, so the activation offer is shown instead of current
      // output.
      if (CurrentLevel > 0)
      {
         returnValue += string.Format(Localization.Get("power_points"), PowerProduction);
      }
      else
      {
         returnValue += string.Format(Localization.Get("hydrostation_description"), UpgradePowerProduction(0));
         returnValue += "\n\n" + string.Format(Localization.Get("activation_cost"), CIGUtilities.LocalizedString(this.UpgradeCost), this.UpgradeTime);
      }


      return returnValue;
   }

   public override string ReasonWhyCantUpgrade(out string title)
   {
      if (!needsLand) 
         return base.ReasonWhyCantUpgrade(out title);

      title = string.Empty;

      bool condition = true;
      foreach (CIGExpansions.ExpansionBlock block in blocks)
         condition &= block.Unlocked;
      // The base reason is only consulted once every covered block is unlocked.
      return condition ? base.ReasonWhyCantUpgrade(out title) : Localization.Get("object_out_of_range");
   }

   protected override void OnUpgradeCompleted(double upgradedTime)
   {
      // The base handler is deliberately not called, so production is only added here and only for
      // activatable stations.
      if (!activatable) return;
      UpdateActivateHintIcon();
      // Power need scales linearly: level 2 with base 5 needs 5 + 2*5 = 15.
      PowerNeeded = basePowerNeeded + CurrentLevel * basePowerNeeded;
      Happiness += UpgradeHappiness(CurrentLevel);
      PowerProduction += UpgradePowerProduction(CurrentLevel);
   }
}
