/*
 * Runs the main in-game HUD as a state of a state machine, pulling values from the island's game
 * state, achievements, sales and video-reward managers into its HUDView. Init finds the "/Island"
 * object, caches its components, subscribes to their change events and calls each handler once so
 * the view starts in sync; OnDestroy removes the same subscriptions. Enter and Leave switch
 * whether popups may open, and Leave hides "HUDConfirmOverlap" objects when moving to
 * HUDConfirmState so Enter can restore them. OnUpdate refreshes the sale countdown each frame and
 * polls video-reward availability, while the public Open methods route HUD buttons to popups
 * through PopupManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using LanvoRix;
using LanvoRix.Tracking;
using LanvoRix.Ads;

public class HUDState : State {
	private IsometricIsland island;
	private CityIsland cityIsland;
	private AchievementManager achievements;
	private PopupManager manager;
    private CIGTutorialManager tutorial;
    /// <summary>
    /// Keeps Init from adding the video handler twice if it runs again; OnDestroy clears it after
    /// unsubscribing.
    /// </summary>
    private bool videoAvailabilityRegistered = false;
    /// <summary>
    /// Last result of CanGetVideoRewardNow seen by OnUpdate; a change re-runs
    /// OnVideoAvailabilityChanged, because that state is polled here rather than raised as an
    /// event.
    /// </summary>
    private bool _videoRewardAvailable = false;

	/// <summary>
	/// Objects disabled by Leave on the way to HUDConfirmState; null when Enter has nothing to
	/// restore.
	/// </summary>
	private GameObject[] inactiveGameObjects;

    private static PopupManager.PopupOpened prevPopup;
	private static PopupManager.PopupOpened passedPopup;
	private static PopupManager.PopupOpened nextPopup;

	public override bool IsHUDState { get { return true; } }

	/// <summary>
	/// DateTime.MaxValue means no countdown, and OnUpdate then shows an empty string.
	/// </summary>
	private DateTime saleExpiration = DateTime.MaxValue;

    public HUDState() { }

	/// <summary>
	/// Enter and Leave use the PopupManager cached here.
	/// </summary>
	public virtual void Start() {
        manager = IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance;
		CIGSettings.Instance.ChristmasSettingChanged += OnChristmasSettingChanged;
	}

	#region State interface

	public override void Init() {
		base.Init();

		GameObject islandGameObject = GameObject.Find("/Island");
		if (islandGameObject != null) {
			cityIsland = islandGameObject.GetComponent<CityIsland>();
			if (cityIsland == null) {
				Debug.LogWarning(string.Format("{0} has no CityIsland", islandGameObject.name));
			}

			island = islandGameObject.GetComponent<IsometricIsland>();
			if (island == null) {
				Debug.LogWarning(string.Format("{0} has no IsometricIsland", islandGameObject.name));
			}
		}
		else {
			Debug.LogWarning(string.Format("/Island not found"));
		}

		achievements = islandGameObject.GetComponent<AchievementManager>();
		// Each achievement is first passed with false; later notices through
		// AchievementShownChanged pass true.
		foreach(AchievementDefinition achievement in achievements.Achievements) {
			(View as HUDView).AchievementShown(achievement, false);
		}

		achievements.AchievementOrderChanged += AchievementOrderChanged;
		achievements.AchievementShownChanged += AchievementShownChanged;
		achievements.AchievementsActiveChanged += AchievementsActiveChanged;

		island.gameState.ValueChanged += GameStateValueChanged;

		// Called once directly so the view's list matches the current order before any event
		// arrives.
		AchievementOrderChanged();

		CIGSaleManager saleManager = islandGameObject.GetComponent<CIGSaleManager>();
		if (saleManager != null) {
			saleManager.SaleChanged += OnSaleChanged;
			// Null stands for the old sale because none was seen yet; the handler reads only
			// newSale.
			OnSaleChanged(null, saleManager.CurrentSale);
		}

		tutorial = island.gameObject.GetComponent<CIGTutorialManager>();

        if (!videoAvailabilityRegistered)
        {
            Singleton<CrashWatchingVideoManager>.Instance.VideoAvailabilityChangedEvent += OnVideoAvailabilityChanged;
            videoAvailabilityRegistered = true;
        }

        // Syncs the video button with the current availability whether or not the subscription was
        // made on this call.
        OnVideoAvailabilityChanged(Singleton<CrashWatchingVideoManager>.Instance.VideoAvailable);

    }

	private void OnSaleChanged(CIGSaleManager.Sale oldSale, CIGSaleManager.Sale newSale) {
		var view = View as HUDView;

		// Branch order decides the label: && binds tighter than ||, so Private, or Gold and Cash
		// together, gives "private" (Gold=true, Cash=true, Private=false yields "private", not
		// "gold"). A sale with none of the flags set makes no SetSale call, though its expiration
		// is still stored.
		if (!newSale.HasSale) {
			view.SetSale(string.Empty);
		} else if (newSale.Private || newSale.Gold && newSale.Cash) {
			view.SetSale("private");
		}
		else if (newSale.Gold) { 
			view.SetSale("gold");
		}
		else if (newSale.Cash) {
			view.SetSale("cash");
		}
		else if (newSale.Expansions) {
			view.SetSale("expansions");
		}
		else if (newSale.Offerwall) {
			view.SetSale("offerwall");
		}

		// Read by OnUpdate each frame for the countdown text.
		saleExpiration = newSale.Expiration;
	}

	/// <summary>
	/// Mirrors the subscriptions made in Start and Init; the null checks cover an Init that never
	/// ran or found no components.
	/// </summary>
	private void OnDestroy() {
		CIGSettings.Instance.ChristmasSettingChanged -= OnChristmasSettingChanged;
		if (achievements != null) {
			achievements.AchievementOrderChanged -= AchievementOrderChanged;
			achievements.AchievementShownChanged -= AchievementShownChanged;
			achievements.AchievementsActiveChanged -= AchievementsActiveChanged;
		}
		if (island != null) {
			island.gameState.ValueChanged -= GameStateValueChanged;
		}

        if(videoAvailabilityRegistered)
        {
            Singleton<CrashWatchingVideoManager>.Instance.VideoAvailabilityChangedEvent -= OnVideoAvailabilityChanged;
            videoAvailabilityRegistered = false;
        }
    }

	public override void Enter(State oldState, bool openView) {
		base.Enter(oldState, openView);

		// Popups may open only while the HUD is the active state; Leave turns this off before
		// calling base.Leave.
		this.manager.PopupsMayOpen = true;

		HideArrow();

		// restore gameobjects disabled in Leave()
		if (inactiveGameObjects != null) {
			foreach (GameObject overlap in inactiveGameObjects) {
				overlap.SetActive(true);
			}

			// Cleared so a later Enter does not reactivate the same objects a second time.
			inactiveGameObjects = null;
		}

		// Pushes all six tracked values into the freshly opened view.
		if (openView) {
			UpdateAll();
		}

		(View as HUDView).SetTutorialButton(!tutorial.IsFinished);

		// Invoke finds the method by its name string, so renaming CheckOverlappingButtons makes
		// this call find nothing.
		Invoke("CheckOverlappingButtons", 0.3f);
		// The invite button is hidden on every Enter.
		SetInviteButtonState(false);
	}

	public override void Leave(State newState, bool closeView) {
		this.manager.PopupsMayOpen = false;

		// Passes false whatever closeView is, so this state never asks the base class to close its
		// view.
		base.Leave(newState, false);

		HideArrow();

		if (newState is HUDConfirmState) {
			// Only a switch to HUDConfirmState hides the tagged objects; they are kept so Enter
			// can turn them back on.
			inactiveGameObjects = GameObject.FindGameObjectsWithTag("HUDConfirmOverlap");
			foreach (GameObject overlap in inactiveGameObjects) {
				overlap.SetActive(false);
			}
		}
	}

	protected override void OnUpdate() {
		base.OnUpdate();
		// TimeLeftString receives the seconds left; an expiration 90 seconds ahead passes 90.0.
		if (saleExpiration != DateTime.MaxValue) {
			(View as HUDView).UpdateSaleExpiration(saleExpiration.Subtract(DateTime.UtcNow).TotalSeconds.TimeLeftString());
		}
		else {
			(View as HUDView).UpdateSaleExpiration(string.Empty);
		}
        // If the video reward state changed -> update button visibility
        bool newState = Singleton<VideoRewards2Manager>.Instance.CanGetVideoRewardNow();
        if (_videoRewardAvailable != newState)
        {
            _videoRewardAvailable = newState;
            OnVideoAvailabilityChanged(Singleton<CrashWatchingVideoManager>.Instance.VideoAvailable);
        }

        // Escape quits the application while the HUD state updates.
        if (Input.GetKeyDown (KeyCode.Escape)){
			Application.Quit ();
		}
	}
	#endregion

	public void UpdateLanguage(CIGEnums.Language language) {
		UpdateAll();
	}

	/// <summary>
	/// The three keys not listed here, Housing, Jobs and PowerNeeded, share branches with
	/// Happiness, Population, Employees and Power, so these six calls reach every view update in
	/// GameStateValueChanged.
	/// </summary>
	public void UpdateAll() {
		GameStateValueChanged("Level", null, null);
		GameStateValueChanged("Balance", null, null);
		GameStateValueChanged("Happiness", null, null);
		GameStateValueChanged("Population", null, null);
		GameStateValueChanged("Employees", null, null);
		GameStateValueChanged("Power", null, null);
	}

	public void OpenCurrencyPopup() {
		// The callback picks the currencies tab once the shop popup state is handed over.
		IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<ShopPopupState>(state => {
			((ShopPopupState)state).OpenShop(CIGEnums.ShopType.shop_currencies);
		});
	}

	public void OpenRewardsPopup() {
		IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<AchievementsListPopupState>(null);
	}

	public void OpenConfirmView() {
		_fsm.SwitchState<HUDConfirmState>();
	}

    public void OpenShopPopup()
    {
        IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<ShopPopupState>(state =>
        {
            // Four tutorial steps open the matching shop tab; any other step makes no OpenShop
            // call.
            CIGTutorialManager tutorial = GameObject.Find("/Island").GetComponent<CIGTutorialManager>();
            if (tutorial != null)
            {
                switch (tutorial.state)
                {
                    case CIGTutorialState.BuildFarm:
                        ((ShopPopupState)state).OpenShop(CIGEnums.ShopType.shop_commercial);
                        break;
                    case CIGTutorialState.BuildHouse:
                        ((ShopPopupState)state).OpenShop(CIGEnums.ShopType.shop_residential);
                        break;
                    case CIGTutorialState.BuildPark:
                        ((ShopPopupState)state).OpenShop(CIGEnums.ShopType.shop_decorations);
                        break;
                    case CIGTutorialState.BuildPower:
                        ((ShopPopupState)state).OpenShop(CIGEnums.ShopType.shop_power);
                        break;
                    default:
                        break;
                }
            }
        });
            
    }

	public void OpenLeaderboardsPopup() {
		if (IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance != null) {
			IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<LeaderboardsPopupState>(null);
		}
	}

	public void OpenSocialPopup() {
		if (island != null) {
			CIGGameState gameState = island.gameState;
			if (gameState != null) {
				// Records in the game state that the social popup was opened.
				gameState.SetValue("socialPopupOpened", true);
			}
		}

		if (IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance != null) {
			IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<QuanoTroMenuPopupState>(null);
		}
	}

	public void OpenFacebook() {
		Application.OpenURL("http://social.example/studio-page");
	}

	public void SpeedUpTime() {
		var gameState = island.gameState;

		// The flag is set even when a speedup is already running; the popup opens only when none
		// is.
		gameState.SetValue("timewarpClicked", true);

		if (!cityIsland.IsTimeSpeedupActive) {
			IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<SpeedupPopupState>(state => {
				Singleton<Trackers>.Instance.Track(new ScreenView("Timewarp"));
			});
		}
	}

	public void OpenAchievementPopup(CIGEnums.AchievementType achievement) {
		IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<AchievementPopupState>(state => {
			((AchievementPopupState)state).Achievement = achievement;
		});
	}

	public void OpenRoadSelectionPopup() {
		IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.OpenRoadMenu();
	}

	public void OpenSettingsPopup() {
		IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.RequestFirstPopup<SettingsPopupState>(null);
	}

	public void OpenCityAdvisorPopup() {
		var gameState = island.gameState;

		gameState.SetValue("cityAdvisorOpened", true);

		IXBERO.Core.SingletonMonobehaviour<CIGCityAdvisor>.Instance.Show();
	}

	public void ToggleBuildingsHidden() {
		island.builder.tilesHidden = !island.builder.tilesHidden;
	}

	public void ToggleUpgradeLevelView() {
		UpgradableBuilding.SetLevelIconsHidden(!UpgradableBuilding.LevelIconsHidden, island.grid);
	}

	public void StartDestroying() {
		if (cityIsland  != null) {
			cityIsland.StartDestroying();
		}
		else {
			Debug.LogWarning("Have no CityIsland");
		}
	}

	/// <summary>
	/// The happiness, population and employee bars all divide by max, the largest of housing, jobs
	/// and happiness. With housing 200, jobs 150, happiness 100, population 180 and employees 120,
	/// max is 200 and the bars read 0.5, 0.9 and 0.6; only happiness is capped at 1.0. Every value
	/// is read whatever the key, but only branches matching the key update the view.
	/// </summary>
	private void GameStateValueChanged(string key, object oldValue, object newValue) {
		CIGGameState gameState = island.gameState;

		HUDView view = View as HUDView;

		int population = gameState.Population;
		int housing = gameState.Housing;
		int employees = gameState.Employees;
		int jobs = gameState.Jobs;
		int happiness = gameState.Happiness;

		int max = Mathf.Max(Mathf.Max(housing, jobs), happiness);

		int power = gameState.Power;
		int powerNeeded = gameState.PowerNeeded;

		if (key.Equals("Level")) {
			view.UpdateLevel(gameState);
		}

		if (key.Equals("Balance")) { 
			view.UpdateBalance(gameState);
		}

		if (key.Equals("Happiness") || key.Equals("Housing")) {
			float progress = Mathf.Min(1.0f, max == 0 ? 0 : (float)happiness / (float)max);
			view.UpdateHappiness(progress, happiness, housing);
		}

		if (key.Equals("Population") || key.Equals("Housing")) {
			float progress = max == 0 ? 0 : (float)population / (float)max;
			view.UpdatePopulation(progress, population, housing);
		}

		if (key.Equals("Employees") || key.Equals("Jobs")) {
			float progress = max == 0 ? 0 : (float)employees / (float)max;
			view.UpdateEmployees(progress, employees, jobs);
		}

		if (key.Equals("Power") || key.Equals("PowerNeeded")) {
			// Progress is 0 when either value is 0; power 150 against 100 needed gives 1.5, so the
			// bar is capped at 1.0 while the label reads "150%".
			float progress = (powerNeeded == 0 ||  power == 0) ? 0 : (float)power / (float)powerNeeded;
			float overloadLimitedProgress = Mathf.Min(1.0f, progress);
			view.UpdatePower(overloadLimitedProgress, string.Format("{0}%", Mathf.FloorToInt(Mathf.Max(0, progress) * 100)));
		}
  }

	private void AchievementOrderChanged() {
		(View as HUDView).UpdateAchievements(achievements.SortedAchievements);
	}

	private void AchievementShownChanged(AchievementDefinition achievement) {
		(View as HUDView).AchievementShown(achievement, true);
	}

	private void AchievementsActiveChanged(IEnumerable<AchievementDefinition>changedAchievements) {
        (View as HUDView).UpdateAchievements(achievements.SortedAchievements);
	}

	public void ShowArrowAboveButtonIndex(int index) {
		(View as HUDView).ShowArrowAboveButtonIndex(index);
	}

	public void HideArrow() {
		(View as HUDView).HideArrow();
	}

	public void OpenSalePopup() {
		IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.OpenShopMenu(CIGEnums.ShopType.shop_currencies);
	}

	public void HideTutorialQuitButton() {
		(View as HUDView).SetTutorialButton(false);
	}

	public void QuitTutorial() {
		IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.ShowOkCancelPopup("option_demolish",
		                                                                           Localization.Get("quit_tutorial", true), Localization.Get("tutorial_quit_confirm", true), 
		                                                                           () => {
			// The callback can run after this component is destroyed, which Unity's overloaded !=
			// null detects; the view is touched only while this is the active state.
			if (this != null && tutorial != null) {
				tutorial.QuitTutorial();

				if (_isInState) {
					HideArrow();
					HideTutorialQuitButton();
				}
			}
		}, null);
	}

    /// <summary>
    /// The video button shows only when the reward manager allows a reward now and a video is
    /// available; the achievement list is then re-sent to the view.
    /// </summary>
    void OnVideoAvailabilityChanged(bool state)
    {
        (View as HUDView).SetVideoButton(Singleton<VideoRewards2Manager>.Instance.CanGetVideoRewardNow() && state);
        AchievementOrderChanged();
    }

	public void SetInviteButtonState(bool state) {
		(View as HUDView).SetInviteButton(state);
		// Re-sends the sorted achievement list after changing the invite button.
		AchievementOrderChanged();
	}

	private void CheckOverlappingButtons() {
		// check if the sale button overlaps with the gold progressbar

		var view = View as HUDView;
		var saleIconCollider = view.SaleIcon.GetComponentInChildren<BoxCollider>();
		var goldProgressbarCollider = view.GoldProgressbar.GetComponentInChildren<BoxCollider>();
	
		// On overlap the sale icon moves down by 1.25 times the bar collider's height, so a height
		// of 40 moves it 50 units; each Enter that still finds an overlap moves it again.
		if (saleIconCollider.bounds.Intersects(goldProgressbarCollider.bounds)) {
			Vector3 localPos = view.SaleIcon.gameObject.transform.localPosition;
			localPos.y = localPos.y - 1.25f * goldProgressbarCollider.size.y;
			view.SaleIcon.gameObject.transform.localPosition = localPos;
		}
	}

	private void OnChristmasSettingChanged(object sender, EventArgs args) {
		var view = View as HUDView;

		view.SetChristmasButton();

		try
		{
			// Any exception while refreshing the list is logged rather than passed back to whoever
			// raised the settings event.
			if (achievements.SortedAchievements != null) {
				view.UpdateAchievements(achievements.SortedAchievements);
			}
		}
		catch (Exception e) {
			Debug.LogError(e);
		}
	}
}
