/*
 * Shows popups by switching a finite state machine, and queues the request when popups may not
 * open yet. A request can go to the back of the queue or jump to the front. Setting PopupsMayOpen
 * to true, or lifting suppression while popups are allowed, takes one queued request and opens it.
 * While the queue is suppressed, blocked attempts are counted, and a warning is logged from the
 * third one onward. Opening does nothing if the state is already current, and runs the caller's
 * callback only after the switch succeeds; the Show and Open helpers use that callback to fill in
 * the shop, generic, reward and rating popups.
 */
using System;
using System.Collections.Generic;
using IXBERO.Core;
using CIGEnums;
using UnityEngine;

using LanvoRix.Tracking;

using LanvoRix;

public sealed class PopupManager : SingletonMonobehaviour<PopupManager> {

	public delegate void PopupOpened(State state);
	
	public FiniteStateMachine fsm;
	/// <summary>
	/// Pending requests in opening order. The head is opened next, so AddFirst puts a request ahead
	/// of everything already waiting.
	/// </summary>
	private LinkedList<PopupRequest> scheduledRequests = new LinkedList<PopupRequest>();
	
	public GameObject overlay;

	private IsometricIsland island;

	private bool _popupsMayOpen;
	/// <summary>
	/// Setting true opens at most one queued request per assignment, even if the value was already
	/// true. Setting false only delays new requests and closes nothing.
	/// </summary>
	public bool PopupsMayOpen {
		get {
			return this._popupsMayOpen;
		}
		set {
			this._popupsMayOpen = value;
			
			//check for new popup requests if the popup manager is open
			if (value)
			{
				OpenNextPopup();
			}
		}
	}

	private bool _popupsAreSuppressed;
	/// <summary>
	/// Only OpenNextPopup checks this flag, so direct requests still open at once whenever
	/// PopupsMayOpen is true.
	/// </summary>
	public bool SuppressQueue
	{
		get
		{
			return this._popupsAreSuppressed;
		}
		set
		{
			this._popupsAreSuppressed = value;
			
			// Lifting suppression retries the queue only if popups are allowed; otherwise the next
			// PopupsMayOpen = true does it.
			if (!value && this.PopupsMayOpen)
			{
				OpenNextPopup();
			}
		}
	}

	/// <summary>
	/// Counts queue attempts blocked in a row by suppression, and resets once a queued request is
	/// taken off the queue.
	/// </summary>
	private int SuppressedPopups
	{
		get;
		set;
	}
	
	protected override void Awake() {
		base.Awake();
		// Finds the island by its absolute scene path; OpenShopWithBuildings uses it to look up
		// building prefabs.
		this.island = GameObject.Find("/Island").GetComponent<IsometricIsland>();
		// Sets the field rather than the property, so the setter does not try to drain the still
		// empty queue.
		this._popupsMayOpen = true;
	}

	public void ShowOverlay() {
		this.overlay.SetActive(true);
	}

	public void HideOverlay() {
		this.overlay.SetActive(false);
		
		// Rewinds and re-enables every tweener on the overlay, so they start from their beginning
		// state when it is shown again.
		UITweener[] tweeners = overlay.GetComponents<UITweener>();
		foreach (UITweener tweener in tweeners)
		{
			tweener.ResetToBeginning();
			tweener.enabled = true;
		}
	}
	
	/// <summary>
	/// Requests the popup.
	/// </summary>
	/// <returns><c>true</c>, if popup was opened, <c>false</c> if still scheduled.</returns>
	/// <param name="callback">Callback when popup is tried to open.</param>
	public bool RequestPopup<T>(PopupOpened callback) where T : State {
		// The state instance is resolved now, so a queued request keeps that instance rather than
		// the type.
		PopupRequest request = new PopupRequest(this.fsm.GetState<T>(), callback);
		if (this.PopupsMayOpen)
		{
			OpenPopupNow(request);
			
			return true;
		}
		else
		{
			this.scheduledRequests.AddLast(request);
			return false;
		}
	}
	
	/// <summary>
	/// Same as RequestPopup, except that a request that has to wait goes to the head of the queue.
	/// </summary>
	public bool RequestFirstPopup<T>(PopupOpened callback = null) where T : State {
		PopupRequest request = new PopupRequest(this.fsm.GetState<T>(), callback);
		if (this.PopupsMayOpen)
		{
			OpenPopupNow(request);

			return true;
		}
		else
		{
			this.scheduledRequests.AddFirst(request);
			return false;
		}
	}
	
	private void OpenPopupNow(PopupRequest request) {
		State newState = request.requestedState;
		
		//don't retry opening menus that are already open
		if (fsm.CurrentState == newState) {
			// The callback is skipped as well, so asking again for an open popup does not refresh
			// its contents.
			return;
		}
		
		//open popupRequest
		fsm.SwitchState(newState);
		
		//State change succeeded. 
		if (fsm.CurrentState == newState) {
			// The callback receives the now current state, which callers cast to the type they
			// requested.
			if (request.callback != null) { request.callback(newState); }
		}
		else 
		{
			// A failed request is dropped here and is not put back in the queue.
			UnityEngine.Debug.LogWarning("State change unsuccessfull! PopupManager may have become corrupted");
		}
	}

	/// <summary>
	/// Opens the next popup. If there's more popups in queue, tries to open next popup once the current one is closed
	/// </summary>
	private void OpenNextPopup() {
		// With an empty queue, nothing happens and the suppression counter is left as it is.
		if (this.scheduledRequests.Count == 0)
		{
			return;
		}
		if (this.SuppressQueue) {
			this.SuppressedPopups++;
			// For example, three blocked attempts in a row bring the counter to 3, which is more
			// than 2, so a warning is logged; the request stays queued.
			if (this.SuppressedPopups > 2) {
				UnityEngine.Debug.LogWarning("Are you quite sure you intended to suppress the popup queue for so long? Maybe you forgot to revert the suppress functionality?");
			}
			return;
		}
		
		this.SuppressedPopups = 0;
		
		//get first element
		PopupRequest request = this.scheduledRequests.First.Value;
		// Removed before opening, so a request whose state is already current, or whose switch
		// fails, is lost.
		this.scheduledRequests.RemoveFirst();
		
		OpenPopupNow(request);
	}

	public void OpenExchangeOffice(CIGCurrencyExchangeOffice.ExchangeDeal[] deals) {
		
		// Switches directly, without going through the queue or checking PopupsMayOpen, then hands
		// the deals to the state it gets back.
		CurrencyExchangeOfficePopupState state = this.fsm.SwitchState<CurrencyExchangeOfficePopupState>();
		state.LoadDeals(deals);
	}

	public void OpenShopMenu(ShopType shopType) {
		this.RequestFirstPopup<ShopItemsPopupState>(delegate(State state) {
			((ShopItemsPopupState)state).EnterShopType(shopType);
		});
	}
	
	public bool PopupIsOpen() {
		// True only when the current state is a PopupBaseState and not a HUDState.
		return !(this.fsm.CurrentState is HUDState) && (this.fsm.CurrentState is PopupBaseState);
	}
	
	[Obsolete("Use CloseRecursive instead")]
	public void CloseAll() {
		//get all GUI Views (previously PopupBaseState was used, but some popups do not fit in that state, so views must be accessed)
		GUIView[] views = UnityEngine.Object.FindObjectsOfType<GUIView>();
		foreach (GUIView view in views) {
			if (view is PopupBaseView) {
				((PopupBaseState)view.State).ClosePopup();
			}
		}
	}

	public void CloseRecursive()
	{
		this.CloseRecursive(true);
	}
	
	public void CloseRecursive(bool animated)
	{
		// Closes the current popup again and again until the machine leaves popup states, so
		// stacked popups close one by one.
		while (this.PopupIsOpen()) {
			((PopupBaseState)this.fsm.CurrentState).ClosePopup(null, animated, true);
		}
	}

	public void OpenRoadMenu() {
		this.RequestFirstPopup<RoadSelectionPopupState>(null);
	}
	
	public void OpenShopWithBuildings(string titleKey, List<string> keys) {
		
		// Prefabs are looked up now, in key order, so the array is ready even if the popup waits
		// in the queue.
		CIGBuilding[] buildings = new CIGBuilding[keys.Count];
		for (int i = 0; i < keys.Count; i++) {
			GameObject go = island.gameobjectManager.GetPrefabWithName(keys[i]);
			CIGBuilding building = go.GetComponent<CIGBuilding>();
			buildings[i] = building;
		}
		
		this.RequestFirstPopup<ShopItemsPopupState>(delegate(State state) {
			((ShopItemsPopupState)state).EnterShopType(ShopType.custom_list, buildings);
			((ShopItemsPopupState)state).SetCustomTitle(titleKey);
		});
	}
	
	public void OpenYouNeedMore(LanvoRix.Currencies missing, bool enableGoldAsAlternativeForCash, Action<bool, LanvoRix.Currencies> purchaseCallback)
	{
		// Logs a different screen view depending on whether gold may replace cash, then shows the
		// popup through its own singleton, without going through the queue.
		if (enableGoldAsAlternativeForCash)
		{
			Singleton<Trackers>.Instance.Track(new ScreenView("Buy"));
		}
		else
		{
			Singleton<Trackers>.Instance.Track(new ScreenView ("GoToBank"));
		}

		SingletonMonobehaviour<MoreCashGoldPopupState>.Instance.ShowPopup (missing, enableGoldAsAlternativeForCash, purchaseCallback);
	}
	
	/// <summary>
	/// Shows the ok cancel popup.
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	/// <param name="title">Title.</param>
	/// <param name="body">Body.</param>
	/// <param name="okButtonAction">Ok button action.</param>
	/// <param name="cancelButtonAction">Cancel button action.</param>
	public void ShowOkCancelPopup(String sprite, String title, String body, Action okButtonAction, Action cancelButtonAction) {
		
		// The cancel action is also passed as the close action, so dismissing the popup acts like
		// pressing cancel.
		this.RequestFirstGenericPopup(sprite,
		                              title,
		                              body,
		                              Localization.Get("ok", true),
		                              Localization.Get("cancel", true),
		                              okButtonAction,
		                              cancelButtonAction,
		                              cancelButtonAction,
		                              true
								);
	}
	
	public void ShowInfoPopup(String title, String body) {
		
		// Passes no sprite, no red button and no actions; the popup can still be dismissed.
		this.RequestFirstGenericPopup(string.Empty,
		                              title,
		                              body,
		                              Localization.Get("ok", true),
		                              null,
		                              null,
		                              null,
		                              null,
		                              true
		);
	}
	
	/// <summary>
	/// The Sprite overloads pass null for the sprite name, and the string overloads pass null for
	/// the Sprite. The RequestFirst variants put their request at the front of the queue instead of
	/// the back.
	/// </summary>
	public void RequestGenericPopup(UnityEngine.Sprite sprite, string title, string body, string greentext, string redtext, Action greenButtonAction, Action redButtonAction, Action closeAction, bool dismissable = true) {
		this.RequestPopup<GenericPopupState>(delegate(State state) {
			((GenericPopupState)state).UpdateInfo(null, sprite, title, body, greentext, redtext, greenButtonAction, redButtonAction, closeAction, dismissable);
		});
	}
	public void RequestGenericPopup(string sprite, string title, string body, string greentext, string redtext, Action greenButtonAction, Action redButtonAction = null, Action closeAction = null, bool dismissable = true) {
		this.RequestPopup<GenericPopupState>(delegate(State state) {
			((GenericPopupState)state).UpdateInfo(sprite, null, title, body, greentext, redtext, greenButtonAction, redButtonAction, closeAction, dismissable);
		});
	}

	public void RequestFirstGenericPopup(UnityEngine.Sprite sprite, string title, string body, string greentext, string redtext, Action greenButtonAction, Action redButtonAction, Action closeAction, bool dismissable = true) {
		this.RequestFirstPopup<GenericPopupState>(delegate(State state) {
			((GenericPopupState)state).UpdateInfo(null, sprite, title, body, greentext, redtext, greenButtonAction, redButtonAction, closeAction, dismissable);
		});
	}
	
	public void RequestFirstGenericPopup(string sprite, string title, string body, string greentext, string redtext, Action greenButtonAction, Action redButtonAction = null, Action closeAction = null, bool dismissable = true) {
		this.RequestFirstPopup<GenericPopupState>(delegate(State state) {
			((GenericPopupState)state).UpdateInfo(sprite, null, title, body, greentext, redtext, greenButtonAction, redButtonAction, closeAction, dismissable);
		});
	}
	
	/// <summary>
	/// Updates the generic popup in place if it is already current, otherwise switches to it
	/// directly; either way the queue is not used.
	/// </summary>
	public GenericPopupState ShowOrUpdateGenericPopup(UnityEngine.Sprite sprite, string title, string body, string greentext, string redtext, Action greenButtonAction, Action redButtonAction, Action closeAction, bool dismissable = true) {
		GenericPopupState state;
		if (this.fsm.CurrentState is GenericPopupState) {
			state = (GenericPopupState)this.fsm.CurrentState;
		}
		else {
			state = this.fsm.SwitchState<GenericPopupState>();
		}
		
		state.UpdateInfo(null, sprite, title, body, greentext, redtext, greenButtonAction, redButtonAction, closeAction, dismissable);
		return state;
	}

	public void ShowReceiveRewardPopup(Currencies reward) {
		this.RequestPopup<ReceiveRewardPopupState>(delegate(State state) {
			// Tracking happens inside the callback, so it is recorded only when the popup actually
			// opens.
			Singleton<Trackers>.Instance.Track(new ScreenView ("MoneyReceived"));
			((ReceiveRewardPopupState)state).SetCurrencyReward(reward);
		});
	}
	
	/// <summary>
	/// Shows the rating popup.
	/// </summary>
	public void ShowRatingPopup() {
		// Queued at the back like other generic popups. Only the green button has an action; red
		// and close do nothing extra.
		this.RequestGenericPopup("troto_150",
		                         Localization.Get("thank_you", true),
								String.Format(Localization.Get("rate_game_description", true), "Tropic Town - Island City Bay"),
								Localization.Get("rate_game", true),
								Localization.Get("cancel", true), delegate {
			
			Singleton<Trackers>.Instance.Track(new ScreenView ("RateGame"));
			
			CIGGameState gameStateManager = GameObject.Find("/Island").GetComponent<CIGGameState>();
			MultiplatformManager mpm = Singleton<MultiplatformManager>.Instance;
		
			// Records a version string in the game state under a fixed key before opening the
			// native rating dialog.
			gameStateManager.SetValue("shownRatingPopupVersion", "1.2.9");
			mpm.NativeBindings.RateThisApp(CIGGameConstants.AppIdentifier, Localization.Get("rate_game", true), String.Format(Localization.Get("rate_game_description", true), "Tropic Town - Island City Bay"));
		},
		null,
		null);
	}

}
