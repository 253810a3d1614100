/*
 * Decides when island input is handled and where the island camera starts. Input is processed only
 * when the input manager reports game input, a popup manager exists, its current state is a HUD
 * state with the pointer over no UI button, and the island camera exists and is enabled. The start
 * position is the mean centre of all unlocked expansion blocks, or the base position when none are
 * unlocked.
 */
using LanvoRix;
using IXBERO.Core;
using UnityEngine;

public class CIGInput : IslandInput
{
    protected override bool ShouldProcessInput()
    {
        return SingletonMonobehaviour<InputManager>.Instance.IsGameInput
               && SingletonMonobehaviour<PopupManager>.IsAvailable
               && SingletonMonobehaviour<PopupManager>.Instance.fsm.CurrentState.IsHUDState
               && !SingletonMonobehaviour<PopupManager>.Instance.fsm.CurrentState.View.MouseOverAnyUIButton()
               && IsometricIsland.Current(this).islandCamera != null
               && IsometricIsland.Current(this).islandCamera.enabled;
    }
	
   protected override float GetInitialCameraPPI()
   {
      return base.GetInitialCameraPPI();
   }

   protected override Vector2 GetInitialCameraPosition()
   {
      CIGExpansions expansions = IsometricIsland.Current(this).GetComponent<CIGExpansions>();
         
      IsometricGrid grid = IsometricIsland.Current(this).grid;

      GridPoint curr = new GridPoint(0.0f, 0.0f);
      int nUnlocked = 0;
      for (int j = 0; j < expansions.BlocksV; j++)
      {
         for (int i = 0; i < expansions.BlocksU; i++)
         {
            CIGExpansions.ExpansionBlock block = expansions.GetBlock(i, j);
            if (block.Unlocked)
            {
               // Each unlocked block adds its centre; for example, centres (5,5) and (15,5) sum to
               // (20,10), and dividing by 2 gives (10,5).
               curr.u += block.Origin.u + (block.Size.u * 0.5f);
               curr.v += block.Origin.v + (block.Size.v * 0.5f);
               nUnlocked++;
            }
         }
      }

      if (nUnlocked == 0)
         return base.GetInitialCameraPosition();

      curr.u /= nUnlocked;
      curr.v /= nUnlocked;

      // The grid-relative position is offset by the grid's world position to get a world-space
      // camera position.
      Vector2 position = (Vector2)grid.transform.position + IsometricIsland.Current(this).grid.GetPositionForGridPoint(curr);

      return position;
   }
}
