/*
 * Attaches an inspector-assigned Sprite to a GameObject.
 */
using UnityEngine;

public class PopupImage : MonoBehaviour {

	public Sprite sprite;
}
