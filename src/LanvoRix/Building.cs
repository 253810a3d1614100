using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CIGEnums;
using IXBERO.Core;
using IXBERO.Scheduling;
using LanvoRix;
using LanvoRix.Tracking;

namespace LanvoRix {
/// <summary>
/// Building is the base piece of content in the game.
/// It is the component that should be added to building prefabs,
/// as well as the component that allows all building interactions to take place.
/// </summary>
[RequireComponent (typeof(GridTile), typeof(Serializing))]
public class Building : MonoBehaviour {
	/// <summary>
	/// The icon key for demolishing an building.
	/// </summary>
	public const string DemolishIconKey = "Demolish";
	
	/// <summary>
	/// The icon priority for demolishing an building.
	/// </summary>
	public const int DemolishIconPriority = 1000;
	
	/// <summary>
	/// The icon key for indicating a missing road.
	/// </summary>
	public const string MissingRoadIconKey = "MissingRoad";
	
	/// <summary>
	/// The icon priority for indicating a missing road.
	/// </summary>
	public const int MissingRoadIconPriority = 3;
	
	/// <summary>
	/// Prefab displayed upon construction.
	/// </summary>
	public GameObject constructionPrefab;
	
	/// <summary>
	/// The prefab displayed if the building is targeted for demolishing.
	/// </summary>
	public GameObject demolishIconPrefab;
	
	/// <summary>
	/// The prefab displayed if the building is missing an adjacent road.
	/// </summary>
	public GameObject missingRoadIconPrefab;
	
	/// <summary>
	/// The build cost.
	/// </summary>
	public Currencies initialPurchasePrice;
	
	/// <summary>
	/// The amount of time it takes for a building to be built.
	/// </summary>
	public int constructionTime;
	
	/// <summary>
	/// The amount of time it takes for a building to be demolished.
	/// </summary>
	public int demolishTime;
	
	/// <summary>
	/// Whether or not the building should be checking for roads.
	/// </summary>
	public bool checkForRoad;

    /// <summary>
    /// Whether or not the building should be movable.
	/// </summary>
    public bool movable;
	
	/// <summary>
	/// Whether or not the building should be able to be demolished.
	/// </summary>
	public bool destructible;

    /// <summary>
    /// Allow a building to refer to a different string id for localization purposes.
    /// </summary>
    public string stringReference;
	
	BuildingState _state = BuildingState.Available;
	/// <summary>
	/// Assigned in Awake; HasRoad's setter calls Serialize on it, so the setter must not run before
	/// Awake.
	/// </summary>
	protected Serializing serializing;
	GameObject constructionGameObject;
	bool hasRoad;

	/// <summary>
	/// Filled lazily by CachedName from the object's name on first read; an empty value means not
	/// yet read.
	/// </summary>
	string cachedName = string.Empty;
	
	IEnumerator constructionEnumerator;
	/// <summary>
	/// Absolute finish time restored from a save; -1 means none was loaded, so WaitForConstruction
	/// counts from the current time instead.
	/// </summary>
	double constructedTime = -1;
	
	IEnumerator demolishEnumerator;
	/// <summary>
	/// Absolute finish time restored from a save; -1 means none was loaded, so WaitForDemolish
	/// counts from the current time instead.
	/// </summary>
	double demolishedTime = -1;

	public virtual Currencies PurchasePrice
	{
		get{
			return initialPurchasePrice;
		}
	}

    public virtual bool IsUnlocked
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// The text displayed for this building upon click
    /// </summary>
    /// <param name="requireRefresh">if set to <c>true</c> we have to refresh the popup after construction is done.</param>
    /// <param name="canSpeedup">if set to <c>true</c> a speedup button should be displayed and the popup refreshed</param>
    /// <returns>The text.</returns>
    public virtual string InfoText(out bool requireRefresh, out bool canSpeedup) {
		Debug.LogWarning("InfoText should have an override");
		requireRefresh = canSpeedup = false;
		return string.Empty;
	}

	protected virtual void ClickHandler(GameObject target) {
		
	}
	
	/// <summary>
	/// Gets the state of this building.
	/// </summary>
	/// <value>The state of the building.</value>
	public BuildingState state {
		get { return _state; }
		protected set {
			if (_state != value) {
				_state = value;
			}
		}
	}
    public string LocalizationKey
    {
        get
        {
            // Falls back to the object's name when no stringReference is set, so an empty
            // reference never becomes the key.
            return string.IsNullOrEmpty(stringReference) ? name : stringReference;
        }
    }
    public string LocalName
    {
        get
        {
            return Localization.Get(LocalizationKey, true);
        }
    }

    public string CachedName
    {
        get
        {
            if (string.IsNullOrEmpty(cachedName))
            {
                cachedName = name;
            }
            return cachedName;
        }
    }
	
	public virtual bool HasRoad{
		get{ return hasRoad; }
		protected set {
			// Serializes only on a real change, so repeated road checks with the same result cause
			// no extra saves.
			if( hasRoad != value ){
				hasRoad = value;
				serializing.Serialize();
			}
		}
	}
	
	public GridTile Tile { get; private set; }
	
	#region Life-Cycle
	
	protected virtual void Awake() {
		Tile = GetComponent<GridTile>();
		serializing = GetComponent<Serializing>();
		if( Tile != null ){
			Tile.HiddenEvent += HandleHiddenEvent;
		}
	}
	
	protected virtual void OnDestroy() {
		if( Tile != null ){
			Tile.HiddenEvent -= HandleHiddenEvent;
		}
	}

	#endregion

	protected virtual void OnSerialize(Dictionary<string, object> values) {
		values["state"] = (int)state;
		values["hasRoad"] = HasRoad;
		// A running construction stores the finish time the scheduler is waiting on; if none is
		// running yet, the full time from now is stored.
		if( state == BuildingState.Constructing ){
			if( constructionEnumerator != null ){
				// The enumerator's Current is the absolute finish time yielded by
				// WaitForConstruction, boxed as a double.
				values["constructed"] = (double)constructionEnumerator.Current;
			}else if( constructionTime > 0 ){
				values["constructed"] = Timing.time + constructionTime;
			}
		}
		if( state == BuildingState.Demolishing ){
			if( demolishEnumerator != null ){
				values["demolished"] = (double)demolishEnumerator.Current;
			}else if( demolishTime > 0 ){
				values["demolished"] = Timing.time + demolishTime;
			}
		}
	}
	
	protected virtual void OnDeserialize(Dictionary<string, object> values) {
		if( values.ContainsKey("state") ){
			// Assigns the field directly so the state setter's path is skipped while loading.
			_state = (BuildingState)(int)values["state"];
			if( _state == BuildingState.Constructing && values.ContainsKey("constructed") ){
				constructedTime = (double)values["constructed"];
			}
			if( _state == BuildingState.Demolishing && values.ContainsKey("demolished") ){
				demolishedTime = (double)values["demolished"];
			}
		}
		if( values.ContainsKey("hasRoad") ){
			hasRoad = (bool)values["hasRoad"];
		}
	}
	
	protected virtual void OnDeserialized() {
		// Unity overloads == on destroyed objects, so this returns early when the building was
		// destroyed before loading finished.
		if( this == null ){
			return;
		}
		if( state == BuildingState.Demolishing ){
			// A saved demolition resumes here; every other state goes through DefaultBehaviour,
			// which resumes construction or finishes setup.
			Scheduler.Instance.StartRoutine(DemolishBehaviour(), gameObject);
		}else{
			Scheduler.Instance.StartRoutine(DefaultBehaviour(), gameObject);
		}
	}
	
	protected virtual void OnGridTileStatusChanged(GridTile.Status oldStatus) {
		// Unity's destroyed-object comparison; the tile may report a status change after this
		// component is gone.
		if( this == null ){
			return;
		}
		// Only the change from preview to created starts construction; other transitions into
		// Created do not.
		if( oldStatus == GridTile.Status.Preview && Tile.status == GridTile.Status.Created ){
			// The building has transitioned from a preview to an actually placed building
			CIGAudioManager.Instance.PlayAudioClip(AudioClipType.Construction);
			if( checkForRoad ){
				// Sets the field rather than HasRoad so no serialize happens before
				// DefaultBehaviour's first save.
				hasRoad = CheckForRoad();
			}
			Scheduler.Instance.StartRoutine(DefaultBehaviour(), gameObject);
		}
		if( oldStatus == GridTile.Status.Moving && Tile.status == GridTile.Status.Created ){
			// After a move the neighbours differ, so the road flag and the icon are worked out
			// again.
			OnAdjacentRoadsChanged(null);
		}
	}
	
	protected void HandleHiddenEvent(bool isHidden){
		OnGridTileHiddenChanged();
	}
	
	protected virtual void OnGridTileHiddenChanged(){
		if( constructionGameObject != null ){
			var renderer = constructionGameObject.GetComponent<Renderer>();
			var collider = constructionGameObject.GetComponent<Collider2D>();
			if( Tile.hidden ){
				// The tile just changed to be hidden, so make the overlay hidden
				if( renderer != null ){
					renderer.enabled = false;
				}
				if( collider != null ){
					collider.enabled = false;
				}
			}else{
				// The tile just changed to be visible, so make the overlay visible
				if( renderer != null ){
					renderer.enabled = true;
				}
				if( collider != null ){
					collider.enabled = true;
				}
				// While the overlay shows, the tile's own renderer and collider stay off so the
				// two do not overlap or both catch clicks.
				if( Tile.TileRenderer != null ){
					Tile.TileRenderer.enabled = false;
				}
				if( Tile.TileCollider2D != null ){
					Tile.TileCollider2D.enabled = false;
				}
			}
		}
	}
	
	protected virtual void OnConstructionStarted() {
		
	}
	
	protected virtual void OnConstructionCompleted() {
		// The road icon is held back until construction is done; DefaultBehaviour also refreshes
		// it once the state is Normal.
		UpdateMissingRoadIcon();
	}
	
	protected virtual void OnDemolishStarted() {
		
	}
	
	protected virtual void OnDemolishCompleted() {
		
	}
	
	protected virtual void OnSpeedupPurchased() {
		
	}
	
	/// <summary>
	/// Checks for road in a cardinal direction.
	/// </summary>
	/// <returns><c>true</c>, if a road is found, <c>false</c> otherwise.</returns>
	public virtual bool CheckForRoad() {
		// Any neighbour that has a Road component counts; a GridTile with no neighbours gives
		// false.
		var neighbours = Tile.element.Grid.GetNeighbourTiles(Tile);
		foreach( GridTile n in neighbours ){
			if( n.GetComponent<Road>() != null ){
				return true;
			}
		}
		return false;
	}
	
	public bool IsConstructed {
		get {
			// Moving and Demolishing count as constructed because construction has already
			// finished in both states.
			return state == BuildingState.Normal || state == BuildingState.Moving || state == BuildingState.Demolishing;
		}
	}
	
	public virtual void StartDemolishing(){
		// Demolition is allowed only from Normal, so a building under construction or already
		// being demolished is refused.
		if( state != BuildingState.Normal ){
			Debug.LogWarning(string.Format("{0}: Cannot demolish in state {1}", name, state));
			return;
		}
		CIGAudioManager.Instance.PlayAudioClip(AudioClipType.Demolish);
		var scheduler = Scheduler.Instance;
		if( scheduler != null ){
			scheduler.StartRoutine(DemolishBehaviour(), gameObject);
		}
	} 
	
	public void FinishDemolishing(){
		if( demolishEnumerator != null ){
			CIGAudioManager.Instance.PlayAudioClip(AudioClipType.SpeedUp);
			// Stopping the wait routine makes DemolishBehaviour's yield return at once, so the
			// rest of the demolition runs immediately.
			Scheduler.Instance.StopRoutine(demolishEnumerator);
			demolishEnumerator = null;
			BroadcastMessage("OnSpeedupPurchased", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void FinishConstruction() {
		if( constructionEnumerator != null ){
			CIGAudioManager.Instance.PlayAudioClip(AudioClipType.SpeedUp);
			// Stopping the wait routine lets ConstructionBehaviour carry on, which restores the
			// sprite and lets DefaultBehaviour move to Normal.
			Scheduler.Instance.StopRoutine(constructionEnumerator);
			constructionEnumerator = null;
			BroadcastMessage("OnSpeedupPurchased", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// The time left before a building is done building
	/// </summary>
	/// <value>The construction timeleft.</value>
	public double ConstructionTimeLeft {
		get {
			if( constructionEnumerator != null ){
				// Gives 0 when no construction wait is running, including before it starts and
				// after it ends.
				return Scheduler.TimeLeft(constructionEnumerator);
			}
			return 0;
		}
	}
	
	public double DemolishTimeLeft {
		get {
			if( demolishEnumerator != null ){
				return Scheduler.TimeLeft(demolishEnumerator);
			}
			return 0;
		}
	}
	
	/// <summary>
	/// Called when the roads adjacent to this building have changed.
	/// </summary>
	/// <param name="road">Road.</param>
	public virtual void OnAdjacentRoadsChanged(GridTile road){
		if( checkForRoad ){
			HasRoad = CheckForRoad();
		}
		UpdateMissingRoadIcon();
	}
	
	void UpdateMissingRoadIcon() {
		if( checkForRoad && !HasRoad ){
			// The literals here match MissingRoadIconKey and MissingRoadIconPriority; change them
			// together.
			GridTileIcon.Instance(this).SetIcon("MissingRoad", BuildingIcon.NoRoad, missingRoadIconPrefab, 3, delegate(GameObject target) {
				ClickHandler(target);
			});
		}else{
			GridTileIcon.Instance(this).RemoveIcon("MissingRoad");
		}
	}
	
	IEnumerator WaitForConstruction(){
		// A finish time of -1 means nothing was saved, so the full construction time counts from
		// now.
		if( constructedTime < 0 ){
			yield return Timing.time + constructionTime;
		}else{
			yield return constructedTime;
		}
	}

	IEnumerator ConstructionBehaviour() {
		// A zero or negative construction time finishes at once, with no overlay sprite and no
		// wait.
		if (constructionTime <= 0) {
			yield break;
		}
		SetConstructionSprite();
		// The enumerator is kept so FinishConstruction, ConstructionTimeLeft and OnSerialize can
		// reach the finish time while waiting.
		yield return constructionEnumerator = WaitForConstruction();
		constructionEnumerator = null;
		SetOriginalSprite();
	}

	IEnumerator DefaultBehaviour() {
		// This runs only for a newly placed building; loaded buildings are already past Preview
		// and skip the start event and tracking.
		if (state == BuildingState.Preview) {
			state = BuildingState.Constructing;
			Trackers.Instance.Track(new BuildingAction(BuildingAction.Actions.Construction, this.name));
			BroadcastMessage("OnConstructionStarted", SendMessageOptions.DontRequireReceiver);
			// Saves the Constructing state before the wait so a reload resumes construction
			// instead of placing again.
			serializing.Serialize();
		}
		if (state == BuildingState.Constructing) {
			yield return ConstructionBehaviour();
			state = BuildingState.Normal;
			BroadcastMessage("OnConstructionCompleted", SendMessageOptions.DontRequireReceiver);
			// Saves the Normal state after the completion broadcast, so handlers that run during
			// the broadcast are included in the save.
			serializing.Serialize();
		}
		if (state == BuildingState.Normal) {
			var clicker = GetComponent<Clickable>();
			if (clicker != null) {
				// The click handler is added only once the building is Normal; during construction
				// clicks reach the overlay instead.
				clicker.OnClickEvent += ClickHandler;
			}
			UpdateMissingRoadIcon();
		}else{
			// Reached for Moving, Demolishing or any other state that is not Normal after the
			// steps above.
			Debug.LogWarning(string.Format("Building is in weird state {0}.", state));
		}
	}
	
	IEnumerator WaitForDemolish(){
		if( demolishedTime < 0 ){
			yield return Timing.time + demolishTime;
		}else{
			yield return demolishedTime;
		}
	}
	
	IEnumerator DemolishBehaviour() {
		// Setting the state and serializing before the wait lets a reload resume demolition
		// through OnDeserialized.
		state = BuildingState.Demolishing;
		BroadcastMessage("OnDemolishStarted", SendMessageOptions.DontRequireReceiver);
		serializing.Serialize();
		GridTileIcon.Instance(this).SetIcon(DemolishIconKey, BuildingIcon.Demolish, demolishIconPrefab, DemolishIconPriority, delegate(GameObject target) {
			ClickHandler(target);
		});
		yield return demolishEnumerator = WaitForDemolish();
		demolishEnumerator = null;
		GridTileIcon.Instance(this).RemoveIcon(DemolishIconKey);
		Trackers.Instance.Track(new BuildingAction(BuildingAction.Actions.Destroy, this.name));
		BroadcastMessage("OnDemolishCompleted", SendMessageOptions.DontRequireReceiver);
		// Last step: the tile is destroyed with this building, so nothing may run after this call.
		IsometricIsland.Current(this).builder.DestroyTile(GetComponent<GridTile>());
	}
	
	void SetConstructionSprite() {
		if (constructionPrefab == null) {
			Debug.LogWarning(string.Format("Building {0} has constructionPrefab null", name));
	        return;
		}
		constructionGameObject = Instantiate(constructionPrefab);
		gameObject.AttachChildTransform(constructionGameObject, SpriteAlignment.Custom);
		Clickable.Instance(constructionGameObject).OnClickEvent += ClickHandler;
		// An overlay created while the tile is hidden starts hidden too; OnGridTileHiddenChanged
		// shows it again later.
		if( Tile.hidden ){
			var renderer = constructionGameObject.GetComponent<Renderer>();
			var collider = constructionGameObject.GetComponent<Collider2D>();
			if( renderer != null ){
				renderer.enabled = false;
			}
			if( collider != null ){
				collider.enabled = false;
			}
		}
		if( Tile.TileRenderer != null ){
			Tile.TileRenderer.enabled = false;
		}
		if( Tile.TileCollider2D != null ){
			Tile.TileCollider2D.enabled = false;
		}
	}
	
	void SetOriginalSprite() {
		if (constructionGameObject != null) {
			// The tile's renderer and collider stay off while the tile is hidden, so showing the
			// tile again handles them.
			if( !Tile.hidden ){
				if( Tile.TileRenderer != null ){
					Tile.TileRenderer.enabled = true;
				}
				if( Tile.TileCollider2D != null ){
					Tile.TileCollider2D.enabled = true;
				}
			}
			Clickable.Instance(constructionGameObject).OnClickEvent -= ClickHandler;
			// Detached before Destroy because Destroy takes effect only at the end of the frame.
			constructionGameObject.transform.parent = null;
			Destroy(constructionGameObject);
			constructionGameObject = null;
		}
	}


}

}
