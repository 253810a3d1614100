/*
 * Runs the first-play tutorial as a linear state machine that is persisted through the serializer.
 * After deserialization, a coroutine ticks every two seconds. Each tick, CheckState first advances
 * the state if the current step's popup has been shown and its goal is met, and then the popup for
 * the resulting state is requested. SetupPopup throttles repeats of the same popup and opens one
 * only on the HUD. The popupShown and focusBuilding fields link the two halves: progress waits
 * until a popup has actually been shown, and the focused building gets a moving arrow when the
 * popup closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO;
using IXBERO.Core;
using LanvoRix;
using LanvoRix.Tracking;
using UnityEngine;

public class CIGTutorialManager : MonoBehaviour
{
	private const string TutorialLocalizationKey = "tutorial";
	private const string ContinueMessageLocalizationKey = "continue_message";

	/// <summary>
	/// Indices passed to HUDState.ShowArrowAboveButtonIndex; -1 means no arrow.
	/// </summary>
	private const int NO_BUTTON = -1;
	private const int SHOP_BUTTON = 0;
	private const int ROAD_BUTTON = 1;
	private const int ADVISOR_BUTTON = 4;
	private const int SOCIAL_BUTTON = 5;
	private const int TIMEWARP_BUTTON = 6;

	public CityIsland cityIsland;
	public IsometricIsland isometricIsland;
	public CIGGameState gameState;
	public Serializing serializing;
	public CIGGameStats gameStats;

	private CIGTutorialState _state;
	private FiniteStateMachine fsm;

	private string lastShownText;
	private int textSkipCount;
	private int arrowIndex = -1;
	private bool popupShown;
	private CIGBuilding focusBuilding;
	private int timewarpShownCount = 0;

	public CIGTutorialState state
	{
		get
		{
			return _state;
		}
		// Every real change clears popupShown, so the new step cannot advance until its own popup
		// has been shown, and it saves the game right away.
		protected set
		{
			if (_state != value)
			{
				_state = value;
				popupShown = false;
				serializing.Serialize();
			}
		}
	}

	public bool IsFinished
	{
		get
		{
			// True for any state whose numeric value is above Success.
			return _state > CIGTutorialState.Success;
		}
	}

	protected void Awake()
	{
		fsm = GameObject.Find("/GUI/FSM").GetComponent<FiniteStateMachine>();
	}

	protected void OnDeserialized()
	{
		// A tutorial that has already finished never starts the loop, so it costs nothing for
		// returning players.
		if (state != CIGTutorialState.Finished)
		{
			StartCoroutine(TutorialRoutine());
		}
	}

	private IEnumerator TutorialRoutine()
	{
		// The first check is delayed by five seconds after load. After that, the loop runs once
		// every two seconds.
		yield return new WaitForSeconds(5f);
		while (true)
		{
			// Advancing comes before showing, so a step whose goal is already met skips straight
			// to the next popup in the same tick.
			CheckState();
			switch (state)
			{
			default:
				Debug.LogWarning("TutorialRoutine: Tutorial is in invalid state.");
				yield break;
			case CIGTutorialState.Finished:
				yield break;
			case CIGTutorialState.Initial:
				state = CIGTutorialState.Welcome;
				break;
			case CIGTutorialState.Welcome:
				ShowPopup("troto_150", "tutorial_start", NO_BUTTON);
				break;
			case CIGTutorialState.BuildHouse:
				ShowPopup("shop_residential", "tutorial_build_house", SHOP_BUTTON);
				break;
			case CIGTutorialState.SpeedupHouse:
				ShowPopup("reward_speedups", "tutorial_speedup_house", NO_BUTTON);
				break;
			case CIGTutorialState.Road:
				ShowPopup("button_build_roads_default", "tutorial_build_road", ROAD_BUTTON);
				break;
			case CIGTutorialState.BuildPower:
				ShowPopup("shop_power", "tutorial_power_needed", SHOP_BUTTON);
				break;
			case CIGTutorialState.SpeedupPower:
				ShowPopup("reward_speedups", "tutorial_speedup_windmill", NO_BUTTON);
				break;
			case CIGTutorialState.BuildPark:
				ShowPopup("shop_decorations", "tutorial_build_decoration", SHOP_BUTTON);
				break;
			case CIGTutorialState.BuildFarm:
			{
				// Uses the sprite of the first unlocked commercial building that has a
				// SpriteRenderer. If none qualifies, the popup is requested with a null icon.
				Sprite farmIcon = null;
				foreach (CIGBuilding building in cityIsland.commercial)
				{
					if (building.IsUnlocked)
					{
						SpriteRenderer sr = building.GetComponent<SpriteRenderer>();
						if (sr != null)
						{
							farmIcon = sr.sprite;
							break;
						}
					}
				}
				ShowPopup(farmIcon, "tutorial_build_commercial", SHOP_BUTTON);
				break;
			}
			case CIGTutorialState.CityAdvisor:
				ShowPopup("button_city_advisor_default", "tutorial_city_advisor", ADVISOR_BUTTON);
				break;
			case CIGTutorialState.SocialPopup:
				ShowPopup("button_social_default", "tutorial_social", SOCIAL_BUTTON);
				break;
			case CIGTutorialState.Success:
				ShowPopup("thumbsup", "tutorial_complete", NO_BUTTON);
				break;
			case CIGTutorialState.TimewarpWait:
				// This waiting state has no popup, so it is marked shown here to let CheckState
				// keep evaluating the timewarp conditions.
				popupShown = true;
				break;
			case CIGTutorialState.Timewarp:
				ShowPopup("button_timewarp", "tutorial_timewarp", TIMEWARP_BUTTON);
				break;
			}
			yield return new WaitForSeconds(2f);
		}
	}

	protected void OnSerialize(Dictionary<string, object> values)
	{
		values["tutorialState"] = (int)state;
	}

	protected void OnDeserialize(Dictionary<string, object> values)
	{
		// Missing or out-of-range saved values fall back to Welcome. Only the values 0 to 14 are
		// accepted, and the stored object must unbox as an int.
		_state = CIGTutorialState.Welcome;
		if (values.ContainsKey("tutorialState"))
		{
			int possible_state = (int)values["tutorialState"];
			if (possible_state >= 0 && possible_state < 15)
			{
				_state = (CIGTutorialState)possible_state;
			}
		}
	}

	private void PopupClosed()
	{
		// After a popup shows, the counter sits at -150. Closing the popup resets it to 0, so the
		// same text returns after 10 more ticks, about 20 seconds. A popup left open keeps the
		// counter counting up from -150.
		textSkipCount = Math.Max(0, textSkipCount);
		if (arrowIndex >= 0)
		{
			ShowArrow(arrowIndex);
		}
		// Only a building still under construction gets the arrow, which points the player at the
		// building to speed up.
		if(focusBuilding != null && focusBuilding.state == BuildingState.Constructing)
		{
			focusBuilding.ShowMovingArrow();
		}
	}

	private bool SetupPopup(string keyText, int targetedButton)
	{
		// A repeat of the last text is suppressed until textSkipCount reaches 10. For example,
		// starting at 0, ticks 1 to 9 return false and the tenth falls through to reshow the
		// popup.
		if(keyText == lastShownText) {
			if (++textSkipCount < 10)
			{
				return false;
			}
		}
		else
		{
			// A new step's text clears popupShown, so CheckState will not advance until this popup
			// has really opened.
			popupShown = false;
		}

		// Popups open only in the HUD state and when the PopupManager allows them. Otherwise the
		// attempt repeats on a later tick.
		if (!(fsm.CurrentState is HUDState) || !SingletonMonobehaviour<PopupManager>.Instance.PopupsMayOpen)
		{
			return false;
		}
		arrowIndex = targetedButton;
		Singleton<Trackers>.Instance.Track(new ScreenView("Tutorial"));
		lastShownText = keyText;
		// This large negative value spaces out reshows of an unclosed popup: 160 ticks, about five
		// minutes at two-second ticks.
		textSkipCount = -150;
		popupShown = true;
		return true;
	}

	private void ShowPopup(Sprite icon, string keyText, int targetedButton)
	{
		if (SetupPopup(keyText, targetedButton))
		{
			// PopupClosed is passed as the close callback, so the button arrow and the building
			// arrow appear only after the player dismisses the text.
			SingletonMonobehaviour<PopupManager>.Instance.RequestGenericPopup(icon, Localization.Get(TutorialLocalizationKey, true), Localization.Get(keyText, true), Localization.Get(ContinueMessageLocalizationKey, true), null, null, null, PopupClosed, true);
		}
	}

	private void ShowPopup(string icon, string keyText, int targetedButton)
	{
		if (SetupPopup(keyText, targetedButton))
		{
			SingletonMonobehaviour<PopupManager>.Instance.RequestGenericPopup(icon, Localization.Get(TutorialLocalizationKey, true), Localization.Get(keyText, true), Localization.Get(ContinueMessageLocalizationKey, true), null, null, null, PopupClosed, true);
		}
	}

	private void ShowArrow(int index)
	{
		State currentState = fsm.CurrentState;
		if (currentState is HUDState)
		{
			((HUDState)currentState).ShowArrowAboveButtonIndex(index);
		}
	}

	private void CheckState()
	{
		// Nothing advances until the current step's popup has been shown at least once.
		if (!popupShown)
		{
			return;
		}
		CIGTutorialState old_state = state;
		CIGBuilding old_building = focusBuilding;
		switch (state)
		{
		default:
			Debug.LogWarning("CheckState: Tutorial is in invalid state.");
			break;
		case CIGTutorialState.Initial:
			state = CIGTutorialState.Welcome;
			break;
		case CIGTutorialState.Welcome:
			state = CIGTutorialState.BuildHouse;
			// Each satisfied step jumps with goto into the next case, so several completed goals
			// can be passed in one call. The setter clears popupShown along the way, but execution
			// continues within the switch regardless.
			goto case CIGTutorialState.BuildHouse;
		case CIGTutorialState.BuildHouse:
		{
			CIGBuilding residence = BuildingOfTypeBuilt<CIGResidentialBuilding>(false);
			if (residence == null)
			{
				break;
			}
			state = CIGTutorialState.SpeedupHouse;
			goto case CIGTutorialState.SpeedupHouse;
		}
		case CIGTutorialState.SpeedupHouse:
		{
			CIGBuilding residence = BuildingOfTypeBuilt<CIGResidentialBuilding>(true);
			if (residence == null)
			{
				// While the house is unfinished, the house becomes the focus building, and
				// PopupClosed shows its moving arrow.
				focusBuilding = BuildingOfTypeBuilt<CIGResidentialBuilding>(false);
			}
			else
			{
				state = CIGTutorialState.Road;
				goto case CIGTutorialState.Road;
			}
			break;
		}
		case CIGTutorialState.Road:
		{
			CIGBuilding residence = BuildingOfTypeHasRoad<CIGResidentialBuilding>();
			if (residence == null)
			{
				break;
			}
			state = CIGTutorialState.BuildPower;
			goto case CIGTutorialState.BuildPower;
		}
		case CIGTutorialState.BuildPower:
		{
			CIGBuilding power = BuildingOfTypeBuilt<CIGPowerBuilding>(false);
			if (power == null)
			{
				break;
			}
			state = CIGTutorialState.SpeedupPower;
			goto case CIGTutorialState.SpeedupPower;
		}
		case CIGTutorialState.SpeedupPower:
		{
			CIGBuilding power = BuildingOfTypeBuilt<CIGPowerBuilding>(true);
			if (power == null)
			{
				focusBuilding = BuildingOfTypeBuilt<CIGPowerBuilding>(false);
			}
			else
			{
				state = CIGTutorialState.BuildPark;
				goto case CIGTutorialState.BuildPark;
			}
			break;
		}
		case CIGTutorialState.BuildPark:
		{
			CIGBuilding decor = BuildingOfTypeBuilt<CIGDecoration>(false);
			if (decor == null)
			{
				break;
			}
			state = CIGTutorialState.BuildFarm;
			goto case CIGTutorialState.BuildFarm;
		}
		case CIGTutorialState.BuildFarm:
		{
			CIGBuilding commercial = BuildingOfTypeBuilt<CIGCommercialBuilding>(false);
			if (commercial == null)
			{
				break;
			}
			state = CIGTutorialState.CityAdvisor;
			goto case CIGTutorialState.CityAdvisor;
		}
		case CIGTutorialState.CityAdvisor:
		{
			// The advisor and social steps finish when the game state holds any value under these
			// keys.
			object oRedOnce = gameState.GetValue("cityAdvisorOpened");
			if (oRedOnce == null)
			{
				break;
			}
			state = CIGTutorialState.SocialPopup;
			goto case CIGTutorialState.SocialPopup;
		}
		case CIGTutorialState.SocialPopup:
		{
			object oRedOnce = gameState.GetValue("socialPopupOpened");
			if (oRedOnce == null)
			{
				break;
			}
			state = CIGTutorialState.Success;
			break;
		}
		case CIGTutorialState.Success:
			// The tracking event's false flag sets this completion apart from QuitTutorial, which
			// passes true.
			Singleton<Trackers>.Instance.Track(new CompletedTutorial(false));
			// don't allow to hint the user repeatedly to surrender
			cityIsland.FiniteStateMachine.GetState<HUDState>().HideTutorialQuitButton();
			state = CIGTutorialState.TimewarpWait;
			goto case CIGTutorialState.TimewarpWait;
		case CIGTutorialState.TimewarpWait:
		{
			object oTimewarp = gameState.GetValue("timewarpClicked");
			if (oTimewarp != null)
			{
				state = CIGTutorialState.Finished;
				goto case CIGTutorialState.Finished;
			}
			// The timewarp hint waits until the player reaches level 4, has at least three
			// commercial buildings, and has one that is fully staffed and waiting on profit.
			if (gameState.Level < 4)
			{
				break;
			}
			if (gameStats.CommercialBuildings.Length < 3)
			{
				break;
			}
			if (!HaveWaitingCommercialBuilding())
			{
				break;
			}
			state = CIGTutorialState.Timewarp;
			goto case CIGTutorialState.Timewarp;
		}
		case CIGTutorialState.Timewarp:
		{
			// The counter is not saved and only grows. Entering from TimewarpWait raises it to 1
			// and keeps the state. On the next call it reaches 2, and the tutorial finishes
			// whether or not timewarp was clicked.
			if (++timewarpShownCount < 2)
			{
				object oRedOnce = gameState.GetValue("timewarpClicked");
				if (oRedOnce == null)
				{
					break;
				}
			}
			state = CIGTutorialState.Finished;
			goto case CIGTutorialState.Finished;
		}
		case CIGTutorialState.Finished:
			break;
		}
		// When the step moves on and the focus building changed, the arrow on the previous
		// building is removed.
		if (old_state != state && focusBuilding != old_building && old_building != null)
		{
			old_building.HideMovingArrow();
		}
	}

	/// <summary>
	/// Returns the first building of type T in BuildingsBuilt, skipping hydro stations. When
	/// checkFinished is true, only a constructed building qualifies. Returns null if nothing
	/// matches.
	/// </summary>
	private CIGBuilding BuildingOfTypeBuilt<T>(bool checkFinished)
	{
		foreach(var b in gameStats.BuildingsBuilt)
		{
			if (!(b is CIGBuilding)) {
				continue;
			}
			CIGBuilding building = (CIGBuilding)b;
			if (building is CIGHydroStation)
			{
				continue;
			}
			if (building is T)
			{
				if (checkFinished)
				{
					if (building.IsConstructed)
					{
						return building;
					}
				}
				else
				{
					return building;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first building of type T whose CheckForRoad succeeds, or null.
	/// </summary>
	private CIGBuilding BuildingOfTypeHasRoad<T>()
	{
		foreach(var b in gameStats.BuildingsBuilt)
		{
			if (!(b is CIGBuilding)) {
				continue;
			}
			CIGBuilding building = (CIGBuilding)b;
			if (building != null && building is T && building.CheckForRoad())
			{
				return building;
			}
		}
		return null;
	}

	private bool HaveWaitingCommercialBuilding()
	{
		foreach (var building in gameStats.BuildingsBuilt)
		{
			if (!(building is CIGCommercialBuilding)) {
				continue;
			}
			CIGCommercialBuilding commercialBuilding = (CIGCommercialBuilding)building;
			if (commercialBuilding.state == BuildingState.Normal)
			{
				if(!commercialBuilding.checkForRoad || commercialBuilding.CheckForRoad())
				{
					// Staffing is compared in integers without division. For example, 9 of 10
					// employees gives 900 >= 900 and passes, while 8 of 10 fails. Any power
					// shortage disqualifies the building.
					if(commercialBuilding.PowerShortagePercentage == 0 && (commercialBuilding.Employees*100 >= commercialBuilding.MaxEmployees*90) && commercialBuilding.ProfitTimeLeft >= 300)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public void QuitTutorial()
	{
		Singleton<Trackers>.Instance.Track(new CompletedTutorial(true));
		// The state becomes Finished through the setter, which saves the game.
		popupShown = true;
		state = CIGTutorialState.Finished;
		SingletonMonobehaviour<CIGLocalNotificationManager>.Instance.RequestPermissions();
	}
}
