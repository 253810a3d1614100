/*
 * Builds the game's two scenes for the engine: Register hands it one builder per scene name, and
 * each builder makes its root objects inactive, adds components, sets their fields through
 * SceneKit, and only then activates the root so every Awake sees a finished object. Both builders
 * load the island data and its Prefabs, and the persistent manager prefabs are kept in a static
 * array across loads. BuildIsland has a fixed order: the island root, then /Managers, then /GUI
 * with the state machine added last, then the tutorial. Reordering these steps changes what each
 * Awake or Start can find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The game's two scenes as the editor saved them: LoadingScreen and Island. Each builder
    /// makes the objects the scripts find, adds their components in an order where every Awake
    /// and Start finds what it needs, and fills their serialized fields.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Program loads this name first; the builder also uses it as the /First scene name and the
        /// Serializing key.
        /// </summary>
        public const string LoadingScreen = "LoadingScreen";
        /// <summary>
        /// Used as the island root's object name and as its Serializing key.
        /// </summary>
        public const string Island = "Island";

        /// <summary>The popup states with their views, as children of /GUI/FSM and /GUI.</summary>
        private static readonly Type[][] PopupStates =
        {
            new[] { typeof(HUDConfirmState), typeof(HUDConfirmView) },
            new[] { typeof(SettingsPopupState), typeof(SettingsPopupView) },
            new[] { typeof(GenericPopupState), typeof(GenericPopupView) },
            new[] { typeof(LanguagePopupState), typeof(LanguagePopupView) },
            new[] { typeof(ShopPopupState), typeof(ShopPopupView) },
            new[] { typeof(ShopItemsPopupState), typeof(ShopItemsPopupView) },
            new[] { typeof(BuyBuildingPopupState), typeof(BuyBuildingPopupView) },
            new[] { typeof(RoadSelectionPopupState), typeof(RoadSelectionPopupView) },
            new[] { typeof(BuildingPopupState), typeof(BuildingPopupView) },
            new[] { typeof(SpeedupPopupState), typeof(SpeedupPopupView) },
            new[] { typeof(AchievementPopupState), typeof(AchievementPopupView) },
            new[] { typeof(AchievementsListPopupState), typeof(AchievementsListPopupView) },
            new[] { typeof(LevelUpPopupState), typeof(LevelUpPopupView) },
            new[] { typeof(ReceiveRewardPopupState), typeof(ReceiveRewardPopupView) },
            new[] { typeof(BuyExpansionPopupState), typeof(BuyExpansionPopupView) },
            new[] { typeof(CurrencyExchangeOfficePopupState), typeof(CurrencyExchangeOfficePopupView) },
            new[] { typeof(SocialPopupState), typeof(SocialPopupView) },
            new[] { typeof(QuanoTroMenuPopupState), typeof(QuanoTroMenuPopupView) },
            new[] { typeof(SSPCreatePopupState), typeof(SSPCreatePopupView) },
            new[] { typeof(SSPLoginPopupState), typeof(SSPLoginPopupView) },
            new[] { typeof(LeaderboardsPopupState), typeof(LeaderboardsPopupView) },
            new[] { typeof(PromoPopupState), typeof(PromoPopupView) },
            new[] { typeof(OtherGamesPopupState), typeof(OtherGamesPopupView) },
        };

        /// <summary>Made once (prefabs outlive scenes), again after Engine.Reset destroyed them.</summary>
        private static GameObject[] s_persistentPrefabs;

        /// <summary>The HUD handler of each achievement's button.</summary>
        private static readonly Dictionary<CIGEnums.AchievementType, string> AchievementHandlers = new Dictionary<CIGEnums.AchievementType, string>
        {
            { CIGEnums.AchievementType.CitizenSmiles, "OnProgressHappinessClicked" },
            { CIGEnums.AchievementType.CitizenGifts, "OnProgressGiftsClicked" },
            { CIGEnums.AchievementType.ChristmasGifts, "OnProgressChristmasGiftsClicked" },
            { CIGEnums.AchievementType.Population, "OnProgressCitizensClicked" },
            { CIGEnums.AchievementType.Employees, "OnProgressEmployeesClicked" },
            { CIGEnums.AchievementType.MinutesPlayed, "OnProgressHoursPlayedClicked" },
            { CIGEnums.AchievementType.Buildings, "OnProgressBuildingsClicked" },
            { CIGEnums.AchievementType.Expansions, "OnProgressExpansionsClicked" },
            { CIGEnums.AchievementType.Upgrades, "OnProgressUpgradesClicked" },
            { CIGEnums.AchievementType.WatchVideoAds, "OnProgressVideosClicked" },
            { CIGEnums.AchievementType.Speedups, "OnProgressSpeedupsClicked" },
            { CIGEnums.AchievementType.Remove_Rocks, "OnProgressRemoveRocksClicked" },
            { CIGEnums.AchievementType.InviteFriends, "OnProgressInviteFriendsClicked" },
        };

        /// <summary>Registers both scenes with the engine under the names the scripts load.</summary>
        public static void Register()
        {
            // Only registers the builders; neither runs here, so this must come before Program
            // loads LoadingScreen.
            Engine.RegisterScene(LoadingScreen, BuildLoadingScreen);
            Engine.RegisterScene(Island, BuildIsland);
        }

        /// <summary>
        /// /First (CIGFirst with the persistent managers) and the /LoadingScreen UI root
        /// (CIGLoadingScreen, then its Serializing, so a marked new game wipes the storage before
        /// the show count is read).
        /// </summary>
        public static void BuildLoadingScreen()
        {
            // Inactive so CIGFirst's Awake waits for the SetActive below, after its prefabs and
            // scene name are set.
            GameObject first = SceneKit.Obj("First", null, false);
            CIGFirst cigFirst = first.AddComponent<CIGFirst>();
            // The same prefab array is handed over on every load unless one of its prefabs was
            // destroyed.
            SceneKit.Set(cigFirst, "_persistentManagerPrefabs", PersistentManagerPrefabs());
            SceneKit.Set(cigFirst, "_currentSceneName", LoadingScreen);
            first.SetActive(true);

            // Kept inactive until the end of this method, so CIGLoadingScreen and Serializing wake
            // with every field wired.
            GameObject root = SceneKit.Obj("LoadingScreen", null, false);
            CIGLoadingScreen screen = SceneKit.Add<CIGLoadingScreen>(root, true);
            // Added with AddComponent rather than SceneKit.Add, so its fields are not filled; the
            // key names it after the scene.
            Serializing serializing = root.AddComponent<Serializing>();
            serializing.key = LoadingScreen;
            screen.serializing = serializing;
            // The cross-sell prefab comes from the island data's Prefabs, the same source
            // BuildIsland uses.
            SceneKit.Set(screen, "_crossSellPrefabPlaystore", Prefabs.Get(IslandData.Load()).CrossSell.GetComponent<CooId.SingleItemLoadingScreenController>());
            // Runs after Add made the placeholders, so each On…Click handler binds to its matching
            // button field rather than to a new button.
            SceneKit.WireButtons(screen);
            // The overlay is a blank placeholder from Add; it is hidden before the root wakes.
            screen.overlay.SetActive(false);
            root.SetActive(true);
        }

        /// <summary>
        /// Prefabs of the [PersistentManager] singletons (TimerManager, CIGWebService,
        /// ExceptionReporter...): CIGFirst makes them once and they outlive every scene.
        /// </summary>
        private static GameObject[] PersistentManagerPrefabs()
        {
            // Rebuilt when never made or when any prefab compares equal to null, as a destroyed
            // Unity object does after Engine.Reset.
            if (s_persistentPrefabs == null || Array.Exists(s_persistentPrefabs, prefab => prefab == null))
            {
                s_persistentPrefabs = PersistentManagers().ConvertAll(type =>
                {
                    // Each prefab is named after its type and holds one component of that type,
                    // filled without placeholders, so widget fields stay empty.
                    GameObject prefab = Engine.CreatePrefab(type.Name);
                    SceneKit.Fill(prefab.AddComponent(type), false);
                    return prefab;
                }).ToArray();
            }
            return s_persistentPrefabs;
        }

        private static List<Type> PersistentManagers()
        {
            List<Type> types = new List<Type>();
            // Scans the assembly that holds CityIsland; the attribute also counts when inherited,
            // and abstract types are skipped because they cannot be added as components.
            foreach (Type type in typeof(CityIsland).Assembly.GetTypes())
            {
                if (!type.IsAbstract && typeof(MonoBehaviour).IsAssignableFrom(type) && type.IsDefined(typeof(PersistentManagerAttribute), true))
                {
                    types.Add(type);
                }
            }
            // Sorting by name makes the prefab order independent of the order GetTypes returns;
            // BuildManagers calls this too to skip these types.
            types.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
            return types;
        }

        /// <summary>
        /// /Island (the island's components, grid and prefabs), /Managers (the scene's
        /// singletons), /GUI (the state machine, its states and views, the popup manager), then
        /// the tutorial, whose Awake needs /GUI/FSM.
        /// </summary>
        public static void BuildIsland()
        {
            // Loaded again here as well as in BuildLoadingScreen; both builders pass it to
            // Prefabs.Get.
            IslandData data = IslandData.Load();
            Prefabs prefabs = Prefabs.Get(data);

            // Inactive until the SetActive further down, so no island component wakes before the
            // grid, prefabs and references are in place.
            GameObject islandObject = SceneKit.Obj(Island, null, false);
            IsometricIsland island = islandObject.AddComponent<IsometricIsland>();
            island.grid = islandObject.AddComponent<IsometricGrid>();
            island.gameobjectManager = islandObject.AddComponent<GameObjectManager>();
            // SceneKit.Add also fills strings, arrays and [Serializable] fields; the components
            // added with plain AddComponent keep their constructed values.
            island.gameState = SceneKit.Add<CIGGameState>(islandObject);
            CIGGameStats gameStats = SceneKit.Add<CIGGameStats>(islandObject);
            CIGBuilder builder = SceneKit.Add<CIGBuilder>(islandObject);
            builder.bridgePrefab = prefabs.Bridge;
            island.builder = builder;
            // After the builder, so its Start has put back the saved buy signs.
            CIGExpansions expansions = islandObject.AddComponent<CIGExpansions>();
            expansions.buySignPrefab = prefabs.BuySign;
            expansions.blockCashPrice = data.BlockCashPrice;
            expansions.chestGold = data.ChestGold;
            CIGSpecialBuildingsManager specials = islandObject.AddComponent<CIGSpecialBuildingsManager>();
            // Specials is read by position: 0 hydro station, 1 dam, 2 trading center, 3 exchange
            // office, so it needs at least four entries in that order.
            specials.HydroStationPrefab = prefabs.Specials[0];
            specials.HooverDamPrefab = prefabs.Specials[1];
            specials.TradingCenterPrefab = prefabs.Specials[2];
            specials.CurrencyExchangeOfficePrefab = prefabs.Specials[3];
            specials.expansions = expansions;
            // The object manager gets the specials plus the bridge at the end, e.g. five prefabs
            // when Specials has four.
            island.gameobjectManager.prefabs = prefabs.Specials.Append(prefabs.Bridge).ToArray();
            island.destroyer = SceneKit.Add<Destroyer>(islandObject);
            island.input = SceneKit.Add<CIGInput>(islandObject);
            CIGVehicleManager vehicles = SceneKit.Add<CIGVehicleManager>(islandObject);
            island.vehicleManager = vehicles;
            CIGAchievementManager achievements = SceneKit.Add<CIGAchievementManager>(islandObject);
            CityIsland city = SceneKit.Add<CityIsland>(islandObject);
            islandObject.AddComponent<CIGSaleManager>();
            CIGSceneryManager scenery = SceneKit.Add<CIGSceneryManager>(islandObject);
            // The island's Serializing is keyed "Island", apart from the loading screen's.
            Serializing serializing = islandObject.AddComponent<Serializing>();
            serializing.key = Island;

            GameObject cameraObject = SceneKit.Obj("Camera", islandObject);
            // The camera is a child of the inactive root, so it wakes with the island.
            island.islandCamera = cameraObject.AddComponent<Camera>();

            // Sets grid, expansion blocks and world bounds before activation, so the components'
            // Awake sees them.
            LoadGrid(island, expansions, data);

            // Each list holds the prefabs carrying that component type; roads and scenery come
            // from their own lists.
            city.residential = prefabs.All<CIGResidentialBuilding>();
            city.commercial = prefabs.All<CIGCommercialBuilding>();
            city.decoration = prefabs.All<CIGDecoration>();
            city.community = prefabs.All<CIGCommunityBuilding>();
            city.power = prefabs.All<CIGPowerBuilding>();
            city.roads = prefabs.Roads.ToArray();
            scenery.gameState = island.gameState;
            scenery.sceneryPrefabs = prefabs.Scenery.ToArray();
            scenery.initialSceneryCount = data.SceneryCount;
            prefabs.FillTraffic(vehicles);
            // Parsed from Resources each time the island is built.
            achievements.definitions = AchievementDefinitions();
            // Activation wakes every island component with all the fields above already set;
            // /Managers and /GUI are built after it.
            islandObject.SetActive(true);

            BuildManagers(data);
            BuildGui(prefabs);

            // On the already active island, AddComponent runs the tutorial's Awake at once, so
            // /GUI/FSM must exist by now; the references below are assigned after that Awake.
            CIGTutorialManager tutorial = islandObject.AddComponent<CIGTutorialManager>();
            tutorial.cityIsland = city;
            tutorial.isometricIsland = island;
            tutorial.gameState = island.gameState;
            tutorial.serializing = serializing;
            tutorial.gameStats = gameStats;
        }

        /// <summary>The achievements, from Resources/Achievements.json.</summary>
        private static AchievementDefinition[] AchievementDefinitions()
        {
            // The asset must load as a TextAsset; otherwise the as cast gives null and reading its
            // text throws.
            TextAsset text = Resources.Load("Achievements") as TextAsset;
            using (System.Text.Json.JsonDocument json = System.Text.Json.JsonDocument.Parse(text.text))
            {
                // The root must be a JSON array of objects whose names match AchievementDefinition
                // fields; FromJson throws on an unknown field.
                return (AchievementDefinition[])SceneKit.FromJson(json.RootElement, typeof(AchievementDefinition[]));
            }
        }

        /// <summary>
        /// The grid's cells from the terrain, the expansion blocks' layout and those open on a new
        /// island, and the island's world bounds (the grid's four corners), which keep the camera
        /// over it.
        /// </summary>
        private static void LoadGrid(IsometricIsland island, CIGExpansions expansions, IslandData data)
        {
            IsometricGrid grid = island.grid;
            grid.sizeU = data.SizeU;
            grid.sizeV = data.SizeV;
            // Row-major with u fastest: cell (u, v) sits at v * SizeU + u, e.g. SizeU 10 puts cell
            // (3, 2) at index 23.
            grid.types = new int[data.SizeU * data.SizeV];
            for (int v = 0; v < data.SizeV; v++)
            {
                for (int u = 0; u < data.SizeU; u++)
                {
                    grid.types[v * data.SizeU + u] = data.CellType(u, v);
                }
            }
            // BlockSize and Blocks are [u, v] pairs: the cells per block and the blocks per side.
            expansions.blockSizeU = data.BlockSize[0];
            expansions.blockSizeV = data.BlockSize[1];
            expansions.blocksU = data.Blocks[0];
            expansions.blocksV = data.Blocks[1];
            // Each unlocked block is a [u, v] pair flattened like the cells; with Blocks [4, 3],
            // block [1, 2] becomes 2 * 4 + 1 = 9.
            expansions.unlockedBlocks = Array.ConvertAll(data.Unlocked, block => block[1] * data.Blocks[0] + block[0]);

            // Starting min at the largest float and max at the smallest lets the first corner
            // replace both.
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f);
            Vector3 max = new Vector3(float.MinValue, float.MinValue, 0f);
            // The corners use SizeU and SizeV, one past the last cell index, so the box also
            // covers the far edge of the last cells.
            foreach (GridPoint corner in new[] { new GridPoint(0, 0), new GridPoint(data.SizeU, 0), new GridPoint(0, data.SizeV), new GridPoint(data.SizeU, data.SizeV) })
            {
                Vector2 position = grid.GetPositionForGridPoint(corner);
                min = new Vector3(Mathf.Min(min.x, position.x), Mathf.Min(min.y, position.y), 0f);
                max = new Vector3(Mathf.Max(max.x, position.x), Mathf.Max(max.y, position.y), 0f);
            }
            // Center is the midpoint and size the extent, with z kept 0; corners spanning x -5 to
            // 5 and y 0 to 4 give center (0, 2) and size (10, 4).
            island.islandWorldBounds = new Bounds((min + max) * 0.5f, new Vector3(max.x - min.x, max.y - min.y, 0f));
        }

        /// <summary>
        /// /Managers: the island scene's singletons (those not already kept from CIGFirst), and the
        /// "you need more" popup, which runs outside the state machine: its state always active,
        /// its view woken (registered) and then closed.
        /// </summary>
        private static void BuildManagers(IslandData data)
        {
            // Types CIGFirst already keeps are skipped below so no singleton is added twice.
            List<Type> persistent = PersistentManagers();
            GameObject managers = SceneKit.Obj("Managers", null, false);
            foreach (Type type in new[]
            {
                typeof(CIGAudioManager), typeof(IXBERO.Scheduling.Scheduler), typeof(CIGLocalNotificationManager),
                typeof(CIGVariables), typeof(InputManager), typeof(CIGFeedbackManager), typeof(CIGSessionRestarter),
                typeof(CIGCityAdvisor), typeof(CIGStoreManager), typeof(IXBERO.Promo.QuanoTroGamesPopupScheduler), typeof(CIGQuanoTroServices), typeof(IXBERO.Core.Timing),
            })
            {
                // Each remaining type is added to /Managers and filled without placeholders.
                if (!persistent.Contains(type))
                {
                    SceneKit.Fill(managers.AddComponent(type), false);
                }
            }
            // Looked up on /Managers, so CIGStoreManager must not be a persistent manager; the
            // purchase handler is set on a private field by name.
            SceneKit.Set(managers.GetComponent<CIGStoreManager>(), "_purchaseHandler", managers.AddComponent<CIG.PurchaseHandler>());
            CIGAudioManager audio = managers.GetComponent<CIGAudioManager>();
            // One empty clip per AudioClipType value, in enum order and named after it: zero
            // samples, one channel, 44100 Hz.
            audio.clips = Array.ConvertAll((CIGEnums.AudioClipType[])Enum.GetValues(typeof(CIGEnums.AudioClipType)), clip => AudioClip.Create(clip.ToString(), 0, 1, 44100, false));
            audio.music = AudioClip.Create("Music", 0, 1, 44100, false);
            SceneKit.Set(managers.AddComponent<RandomSfxPlayer>(), "_clip", CIGEnums.AudioClipType.Applause);
            // The balloon settings from the island data go onto the feedback manager; null data is
            // skipped and an unknown key is reported.
            SceneKit.Apply(managers.GetComponent<CIGFeedbackManager>(), data.Balloons);
            IconManager icons = SceneKit.Add<IconManager>(managers, true);
            // A sprite per balloon, named after its mission, so look can tell them apart.
            icons.Speeches = Array.ConvertAll((CIGEnums.SpeechBaloonType[])Enum.GetValues(typeof(CIGEnums.SpeechBaloonType)),
                type => new IconManager.SpeechSpriteIcon { Type = type, SpriteName = Sprite.Create(type.ToString(), new Rect(0f, 0f, 100f, 100f)) });
            // Wakes every manager at once, after all of their fields are set.
            managers.SetActive(true);

            // A root of its own beside /GUI, with its own panel.
            GameObject more = SceneKit.Obj("MoreCashGoldPopup", null, false);
            more.AddComponent<UIPanel>();
            MoreCashGoldPopupView moreView = SceneKit.Add<MoreCashGoldPopupView>(more, true);
            // The state object is active from the start, while the view's object waits.
            moreView.State = SceneKit.Obj("MoreCashGoldPopupState", null).AddComponent<MoreCashGoldPopupState>();
            SceneKit.WireButtons(moreView);
            // Both calls in this order: the first wakes the view, the second closes it; without
            // the first the view never wakes.
            more.SetActive(true);
            more.SetActive(false);
        }

        /// <summary>
        /// /GUI/FSM with one child per state, /GUI/&lt;View&gt; per view (each filled while
        /// inactive, then activated so its buttons start before the machine does), the popup
        /// manager on /GUI, and the machine itself last, entering the HUD.
        /// </summary>
        private static void BuildGui(Prefabs prefabs)
        {
            // /GUI itself is active; each view under it is made inactive and activated by
            // AddState.
            GameObject gui = SceneKit.Obj("GUI", null);
            GameObject fsmObject = SceneKit.Obj("FSM", gui);

            // The HUD is made first and becomes the machine's initial state.
            HUDState hud = (HUDState)AddState(gui, fsmObject, typeof(HUDState), typeof(HUDView), BuildHud);
            foreach (Type[] pair in PopupStates)
            {
                AddState(gui, fsmObject, pair[0], pair[1], view => BuildPopupView(view, prefabs));
            }
            // The states exist as active children of /GUI/FSM by now, so GetComponentInChildren
            // finds them.
            RoadSelectionPopupState roads = fsmObject.GetComponentInChildren<RoadSelectionPopupState>();
            roads.roadPrefab = prefabs.Road(ROADTYPE.ROAD);
            roads.walkwayPrefab = prefabs.Road(ROADTYPE.WALKWAY);
            roads.riverPrefab = prefabs.Road(ROADTYPE.RIVER);
            roads.railPrefab = prefabs.Road(ROADTYPE.RAILROAD);
            // Set by name, so a private field works too.
            SceneKit.Set(fsmObject.GetComponentInChildren<QuanoTroMenuPopupState>(), "faqURL", "http://www.studio.example/faq/");
            // The promotion's states each fetch the studio's games; the other-games list has its grid.
            foreach (State promo in new State[] { fsmObject.GetComponentInChildren<PromoPopupState>(), fsmObject.GetComponentInChildren<OtherGamesPopupState>() })
            {
                // Each state gets its own QuanoTroGames component on its object.
                SceneKit.Set(promo, "ssGames", promo.gameObject.AddComponent<IXBERO.Promo.QuanoTroGames>());
                if (promo is OtherGamesPopupState)
                {
                    // The grid placeholder goes under the view's object and is set before Fill,
                    // which leaves set fields alone.
                    SceneKit.Set(promo, "Grid", SceneKit.Placeholder(promo.View.gameObject, "Grid", typeof(UIGrid)));
                }
                // Fill only touches empty fields, so what was set above is kept.
                SceneKit.Fill(promo, true);
            }

            // The popup manager gets blank widgets, its overlay hidden at once.
            PopupManager popups = SceneKit.Add<PopupManager>(gui, true);
            popups.overlay.SetActive(false);
            // Added last to the active FSM object, so its Awake runs now; initialState and the
            // popup manager's link are set after it returns.
            FiniteStateMachine fsm = fsmObject.AddComponent<FiniteStateMachine>();
            fsm.initialState = hud;
            popups.fsm = fsm;
        }

        private static State AddState(GameObject gui, GameObject fsmObject, Type stateType, Type viewType, Action<GUIView> build)
        {
            // The state's object is active under /GUI/FSM, filled without placeholders.
            State state = (State)SceneKit.Obj(stateType.Name, fsmObject).AddComponent(stateType);
            SceneKit.Fill(state, false);
            // The view stays inactive until its links, build step and buttons are done.
            GameObject viewObject = SceneKit.Obj(viewType.Name, gui, false);
            GUIView view = (GUIView)viewObject.AddComponent(viewType);
            SceneKit.Fill(view, true);
            view.State = state;
            state.View = view;
            // Runs before WireButtons, which skips any handler a ClickTarget on the view already
            // calls, so buttons wired here are not doubled.
            build(view);
            SceneKit.WireButtons(view);
            viewObject.SetActive(true);
            return state;
        }

        /// <summary>
        /// One achievement button per achievement (started before the machine: their Start sets
        /// LocalGO, which the HUD uses at once), and the tutorial's button indexes (0 shop, 1 roads,
        /// 4 advisor, 5 social, 6 timewarp).
        /// </summary>
        private static void BuildHud(GUIView view)
        {
            HUDView hud = (HUDView)view;
            List<AchievementButton> buttons = new List<AchievementButton>();
            foreach (CIGEnums.AchievementType type in Enum.GetValues(typeof(CIGEnums.AchievementType)))
            {
                // Each button sits under the HUD's grid placeholder, named after its achievement.
                GameObject go = SceneKit.Obj(type.ToString(), hud.Grid.gameObject);
                go.AddComponent<UIButton>();
                AchievementButton button = go.AddComponent<AchievementButton>();
                button.Achievement = type;
                button.MarkAnimation = SceneKit.Obj("Mark", go).AddComponent<TweenAlpha>();
                buttons.Add(button);
                string handler;
                // An achievement without an entry in the handler table gets a button with no
                // ClickTarget.
                if (AchievementHandlers.TryGetValue(type, out handler))
                {
                    ClickTarget click = go.AddComponent<ClickTarget>();
                    click.target = hud;
                    click.method = handler;
                }
            }
            hud.AchievementButtons = buttons.ToArray();
            // Wires the HUD's other handlers; the later WireButtons in AddState skips them as
            // already bound.
            SceneKit.WireButtons(hud);
            // Seven slots indexed as the tutorial reads them; the null entries at 2 and 3 get
            // blank objects.
            string[] tutorialButtons = { "ShopButton", "RoadsButton", null, null, "CityAdvisorButton", "SocialButton", "SpeedUpTimeButton" };
            hud.TutorialButtons = new UIWidget[tutorialButtons.Length];
            for (int i = 0; i < tutorialButtons.Length; i++)
            {
                // Looks for a direct child of that name, i.e. a placeholder named after its field.
                Transform button = tutorialButtons[i] == null ? null : hud.transform.Find(tutorialButtons[i]);
                GameObject go = button != null ? button.gameObject : SceneKit.Obj("TutorialButton" + i, hud.gameObject);
                // Reuses a widget already on the object, else adds one.
                hud.TutorialButtons[i] = go.GetComponent<UIWidget>() ?? go.AddComponent<UIWidget>();
            }
        }

        /// <summary>What a popup view needs beyond blank widgets.</summary>
        private static void BuildPopupView(GUIView view, Prefabs prefabs)
        {
            if (view is SettingsPopupView settings)
            {
                // The Christmas button gets a sprite child named Icon.
                SceneKit.Obj("Icon", settings.ChristmasButton.gameObject).AddComponent<UISprite>();
            }
            else if (view is BuildingPopupView building)
            {
                // The activate button activates as an upgrade from level 0.
                foreach (UIButton button in new[] { building.UpgradeButton, building.ActivateButton })
                {
                    // Both buttons call the same handler; WireButtons then finds OnUpgradeClicked
                    // bound and adds no new button.
                    ClickTarget upgrade = button.gameObject.AddComponent<ClickTarget>();
                    upgrade.target = building;
                    upgrade.method = "OnUpgradeClicked";
                }
            }
            else if (view is LevelUpPopupView levelUp)
            {
                // Each unlocked building's icon and name stand in a slot of their own, which the
                // view hides for a level that unlocks nothing.
                foreach (Component[] slot in new[] { new Component[] { levelUp.BuildingIcon1, levelUp.BuildingLabel1 }, new Component[] { levelUp.BuildingIcon2, levelUp.BuildingLabel2 } })
                {
                    // The slot is named after the icon's name without "Icon", e.g. BuildingIcon1
                    // becomes Building1, and both parts move under it.
                    GameObject parent = SceneKit.Obj(slot[0].name.Replace("Icon", string.Empty), view.gameObject);
                    slot[0].transform.SetParent(parent.transform);
                    slot[1].transform.SetParent(parent.transform);
                }
            }
            else if (view is AchievementPopupView achievement)
            {
                // The video button gets a label child.
                SceneKit.Obj("Label", achievement.VideoButton).AddComponent<UILabel>();
            }
            else if (view is LeaderboardsPopupView leaderboards)
            {
                // The rows are leaderboard items; the footer's text is the login button, pressable while its button is enabled.
                leaderboards.recyclerView.itemPrefab = SceneKit.ItemPrefab("LeaderboardItemPrefab");
                // Both footer fields are private, so they are read through FindField; the
                // ClickTarget sits on the label and is tied to the footer button.
                ClickTarget login = ((UILabel)SceneKit.FindField(typeof(LeaderboardsPopupView), "footerTextLabel").GetValue(leaderboards)).gameObject.AddComponent<ClickTarget>();
                login.target = leaderboards;
                login.method = "OnLoginClicked";
                login.button = (UIButton)SceneKit.FindField(typeof(LeaderboardsPopupView), "footerTextButton").GetValue(leaderboards);
            }
            else if (view is LanguagePopupView)
            {
                // One item per language value, all under a pivoting grid.
                GameObject grid = SceneKit.Obj("Grid", view.gameObject);
                grid.AddComponent<UIGridPivot>();
                foreach (CIGEnums.ELanguage language in Enum.GetValues(typeof(CIGEnums.ELanguage)))
                {
                    GameObject item = SceneKit.Obj(language.ToString(), grid);
                    item.AddComponent<UIButton>();
                    item.AddComponent<LanguageItem>().language = language;
                    // Each item calls OnLanguageSelected on the view's object.
                    ButtonWithParameter button = item.AddComponent<ButtonWithParameter>();
                    button.Target = view.gameObject;
                    button.Method = "OnLanguageSelected";
                }
            }
        }
    }
}
