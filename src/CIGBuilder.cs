using UnityEngine;
using LanvoRix;

/// The builder for City Island.
public class CIGBuilder : Builder
{
	public static Color AvailableElementColor {
		get {
			return availableElementColor;
		}
	}

	public static Color OccupiedElementColor {
		get {
			return occupiedElementColor;
		}
	}

	protected override void Start ()
	{
		base.Start ();

		ResetAllColors ();
		
		// Bridges are checked for blocks that are already unlocked at load, since the unlock
		// callback won't fire again for them.
		var expansions = IsometricIsland.Current (this).GetComponent<CIGExpansions> ();
		if (expansions != null) {
			for (int y = 0; y < expansions.BlocksV; ++y) {
				for (int x = 0; x < expansions.BlocksU; ++x) {
					var block = expansions.GetBlock (x, y);
					if (block.Unlocked) {
						CheckExpansionForBridge (block);
					}
				}
			}
		}
	}


	public override bool tilesHidden {
		get {
			return base.tilesHidden;
		}
		set {
			var previous_tiles_hidden = base.tilesHidden;
			base.tilesHidden = value;
			// Colours are only recomputed when the hidden state really changes, because that means
			// a pass over the whole grid.
			if (base.tilesHidden != previous_tiles_hidden) {
				ResetAllColors ();
			}
		}
	}

	/// Called by CIGExpansions to signify a block has unlocked.
	public void ExpansionBlockDidUnlock (CIGExpansions expansions, CIGExpansions.ExpansionBlock block)
	{
		var grid = IsometricIsland.Current (this).grid;
						
		// Reset every elements' color
		for (int y = block.Origin.v; y < block.Origin.v + block.Size.v; ++y) {
			for (int x = block.Origin.u; x < block.Origin.u + block.Size.u; ++x) {
				// Each element in the block is recoloured as unlocked, marked unlocked and
				// reported by type to the expansions.
				var element = grid [x, y];
				element.Color = GetColorForElement (true, element);
				element.Unlocked = true;
				expansions.DidUnlockTileWithType (element.Type);
			}
		}

		CheckExpansionForBridge (block);
	}
	
	protected override void DidBuildTile (GridTile tile, GridIndex index, GridSize size, bool mirrored)
	{
		base.DidBuildTile (tile, index, size, mirrored);
				
		var island = IsometricIsland.Current (this);
		var grid = island.grid;
		
		var expansions = island.GetComponent<CIGExpansions> ();
		
		// The loops run backwards from the index, so the index is the tile's far corner and the
		// footprint goes toward lower u and v.
		for (int y = index.v; y > index.v - size.v; --y) {
			for (int x = index.u; x > index.u - size.u; --x) {
				var element = grid [x, y];
				var block = expansions.GetBlockForIndex (new GridIndex (x, y));
				element.Color = GetColorForElement (block.Unlocked, element);
			}
		}
	}
	
	protected override void DidDestroyTile (GridTile tile, GridIndex index, GridSize size)
	{
		base.DidDestroyTile (tile, index, size);
				
		// A tile destroyed without a valid index has no footprint to recolour.
		if (index.isInvalid) {
			return;	// Can't find index
		}

		var island = IsometricIsland.Current (this);
		var grid = island.grid;
		
		var expansions = island.GetComponent<CIGExpansions> ();
		
		for (int y = index.v; y > index.v - size.v; --y) {
			for (int x = index.u; x > index.u - size.u; --x) {
				var element = grid [x, y];
				var block = expansions.GetBlockForIndex (new GridIndex (x, y));
				element.Color = GetColorForElement (block.Unlocked, element);
			}
		}
	}
	
	protected override bool CanBuildTileOnElement (GridTile tile, IsometricGrid grid, GridElement element, bool suggestion)
	{
		// Tiles needing type 1 may also go on type 0 elements, which is how bridges can cross
		// water.
		var can_build = base.CanBuildTileOnElement (tile, grid, element, suggestion) || (tile.requiredGridType == 1 && element.Type == 0);
				
		// Check locked
		if (can_build) {
			// For roads, the lock check is skipped only on suggestions; for other types, and for
			// roads that aren't suggestions, locked blocks refuse the build.
			if (tile.requiredGridType > 1 || !suggestion) {		// Only prevent road building when it's a suggested index, otherwise bridge building would be prevented as well
				var island = IsometricIsland.Current (this);
				var expansions = island.GetComponent<CIGExpansions> ();
				var block = expansions.GetBlockForIndex (element.Index);
				if (!block.Unlocked) {
					can_build = false;
				}
			}
		}
		
		return can_build;
	}
	
	protected override bool CanBuildTile (GridTile tile, IsometricGrid grid, GridIndex index, bool mirrored, bool forced, bool suggestion)
	{
		// Negative indices are caught by isInvalid; here the upper bounds are checked as well.
		if (index.isInvalid || index.u >= grid.Size.u || index.v >= grid.Size.v) {
			return false;	// Can't find index
		}
		
		// If the tile is mirrored and the tile cannot be mirrored, we return false
		if (mirrored && !tile.canMirror) {
			return false;
		}
						
		// Return true if the element could be build on the specified element
		var size = tile.size;
		if (mirrored) {
			// A mirrored tile swaps its footprint, e.g. 2x3 becomes 3x2.
			size = new GridSize (size.v, size.u);		// Reverse size for checking
		}
						
		// Because the footprint reaches back from the index, it needs index >= size - 1 on both
		// axes, e.g. a size of 3 needs index >= 2.
		if (size.u > index.u + 1 || size.v > index.v + 1) { // Prevent out of bound building in the top left corner
			return false;
		}
		var sameType = 0;
		var otherType = 0;
		for (int y = index.v; y > index.v - size.v; --y) {
			for (int x = index.u; x > index.u - size.u; --x) {
				var element = grid [x, y];
				if (element.Tile != null) {
					if (forced) {
						// Check if we should keep the tile
						if (element.Tile.GetComponent<Scenery> () == null) {
							Debug.LogWarning (string.Format ("In order to build {0} at {1}, we need to remove {2} at ({3},{4})", 
							                                  tile.name,
							                                  index,
							                                  element.Tile.name,
							                                  x, y
							                                  ));
						}
						// On a forced build any tile in the way is destroyed, and a warning is
						// logged unless it is Scenery.
						DestroyTile (element.Tile);
					} else {
						return false;	// Can't build, because there is already a tile there and we're not forced
					}
				}
				if (!forced) {
					if (element.Type == tile.requiredGridType) {
						++sameType;
					}
					if (element.Type > 1) {
						++otherType;
					}
					// Counting and element checks happen only when not forced, so a forced build
					// skips the type and lock rules.
					if (!CanBuildTileOnElement (tile, grid, element, suggestion)) {
						return false;
					}
				}
			}
		}
		if (forced) {
			return true;	// Always build on force
		}
		if (tile.requiredGridType == 1) {
			// A road tile, type 1, may not touch types above 1 and needs at least max(2, longest
			// side - 2) road elements, e.g. a 6-long tile needs 4, so it can span water.
			return otherType == 0 && sameType >= Mathf.Max (2, Mathf.Max (tile.size.u, tile.size.v) - 2);
		}
		// This compares against the unmirrored size, which gives the same area either way.
		return sameType == tile.size.u * tile.size.v;
	}
		
	private void ResetAllColors ()
	{
		var island = IsometricIsland.Current (this);
		
		var grid = island.grid;
		var expansions = island.GetComponent<CIGExpansions> ();
		var size = grid.Size;
		for (int y = 0; y < size.v; ++y) {
			for (int x = 0; x < size.u; ++x) {
				var element = grid [x, y];
				var block = expansions.GetBlockForIndex (new GridIndex (x, y));
				element.Color = GetColorForElement (block.Unlocked, element);
			}
		}
	}

	private UnityEngine.Color GetColorForElement (bool unlocked, GridElement element)
	{
		// In case the element is locked, don't show a overlay
		if (!unlocked || element.Type < 0) {
			return GridOverlay.TransparentColor;
		}
		var t = element.Tile;
		// Return the color depending on whether there is a tile on top of this element
		if (t == null) {
			return availableElementColor;
		}

		// Make the game show the non-hidden colored tile as the "current" option for the user
		if ((tilesHidden && t.GetComponent<Road>() == null) || (roadsHidden && t.GetComponent<Road>() != null)) {
			return occupiedElementColor;
		}

		return GridOverlay.TransparentColor;
	}

	private void CheckExpansionForBridge (CIGExpansions.ExpansionBlock block)
	{
		var grid = IsometricIsland.Current (this).grid;

		// Unlocking block (1 or 2, 5), (1 or 2, 6) or (1 or 2, 7) places a bridge at a fixed index
		// unless one is already there.
		if ((block.U == 2 && block.V == 5) || (block.U == 1 && block.V == 5))
		{
			var block_index = new GridIndex(21, 58);
			if (grid[block_index].Tile == null && bridgePrefab != null) {
				// The build is forced, so it skips the lock and type checks.
				BuildAt (bridgePrefab, block_index, false, true);
			}
		}

		if ((block.U == 2 && block.V == 6) || (block.U == 1 && block.V == 6))
		{
			var block_index = new GridIndex(21, 65);
			if (grid[block_index].Tile == null && bridgePrefab != null) {
				BuildAt (bridgePrefab, block_index, false, true);
			}
		}

		if ((block.U == 2 && block.V == 7) || (block.U == 1 && block.V == 7))
		{
			var block_index = new GridIndex(21, 73);
			if (grid[block_index].Tile == null && bridgePrefab != null) {
				BuildAt (bridgePrefab, block_index, false, true);
			}
		}
	}

	public GameObject bridgePrefab;

	private static Color availableElementColor = new Color (1, 1, 1, 0.15f);
	private static Color occupiedElementColor = new Color (0.51f, 0.428f, 1f, 1f);
}
