/*
 * Registers vehicle prefabs against road networks and keeps each registration's preferred count in
 * line with the city. Road edits, service-building tiles and the Christmas setting all schedule a
 * recount. SetPreferredCounts splits the road area among service vehicles, taxis and cars, and
 * sizes pedestrians, boats and a train from the area of their own networks. The class also tracks
 * train stations and spawns or removes the Christmas santa craft.
 */
using System;
using IXBERO.Core;
using LanvoRix;
using LanvoRix.Tracking;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CIGVehicleManager : VehicleManager
{
	/// <summary>
	/// The values are bit flags, and Awake and SetPreferredCounts pass them as raw integers to
	/// GetStatsForRoadType.
	/// </summary>
	public enum RoadType
	{
		Road = 1,
		Walkway = 2,
		River = 4,
		Rail = 8,
	}

	public GameObject[] carPrefabs;
	public GameObject[] fireDepartmentPrefabs;
	public GameObject[] hospitalPrefabs;
	public GameObject[] policeStationPrefabs;
	public GameObject[] pedestrianPrefabs;
	public GameObject[] boatPrefabs;
	public GameObject taxiPrefab;
	public GameObject ambulancePrefab;
	public GameObject policePrefab;
	public GameObject firetruckPrefab;
	public GameObject trainPrefab;
	public GameObject santaPrefab;
	public GameObject santaCraftPrefab;

	private VehicleManager.VehicleRegistration carRegistration;
	private VehicleManager.VehicleRegistration taxiRegistration;
	private VehicleManager.VehicleRegistration firetruckRegistration;
	private VehicleManager.VehicleRegistration ambulanceRegistration;
	private VehicleManager.VehicleRegistration policeRegistration;
	private VehicleManager.VehicleRegistration pedestrianRegistration;
	private VehicleManager.VehicleRegistration boatRegistration;
	private VehicleManager.VehicleRegistration trainRegistration;
	private VehicleManager.VehicleRegistration santaRegistration;

	private List<CIGTrainStation> _trainStations = new List<CIGTrainStation>();
	private bool buildingRoads;
	private CIGSantaCraft _santaCraft;

	public VehicleManager.VehicleRegistration SantaRegistration { get { return santaRegistration; } }

	protected override void Awake()
	{
		base.Awake();
		// Road-type 1 carries cars, taxis, service vehicles and santa. A registration is created
		// only when its prefab is assigned, so unassigned ones stay null.
		VehicleManager.RoadStats dtation = GetStatsForRoadType(1);
		if (carPrefabs != null && carPrefabs.Length > 0)
		{
			carRegistration = dtation.RegisterVehicle(carPrefabs);
		}
		if (taxiPrefab != null)
		{
			taxiRegistration = dtation.RegisterVehicle(new[] { taxiPrefab });
		}
		if (firetruckPrefab != null)
		{
			firetruckRegistration = dtation.RegisterVehicle(new[] { firetruckPrefab });
		}
		if (ambulancePrefab != null)
		{
			ambulanceRegistration = dtation.RegisterVehicle(new[] { ambulancePrefab });
		}
		if (policePrefab != null)
		{
			policeRegistration = dtation.RegisterVehicle(new[] { policePrefab });
		}
		if (santaPrefab != null)
		{
			santaRegistration = dtation.RegisterVehicle(new[] { santaPrefab });
		}
		VehicleManager.RoadStats badStation = GetStatsForRoadType(2);
		if (pedestrianPrefabs != null && pedestrianPrefabs.Length > 0)
		{
			pedestrianRegistration = badStation.RegisterVehicle(pedestrianPrefabs);
		}
		VehicleManager.RoadStats myStation = GetStatsForRoadType(4);
		if (boatPrefabs != null && boatPrefabs.Length > 0)
		{
			boatRegistration = myStation.RegisterVehicle(boatPrefabs);
		}
		VehicleManager.RoadStats cigRoadStats = GetStatsForRoadType(8);
		if (trainPrefab != null)
		{
			trainRegistration = cigRoadStats.RegisterVehicle(new[] { trainPrefab });
		}
		// The subscription is balanced in OnDestroy.
		CIGSettings.Instance.ChristmasSettingChanged += OnChristmasSettingChanged;
	}

	void OnDestroy()
	{
		CIGSettings.Instance.ChristmasSettingChanged -= OnChristmasSettingChanged;
	}

	protected override void Start()
	{
		base.Start();

		InitializeSantaCraft();
		SetPreferredCountsOnNextFrame ();
	}

	public void RegisterTrainStation(CIGTrainStation trainstation)
	{
		if (trainstation != null && !_trainStations.Contains(trainstation))
		{
			_trainStations.Add(trainstation);
		}
	}

	public void UnregisterTrainStation(CIGTrainStation trainstation)
	{
		_trainStations.Remove(trainstation);
	}

	public IEnumerable<CIGTrainStation> GetTrainStations()
	{
		// Entries for destroyed stations compare equal to null in Unity and are pruned while
		// iterating. The index advances only when an entry is kept.
		for (int i = 0; i < _trainStations.Count;)
		{
			CIGTrainStation ts = _trainStations[i];
			if (ts != null)
			{
				++i;
				yield return ts;
			}
			else
			{
				_trainStations.RemoveAt(i);
			}
		}
	}

	public override void WillBeginBuildingRoads(int type)
	{
		base.WillBeginBuildingRoads(type);
		// While a road batch is under way, per-tile recounts are suppressed.
		// DidFinishBuildingRoads performs a single recount.
		buildingRoads = true;
	}

	public override void DidBuildRoadAt(GridIndex index, Road road)
	{
		base.DidBuildRoadAt(index, road);
		if (!buildingRoads)
		{
			SetPreferredCountsOnNextFrame();
		}
	}

	public override void WillDestroyRoadAt(GridIndex index, Road road)
	{
		base.WillDestroyRoadAt(index, road);
		if (!buildingRoads)
		{
			SetPreferredCountsOnNextFrame();
		}

		// make sure trains continue to drive even though the rail they currently drive is gone
		CIGTrain[] trains = FindObjectsOfType<CIGTrain>();
		if(trains.Length > 0) 
		{
			bool railWasDestroyed = false;
			foreach(CIGTrain train in trains) 
			{
				if(train.CurrentLocationIndex == road.gridIndex) 
				{
					railWasDestroyed = true;
				}
			}

			if(railWasDestroyed) 
			{
				// If any train stands on the removed cell, ContinueTrain is called on the first
				// train in the returned array.
				trains.First().ContinueTrain();
			}
		}
	}

	public override void DidFinishBuildingRoads(int type)
	{
		base.DidFinishBuildingRoads(type);
		buildingRoads = false;
		SetPreferredCountsOnNextFrame();
	}

	public override void DidBuildTileAt(GridIndex index, GridTile tile)
	{
		base.DidBuildTileAt(index, tile);
		if (IsTileInteresting(tile))
		{
			SetPreferredCountsOnNextFrame();
		}
	}

	public override void WillDestroyTileAt(GridIndex index, GridTile tile)
	{
		base.WillDestroyTileAt(index, tile);
		if (IsTileInteresting(tile))
		{
			SetPreferredCountsOnNextFrame();
		}
	}

	private void SetPreferredCountsOnNextFrame()
	{
		// Invoke by name with a tiny delay defers the recount until the grid change has been
		// applied.
		Invoke("SetPreferredCounts", 0.001f);
	}

	private void SetPreferredCounts()
	{
		int firedepartmentCount = CountTilesLikePrefabs(fireDepartmentPrefabs);
		int hospitalCount = CountTilesLikePrefabs(hospitalPrefabs);
		int policeStationCount = CountTilesLikePrefabs(policeStationPrefabs);

		VehicleManager.RoadStats roadStats = GetStatsForRoadType(1);

		// For example, a road area of 140 gives 20 vehicles, or 10 at Christmas. With 1 fire
		// station, 2 hospitals and no police, that is 1 firetruck and 2 ambulances, leaving 17.
		// Then 17 / 8 = 2 taxis, which leaves 15 cars.
		int veh = roadStats.Area / 7 / (CIGSettings.Instance.IsChristmas ? 2 : 1);

		// Santa takes half the already halved budget, and that amount is not subtracted from the
		// other vehicles.
		santaRegistration.PreferredCount = CIGSettings.Instance.IsChristmas ? veh / 2 : 0;

		firetruckRegistration.PreferredCount = Math.Min(veh, firedepartmentCount);
		veh -= firetruckRegistration.PreferredCount;

		ambulanceRegistration.PreferredCount = Math.Min(veh, hospitalCount);
		veh -= ambulanceRegistration.PreferredCount;

		policeRegistration.PreferredCount = Math.Min(veh, policeStationCount);
		veh -= policeRegistration.PreferredCount;

		// At least one taxi is allotted, but never more than the vehicles left.
		int taxi = Math.Max(1, veh / 8);
		taxiRegistration.PreferredCount = Math.Min(veh, taxi);
		veh -= taxiRegistration.PreferredCount;

		carRegistration.PreferredCount = veh;

		var roadStatsWalk = GetStatsForRoadType(2);
		pedestrianRegistration.PreferredCount = roadStatsWalk.Area / 8;

		var roadStatsRiver = GetStatsForRoadType(4);
		boatRegistration.PreferredCount = roadStatsRiver.Area / 8;

		var roadStatsRail = GetStatsForRoadType(8);
		// At most one train runs, and only once the rail area exceeds 10.
		trainRegistration.PreferredCount = roadStatsRail.Area > 10 ? 1 : 0;
	}

	private bool IsTileInteresting(GridTile tile)
	{
		return IsTileInteresting(tile, fireDepartmentPrefabs) || IsTileInteresting(tile, hospitalPrefabs) || IsTileInteresting(tile, policeStationPrefabs);
	}

	private bool IsTileInteresting(GridTile tile, GameObject[] prefabs)
	{
		if (prefabs == null)
		{
			return false;
		}
		foreach (GameObject prefab in prefabs)
		{
			// Tiles are matched to service prefabs by their object name, so only these buildings
			// trigger a recount.
			if (tile.name.Equals(prefab.name))
			{
				return true;
			}
		}
		return false;
	}

	private int CountTilesLikePrefabs(GameObject[] prefabs)
	{
		CIGGameStats gameStats = SingletonMonobehaviour<CIGGameStats>.Instance;
		int count = 0;
		if (prefabs != null)
		{
			foreach (GameObject prefab in prefabs)
			{
				count += gameStats.NumberOf(prefab.name);
			}
		}
		return count;
	}

	private void OnChristmasSettingChanged(object sender, EventArgs args)
	{
		// Changes that arrive before the island is set are ignored.
		if (island == null)
		{
			return;
		}
		SetPreferredCounts();
		InitializeSantaCraft();
	}

	private void InitializeSantaCraft()
	{
		if (santaCraftPrefab != null)
		{
			if (CIGSettings.Instance.IsChristmas)
			{
				// A new craft is spawned each time this runs while Christmas is on.
				GameObject spawnedSantaCraft = (GameObject)Instantiate(santaCraftPrefab);
				_santaCraft = spawnedSantaCraft.GetComponent<CIGSantaCraft>();
				_santaCraft.Spawn(IsometricIsland.Current(this));
			}
			else if(_santaCraft != null)
			{
				// Deactivating first hides the craft at once, because Destroy only takes effect at
				// the end of the frame.
				_santaCraft.gameObject.SetActive(false);
				Destroy(_santaCraft.gameObject);
				_santaCraft = null;
			}
		}
	}
}
