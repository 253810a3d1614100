/*
 * Drives the popup for one selected building. Assigning Building shows its info and starts a
 * coroutine that keeps the info text current. The buttons demolish, move or upgrade the building,
 * or speed up its running construction, demolition or upgrade. Gold and cash speedups go straight
 * to SpeedUp; a fully watched video calls it with zero cost. SpeedUp spends through the island's
 * game state and, on success, finishes the timed action and closes the popup. Init must find
 * /Island first, since island, isoIsland and the achievement manager all come from it.
 */
using UnityEngine;
using System.Collections;
using IXBERO.Core;
using LanvoRix;
using LanvoRix.Tracking;

public class BuildingPopupState : PopupBaseState
{
	private CIGAchievementManager _achievementManager;
	public CIGAchievementManager AchievementManager
	{
		get
		{
			// The manager is fetched lazily and retried while null. It stays null until Init has
			// set isoIsland.
			if (_achievementManager == null && isoIsland != null)
			{
				_achievementManager = isoIsland.GetComponent<CIGAchievementManager>();
			}

			return _achievementManager;
		}
	}

	private CIGBuilding _building;
	public CIGBuilding Building
	{
		get { return this._building; }
		set
		{
			// Each non-null assignment starts another refresh routine. Earlier routines keep
			// running until Leave stops them by name or the building is gone.
			_building = value;
			if (value != null)
			{
				((BuildingPopupView)View).UpdateInfo(_building);
				// Start updating the values for the building. This is done through a co-routine so it can have several update intervals
				StartCoroutine("UpdateBuildingInfoRoutine");
			}
			else
			{
				Debug.LogWarning("Building value is null");
			}
		}
	}

	/// <summary>
	/// A routine for updating the building information. This routine will run till the building is gone.
	/// If the building info requires a refresh we update once a second, otherwise once a minute.
	/// </summary>
	/// <returns></returns>
	protected IEnumerator UpdateBuildingInfoRoutine()
	{
		var popup = base.View as BuildingPopupView;
		if (popup != null && _building != null)
		{
			var ps = _building.GetComponent<PopupImage>();
			var sr = _building.GetComponent<SpriteRenderer>();
			// A PopupImage sprite takes precedence over the SpriteRenderer sprite. If neither
			// component exists, the view keeps its current sprite.
			if ((ps != null) || (sr != null)) popup.SetSprite(ps != null ? ps.sprite : sr.sprite);

			// Unity's overloaded null check also ends this loop once the building object is
			// destroyed.
			while (_building != null)
			{
				bool requireRefresh = false;
				bool canSpeedup = false;
				popup.SetInfo(_building.InfoText(out requireRefresh, out canSpeedup));
				popup.SetSpeedupState(canSpeedup);
				yield return new WaitForSeconds(requireRefresh ? 1.0f : 60.0f);
			}
		}
	}

	private CityIsland island;
	private IsometricIsland isoIsland;

	public override void Init()
	{
		base.Init();

		GameObject ciGameObject = GameObject.Find("/Island");

		if (ciGameObject != null)
		{
			island = ciGameObject.GetComponent<CityIsland>();
			isoIsland = ciGameObject.GetComponent<IsometricIsland>();

			if (island == null)
			{
				Debug.LogWarning(string.Format("{0} has no CityIsland", ciGameObject.name));
			}
		}
		else
		{
			Debug.LogWarning(string.Format("/Island not found"));
		}
	}

	public override void Leave(State newState)
	{
		base.Leave(newState);
		// Stopping by name matches the string used in StartCoroutine, which is what lets this call
		// reach the routine.
		StopCoroutine("UpdateBuildingInfoRoutine");
	}

	public void DestroyBuilding()
	{
		// The building is captured in a local, so the confirm callback acts on this building even
		// if _building changes meanwhile.
		Building building = this._building;

		if (building != null)
		{
			// The popup closes first and the confirmation opens after it. Only the OK action
			// demolishes; cancel passes null and does nothing.
			ClosePopup(() =>
			{
				PopupManager popupManager = SingletonMonobehaviour<PopupManager>.InstanceIfAvailable;
				if (popupManager != null)
				{
					popupManager.RequestFirstGenericPopup(
						"option_demolish",
						Localization.Get("building_destroy"),
						Localization.Get("destroy_building_confirm"),
						Localization.Get("ok"),
						Localization.Get("cancel"),
						() =>
						{
							if (building != null)
							{
								building.StartDemolishing();
							}
						},
						null);
				}
			});
		}
	}

	public void RelocateBuilding()
	{
		ClosePopup(() => island.StartMoving(_building.gameObject));
	}

	public void UpgradeBuilding()
	{
		if (_building == null)
		{
			Debug.LogWarning("Building is destroyed or null, cannot upgrade");
			return;
		}

		UpgradableBuilding upgradeBuilding = _building.GetComponent<UpgradableBuilding>();

		if (upgradeBuilding != null)
		{
			// Upgrade succesfull
			if (upgradeBuilding.StartUpgrade())
			{
				ClosePopup();
			}
			else // Cant upgrade, show info popup
			{
				string errorTitle;
				string reason = upgradeBuilding.ReasonWhyCantUpgrade(out errorTitle);

				// An empty reason just closes the popup without showing an info popup.
				if (!string.IsNullOrEmpty(reason))
				{
					ClosePopup(() =>
					{
						SingletonMonobehaviour<PopupManager>.Instance.ShowInfoPopup(errorTitle, reason);
					});
				}
				else
				{
					ClosePopup();
				}
			}
		}
		else
		{
			Debug.LogWarning(string.Format("{0} is not a UpgradableBuilding", _building.gameObject.name));
		}
	}

	public void SpeedupGold()
	{
		Currencies costs = CalcSpeedUpGoldCosts();

		SpeedUp(costs, true);
	}

	public void SpeedupCash()
	{
		Currencies costs = CalcSpeedUpCashCosts();

		SpeedUp(costs, false);
	}

	public void SpeedupVideo()
	{
		if (CrashWatchingVideoManager.Instance.VideoAvailable)
		{
			if (AchievementManager != null)
			{
				// The achievement manager's video registration is dropped while this video plays.
				// OnVideoWatched or OnVideoFailed, whichever fires, restores it.
				AchievementManager.UnregisterVideoWatchedEvent();
			}

			CrashWatchingVideoManager.Instance.VideoWatchedEvent += OnVideoWatched;
			CrashWatchingVideoManager.Instance.VideoFailedEvent += OnVideoFailed;

			CrashWatchingVideoManager.Instance.ShowVideo();
		}
	}

	private void OnVideoWatched(bool fullwatch, string reward)
	{
		// Both handlers are removed on either outcome, so a later video does not trigger a speedup
		// here.
		CrashWatchingVideoManager.Instance.VideoWatchedEvent -= OnVideoWatched;
		CrashWatchingVideoManager.Instance.VideoFailedEvent -= OnVideoFailed;

		if (AchievementManager != null)
		{
			AchievementManager.RegisterVideoWatchedEvent();
		}

		if (fullwatch)
		{
			// Only a full watch speeds up, at zero cost. The reward string is not used.
			SpeedUp(Currencies.Zero, false);
		}
	}

	private void OnVideoFailed()
	{
		CrashWatchingVideoManager.Instance.VideoWatchedEvent -= OnVideoWatched;
		CrashWatchingVideoManager.Instance.VideoFailedEvent -= OnVideoFailed;

		if (AchievementManager != null)
		{
			AchievementManager.RegisterVideoWatchedEvent();
		}
	}

	private Currencies CalcSpeedUpGoldCosts()
	{

		int seconds = GetSecondsLeft();
		// Minutes round up. Up to 15 costs 1 gold; above that, integer division applies: 16 min
		// gives 1, 120 min gives 1 + 2 = 3.
		int minutes = Mathf.CeilToInt(seconds / ((float)60));

		if (minutes <= 15)
		{
			return new Currencies("Gold", 1);
		}
		else
		{
			return new Currencies("Gold", 1 + (minutes / 50));
		}

	}

	private Currencies CalcSpeedUpCashCosts()
	{
 
		// Hourly income is floored at 10000 and time at 60 s. Cost = factor × income × seconds /
		// 3600 / 10, minimum 750. With factor 1, income 36000 and 600 s: 600, raised to 750. With
		// 3600 s: 3600.
		int income = Mathf.RoundToInt( Mathf.Max(10000.0f, (float)isoIsland.gameState.CalculateProfitPerHour().GetValue("Cash")));
		int seconds = Mathf.Max(GetSecondsLeft(), 60);

		return new Currencies("Cash", (decimal)Mathf.Max(750.0f, (float)CIGVariables.Instance.FactorForSpeedupCostCash() * income * seconds / 60f / 60f / 10f));
	}

	private void SpeedUp(Currencies costs, bool enableGoldAsAlternativeForCash)
	{
		if (isoIsland != null && isoIsland.gameState != null)
		{
			// The flag is true only on the gold path.
			isoIsland.gameState.SpendCurrencies(costs, enableGoldAsAlternativeForCash, (succes, spent) =>
			{
				// The callback may arrive after the popup or building is destroyed, so both pass
				// Unity's null check before anything finishes.
				if (succes && !object.ReferenceEquals(spent, null) && this != null && _building != null)
				{
					// The building state picks which action to finish. Tracking happens only when
					// gold was spent, so cash and video speedups are not tracked.
					if (_building.state == BuildingState.Constructing)
					{
						if (spent.GetValue("Gold") > 0) Singleton<Trackers>.Instance.Track(new MinGold("Speedup construction", (int)spent.GetValue("Gold"), Building.name));
						_building.FinishConstruction();
					}
					else if (_building.state == BuildingState.Demolishing)
					{
						if (spent.GetValue("Gold") > 0) Singleton<Trackers>.Instance.Track(new MinGold("Speedup destroy", (int)spent.GetValue("Gold"), Building.name));
						_building.FinishDemolishing();
					}
					else
					{
						var upBuilding = _building.GetComponent<UpgradableBuilding>();
						if (upBuilding && upBuilding.IsUpgrading)
						{

							if (spent.GetValue("Gold") > 0)
							{
								var actBuilding = _building.GetComponent<ActivatableBuilding>();

								// An upgrade on a building that is not yet activated is tracked as
								// an activation.
								if (actBuilding != null && !actBuilding.Activated)
								{
									Singleton<Trackers>.Instance.Track(new MinGold("Speedup activation", (int)spent.GetValue("Gold"), Building.name));
								}
								else
								{
									Singleton<Trackers>.Instance.Track(new MinGold("Speedup upgrade", (int)spent.GetValue("Gold"), Building.name));
								}
							}

							upBuilding.FinishUpgrade();
						}
					}

					// The popup closes after any successful spend, even when the building is in
					// none of the timed states.
					ClosePopup();
				}

			});
		}
	}

	private int GetSecondsLeft()
	{
		// Returns 0 when nothing is running. Gold then costs 1, and cash treats the time as 60 s.
		int seconds = 0;

		if (_building.state == BuildingState.Constructing)
		{
			seconds = (int)(Mathf.FloorToInt((float)_building.ConstructionTimeLeft));
		}
		else if (_building.state == BuildingState.Demolishing)
		{
			seconds = (int)(Mathf.FloorToInt((float)_building.DemolishTimeLeft));
		}
		else
		{
			UpgradableBuilding upgradableBuilding = _building.GetComponent<UpgradableBuilding>();
			if (upgradableBuilding && upgradableBuilding.IsUpgrading)
			{
				seconds = (int)(Mathf.FloorToInt((float)upgradableBuilding.UpgradeTimeLeft));
			}
		}

		return seconds;
	}
}
