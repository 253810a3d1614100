/*
 * Repeats a sprite object along an isometric diagonal. On Start it clones the object tilesX - 1
 * times, each 580 units further along x (negative with reverseX) and 290 lower in y, keeping z. It
 * removes scripts from the clones and parents them under the source.
 */
using UnityEngine;
using System;
using System.Collections;

namespace LanvoRix
{
		/// Used to create a beach of MYL
		public class BeachTiler : MonoBehaviour
		{
			public bool reverseX = false;
			public bool reverseY = false;
			public int tilesX = 1;
				
			public bool doNotCopyScripts = true;

				/// Called after all Awake functions ran.
				void Start ()
				{
						// Validate
						if (tilesX < 1)
								throw new ArgumentException ("Number of tiles must be at least 1", (tilesX < 1 ? "tilesX" : "tilesY"));
			
						// Get the sprite
						var sprite_renderer = GetComponent<SpriteRenderer> ();
						if (sprite_renderer == null)
								throw new InvalidOperationException ("Can't tile this game object because it has no SpriteRenderer.");
				
			
						var sprite = sprite_renderer.sprite;
						if (sprite == null)
								throw new InvalidOperationException ("Can't tile this game object because its SpriteRenderer has no sprite.");
				
						// Calculate positions
						var source = gameObject;
						var name = source.name;
						// This component's position in the source's component list; it locates the
						// copied tiler on each clone when other scripts are kept.
						var index_of_self = Array.IndexOf (source.GetComponents<Component> (), this);
						var tiles = new ArrayList ();
			
						var origin = source.transform.position;
						const int origin_x_size = 290 * 2;
						const int origin_y_size = 145 * 2;

						float x_diff = origin_x_size; 
						if (reverseX)
								x_diff = -x_diff;

						for (int x = 0; x < tilesX; ++x) {
								// Index 0 stands for the source itself; with tilesX 3, clones sit
								// 580 and 1160 units from the origin along x.
								if (x == 0)
										continue;

								GameObject o = GameObject.Instantiate (source, new Vector3 (origin.x + x_diff * x, origin.y - origin_y_size * x, origin.z), Quaternion.identity)as GameObject;
					
								// Cleanup
								if (doNotCopyScripts) {
										foreach (var script in o.GetComponents<MonoBehaviour>()) {
												GameObject.Destroy (script);
										}
								} else {
										// Removing the copied tiler keeps each clone from tiling
										// again in its own Start.
										GameObject.Destroy (o.GetComponents<Component> () [index_of_self]);
								}

								o.name = name + " (" + x + ")";
								tiles.Add (o);
						}
			
						// Parent all of the tiles into one'ish
						foreach (GameObject t in tiles) {
								t.transform.parent = source.transform;
						}
				}
		}
}
