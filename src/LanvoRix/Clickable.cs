/*
 * Clickable passes each click to the handlers subscribed to OnClickEvent. Instance finds or adds
 * the component, so callers can subscribe without checking for it first.
 */
using UnityEngine;

namespace LanvoRix {
public class Clickable : MonoBehaviour {
    public delegate void ClickAction(GameObject target);

    public event ClickAction OnClickEvent;

    public void OnClick(GameObject target) {
		if( OnClickEvent != null ){
        	OnClickEvent(target);
		}
	}
	
	public static Clickable Instance(GameObject target) {
		var result = target.GetComponent<Clickable>();
		if (result == null) {
			result = target.AddComponent<Clickable>();
		}
		return result;
	}
	
	public static Clickable Instance(Component target) {
		return Clickable.Instance(target.gameObject);
	}
}

}
