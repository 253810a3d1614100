/*
 * Balloon icon that parents itself to a follow target, plays a pop-in animation and stays for the
 * mission's length before popping out and destroying itself. Clicking it forwards the stored
 * vehicle and mission to the mission's OnIconClicked and hides it early.
 */
using UnityEngine;
using System.Collections;
using LanvoRix;

public class Icon : MonoBehaviour {
	public SpriteRenderer SpriteRenderer;
	public Clickable ClickHandler;

	private GameObject localGO;
	private Transform localTransform;

	private Animation localAnim;

	private CIGFeedbackManager.VehicleWithMission vehicleWithMission;

	protected virtual void Awake () {
		localGO = gameObject;
		localTransform = transform;
		ClickHandler.OnClickEvent += OnIconClicked;
		// Show and Hide play clips on this child Animation.
		localAnim = GetComponentInChildren<Animation> ();
	}
	
	// Update is called once per frame
	protected virtual void Update () {
	
	}

	public virtual void Show(Sprite spriteName, Transform followTarget, float duration, CIGFeedbackManager.VehicleWithMission mission) {
		localTransform.parent = followTarget;
		localTransform.localPosition = new Vector3 (0, 0, -10);
		SpriteRenderer.sprite = spriteName;
		vehicleWithMission = mission;
		localAnim.Play ("BalloonPopIn");
		// The display time is the mission's EndTime minus StartTime.
		StartCoroutine (showRoutine(mission.EndTime - mission.StartTime));
	}

	public virtual void OnIconClicked(GameObject go) {
		// Unsubscribes so later clicks no longer reach the mission.
		ClickHandler.OnClickEvent -= OnIconClicked;
		vehicleWithMission.Mission.OnIconClicked(vehicleWithMission);
		Hide ();
	}

	protected virtual IEnumerator showRoutine(float duration) {
		float time = 0;
		// WhileShowing gets the elapsed fraction, e.g. 1 second into a 4-second mission gives
		// 0.25. A duration of zero or less skips the loop and hides at once.
		while (time < duration) {
			time += Time.deltaTime;
			WhileShowing(time / duration);
			yield return null;
		}
		Hide ();
	}

	protected virtual void WhileShowing(float progress) {

	}

	protected virtual void Hide() {
		localAnim.Play ("BalloonPopOut");
		// The object is destroyed only after the full pop-out clip has played.
		StartCoroutine (DestroyAfter (localAnim ["BalloonPopOut"].length));
	}

	IEnumerator DestroyAfter(float seconds) {
		yield return new WaitForSeconds (seconds);
		Destroy (localGO);
	}
}
