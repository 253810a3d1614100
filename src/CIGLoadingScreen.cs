/*
 * Drives the loading screen shown before the "Island" scene. Awake and Start set up settings,
 * language, tracking and the UI. BeginLoad then loads that scene in the background but holds back
 * its activation. Update turns the load progress into a percentage label and, when it reaches the
 * end, DoneLoading swaps that label for the play button. OnPlayClick runs Proceed, which saves
 * storage and only then lets the scene activate, while two static flags carry intent across scene
 * loads and are read and cleared in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IXBERO.Promo;
using CIG;
using CooId;
using IXBERO.Device;
using IXBERO.Storage;
using LanvoRix;
using LanvoRix.Tracking;
using LanvoRix.Yielding;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;


public class CIGLoadingScreen : MonoBehaviour
{
	/// <summary>
	/// Dictionary key under which OnSerialize and OnDeserialize store the shown count; changing it
	/// makes previously saved counts read back as zero.
	/// </summary>
	private const string LoadingScreenShowCountKey = "LoadingSceenShowCount";

	/// <summary>
	/// Static so the flag survives the scene change back to this screen; Start reads it and clears
	/// it.
	/// </summary>
	private static bool startNewGame;
	/// <summary>
	/// Set before coming back here so Start skips the FirstRun tracking event; Start always clears
	/// it.
	/// </summary>
	private static bool returningToLoadingScreen;

    public UILabel VersionLabel;
	public UILabel FriendcodeLabel;
	public UIWidget StatusPanel;
	public UIButton PlayButton;
	public UILabel PlayLabel;
	public UILabel ProgressLabel;
	public UIButton WallOfFameButton;
	public UIWidget SocialButtons;
    public UIWidget InfoBox;
    public UIRoot root;
	public GameObject twitterButton;
	public GameObject facebookButton;
	public GameObject ssButton;
	public GameObject ChristmasOverlay;
	public GameObject SnowOverlay;
	
	[SerializeField] private LoadingScreenController _crossSellPrefab;
	[SerializeField] private SingleItemLoadingScreenController _crossSellPrefabPlaystore;

	public UIWidget bottomButtonContainer;
	public GameObject overlay;
    public Serializing serializing;

    /// <summary>
    /// Null until BeginLoad's short delay has passed, which is why Update and Proceed both check
    /// it.
    /// </summary>
    private AsyncOperation loadOperation;
	/// <summary>
	/// Keeps Update from calling DoneLoading again after the play button is already showing.
	/// </summary>
	private bool loadingDone;
	
	private string userKey;

	private const string CHINESE_LANGUAGE_FIX_KEY = "ChineseLanguageFix_@2.6.4";

	private int _loadingScreenShownCount;

	
	public static void MarkNewGame()
	{
		startNewGame = true;
	}

	public static void MarkReturnToLoadingScreen()
	{
		returningToLoadingScreen = true;
	}

	/// <summary>
	/// Every assignment, including the increment in OnDeserialized and the assignment in
	/// OnDeserialize, asks the Serializing component to serialize right away.
	/// </summary>
	public int LoadingScreenShownCount
	{
		get { return _loadingScreenShownCount; }
		set
		{
			_loadingScreenShownCount = value;
			serializing.Serialize();
		}
	}

    private void Awake()
    {
		Application.targetFrameRate = 30;

		// Reading Instance creates the singleton here, before the rest of the loading flow uses
		// it.
		var gameInterface = Singleton<GameInterface>.Instance; // initializes the singleton

        Formatter.Instance.Reset(CIGSettings.Instance.Language.LocaleIdentifier);

        ProgressLabel.text = "0%";

	    SystemUIVisibilityUtil.FixSystemUIVisibility();

	    // The cross-sell content appears 1.5 seconds after Awake.
	    StartCoroutine(InitXSelling(1.5f));
	}

    private IEnumerator InitXSelling(float waitForSecondsBeforeShow)
    {
		// Creates the store cross-sell from its prefab and gives it the app identifier and
		// localized ad text, but shows it only after the delay.
		SingleItemLoadingScreenController crossSellController = Instantiate(_crossSellPrefabPlaystore);

	    crossSellController.Initialise(CIGGameConstants.AppIdentifier, Localization.Get("ad", true));

		yield return new WaitForSeconds(waitForSecondsBeforeShow);

	    crossSellController.Show();
	}

    /// <summary>
    /// A count of zero here means no earlier loading screen was recorded, and that is the
    /// first-install flag InstallVersion receives.
    /// </summary>
    private void OnDeserialized()
	{
		InstallVersion.Initialise(LoadingScreenShownCount == 0);

		// Incremented after that check, so the next launch no longer counts as the first.
		LoadingScreenShownCount++;

		// Invoke calls the method by name, so this string has to match the method name exactly.
		Invoke("InitLoadingScreenInterstital", 0.5f);
    }

    private void InitLoadingScreenInterstital()
    {
        Singleton<CrashWatchingInterstitialManager>.Instance.OnLoadingScreen();
    }

	private void Start()
    {
		ChristmasOverlay.SetActive(CIGSettings.Instance.IsChristmas);
		SnowOverlay.SetActive(CIGSettings.Instance.IsChristmas);

        SetInitialLanguage();

        // A marked new game calls Storage.NewGame; otherwise the FirstRun event is sent only when
        // this is not a return from the game.
        if (startNewGame)
        {
            Storage.NewGame();

            startNewGame = false;
        }
        else if (!returningToLoadingScreen)
        {
            Singleton<Trackers>.Instance.Track(new FirstRun());
        }

        // Cleared on every path, so a return mark applies to one visit only.
        returningToLoadingScreen = false;

        UpdateViewsForCurrentPlatform();

        UpdateFriendcode();

        // Keeps the play button hidden until Update reports that loading has finished.
        InitLoadingBar();

        InitLoadingBar();

        // The localized format string gets GameVersion.Version in its placeholder.
        VersionLabel.text = string.Format(Localization.Get("your_game_version", true), GameVersion.Version);

        // Runs after the earlier setup, so the bar is laid out from the buttons that are active at
        // this point.
        AdjustBottomBarButtons();

		Singleton<Trackers>.Instance.Track(new ScreenView("Loadingscreen"));

		StartCoroutine(BeginLoad());

		IXBERO.Core.FPSCounter.Create();
	}

	public void ShowOverlay()
	{
		overlay.SetActive(true);
	}

	public void HideOverlay()
	{
		overlay.SetActive(false);
		// The overlay's tweens are rewound and re-enabled while it is hidden, so the next
		// ShowOverlay plays them from the start.
		var tweens = overlay.GetComponents<UITweener>();

		foreach (var tween in tweens)
		{
			tween.ResetToBeginning();
			tween.enabled = true;
		}
	}

    private void UpdateFriendcode()
    {
        // The friend code is the "userKey" value in player storage; without it the field is null
        // and the label is empty.
        var player = Storage.Get(StorageLifecycle.Player);

        if (player.Root.ContainsKey("userKey"))
        {
            userKey = (string) player.Root["userKey"];

			FriendcodeLabel.text = $"{Localization.Get("social_your_friendcode", true)} {userKey}";
        }
        else
        {
            userKey = null;
            FriendcodeLabel.text = string.Empty;
        }
    }

    private void Update()
	{
		if (loadOperation != null && !loadingDone)
		{
			// With activation held back, the load progress stops at 0.9, so dividing by 0.9 maps
			// it onto 0 to 1; a raw 0.45 becomes 0.5 and shows "50%".
			var progress = Mathf.Clamp01(loadOperation.progress / 0.9f);

		    ProgressLabel.text = Mathf.RoundToInt(progress*100) + "%";

            // Approximately is used instead of equality because the division may not land exactly
            // on 1.
            if (Mathf.Approximately(progress, 1f))
				DoneLoading();
        }
	}

	private void DoneLoading()
	{
		PlayButton.gameObject.SetActive(true);
		PlayLabel.gameObject.SetActive(true);
		ProgressLabel.gameObject.SetActive(false);
		
		loadingDone = true;
	}

	private void InitLoadingBar()
	{
        loadingDone = false;

		PlayButton.gameObject.SetActive(false);
		PlayLabel.gameObject.SetActive(false);
	}

	/// <summary>
	/// The first branch runs only until DidSelectInitialLanguage is set; the second runs at most
	/// once, for installs that have that key but not the fix key.
	/// </summary>
	private void SetInitialLanguage()
	{
		var didSelectInitialLanguagePreferencesKey = "DidSelectInitialLanguage";

		// At Installation:
		if (PlayerPrefs.GetInt(didSelectInitialLanguagePreferencesKey, 0) == 0)
		{
			// Set flag to do language fix on upgrade.
			PlayerPrefs.SetInt(CHINESE_LANGUAGE_FIX_KEY, 1);

			// Preferred device languages are tried in order. For each one, an exact locale match
			// wins and stops the scan; otherwise the first locale starting with the code is kept.
			// A code "pt" takes the first locale beginning with "pt" unless one equals "pt"
			// exactly.
			CIGEnums.Language matchingLanguage = null;

			var nativePreferredLangugageCodes = Singleton<MultiplatformManager>.Instance.NativeBindings.GetPreferredLanguages();
			foreach (var nativeLangCode in nativePreferredLangugageCodes)
			{
				var langCode = nativeLangCode;

				// "ms-MY" is matched as if it were "en-PH".
				if (langCode == "ms-MY")
				{
					langCode = "en-PH";
				}

				foreach (var language in CIGEnums.Language.AllLanguages)
				{
					if (language.LocaleIdentifier.Equals(langCode))
					{
						matchingLanguage = language;
						break;
					}

					if (matchingLanguage == null && language.LocaleIdentifier.StartsWith(langCode))
						matchingLanguage = language;
				}

				// Stops at the first preferred language that matched anything, so later
				// preferences are never looked at.
				if (matchingLanguage != null)
					break;
			}


			// With no match the current language stays as it is, and the flag is still set so this
			// branch never runs again.
			if (matchingLanguage != null)
			{
				CIGSettings.Instance.Language = matchingLanguage;
				Debug.Log("Automatically selected " + matchingLanguage.Id + " as initial language.");
			}

			PlayerPrefs.SetInt(didSelectInitialLanguagePreferencesKey, 1);
		}
		else if (PlayerPrefs.GetInt(CHINESE_LANGUAGE_FIX_KEY, 0) == 0)
		{
			// The flag is set first, so the Taiwan-to-Traditional change is applied at most once.
			PlayerPrefs.SetInt(CHINESE_LANGUAGE_FIX_KEY, 1);

			if (CIGSettings.Instance.Language == CIGEnums.Language.Chinese_Taiwan)
			{
				CIGSettings.Instance.Language = CIGEnums.Language.Chinese_Traditional;
			}
		}
	}

	private void OnApplicationQuit()
    {
		Storage.SaveAll(false);
	}

	/// <summary>
	/// Pausing saves everything; resuming starts a new storage session and reapplies the system UI
	/// visibility.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
	    if (paused)
	    {
            Storage.SaveAll(false);
	    }
	    else
	    {
            Storage.NewSession();

            SystemUIVisibilityUtil.FixSystemUIVisibility();
	    }
            
	}

	private IEnumerator BeginLoad()
	{
		// Until this delay ends, loadOperation is null and Update does nothing.
		yield return new WaitForSeconds(0.1f);

		loadOperation = SceneManager.LoadSceneAsync("Island");
		// Holds the loaded scene back until Proceed releases it, so this screen stays up until the
		// player presses play.
		loadOperation.allowSceneActivation = false;
	}
	
	private IEnumerator Proceed()
	{
        if (Singleton<MultiplatformManager>.Instance != null)
		{
		    Singleton<MultiplatformManager>.Instance.NativeBindings.ShowSpinner();
        }

		// Storage is saved before the scene may activate and replace this screen.
		Storage.SaveAll(false);

		yield return new WaitForSeconds(0.1f);

		if (loadOperation != null)
			loadOperation.allowSceneActivation = true;
	}

	/// <summary>
	/// Replaces the play button with a synchronizing message while Proceed runs.
	/// </summary>
	public void OnPlayClick()
	{
		PlayButton.gameObject.SetActive(false);
		PlayLabel.gameObject.SetActive(false);
		ProgressLabel.gameObject.SetActive(true);

		ProgressLabel.text = Localization.Get("synchronizing", true);

		StartCoroutine(Proceed());
	}

	public void OnFacebookClick()
	{
		Application.OpenURL("https://www.facebook.com/ExampleStudioGames");
	}

	public void OnTwitterClick()
	{
		Application.OpenURL("https://twitter.com/ExampleStudio");
	}

	public void OnSSClick()
	{
		Application.OpenURL("http://www.studio.example/");
	}

	public void OnWallOfFameClick()
	{
		Application.OpenURL("http://www.studio.example/vips-wall-of-fame");
	}
	
    protected void OnSerialize(Dictionary<string, System.Object> values)
    {
        values[LoadingScreenShowCountKey] = LoadingScreenShownCount;
    }

    /// <summary>
    /// A missing key sets the count to zero, the value that OnDeserialized treats as a first
    /// install.
    /// </summary>
    protected void OnDeserialize(Dictionary<string, System.Object> values)
    {
        if (values.ContainsKey(LoadingScreenShowCountKey))
            LoadingScreenShownCount = (int) values[LoadingScreenShowCountKey];
        else
            LoadingScreenShownCount = 0;
    }

	protected void UpdateViewsForCurrentPlatform()
	{
	}

    #region UIScaling

    // Show all active widgets on the bottom bar evenly.

	protected void AdjustBottomBarButtons()
	{
		// Return if container is not set.
		if (bottomButtonContainer == null)
			return;

		// First, find all UIWidgets from the container that are active.
		var clampedActiveWidgets = new List<UIWidget>();

		// Only children that have a UIWidget and are active in the hierarchy take part, in child
		// order.
		for (int i = 0; i < bottomButtonContainer.transform.childCount; i++)
		{
			var childTransform = bottomButtonContainer.transform.GetChild(i);

			var widget = childTransform.GetComponent<UIWidget>();

			if (widget != null && widget.gameObject.activeInHierarchy)
			{
				clampedActiveWidgets.Add(widget);
			}
		}

		// Each button takes a third of the container width, and the row is centred by starting at
		// 0.5 minus count/6. With two buttons the anchors run from 1/6 to 1/2 and from 1/2 to 5/6;
		// with three they fill 0 to 1.
		float widgetWidthPercentage = 1f / 3f;

		float rightPercentage = 0.5f - (1f/6f * clampedActiveWidgets.Count);

		foreach (var widget in clampedActiveWidgets)
		{
			widget.leftAnchor.relative = rightPercentage;

			rightPercentage += widgetWidthPercentage;

			widget.rightAnchor.relative = rightPercentage;
		}
    }
    #endregion
    
    public void OnTermsOfServiceClicked()
	{
		Application.OpenURL("https://www.studio.example/terms-of-service/");
	}

	public void OnPrivacyPolicyClicked()
	{
		Application.OpenURL("http://www.studio.example/privacy-policy/");
	}
}
