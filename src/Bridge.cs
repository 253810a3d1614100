/*
 * Once the tile first reaches Preview or Created status, sets its front object's depth to the grid
 * z of the index two steps further along v, then never adjusts it again.
 */
using UnityEngine;

[RequireComponent(typeof(LanvoRix.GridTile), typeof(LanvoRix.Road))]
public class Bridge : MonoBehaviour
{
	public GameObject front;

	private bool didFixFrontZ;

	private void OnGridTileStatusChanged ()
	{
		if (!didFixFrontZ && front != null) {
			var tile = GetComponent<LanvoRix.GridTile> ();
			if (tile.status == LanvoRix.GridTile.Status.Preview || tile.status == LanvoRix.GridTile.Status.Created) {
				var grid = LanvoRix.IsometricIsland.Current (this).grid;
				var reference_index = tile.index;
				reference_index.v = reference_index.v + 2;
				var reference_z = -grid.GetZForGridIndex (reference_index);
				var position = front.transform.localPosition;
				// Subtracting the bridge's own local z offsets the parent, so the two z values sum
				// to the reference index's grid z.
				position.z = -this.transform.localPosition.z + grid.GetZForGridIndex (reference_index);
				front.transform.localPosition = position;
				didFixFrontZ = true;
			}
		}
	}
}
