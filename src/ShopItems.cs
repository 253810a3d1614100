/*
 * Exposes a serialized ShopItem array and has no logic.
 */
using UnityEngine;

public class ShopItems : MonoBehaviour
{
	public ShopItem[] items;
}
