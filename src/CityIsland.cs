/*
 * Runs the island scene. Start looks up the FSM, audio manager, isometric island, expansions and
 * web service, subscribes to pull-request completion, and launches coroutines for video providers
 * and the loading spinner. Build, move, road and demolish actions start on the island's builder or
 * destroyer and switch the FSM to a confirm state. That state's OK, Cancel and Flip events lead
 * back into FinishBuilding, CancelBuilding and FlipBuilding, which detach the handlers again.
 * LateUpdate autosaves once a minute, pause and quit save and schedule local notifications, and
 * two coroutines handle time warps and an automatic build script that places every catalog prefab
 * with roads around it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using LanvoRix;
using IXBERO.Core;
using IXBERO.Scheduling;
using IXBERO.Storage;

/// <summary>
/// city island monobehaviour controlling the behavior of the entire CityVille like game
/// </summary>
public class CityIsland : MonoBehaviour, IHasNotification
{
	public static string VersionString
	{
		get
		{
			// Adds "Debug " only in debug builds, so output reads "V (Debug Build B)" or "V (Build
			// B)".
			return string.Format("{0} ({1}Build {2})", GameVersion.Version, Debug.isDebugBuild ? "Debug " : string.Empty, GameVersion.Build);
		}
	}
	
	/// <summary>
	/// Game-state keys recording which version's update popup was last shown and when;
	/// PullRequestFinished reads them to hold the popup back for 48 hours.
	/// </summary>
	private static readonly string ShownUpdatePopupVersionKey = "shownUpdatePopupVersion";
	private static readonly string ShownUpdatePopupTimestampKey = "shownUpdatePopupTimestamp";
	
	/// <summary>
	/// Inspector catalogs. PrefabRegistrationRequest registers all of them, roads included;
	/// AllBuildingPrefabs walks every catalog except roads.
	/// </summary>
	public CIGResidentialBuilding[] residential;
	public CIGCommercialBuilding[] commercial;
	public CIGDecoration[] decoration;
	public CIGCommunityBuilding[] community;
	public CIGPowerBuilding[] power;

	/// <summary>
	/// The build script picks its road at random from the first three entries at most.
	/// </summary>
	public GameObject[] roads;
	
	private IsometricIsland island;
	private CIGExpansions land;
	private FiniteStateMachine fsm;
	/// <summary>
	/// Mirrors the last OnApplicationPause argument; EnsureSave reads it through IsPausing.
	/// </summary>
	private bool _isPausing;
	
	public bool IsTimeSpeedupActive
	{
		get
		{
			return timeSpeedupActive;
		}
	}
	
	/// <summary>
	/// Set by StartSpeedup and cleared only at the end of TimeSpeedUp, so a second warp is refused
	/// while one is running.
	/// </summary>
	private bool timeSpeedupActive = false;
	
	public FiniteStateMachine FiniteStateMachine
	{
		get
		{
			return fsm;
		}
	}
	
	/// <summary>
	/// Locate the CityIsland asociated to an GameState or GUIState object using its the gameObject
	/// </summary>
	/// <param name='child'>
	/// Child object with known CityIsland parent
	/// </param>
	public static CityIsland Current(Component child)
	{
		return Current(child.gameObject);
	}
	
	/// <summary>
	/// Locate the CityIsland asociated to an GameState or GUIState object using its the gameObject
	/// </summary>
	/// <param name='child'>
	/// Child object with known CityIsland parent
	/// </param>
	public static CityIsland Current(GameObject child)
	{
		// The root of the child's hierarchy is tried first. If it has no CityIsland, a scene-root
		// object named "Island" is used, and null comes back when neither exists.
		GameObject parent = child.transform.root.gameObject;
		CityIsland current = parent.GetComponent<CityIsland>();
		
		if(current != null)
		{
			return current;
		}
		else
		{
			parent = GameObject.Find("/Island");
			
			if (parent == null)
			{
				return null;
			}
			return parent.GetComponent<CityIsland>();
		}
	}
	
	void Awake()
	{
		_isPausing = false;
	}
	
	void Start()
	{
		GameObject fsmObj = GameObject.Find ("/GUI/FSM");
		// A missing FSM is only logged, which leaves fsm null.
		if(fsmObj == null)
		{
			Debug.LogError("Cannot find FSM");
		}
		else
		{
			fsm = fsmObj.GetComponent<FiniteStateMachine>();
		}
		
		// To make related Core classes initialized properly.
		ServiceLocator.RegistorServiceObject<Scheduler>(SingletonMonobehaviour<Scheduler>.Instance);		
		CIGAudioManager audioManager = SingletonMonobehaviour<CIGAudioManager>.Instance;
		if(audioManager == null)
		{
			Debug.LogError("Cannot find CIGAudioManager");
		}
		else
		{
			audioManager.EnableMusic(CIGSettings.Instance.MusicEnabled);
			audioManager.EnableSFX(CIGSettings.Instance.SoundEffectsEnabled);
		}
		
		island = this.GetComponent<IsometricIsland>();
		if(island == null)
		{
			Debug.LogError("Cannot find IsometricIsland component");
		}
		
		land = this.GetComponent<CIGExpansions>();
		if(land == null)
		{
			Debug.LogError("Cannot find CIGExpansions component");
		}
		
		CIGWebService webService = SingletonMonobehaviour<CIGWebService>.Instance;
		if(webService == null)
		{
			Debug.LogError("Cannot find Web Service");
		}
		else
		{
			// Removed again in OnDestroy, so the web service stops calling back into a destroyed
			// island.
			webService.PullRequestCompleted += PullRequestFinished;
		}
		
		CIGGameState state = island.gameState;
		if(state == null)
		{
			Debug.LogError("Cannot find Game State");
		}
		StartCoroutine (InitVideoProviders());
		new CIG.CIGRatingPopupManager(this, LanvoRix.Singleton<MultiplatformManager>.Instance.NativeBindings, new Messenger());
		// HideSpinner waits one frame before hiding the native spinner, so the spinner stays up
		// through this Start call.
		StartCoroutine(HideSpinner());
		state.LoadValuesFromBuildings();


		// Register this island for having local notifications
		IXBERO.Core.SingletonMonobehaviour<CIGLocalNotificationManager>.Instance.HasNotification(this);		
	}

	void OnDestroy()
	{
		// Checks IsAvailable instead of reading Instance, because the web service singleton may
		// already be gone during teardown.
		if(SingletonMonobehaviour<CIGWebService>.IsAvailable)
		{
			SingletonMonobehaviour<CIGWebService>.Instance.PullRequestCompleted -= PullRequestFinished;
		}
	}

	/// <summary>
	/// Starts at 0, so the first autosave happens once realtimeSinceStartup reaches 60 seconds.
	/// After that, saves come every 60 real seconds.
	/// </summary>
	private float _lastAutoSaveTime;
	private const float AutoSaveInterval = 60;	// In seconds

	void LateUpdate()
	{
		// realtimeSinceStartup is not scaled by Time.timeScale, so the autosave interval stays in
		// wall-clock time.
		float now = Time.realtimeSinceStartup;
		
		// Save game state every minute for instance
		if (now - _lastAutoSaveTime >= AutoSaveInterval)
		{
			_lastAutoSaveTime = now;
			IXBERO.Storage.Storage.SaveAll(false);
		}
	}

	private IEnumerator InitVideoProviders()
	{
		// Setting up the rewarded-video and crash-watching providers is delayed by two seconds
		// after Start.
		yield return new WaitForSeconds(2);
		// Up to 10 rewarded videos a day, 5 minutes apart.
		LanvoRix.Singleton<LanvoRix.Ads.VideoRewards2Manager>.Instance.Initialise(TimeSpan.FromDays(1), 10, TimeSpan.FromMinutes(5));
		// The achievement popup's other action, the invite: the sharing manager's checks show its
		// button once two hours have passed since the last share.
		CIGSharingManager sharing = CIGSharingManager.Instance;
		LanvoRix.Singleton<CrashWatchingVideoManager>.Instance.InitProviders();
	}
	
	private IEnumerator HideSpinner()
	{
		yield return null;
		LanvoRix.Singleton<MultiplatformManager>.Instance.NativeBindings.HideSpinner();
	}

	void OnApplicationQuit()
	{
		// This island was registered with the notification manager in Start. Notifications are
		// scheduled before the final save.
		IXBERO.Core.SingletonMonobehaviour<CIGLocalNotificationManager>.Instance.SetNotifications();
		IXBERO.Storage.Storage.SaveAll (false);
	}
	
	void OnApplicationPause(bool pause)
	{
		_isPausing = pause;
		
		// Going to the background schedules notifications and saves. Coming back cancels every
		// pending notification, since the player has returned.
		if(pause)
		{
			IXBERO.Core.SingletonMonobehaviour<CIGLocalNotificationManager>.Instance.SetNotifications();
			IXBERO.Storage.Storage.SaveAll (false);
		}else{
			IXBERO.Core.SingletonMonobehaviour<CIGLocalNotificationManager>.Instance.CancelAllNotifications();
		}
	}
	
	/**
	 * Ensures the game state is properly serialized as it might slow down after the OnPause / OnQuite 
	 * gets called due 'bad game state saving'. 
	 */
	public void EnsureSave()
	{	
		// Saves only while the app is paused; otherwise the LateUpdate autosave covers it.
		if(IsPausing)
		{
			Debug.LogWarning("CityIsland.EnsureSave is called after CItyIsland's OnApplicationQuit or Pause,\n\t\t\t\tplease move the saving to a nicer timing as this might cause lagg and thus unstable save files");
			IXBERO.Storage.Storage.SaveAll(false);
		}
	}

	/// <summary>
	/// Ramps Timing.scale up by 1.2x per frame, holds it, then ramps down by 0.8x per frame. For a
	/// 1800 s warp the cap is 100: 1.2^26 ≈ 114 is clamped to 100 on frame 26, and coming down
	/// 100·0.8^21 ≈ 0.92 is clamped to 1 on frame 21. The hold lasts seconds / scale ×
	/// maximumTimeScale real seconds.
	/// </summary>
	private IEnumerator TimeSpeedUp(double seconds)
	{		
		// Speed up
		double MaxTimeScale = (seconds < 3600)? 100f : 1000f;
		while(Timing.scale < MaxTimeScale)
		{
			Timing.scale = Math.Min(MaxTimeScale, Timing.scale * 1.2);
			yield return null;
		}
		
		// Cruising speed for some time
		Timing.scale = MaxTimeScale;
		yield return new WaitForSeconds((float)seconds / (float)Timing.scale * (float)Timing.Instance.maximumTimeScale);
	
		// Slow down
		while(Timing.scale > 1)
		{
			Timing.scale = Math.Max(1, Timing.scale * 0.8);
			yield return null;
		}
		
		Timing.scale = 1;
		
		// Save all buildings
		List<CIGBuilding> buildings = ProfitGeneratingBuildings();
		foreach(CIGBuilding b in buildings)
		{
			b.GetComponent<Serializing>().Serialize();
		}
		
		timeSpeedupActive = false;
		//show reward popup for understanding how nice this timewarping must have been :)
		SingletonMonobehaviour<PopupManager>.Instance.RequestGenericPopup("reward_speedups", null, string.Format("{0} ({1}:00)", Localization.Get("timewarp_executed", true), (int)(seconds / 60)), Localization.Get("ok", true), null, null, null, null, true);
	}
	
	/// <summary>
	/// Gathers every currency exchange office and every commercial building that FindObjectsOfType
	/// returns.
	/// </summary>
	private static List<CIGBuilding> ProfitGeneratingBuildings()
	{
		List<CIGBuilding> buildings = new List<CIGBuilding>();
		buildings.AddRange((IEnumerable<CIGBuilding>)FindObjectsOfType<CIGCurrencyExchangeOffice>());
		buildings.AddRange((IEnumerable<CIGBuilding>)FindObjectsOfType<CIGCommercialBuilding>());
		return buildings;
	}

	#region IHasNotification implementation
	/// <summary>
	/// Counts commercial buildings on grid tiles and keeps the longest ProfitTimeLeft. With 6
	/// buildings and a longest time of 200 s, the notice fires at max(300, 260) = 300 s; a longest
	/// time of 1000 s gives 1060 s. With fewer than five buildings, no commercial notice is added.
	/// </summary>
	public PlannedNotification[] GetNotifications()
	{	
		// Calculate the longest profit time left
		int profitLeft = 0;
		int min = 0;
		foreach(GridTile t in island.grid.Tiles)
		{
			CIGCommercialBuilding building = t.GetComponent<CIGCommercialBuilding>();
			if (building != null)
			{
				min++;
				profitLeft = Math.Max(profitLeft, building.ProfitTimeLeft);
			}
		}
		
		// Build up list of notifications
		List<PlannedNotification> list = new List<PlannedNotification>();
		
		// For commercial buildings
		int gbMinTime = 0;
		if (profitLeft > 0 && min >= 5) // at least five commercial buildings in the city, otherwise no notification
		{
			gbMinTime = Math.Max(300, profitLeft + 60 /* Time cushion */);
			list.Add(new PlannedNotification(gbMinTime, Localization.Get("notification_commercial_buildings_ready", true), false));
		}
		
		// Trading center
		CIGTradingCenter tradingCenter = FindObjectOfType(typeof(CIGTradingCenter)) as CIGTradingCenter;
		// Only the first trading center found is checked. It needs to be upgrading and not
		// activated, and its notice gets 5 seconds of slack.
		if (tradingCenter != null && !tradingCenter.Activated && tradingCenter.IsUpgrading)
		{
			long tradingCenterUpgradeRemaining = (long)tradingCenter.UpgradeTimeLeft;
			if(tradingCenterUpgradeRemaining > 0)
			{
				list.Add(new PlannedNotification((int)tradingCenterUpgradeRemaining + 5, Localization.Get("trading_center_ready", true), false));
			}
		}
		
		// Exchange office
		CIGCurrencyExchangeOffice eo = FindObjectOfType(typeof(CIGCurrencyExchangeOffice)) as CIGCurrencyExchangeOffice;
		// For the exchange office, a pending upgrade takes precedence; only when it is not
		// upgrading is the exchange-completion notice considered.
		if (eo != null && !eo.Activated && eo.IsUpgrading)
		{
			long exchangeOfficeUpgradeRemaining = (long)eo.UpgradeTimeLeft;
			if(exchangeOfficeUpgradeRemaining > 0)
			{
				list.Add(new PlannedNotification((int)exchangeOfficeUpgradeRemaining + 5, Localization.Get("exchange_office_ready", true), false));
			}
		}
		else if (eo != null && eo.IsExchanging)
		{
			long exchangeOfficeExchangeRemaining = (long)eo.ExchangeTimeLeft;
			if (exchangeOfficeExchangeRemaining > 0)
			{
				list.Add(new PlannedNotification((int)exchangeOfficeExchangeRemaining + 5, Localization.Get("exchange_office_gold_ready", true), false));
			}
		}
		
		return list.ToArray();
	}
	#endregion

	public void StartSpeedup(double seconds)
	{
		// Rejected while a warp runs, so two TimeSpeedUp coroutines never fight over Timing.scale.
		if (timeSpeedupActive)
		{
			Debug.LogWarning("Cannot StartSpeedup when timeSpeedupActive.");
			return;
		}
		timeSpeedupActive = true;
		StartCoroutine(TimeSpeedUp(seconds));
	}
	
	/// <summary>
	/// Starts new build action as requested
	/// </summary>
	/// <param name='buildingPrefab'>
	/// Building prefab to use a basis for new building
	/// </param>
	public void StartBuilding( GameObject buildingPrefab )
	{
		island.builder.BeginBuild(buildingPrefab);
		SetupConfirmState(true, "help_building_drag_to_empty_space");
	}
	
	/// <summary>
	/// Starts the build of a building to move.
	/// </summary>
	/// <param name='building'>
	/// Building.
	/// </param>
	public void StartMoving( GameObject building )
	{
		// Buildings not marked movable are refused before the builder or FSM are touched.
		if(!building.GetComponent<Building>().movable)
		{
			Debug.LogWarning("Trying to move an unmovable building; aborting move");
			return;
		}
		
		island.builder.BeginMove(building);
		SetupConfirmState(true, null);
	}
	
	/// <summary>
	/// Switches the FSM to HUDConfirmState and wires its events. Building and moving pass flip =
	/// true; roads and demolishing get no flip button or handler. A null hint key, as in moving,
	/// shows no hint.
	/// </summary>
	private void SetupConfirmState(bool flip, string hintKey)
	{
		HUDConfirmState confirmState = fsm.SwitchState<HUDConfirmState>();
		if (flip)
			confirmState.ShowFlipButton();
		if (hintKey != null)
			confirmState.SetHintText(Localization.Get(hintKey, true));
			
		confirmState.OKEvent += FinishBuilding;
		confirmState.CancelEvent += CancelBuilding;
		if (flip)
			confirmState.FlipEvent += FlipBuilding;
	}
	
	private void RemoveConfirmEventHandlers()
	{
		// If the state already changed, only logs an error unless the call came through
		// MoreCashGoldPopupState. Removing a FlipEvent handler that was never added does nothing,
		// so one removal path serves every mode.
		if(!(fsm.CurrentState is HUDConfirmState))
		{			
			string stack = StackTraceUtility.ExtractStackTrace();
			if(!stack.Contains("MoreCashGoldPopupState"))
			{
				Debug.LogError("Unable to remove event handlers because current state is no longer HUDConfirmState");
			}
			return;
		}
		HUDConfirmState confirmState = fsm.CurrentState as HUDConfirmState;
		confirmState.OKEvent -= FinishBuilding;
		confirmState.CancelEvent -= CancelBuilding;
		confirmState.FlipEvent -= FlipBuilding;
	}
	
	/// <summary>
	/// Gets whether this instance is pausing.
	/// </summary>
	public bool IsPausing
	{
		get { return _isPausing; }
	}
	
	public bool FlipBuilding()
	{
		// Rebuilds the current placement with its mirrored flag toggled.
		island.builder.UpdateBuild(!island.builder.currentTile.mirrored);
		return false;
	}
	
	/// <summary>
	/// Dispatches on the active mode in the same order as CancelBuilding: road, then building or
	/// moving, then demolishing.
	/// </summary>
	public bool FinishBuilding()
	{
		if(island.builder.isBuildingRoad)
		{
			island.builder.FinishRoad();
		}
		else if(island.builder.isBuilding)
		{
			// Returning before RemoveConfirmEventHandlers keeps the confirm state wired, so the
			// player can reposition and press OK again.
			if(!island.builder.CanBuild())
			{
				// Weird that we're trying to finish building this
				return false;
			}
			GridTile tile = island.builder.currentTile;
			if(tile.status == GridTile.Status.Moving)
			{
				island.builder.FinishBuild();
			}
			else
			{
				// Spend gold/cash when buying a building
				
				CIGBuilding building = tile.GetComponent<CIGBuilding>();
				if(building != null)
				{
					// Spending reports back through a callback. The handlers are removed and true
					// is returned right away, without waiting for the callback to call FinishBuild
					// or CancelBuilding.
					island.gameState.SpendCurrencies(building.PurchasePrice, true, (bool succes, Currencies spent) => {
						if (succes)
						{
							//backing user gold...
							if(spent.GetValue("Gold") > 0)
							{
								Singleton<LanvoRix.Tracking.Trackers>.Instance.Track(new LanvoRix.Tracking.MinGold("Construction", (int)spent.GetValue("Gold"), building.name));								
							}
							
							island.builder.FinishBuild();
						}
						else
						{
							CancelBuilding();
						}
					});
					
					RemoveConfirmEventHandlers();
					return true;
				}
				else 
				{
					CancelBuilding();
					return false;
				}
			}
		}
		else if(island.destroyer.isDestroying)
		{
			// flag stays true only when none of the selected buildings is scenery. In that case
			// demolition finishes at once; otherwise the demolish costs of the scenery are summed
			// and confirmed first.
			bool flag = true;
			Currencies demolishRocksCost = new Currencies();
			List<CIGScenery> sceneries = new List<CIGScenery>();
			for (int i = 0; i < island.destroyer.SelectedBuildings.Length; i++)
			{
				LanvoRix.Building b = island.destroyer.SelectedBuildings[i];
				if (b is CIGScenery)
				{
					CIGScenery rock = b as CIGScenery;
					sceneries.Add(rock);
					demolishRocksCost += rock.getDemolishCost();
					flag = false;
				}
			}
			if(flag)
			{
				island.destroyer.FinishDestroying();
			}
			else
			{
				// Only the Cash part of the summed rock cost appears in the confirmation text.
				string costString = LanvoRix.Formatter.Instance.GameCurrency(demolishRocksCost.GetValue("Cash"));
				
				// Both popup outcomes finish or cancel destroying themselves, so the handlers can
				// be detached below before the player answers.
				SingletonMonobehaviour<PopupManager>.Instance.ShowOkCancelPopup(null, null, string.Format(Localization.Get("rocks_remove_description", true), costString), () =>{
					island.gameState.SpendCurrencies(demolishRocksCost, true, (bool succes, Currencies spent) => {
						if(succes)
						{
							Debug.Log("Finish building demolishRocks");
							for(int i = 0; i < sceneries.Count; i++)
							{
								sceneries[i].FinaliseDemolish();
							}
							island.destroyer.FinishDestroying();
						}
						else
						{
							island.destroyer.CancelDestroying();
						}
					});
				}, () => {
					island.destroyer.CancelDestroying();
				});
			}
		}
		else
		{
			Debug.LogWarning("Don't know what we're finishing.");
		}
		RemoveConfirmEventHandlers();
		return true;
	}
	
	/// <summary>
	/// Cancels whichever mode is active, in the same order FinishBuilding checks, then detaches the
	/// confirm handlers.
	/// </summary>
	public bool CancelBuilding()
	{
		if(island.builder.isBuildingRoad)
		{
			island.builder.CancelRoad();
		}
		else if(island.builder.isBuilding)
		{
			island.builder.CancelBuild();
		}
		else if(island.destroyer.isDestroying)
		{
			island.destroyer.CancelDestroying();
		}
		else
		{
			Debug.LogWarning("Don't know what we're canceling.");
		}
		RemoveConfirmEventHandlers();
		return true;
	}
	
	public void StartBuildingRoad(GameObject road)
	{
		island.builder.BeginRoad(road);
		SetupConfirmState(false, "help_build_roads");		
	}
	
	public void StartDestroying()
	{	
		island.destroyer.StartDestroying();
		SetupConfirmState(false, "help_destroy");
	}
	
	private void PrefabRegistrationRequest(GameObjectManager manager)
	{
		// Registers each catalog prefab with the manager, including the road objects directly.
		for(int i = 0; i < this.power.Length; i++)
		{
			manager.Register(this.power[i].Prefab);
		}
		for(int i = 0; i < this.decoration.Length; i++)
		{
			manager.Register(this.decoration[i].Prefab);
		}
		for(int i = 0; i < this.residential.Length; i++)
		{
			manager.Register(this.residential[i].Prefab);	
		}
		for(int i = 0; i < this.community.Length; i++)
		{
			manager.Register(this.community[i].Prefab);
		}
		for(int i = 0; i < this.commercial.Length; i++)
		{
			manager.Register(this.commercial[i].Prefab);
		}		
		for(int i = 0; i < this.roads.Length; i++)
		{
			manager.Register(this.roads[i]);	
		}
	}
	
	/// <summary>
	/// Iterator yielding prefabs in the order power, decoration, residential, community,
	/// commercial, with roads left out. BuildScriptRoutine steps through it by hand with MoveNext.
	/// </summary>
	private IEnumerator AllBuildingPrefabs()
	{
		// Power buildings
		for(int i = 0; i < power.Length; i++)
		{
			yield return power[i].Prefab;
		}

		// Background
		for(int i = 0; i < decoration.Length; i++)
		{
			yield return decoration[i].Prefab;
		}

		// Residential
		for(int i = 0; i < residential.Length; i++)
		{
			yield return residential[i].Prefab;
		}

		// Community
		for(int i = 0; i < community.Length; i++)
		{
			yield return community[i].Prefab;
		}

		// Commercial
		for(int i = 0; i < commercial.Length; i++)
		{
			yield return commercial[i].Prefab;
		}
	}
	
	private void TryUpdateRoad(GridIndex index)
	{
		// Skips invalid indices and cells already holding a tile, so roads are only laid on empty
		// cells.
		if(index.isInvalid) return;
		if(island.grid[index] != null && (island.grid[index].Tile != null)) return;
		island.builder.UpdateRoad(index);
	}
	
	/// <summary>
	/// Places each catalog prefab where the builder can, unlocking an expansion block when it
	/// cannot. It rings each placed building with a random road and finishes queued constructions
	/// over time.
	/// </summary>
	private IEnumerator BuildScriptRoutine()
	{
		Queue<LanvoRix.Building> queue = new Queue<LanvoRix.Building>();
		IEnumerator prefabs = AllBuildingPrefabs();
		while(prefabs.MoveNext())
		{
			GameObject prefab = prefabs.Current as GameObject;
			island.builder.BeginBuild(prefab);
			if(island.builder.isBuilding)
			{
				// Gives the builder one frame after BeginBuild before CanBuild is checked.
				yield return null;

				// Is it valid to build here?
				GridTile tile = null;
				if(island.builder.CanBuild())
				{
					// Build it right away, and go through its construction sequence
					tile = island.builder.FinishBuild();
				}
				else
				{
					island.builder.CancelBuild();
				}
				yield return null;

				// If we don't have a tile, we need to find a place to build there. Find the first locked expansions area
				if(tile == null)
				{
					CIGExpansions expansions = this.GetComponent<CIGExpansions>();
					if(expansions == null)
					{
						Debug.LogWarning("Unable to find a CIGExpensions object.");
					}
					else
					{
						bool done = false;
						// Looks for the first block, scanning u then v, that is at least 40%
						// available and 40% visible and is locked but unlockable. It is unlocked
						// at an empty Currencies cost, then the build is tried once more.
						for(int i = 0; i < expansions.BlocksU; ++i)
						{
							for(int j = 0; j < expansions.BlocksV; ++j)
							{
								CIGExpansions.ExpansionBlock block = expansions.GetBlock(i, j);
								if(block.AvailableFraction < 0.4) { continue; }
								if(block.VisibleFraction < 0.4) { continue; }
								if(block.Unlocked == false && block.CanUnlock)
								{
									expansions.UnlockBlock(block, new Currencies());
									done = true;
									break;
								}
							}
							if(done) { break; }
						}

						if(!done)
						{
							Debug.LogWarning("Did not manage to unlock a new expansions block.");
						}
						else
						{
							// Now retry the build
							island.builder.BeginBuild(prefab);
							if(island.builder.isBuilding)
							{
								yield return null;

								// Is it valid to build here?
								if(island.builder.CanBuild())
								{
									// Build it right away, and go through its construction sequence
									tile = island.builder.FinishBuild();
								}
								else
								{
									island.builder.CancelBuild();
								}
								yield return null;
							}
						}
					}
				}
				
				if(tile != null)
				{
					// Random.Range with int arguments excludes the upper bound; with five roads it
					// picks 0 to 2, with two roads 0 or 1.
					int roadType = UnityEngine.Random.Range(0, Math.Min(3, roads.Length));
					island.builder.BeginRoad(roads[roadType]);
					if(island.builder.isBuildingRoad)
					{
						yield return null;
						
						// Build roads around this building
						for(int i = tile.index.u - tile.size.u; i <= tile.index.u + 1; ++i)
						{
							TryUpdateRoad(new GridIndex(i, tile.index.v + 1));
							TryUpdateRoad(new GridIndex(i, tile.index.v - tile.size.v));
						}
						for(int j = tile.index.v - tile.size.v + 1; j <= tile.index.v; ++j)
						{
							TryUpdateRoad(new GridIndex(tile.index.u + 1, j));
							TryUpdateRoad(new GridIndex(tile.index.u - tile.size.u, j));							
						}

						yield return null;
						island.builder.FinishRoad();
					}

					// Queue up this building for construction
					Building building = tile.GetComponent<Building>();
					if(building != null)
					{
						queue.Enqueue(building);
					}
				}
				else
				{
					Debug.LogWarning("Failed to build " + prefab.name);
				}
			}

			// Finish construction of a building
			yield return new WaitForSeconds(1);
			// After each prefab, one second passes and then one queued construction is finished
			// with a 50% chance, since Range(0, 2) returns 0 or 1.
			if(queue.Count > 0 && UnityEngine.Random.Range(0, 2) == 0)
			{
				yield return null;
				queue.Dequeue().FinishConstruction();
			}
		}
		
		// Finishes whatever constructions remain, one per second.
		while(queue.Count > 0)
		{
			yield return null;
			queue.Dequeue().FinishConstruction();
			yield return new WaitForSeconds(1);
		}
	}
	
	public void StartBuildScript()
	{
		// Started by name so that StopBuildScript can stop it; Unity's name-based StopCoroutine
		// only affects coroutines started with a string.
		StartCoroutine("BuildScriptRoutine");
	}

	public void StopBuildScript()
	{
		StopCoroutine("BuildScriptRoutine");
	}

	private void UpdateConfirmed()
	{
		Application.OpenURL(CIGGameConstants.UpdateUrl);
	}
	
	private void PullRequestFinished()
	{
		CIGWebService webService = SingletonMonobehaviour<CIGWebService>.Instance;
		// The popup always shows unless the stored version matches this build's literal and a
		// timestamp exists. In that case it shows only after 48 hours (172800 s) have passed, and
		// each showing records the version and time.
		if(webService.UpdateAvailable)
		{
			bool shouldShowUpdatePopup = true;
			string shownPopupVersion = island.gameState.GetValue(ShownUpdatePopupVersionKey) as string;
			if(shownPopupVersion != null && shownPopupVersion == "1.2.9")
			{
				object tmpValue = island.gameState.GetValue(ShownUpdatePopupTimestampKey);
				if(tmpValue != null)
				{
					// 48 hours
					shouldShowUpdatePopup = (Timing.UtcNow - (double)tmpValue) >= (2 * 3600 * 24);
				}
			}
			
			if(shouldShowUpdatePopup)
			{			
				island.gameState.SetValue(ShownUpdatePopupVersionKey, "1.2.9");
				island.gameState.SetValue(ShownUpdatePopupTimestampKey, Timing.UtcNow);
				SingletonMonobehaviour<PopupManager>.Instance.RequestGenericPopup("option_upgrade",
					Localization.Get("update_available", true),
					Localization.Get("update_older_version", true),
					Localization.Get("update_go", true),
					Localization.Get("not_now", true),
					UpdateConfirmed,
					null,
					null,
					true);
			}
		}
		
		// just for now, Quick and dirty
		if(!webService.Undelivered.IsEmpty())
		{
			DeliverCurrencies(webService.Undelivered);
			webService.ClearUndelivered();
		}
	}
	
	/// <summary>
	/// A reward containing only XP, with no positive Cash or Gold, gets an info popup showing the
	/// formatted amount; anything else gets the reward popup. Both cases credit the full amount to
	/// the game state.
	/// </summary>
	private void DeliverCurrencies(Currencies currencies)
	{
		if(currencies.ContainsPositive("XP") && !currencies.ContainsPositive("Cash") && !currencies.ContainsPositive("Gold"))
		{
			// special kind of reward, it's XP.
			SingletonMonobehaviour<PopupManager>.Instance.ShowInfoPopup(string.Empty, string.Format(Localization.Get("you_have_received", true), Formatter.Instance.GameCurrency(currencies.GetValue("XP")) + " XP"));
		}
		else // it's anything else
		{
			SingletonMonobehaviour<PopupManager>.Instance.ShowReceiveRewardPopup(currencies);
		}
		
		// always do this
		CIGGameState gameState = island.gameState;
		
		gameState.EarnCurrencies(currencies);
	}

	[Obsolete("Old show rating routine, use LanvoRix.EdwinServerEventHandler, and register an IRatingPopupManager with servicelocator")]
	private IEnumerator RatingPopupRoutine()
	{
		// Only show once
		string shownPopupVersion = (string)island.gameState.GetValue("shownRatingPopupVersion", "");
		if (!string.IsNullOrEmpty(shownPopupVersion))
			yield break;
		
		string currentVersion = "1.2.9";
		if (shownPopupVersion == currentVersion)
			yield break;
		
		yield return new WaitForSeconds(120);
		while (island.gameState.Level < 7)
			yield return new WaitForSeconds(10);
		
		// Find out when last the popup was shown
		string lastPopupVersion = (string)island.gameState.GetValue("lastRatingPopupVersion");
		DateTime adInfoLastDate = LanvoRix.Singleton<CrashWatchingInterstitialManager>.Instance.GetLastInfoPopupDate();
		// The stored time is in seconds and is converted to DateTime ticks. The later of this and
		// the last ad info popup is used, with the ad date cut to whole seconds.
		DateTime popupDate = new DateTime((long)((double)island.gameState.GetValue("lastRatingPopupTime", (double)0) * TimeSpan.TicksPerSecond));
		
		DateTime lastPopupDateTime;
		if (popupDate > adInfoLastDate)
			lastPopupDateTime = popupDate;
		else // If the average ad popup was more recent, we use that one as our comparison "last shown at" point.
			lastPopupDateTime = new DateTime(adInfoLastDate.Year, adInfoLastDate.Month, adInfoLastDate.Day, adInfoLastDate.Hour, adInfoLastDate.Minute, adInfoLastDate.Second);
		
		double lastPopupTime = lastPopupDateTime.Ticks / ((double)TimeSpan.TicksPerSecond);
		int popupCount = (int)island.gameState.GetValue("ratingPopupCount", 0);
		// On a new version the count is capped at 1, so the wait goes back to the weekly rhythm
		// rather than growing.
		if (lastPopupVersion != currentVersion)
		{
			popupCount = Math.Min(popupCount, 1);
			island.gameState.SetValue("ratingPopupCount", popupCount);
		}
		
		while (true)
		{
			// Wait until the next time it's time to pop up
			double nextPopupTime = lastPopupTime + (60 * 60 * 24); // Daily
			if (popupCount > 0)
				nextPopupTime += (60 * 60 * 24 * 7); // Then weekly
			
			shownPopupVersion = (string)island.gameState.GetValue("shownRatingPopupVersion");
			if (shownPopupVersion == currentVersion)
				yield break;
			
			if (nextPopupTime < Timing.UtcNow)
			{
				++popupCount;
				island.gameState.SetValue("ratingPopupCount", popupCount);
				
				lastPopupTime = Timing.UtcNow;
				island.gameState.SetValue("lastRatingPopupTime", lastPopupTime);
				
				lastPopupVersion = currentVersion;
				island.gameState.SetValue("lastRatingPopupVersion", lastPopupVersion);
				
				SingletonMonobehaviour<PopupManager>.Instance.ShowRatingPopup();
			}
			else
			{
				yield return new WaitForSeconds((float)(nextPopupTime - Timing.UtcNow));
			}
			
			yield return new WaitForSeconds(10);
		}
	}
	
	private void OnNativeMessage(string message)
	{
		// Every native message is only logged as unknown; none of them is handled.
		Debug.Log("Unknown native message: " + message);
	}
}
