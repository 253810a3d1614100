/*
 * Runs a train made of several CIGTrain objects that share one ordered wagon list. Reversed
 * decides which end of that list is the locomotive. The locomotive steers through the base vehicle
 * logic and counts the rails it drives. It stops at a matching station stop, and each frame it
 * adds or removes wagons to match the highest station level. Every direction it picks is queued on
 * the wagon behind it, which pops that direction at the next cell and passes its own direction
 * back, so all wagons follow the same track. Station events resume every wagon, and the Christmas
 * setting swaps the sprites of the whole train.
 */
using System.Linq;
using LanvoRix;
using System.Collections.Generic;
using UnityEngine;

class CIGTrain : Vehicle
{
	/// <summary>
	/// Index 0 of the shared list is the locomotive when true, and the last index when false. This
	/// also flips which neighbour nextWagon and previousWagon return.
	/// </summary>
	[HideInInspector]
	public bool Reversed = false;

	public const int RailsPerMinuteBase = 60;

	// Sprite sets.
	public Wagon LocomotiveSprites = new Wagon();
	/// <summary>
	/// Middle wagons pick one of these sets at random, and InitializeSprites copies the first four
	/// sprites of the chosen set.
	/// </summary>
	public Wagon[] WagonSprites = new Wagon[0];
	public Wagon LastWagonSprites = new Wagon();
	public Wagon XMasLocomotiveSprites = new Wagon();
	/// <summary>
	/// Used at random for both middle and last wagons while the Christmas setting is on.
	/// </summary>
	public Wagon[] XMasWagonSprites = new Wagon[0];

	// Sprite renderer offset 
	public Vector2[] particleSystemOffsets = new Vector2[4];

	/// <summary>
	/// _Index finds a wagon by this id, so ids within one train must differ; each new wagon gets
	/// the highest id in the list plus one.
	/// </summary>
	[HideInInspector]
	public int WagonId = 0;

	/// <summary>
	/// Searches the list on every call and returns -1 when this wagon is not in it.
	/// </summary>
	public int _Index
	{
		get { return WagonList.FindIndex(x => x.WagonId == WagonId); }
	}

	// Pause train when stopping at a station.
	bool _stopped = false;

	// Particle effects
	ParticleSystem _particleSystem;

	// A flag that prevents infinite loops on spawning wagons.
	bool _creatingWagons = false;

	/// <summary>
	/// Counts wagons wanted behind the locomotive, not the locomotive itself.
	/// </summary>
	int _preferredWagonCount = 0;
	/// <summary>
	/// Rails passed since the last station stop. Stops are only checked after more than 5, and this
	/// count sets the station's profit multiplier.
	/// </summary>
	int _railsDriven = 0;
	/// <summary>
	/// Station whose events are subscribed while the train waits there; UnbindStationEvents clears
	/// it.
	/// </summary>
	CIGTrainStation _stoppedAtStation;
	CIGVehicleManager _vehicleManager;

	GameObject _wagonPrefab;
	/// <summary>
	/// Read once from the vehicle manager's trainPrefab and cached; stays null and logs an error
	/// when there is no manager.
	/// </summary>
	GameObject _WagonPrefab
	{
		get {
			if (_wagonPrefab == null) {
				var vehicleManager = VehicleManager;
				if (vehicleManager == null) {
					Debug.LogError("Failed to find the train prefab.");
				} else {
					_wagonPrefab = vehicleManager.trainPrefab;
				}
			}

			return _wagonPrefab;
		} 
	}

	/// <summary>
	/// One list object shared by every wagon of a train, because each new wagon is given the
	/// locomotive's list, so a change made through any wagon is seen by all of them.
	/// </summary>
	List<CIGTrain> _wagonList = new List<CIGTrain>();

	[HideInInspector]
	public List<CIGTrain> WagonList
	{
		get {
			return _wagonList;
		}

		set {
			_wagonList = value;
		}
	}

	/// <summary>
	/// First-in, first-out queue filled by the wagon ahead; PopNextDirection takes from the front.
	/// </summary>
	List<Direction> _nextDirections = new List<Direction>();

	[HideInInspector]
	public List<Direction> NextDirections {
		get {
			return _nextDirections;
		}
	}

	/// <summary>
	/// With three wagons and Reversed false, index 2 is the locomotive and index 0 the last wagon.
	/// With an empty list and Reversed false, _Index is -1, which equals Count - 1, so a freshly
	/// spawned train counts as a locomotive and Update adds it to its own list.
	/// </summary>
	[HideInInspector]
	public bool IsLocomotive
	{
		get {
			return (Reversed && _Index == 0) ||
				(!Reversed && _Index == WagonList.Count - 1);
		}
	}

	[HideInInspector]
	public bool IsLastWagon
	{
		get {
			return (!Reversed && _Index == 0) || (Reversed && _Index == WagonList.Count - 1);
		}
	}

	/// <summary>
	/// The wagon behind this one: the lower index when not reversed, the higher when reversed, and
	/// null at the tail.
	/// </summary>
	[HideInInspector]
	public CIGTrain nextWagon
	{
		get {
			return GetPreviousOrNextWagon(!Reversed);
		}
	}

	/// <summary>
	/// The wagon ahead, toward the locomotive, or null for the locomotive itself.
	/// </summary>
	[HideInInspector]
	public CIGTrain previousWagon
	{
		get {
			return GetPreviousOrNextWagon(Reversed);
		}
	}

	[HideInInspector]
	public GridPoint CurrentTargetLocation {
		get { return targetLocation; }
		set { targetLocation = value; }
	}

	/// <summary>
	/// Found lazily on the current island and cached after the first lookup.
	/// </summary>
	public CIGVehicleManager VehicleManager
	{
		get {
			if (_vehicleManager == null) {
				_vehicleManager = IsometricIsland.Current(this).GetComponent<CIGVehicleManager>();
			}

			return _vehicleManager;
		}
	}

	/// <summary>
	/// Passes this wagon's Stuck state to both neighbours, then removes the station and Christmas
	/// handlers so that no event reaches a destroyed object.
	/// </summary>
	public void OnDestroy()
	{
		if (nextWagon != null) { 
			nextWagon.Stuck = Stuck;
		}

		if (previousWagon != null) {
			previousWagon.Stuck = Stuck;
		}

		UnbindStationEvents();
		CIGSettings.Instance.ChristmasSettingChanged -= OnChristmasSettingChanged;
	}

	/// <summary>
	/// Pauses only this wagon; UpdatePosition skips movement while it is set. StopTrain applies it
	/// to the whole list.
	/// </summary>
	public void Stop()
	{
		_stopped = true;
	}

	public void StopTrain()
	{
		foreach(var wagon in WagonList) {
			wagon.Stop();
		}
	}

	/// <summary>
	/// Also drops the station handlers, which only the wagon that triggered the stop holds.
	/// </summary>
	public void Continue()
	{
		UnbindStationEvents();
		_stopped = false;
	}

	public void ContinueTrain()
	{
		foreach(var wagon in WagonList) {
			wagon.Continue();
		}
	}

	public void InitializeMoving(GridPoint location, Direction dir, 
		GridPoint targetLocation)
	{
		direction = dir;
		this.location = location;
		this.targetLocation = targetLocation;
	}

	/// <summary>
	/// Called by the wagon ahead each time it picks a direction.
	/// </summary>
	public void PushNextDirection(Direction dir)
	{
		_nextDirections.Add(dir);
	}

	/// <summary>
	/// Chooses sprites by the wagon's role from its list position: locomotive, last wagon, or a
	/// random middle set, using the Christmas sets when that setting is on. It then copies four
	/// sprites into the base sprites array. It logs and returns early when any regular set is
	/// empty.
	/// </summary>
	public void InitializeSprites()
	{
		if (LocomotiveSprites == null ||
			LocomotiveSprites.WagonSprites.Length == 0) {

			Debug.LogError("No Locomotive sprites set.");
			return;
		}

		if (LastWagonSprites == null ||
			LastWagonSprites.WagonSprites.Length == 0) {

			Debug.LogError("No last wagon sprites set.");
			return;
		}

		if (WagonSprites == null || WagonSprites.Length == 0) {
			Debug.LogError("No wagon sprites set.");
			return;
		}

		Sprite[] sprites;

		if (IsLocomotive) {
			sprites = CIGSettings.Instance.IsChristmas ? XMasLocomotiveSprites.WagonSprites : LocomotiveSprites.WagonSprites;
		} else if (IsLastWagon) {
			// A Christmas last wagon uses a random Christmas wagon set, because there is no
			// separate Christmas last-wagon set.
			sprites = CIGSettings.Instance.IsChristmas ? XMasWagonSprites[Random.Range(0, XMasWagonSprites.Length)].WagonSprites : LastWagonSprites.WagonSprites;
		} else {
			sprites = CIGSettings.Instance.IsChristmas ? XMasWagonSprites[Random.Range(0, XMasWagonSprites.Length)].WagonSprites : WagonSprites[Random.Range(0, WagonSprites.Length)].WagonSprites;
		}

		for (int i = 0; i < 4; ++i) {
			this.sprites[i] = sprites[i];
		}
	}

	[System.Serializable]
	public class Wagon
	{
		public Sprite[] WagonSprites = new Sprite[4];
	}

	void DebugList()
	{
		Debug.Log("Current wagons:");
		foreach (var wagon in WagonList) {
			string dirs = string.Empty;


			foreach (var d in wagon.NextDirections) {
				dirs += d + ",";
			}
			Debug.Log(string.Format(
				"I'm wagon {0} and my Index is {1}. My directions are {2}.", 
				wagon.WagonId, wagon._Index, dirs));
		}
	}

	/// <summary>
	/// Hides the smoke until Update decides whether this wagon is the locomotive.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		CIGSettings.Instance.ChristmasSettingChanged += 
			new System.EventHandler(OnChristmasSettingChanged);

		_particleSystem = GetComponentInChildren<ParticleSystem>();
		if (_particleSystem != null) {
			_particleSystem.gameObject.SetActive(false);
		}
	}

	protected override void Update()
	{
		base.Update();

		// Smoke appears only on the locomotive and is hidden while wagons are being spawned. It
		// emits only while moving, and particleSystemOffsets places it by the current direction.
		if (_particleSystem != null) {
			var em = _particleSystem.emission;
			em.enabled = !_stopped && IsLocomotive;
			_particleSystem.gameObject.transform.localPosition 
				= particleSystemOffsets[(int)direction];
			_particleSystem.gameObject.SetActive(IsLocomotive && !_creatingWagons);
		}

		if (IsLocomotive) {
			// Initialize list with self if list is missing.
			if (WagonList.Count == 0) {
				WagonList.Add(this);
			}

			// Do only this if this is the locomotive. Otherwise the 
			// train would duplicate itself.
			_preferredWagonCount = DetermineWagonCount();

			// Each pass spawns a wagon at the locomotive's spot and inserts it just before the
			// locomotive. The new wagon shares the list and gets its sprites, then the locomotive
			// moves ahead by 1.65 / minSpeed of travel time. Stuck ends the loop.
			while (!Stuck && _wagonList.Count - 1 < _preferredWagonCount)
			{
				_creatingWagons = true;
				InitializeSprites();
				var wagon = CreateWagon(_WagonPrefab, location, targetLocation, 
					                direction, roadType, 
					                _wagonList.Count == 0);
				wagon.WagonId = _wagonList.Max(x => x.WagonId) + 1;
				// _Index is read before the new wagon is in the list, so it is the locomotive's
				// index. The locomotive then shifts up by one and stays last when not reversed.
				_wagonList.Insert(_Index, wagon);
				wagon.WagonList = WagonList;
				wagon.InitializeSprites();
				UpdatePosition(1.65f / minSpeed);
				_creatingWagons = false;
			}

			// Removes at most one extra wagon per frame, and only while moving. It takes index 0,
			// the tail when not reversed, and the new index 0 then reloads its sprites as the last
			// wagon.
			if (!_stopped && _wagonList.Count - 1 > _preferredWagonCount)
			{
				var first = WagonList[0];
				WagonList.RemoveAt(0);
				Destroy(first.gameObject);
				WagonList.FirstOrDefault().InitializeSprites();
			}
		}
	}

	protected override void UpdatePosition(float dt)
	{
		if (!_stopped) {
			base.UpdatePosition(dt);
		}
    }

	/// <summary>
	/// Steps half a cell from location in the current direction, where North lowers v as in
	/// FindDirection, and targets the cell found there. For any other direction the index stays
	/// invalid and the target is left unchanged.
	/// </summary>
	protected void SetTargetLocationWhenTurningAround()
	{
		var centerTargetLocation = new GridPoint();
		GridIndex centerTargetLocationIndex = GridIndex.invalid;
		switch (direction) {
		case Direction.North:
			centerTargetLocation = new GridPoint(location.u, location.v - 0.5f);
			centerTargetLocationIndex = new GridIndex(centerTargetLocation);
			break;
		case Direction.South:
			centerTargetLocation = new GridPoint(location.u, location.v + 0.5f);
			centerTargetLocationIndex = new GridIndex(centerTargetLocation);
			break;
		case Direction.East:
			centerTargetLocation = new GridPoint(location.u + 0.5f, location.v);
			centerTargetLocationIndex = new GridIndex(centerTargetLocation);
			break;
		case Direction.West:
			centerTargetLocation = new GridPoint(location.u - 0.5f, location.v);
			centerTargetLocationIndex = new GridIndex(centerTargetLocation);
			break;
		}

		if (!centerTargetLocationIndex.isInvalid) {
			targetLocation = new GridPoint(centerTargetLocationIndex, true);
		}
	}

	protected override bool FindDirection(bool dontTurnBack)
	{
		if (!IsLocomotive) {
			// Trailing wagons floor location to their current cell and move one cell in the queued
			// direction. For example, location (3.5, 7.5) heading East gives cell (4, 7) and
			// target (4.5, 7.5).
			var curLocationIndex = new GridIndex();
			curLocationIndex.u = Mathf.FloorToInt(location.u);
			curLocationIndex.v = Mathf.FloorToInt(location.v);

			var dir = PopNextDirection();
			var newLocationIndex = curLocationIndex;

			switch (dir) {
			case Direction.North:
				newLocationIndex.v -= 1;
				break;
			case Direction.East:
				newLocationIndex.u += 1;
				break;
			case Direction.South:
				newLocationIndex.v += 1;
				break;
			case Direction.West:
				newLocationIndex.u -= 1;
				break;
			}
				
			targetLocation = new GridPoint(newLocationIndex);
			targetLocation.u += 0.5f;
			targetLocation.v += 0.5f;
			SetDirection(dir);

			if (nextWagon != null) {
				nextWagon.PushNextDirection(direction);
			}

			return true;
		}

		// Stop at stations for a while.
		if (_railsDriven > 5 && !_stopped && !_creatingWagons && VehicleManager != null) {
			// A stop matches when the current cell equals the stop's key, the current direction
			// equals its value, and the station is operational. For example, 30 rails at a
			// minSpeed of 2 sets a multiplier of 15.
			var stations = VehicleManager.GetTrainStations();
			if (stations.Count() > 0) {
				foreach (var station in stations)
				{
					foreach (var stop in station.TrainStops)
					{
						if (CurrentDirection == stop.Value && 
							CurrentLocationIndex.u == stop.Key.u &&
							CurrentLocationIndex.v == stop.Key.v &&
							station.IsOperational()) {
							station.ProfitMultiplyer = Mathf.RoundToInt(_railsDriven / minSpeed);
							_railsDriven = 0;
							_stoppedAtStation = station;
							station.ProfitCollected += new System.EventHandler(OnStationProfit);
							station.StatusChange += new System.EventHandler(OnStationStatusChange);
							station.StartUpgrading += new System.EventHandler(OnStationStatusChange);
							station.DemolishStart += new System.EventHandler(OnStationStatusChange);
							// Stopping is delayed through Invoke, and returning here skips the
							// base call, so no new direction is picked or queued.
							Invoke("StopTrain", 0.001f);
							return true;
						}
					}
				}
			}  
		}

		// The normal path: the base class picks a direction, one more rail is counted, and the
		// choice is queued for the wagon behind.
		var found = base.FindDirection(dontTurnBack);
		_railsDriven++;
		if (nextWagon != null) {
			nextWagon.PushNextDirection(direction);
		}
		return found;
	}

	/// <summary>
	/// The base class is always asked with turning back allowed. The reverse direction is removed
	/// only when other choices remain, so at a dead end the train can still turn back.
	/// </summary>
	protected override List<Direction> FindPossibleDirections(bool dontTurnBack)
	{
		var possibleDirections = base.FindPossibleDirections(false);
		if (dontTurnBack && possibleDirections.Count > 1) {
			possibleDirections.RemoveAll(a => 
			                             DirectionsAreOpposite(a, direction));
		}

		return possibleDirections;
	}

	/// <summary>
	/// Returns the list in reverse order with each entry replaced by GetOppositeDirection, so
	/// [North, East] becomes the opposite of East followed by the opposite of North.
	/// </summary>
	static List<Direction> GetReverseDirections(List<Direction> directions)
	{
		var reverseDirections = new List<Direction>();
		if (directions.Count > 0) {
			for (int i = directions.Count - 1; i >= 0; --i) {
				reverseDirections.Add(GetOppositeDirection(directions[i]));
			}
		}
		return reverseDirections;
	}

	/// <summary>
	/// Returns null after destroying the instance when the prefab has no CIGTrain component.
	/// </summary>
	static CIGTrain CreateWagon(GameObject wagonPrefab, GridPoint loc, 
		GridPoint targetLoc, Direction dir, int road, bool isLast)
	{
		var go = Instantiate(wagonPrefab) as GameObject;
		var wagon = go.GetComponent<CIGTrain>();

		if (wagon == null) {
			Debug.LogError("Failed to instantiate a vehicle for " +
			               "CIGLocomotive because prefab " + wagonPrefab + 
			               " is not a CIGTrain.");
			Destroy(go);
			return null;
		}

		wagon.InitializeMoving(loc, dir, targetLoc);
		wagon.Spawn(road);

		return wagon;
	}

	/// <summary>
	/// A highest station level of 0 or no stations gives 1 wagon, level 3 gives 1 + 2 = 3, and
	/// level 4 gives 1 + 2 = 3, because (level + 1) / 2 is integer division. It returns 0 without a
	/// vehicle manager.
	/// </summary>
	int DetermineWagonCount()
	{
		if (VehicleManager == null) {
			return 0;
		}

		var stations = VehicleManager.GetTrainStations();

		int maxStationLevel = 0;
		foreach (var station in stations)
		{
			maxStationLevel = System.Math.Max(station.CurrentLevel, 
			                                  maxStationLevel);
		}

		var count = 1 + Mathf.FloorToInt((maxStationLevel + 1) / 2);

		return count;
	}

	/// <summary>
	/// On an empty queue it marks the wagon Stuck, which also ends wagon spawning, and returns
	/// North so the caller still has a value.
	/// </summary>
	Direction PopNextDirection()
	{
		if (_nextDirections.Count == 0) {
			Debug.LogWarning("No directions available.");
			Stuck = true;
			return Direction.North;
		}

		var dir = _nextDirections[0];
		_nextDirections.RemoveAt(0);

		return dir;
	}

	/// <summary>
	/// Any profit collection at the waiting station resumes every wagon.
	/// </summary>
	void  OnStationProfit(object sender, System.EventArgs e)
	{
		ContinueTrain();
	}

	void  OnStationStatusChange(object sender, System.EventArgs e)
	{
		ContinueTrain();
	}

	/// <summary>
	/// Removing a newly built delegate works because delegate removal matches on the same target
	/// and method.
	/// </summary>
	void UnbindStationEvents()
	{
		if (_stoppedAtStation != null) {
			_stoppedAtStation.StatusChange -= new System.EventHandler(OnStationStatusChange);
			_stoppedAtStation.ProfitCollected -= new System.EventHandler(OnStationProfit);
			_stoppedAtStation.StartUpgrading -= new System.EventHandler(OnStationStatusChange);
			_stoppedAtStation.DemolishStart -= new System.EventHandler(OnStationStatusChange);
			_stoppedAtStation = null;
		}
	}

	/// <summary>
	/// Returns null for both sides when this wagon is not in the list.
	/// </summary>
	CIGTrain GetPreviousOrNextWagon(bool previous)
	{
		if (_Index < 0) {
			return null;
		}

		if (previous) {
			if (_Index == 0) {
				return null;
			}

			return WagonList[_Index - 1];
		} else {

			if (_Index == WagonList.Count - 1) {
				return null;
			}

			return WagonList[_Index + 1];
		}
	}

	/// <summary>
	/// Every wagon subscribes, so each handler refreshes the whole shared list and then re-applies
	/// the current direction after the sprites change. Errors are logged so they do not escape the
	/// event.
	/// </summary>
	void OnChristmasSettingChanged(object sender, System.EventArgs args)
	{
		try {
			foreach (var wagon in WagonList) {
				wagon.InitializeSprites();
				wagon.SetDirection(wagon.CurrentDirection);
			}
		} catch (System.Exception e) {
			Debug.LogError(e);
		}
	}
}
