using System;
using System.Collections.Generic;
using System.Linq;
using LanvoRix;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules building rests on, on the host's island scene run in this process: where tiles
    /// may stand, the building prices, paying with gold for missing cash, scenery growth and the
    /// build script.
    /// </summary>
    public class IslandRulesTests
    {
        /// <summary>
        /// Looked up once per test, after the island has loaded; balances, levels, population and
        /// jobs are all read from this gameState.
        /// </summary>
        readonly IsometricIsland island;
        readonly CIGGameState gameState;

        public IslandRulesTests()
        {
            // xUnit makes a new instance for each test, so resetting here makes each test start
            // from a reset engine rather than from what the previous test left.
            Engine.Reset();
            // As in a new process: CIGFirst makes the persistent managers again.
            ((System.Collections.IDictionary)typeof(CIGFirst).GetField("_persistentManagerPrefabsLoaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            // A new empty folder means no saved storage is found, so the game starts as on a first
            // play, with the starting balances that tests such as
            // GoldStandsInForMissingCashOnlyWhereAllowed count from.
            Engine.DataPath = HostSession.NewFolder();
            CIGGameConstants.ServerUrl = HostSession.ServerUrl;
            Host.Scenes.Register();
            SceneManager.LoadScene(Host.Scenes.LoadingScreen);
            // These are the same steps HostSession.Play sends to a separate process, here executed
            // directly. The island is looked up only after the tap and a six-second wait.
            Host.Commands.Execute("wait 3");
            Host.Commands.Execute("tap CIGLoadingScreen.OnPlayClick");
            Host.Commands.Execute("wait 6");
            // The leading slash makes GameObject.Find look for a root object named Island.
            island = GameObject.Find("/Island").GetComponent<IsometricIsland>();
            gameState = island.gameState;
        }

        GameObject Prefab(string name)
        {
            return island.gameobjectManager.GetPrefabWithName(name);
        }

        /// <summary>Removes the scenery the new island has scattered over these cells.</summary>
        void Clear(int u0, int v0, int u1, int v1)
        {
            // The rectangle is inclusive at both ends, for example 8 to 24 by 40 to 47 in the
            // first test. Only tiles with a Scenery component are destroyed, so roads and
            // buildings inside it are left standing.
            for (int v = v0; v <= v1; v++)
            {
                for (int u = u0; u <= u1; u++)
                {
                    GridTile tile = island.grid[u, v].Tile;
                    if (tile != null && tile.GetComponent<Scenery>() != null)
                    {
                        island.builder.DestroyTile(tile);
                    }
                }
            }
        }

        int SceneryCount()
        {
            // Counts tiles carrying CIGScenery; the growth test compares this before and after
            // letting game time pass.
            return island.grid.Tiles.Count(tile => tile.GetComponent<CIGScenery>() != null);
        }

        /// <summary>Places the prefab and finishes its construction at once.</summary>
        T Built<T>(string prefab, int u, int v) where T : Building
        {
            // Construction is finished at once, then a short wait lets the game take a step before
            // the caller reads the building's jobs, power or profit.
            T building = island.builder.BuildAt(Prefab(prefab), new GridIndex(u, v), false, true).GetComponent<T>();
            building.FinishConstruction();
            Host.Commands.Execute("wait 0.1");
            return building;
        }

        void LayRoad(params (int u, int v)[] cells)
        {
            Lay("Road", cells);
        }

        void Lay(string road, params (int u, int v)[] cells)
        {
            // A road is placed like a drag: begin with the road prefab, update once per cell in
            // the order given, then finish. Each test passes neighbouring cells in sequence.
            island.builder.BeginRoad(Prefab(road));
            foreach (var cell in cells)
            {
                island.builder.UpdateRoad(new GridIndex(cell.u, cell.v));
            }
            island.builder.FinishRoad();
        }

        [Fact]
        public void TheCitysPeopleShareTheJobsAndProfitFollowsTheJobsFilledAndThePower()
        {
            Clear(8, 40, 24, 47);
            Built<CIGResidentialBuilding>("house_small", 11, 43);
            CIGCommercialBuilding farm = Built<CIGCommercialBuilding>("farm", 15, 43);
            CIGCommercialBuilding bakery = Built<CIGCommercialBuilding>("bakery", 19, 43);
            // Enumerable.Range(10, 10) gives u = 10 to 19 on row 44, one road running past the
            // house, the farm and the bakery.
            LayRoad(Enumerable.Range(10, 10).Select(u => (u, 44)).ToArray());
            // One small house gives 10 people and 10 homes. The farm and the bakery offer 30 jobs,
            // but with 10 people only 10 of them are filled.
            Assert.Equal((10, 10, 30, 10), (gameState.Population, gameState.Housing, gameState.Jobs, gameState.Employees));
            Assert.Equal(new Currencies("Cash", 30m), farm.Profit);   // 3 of 10 jobs filled
            Assert.False(farm.IsProfitPotentialMaxed);
            Assert.Equal(100, bakery.PowerShortagePercentage);         // it needs 5 power and there is none
            // An unpowered bakery earns nothing, however many of its jobs are filled.
            Assert.True(bakery.Profit.IsEmpty());

            // The windmill supplies the bakery's 5 power, so its shortage drops to 0 and its
            // profit appears.
            Built<CIGPowerBuilding>("windmill", 22, 42);
            Assert.Equal(0, bakery.PowerShortagePercentage);
            Assert.Equal(new Currencies("Cash", 75m), bakery.Profit);  // 6 of 20 jobs filled
        }

        [Fact]
        public void AShopBuildingTellsItsPriceAndAFinishedSchoolItsRoadHappinessAndLevel()
        {
            bool refresh, speedup;
            // The prefab's shop text lists price, size, XP and happiness on newline-separated
            // lines; the two out flags are not checked.
            Assert.Equal("Price: 50 Cash\nSize: 1x1\nXP: 2 XP\nHappiness: 5", Prefab("park").GetComponent<CIGDecoration>().InfoText(out refresh, out speedup));

            Clear(12, 40, 16, 44);
            CIGCommunityBuilding school = Built<CIGCommunityBuilding>("school", 15, 43);
            // With no road touching it, the school's text is only the road warning. The three road
            // cells laid next give it the access that its happiness, level and upgrade price need.
            Assert.Equal("This building needs a road.", school.InfoText(out refresh, out speedup));
            LayRoad((13, 44), (14, 44), (15, 44));
            Assert.Equal("Happiness: 50\nLevel 0 of 5\nUpgrade to level 1: 200 Cash", school.InfoText(out refresh, out speedup));
        }

        [Fact]
        public void AnUpgradeCostsMoreEachLevelAndTakesItsTime()
        {
            Clear(8, 40, 16, 46);
            CIGResidentialBuilding house = Built<CIGResidentialBuilding>("house_small", 11, 43);
            Assert.Equal(new Currencies("Cash", 20m), house.UpgradeCost);   // 100 × 1 / 5 levels
            // The upgrade runs on game time: after 9 seconds the level is still 0, and after 2
            // more (11 in all) it is 1, with housing up from 10 to 11.
            Assert.True(house.StartUpgrade());
            Assert.True(house.IsUpgrading);
            Host.Commands.Execute("wait 9");
            Assert.Equal(0, house.CurrentLevel);
            Host.Commands.Execute("wait 2");
            Assert.Equal((1, 11), (house.CurrentLevel, house.Housing));
            // The next level's cost follows the same rule as before, 100 × 2 / 5 = 40 Cash.
            Assert.Equal(new Currencies("Cash", 40m), house.UpgradeCost);
        }

        [Fact]
        public void TheTradingCenterActivatesOnlyAfterItsLandRoadAndAPoweredWorldBank()
        {
            // Uses the trading center the new island already has. Its blocking reasons are
            // asserted one by one as each is removed: land, road, world bank, then power.
            CIGTradingCenter center = UnityEngine.Object.FindObjectOfType<CIGTradingCenter>();
            string title;
            Assert.Equal("Buy the land around it first.", center.ReasonWhyCantUpgrade(out title));
            CIGExpansions expansions = island.GetComponent<CIGExpansions>();
            // An empty Currencies is passed as the price, so unlocking block (4, 4) spends
            // nothing.
            expansions.UnlockBlock(expansions.GetBlock(4, 4), new Currencies());
            Assert.Equal("This building needs a road.", center.ReasonWhyCantUpgrade(out title));
            LayRoad((43, 48), (44, 48));
            Assert.Equal("Build a world bank first.", center.ReasonWhyCantUpgrade(out title));
            Clear(24, 44, 28, 48);
            Built<CIGWorldBank>("world_bank", 27, 47);
            Assert.False(Prefab("world_bank").GetComponent<CIGWorldBank>().IsBuildable());   // one per city
            Assert.Equal("The world bank needs power.", center.ReasonWhyCantUpgrade(out title));
            Assert.False(center.CanUpgrade);
            // Powering the world bank with a windmill removes the last reason, so CanUpgrade turns
            // true.
            Built<CIGPowerBuilding>("windmill", 22, 42);
            Assert.True(center.CanUpgrade);
        }

        [Fact]
        public void XPRaisesTheLevelAndEachLevelPaysItsReward()
        {
            // 299 XP stops one short of level 3, so the level is 2. One more XP reaches level 3
            // with progress back at 0 and Gold at 12.
            gameState.EarnCurrencies(new Currencies("XP", 299m));
            Assert.Equal(2, gameState.Level);   // 100 XP to level 2, 300 to level 3
            gameState.EarnCurrencies(new Currencies("XP", 1m));
            Assert.Equal((3, 0f), (gameState.Level, gameState.LevelProgress));
            Assert.Equal(12m, gameState.Balance.GetValue("Gold"));

            // Several levels at once: each is reached and paid once, in order.
            var levels = new List<object>();
            // Subscribing only now records just the level changes from the 700 XP. Levels 4 and 5
            // each come once and in order, and Gold goes from 12 to 14.
            gameState.ValueChanged += (key, oldValue, newValue) => { if (key == "Level") levels.Add(newValue); };
            gameState.EarnCurrencies(new Currencies("XP", 700m));
            Assert.Equal(new object[] { 4, 5 }, levels);
            Assert.Equal(14m, gameState.Balance.GetValue("Gold"));
        }

        [Fact]
        public void DoubledSpecialsAreMergedAndTheOfficesPowerFollowsItsLevel()
        {
            // Places a second trading center and exchange office beside the island's own, so
            // CheckAndRemoveDoubleSpecials has doubles to merge. The short waits let Unity finish
            // destroying objects before FindObjectsOfType counts them.
            island.builder.BuildAt(Prefab("trading_center"), new GridIndex(42, 29), false, true);
            island.builder.BuildAt(Prefab("exchange_office"), new GridIndex(52, 59), false, true);
            Host.Commands.Execute("wait 0.1");
            CIGSpecialBuildingsManager.Instance.CheckAndRemoveDoubleSpecials();
            Host.Commands.Execute("wait 0.1");
            Assert.Single(UnityEngine.Object.FindObjectsOfType<CIGTradingCenter>());
            CIGCurrencyExchangeOffice office = UnityEngine.Object.FindObjectsOfType<CIGCurrencyExchangeOffice>().Single();

            // As an office activated before its power was counted.
            typeof(UpgradableBuilding).GetProperty("CurrentLevel").SetValue(office, 1);
            office.FixPowerStats();
            Assert.Equal(75, office.PowerNeeded);
            Assert.True(office.PowerConsumed <= office.PowerNeeded);
        }

        [Fact]
        public void TheOfficeAsksForTheTradingCenterLevelItsUpgradeNeeds()
        {
            CIGCurrencyExchangeOffice office = UnityEngine.Object.FindObjectOfType<CIGCurrencyExchangeOffice>();
            CIGTradingCenter center = UnityEngine.Object.FindObjectOfType<CIGTradingCenter>();
            CIGExpansions expansions = island.GetComponent<CIGExpansions>();
            // Unlocks the office's land for nothing and gives it a road, so the trading center
            // level is the only thing left blocking its upgrade.
            expansions.UnlockBlock(expansions.GetBlock(5, 6), new Currencies());
            LayRoad((52, 68), (53, 68));
            // With both buildings at level 2, the office's next level asks for the trading center
            // at level 3.
            typeof(UpgradableBuilding).GetProperty("CurrentLevel").SetValue(office, 2);
            typeof(UpgradableBuilding).GetProperty("CurrentLevel").SetValue(center, 2);
            string title;
            Assert.Equal("Upgrade the trading center to level 3.", office.ReasonWhyCantUpgrade(out title));

            // With no trading center, OK on the guide only closes it.
            island.builder.DestroyTile(center.Tile);
            // The tutorial's welcome popup is closed first, so the office upgrade's guide is the
            // popup that is open when the green button is tapped.
            Host.Commands.Execute("back");   // the tutorial's welcome
            Host.Commands.Execute("wait 1");
            Assert.True(office.StartUpgrade());
            Host.Commands.Execute("wait 1");
            var exceptions = new List<string>();
            // The log handler is added just before the tap, so only exceptions logged from then on
            // are collected.
            Application.logMessageReceived += (condition, stackTrace, type) => { if (type == LogType.Exception) exceptions.Add(condition); };
            Host.Commands.Execute("tap GenericPopupView.OnGreenButtonClicked");
            Host.Commands.Execute("wait 1");
            Assert.Empty(exceptions);
        }

        [Fact]
        public void TrafficFollowsTheRoadAreaOfEachType()
        {
            // Lays 20 cells of Road on row 44 and 16 of Walkway on row 40, then waits a second for
            // vehicles to appear.
            LayRoad(Enumerable.Range(10, 20).Select(u => (u, 44)).ToArray());
            Lay("Walkway", Enumerable.Range(10, 16).Select(u => (u, 40)).ToArray());
            Host.Commands.Execute("wait 1");
            CIGVehicleManager traffic = island.GetComponent<CIGVehicleManager>();
            // With integer division, 20 / 7 gives 2 cars, or 1 when IsChristmas halves it; road
            // type 1 counts the Road cells.
            int cars = 20 / 7 / (CIGSettings.Instance.IsChristmas ? 2 : 1);   // one a 7 cells, half in the season
            Assert.Equal(cars, traffic.GetStatsForRoadType(1).Registrations.Sum(r => r.Instances.Count));
            // Road type 2 counts the Walkway: 16 cells / 8 gives 2.
            Assert.Equal(2, traffic.GetStatsForRoadType(2).Registrations.Sum(r => r.Instances.Count));   // one a 8 cells
            // Every vehicle found must stand on a grid cell whose tile is a road.
            Assert.All(UnityEngine.Object.FindObjectsOfType<Vehicle>(), vehicle => Assert.NotNull(island.grid[vehicle.CurrentLocationIndex].Tile.GetComponent<Road>()));
        }

        [Fact]
        public void AStationStopsTrainsOnlyWithRailsAlongItsWholeSide()
        {
            Clear(24, 40, 28, 44);
            CIGTrainStation station = Built<CIGTrainStation>("train_station", 27, 43);   // 2 × 3: its east side is 3 cells long
            // Two rails cover only two of the side's three cells, so the station has no stop. The
            // third rail completes the side, and stops appear at both ends, v 41 and v 43.
            Lay("Rail", (28, 43), (28, 42));
            Assert.Empty(station.TrainStops);
            Lay("Rail", (28, 41));
            Assert.Equal(new[] { new GridIndex(28, 41), new GridIndex(28, 43) }, station.TrainStops.Keys.OrderBy(k => k.v));

            // Quitting tears the island down with the station still able to reach its vehicles.
            var exceptions = new List<string>();
            // The handler collects exceptions logged while Engine.Quit tears the scene down.
            Application.logMessageReceived += (condition, stackTrace, type) => { if (type == LogType.Exception) exceptions.Add(condition); };
            Engine.Quit();
            Assert.Empty(exceptions);
        }

        [Fact]
        public void WagonsAddedAfterOthersLeftGetIdsOfTheirOwn()
        {
            Clear(20, 36, 30, 46);
            CIGTrainStation station = Built<CIGTrainStation>("train_station", 27, 43);
            // The rails run north from the station's east side, across row 39, down column 24 and
            // back along row 44, ending next to the first cell so the track closes into a loop.
            Lay("Rail", (28, 43), (28, 42), (28, 41), (28, 40), (28, 39), (27, 39), (26, 39), (25, 39), (24, 39), (24, 40), (24, 41), (24, 42), (24, 43), (24, 44), (25, 44), (26, 44), (27, 44), (28, 44));
            foreach (int level in new[] { 3, 0, 3 })   // three wagons, then one, then three again
            {
                // Each level is held for 4 seconds of game time, so the wagons for it are added or
                // removed before the next level is set.
                typeof(UpgradableBuilding).GetProperty("CurrentLevel").SetValue(station, level);
                Host.Commands.Execute("wait 4");
            }
            Type train = typeof(CIGTrainStation).Assembly.GetType("CIGTrain");
            // CIGTrain is found by name in the game assembly and each WagonId is read by
            // reflection. After the last level 3 there are 4 cars, and no two share an id,
            // including those added after level 0 removed some.
            var ids = UnityEngine.Object.FindObjectsOfType(train).Select(car => train.GetField("WagonId").GetValue(car)).ToList();
            Assert.Equal(4, ids.Count);
            Assert.Equal(ids.Count, ids.Distinct().Count());
        }

        [Fact]
        public void QueuedPopupsOpenInOrderOnceTheyMayAndAFirstRequestGoesAhead()
        {
            Host.Commands.Execute("wait 6");
            PopupManager popups = PopupManager.Instance;
            // Closes any open popups and waits beforehand, so the state machine is back in
            // HUDState before requests are queued.
            popups.CloseRecursive(false);
            // While PopupsMayOpen is false, requests wait in the queue and the HUD stays current.
            // RequestFirstPopup puts the shop ahead of the two earlier requests, so closing each
            // in turn shows shop, settings, road selection, then the HUD again.
            popups.PopupsMayOpen = false;
            popups.RequestPopup<SettingsPopupState>(null);
            popups.RequestPopup<RoadSelectionPopupState>(null);
            popups.RequestFirstPopup<ShopPopupState>(null);
            Assert.IsType<HUDState>(popups.fsm.CurrentState);
            popups.PopupsMayOpen = true;
            var opened = new List<State>();
            for (int i = 0; i < 3; i++)
            {
                opened.Add(popups.fsm.CurrentState);
                ((PopupBaseState)popups.fsm.CurrentState).ClosePopup();
                Host.Commands.Execute("wait 1");
            }
            Assert.Equal(new[] { typeof(ShopPopupState), typeof(SettingsPopupState), typeof(RoadSelectionPopupState) }, opened.Select(state => state.GetType()));
            Assert.IsType<HUDState>(popups.fsm.CurrentState);

            // What waited while the queue was suppressed opens once it is lifted.
            popups.PopupsMayOpen = false;
            // With SuppressQueue set, the queued settings popup stays closed even after
            // PopupsMayOpen turns true. It opens only once the suppression is lifted.
            popups.SuppressQueue = true;
            popups.RequestPopup<SettingsPopupState>(null);
            popups.PopupsMayOpen = true;
            Assert.IsType<HUDState>(popups.fsm.CurrentState);
            popups.SuppressQueue = false;
            Assert.IsType<SettingsPopupState>(popups.fsm.CurrentState);
        }

        [Fact]
        public void TheChristmasGiftBalloonFollowsTheChristmasGifts()
        {
            CIGAchievementManager achievements = island.GetComponent<CIGAchievementManager>();
            // Turns citizen gifts off and Christmas gifts on, so the balloon's availability can
            // follow only the Christmas gifts.
            achievements.CitizenGifts.IsActive = false;
            achievements.ChristmasGifts.IsActive = true;
            Assert.True(UnityEngine.Object.FindObjectOfType<CIGFeedbackManager>().ChristmasGiftBalloon.IsAvailable);
        }

        [Fact]
        public void LeavingTheIslandLetsGoOfTheChristmasSettingAndTheWebService()
        {
            // Reloading the loading screen destroys the island's objects.
            SceneManager.LoadScene(Host.Scenes.LoadingScreen);
            Host.Commands.Execute("wait 1");
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            foreach (var handlers in new[] { typeof(CIGSettings).GetField("ChristmasSettingChanged", flags).GetValue(CIGSettings.Instance), typeof(CIGWebService).GetField("_pullRequestCompleted", flags).GetValue(CIGWebService.Instance) })
            {
                // A destroyed UnityEngine.Object compares equal to null, so a handler whose target
                // is destroyed but still subscribed fails the check. A null delegate field counts
                // as having no handlers.
                Assert.DoesNotContain(((Delegate)handlers)?.GetInvocationList() ?? new Delegate[0], handler => handler.Target is UnityEngine.Object target && target == null);
            }
        }

        [Fact]
        public void EachLevelOfAnAchievementPaysOnceWhenItsTargetIsReached()
        {
            AchievementDefinition buildings = island.GetComponent<CIGAchievementManager>().Buildings;
            decimal cash = gameState.Balance.GetValue("Cash");
            // 4 buildings pay nothing. The fifth reaches the first level and pays once. 4 more
            // make 9, which reaches no further level, so cash stays and the level stays 1.
            buildings.Add(4);
            Assert.Equal(cash, gameState.Balance.GetValue("Cash"));
            buildings.Add(1);   // 5 buildings: the first level, 1,000 cash
            Assert.Equal(cash + 1000m, gameState.Balance.GetValue("Cash"));
            buildings.Add(4);
            Assert.Equal(cash + 1000m, gameState.Balance.GetValue("Cash"));
            Assert.Equal(1, buildings.Level);
        }

        [Fact]
        public void ASaleJoinsAnotherWithTheEarlierExpiry()
        {
            DateTime soon = DateTime.UtcNow.AddHours(2);
            var goldSale = new CIGSaleManager.Sale(soon, CIGSaleManager.Sale.GoldSaleType);
            // The combined sale has every flag from both sales and the earlier of the two
            // expiries. Combining with an empty Sale returns the same instance unchanged.
            var combined = goldSale.Combine(new CIGSaleManager.Sale(soon.AddHours(1), "cash,expansions"));
            Assert.True(combined.Gold && combined.Cash && combined.Expansions && !combined.Private);
            Assert.Equal(soon, combined.Expiration);
            Assert.Same(goldSale, goldSale.Combine(new CIGSaleManager.Sale()));
            Assert.True(new CIGSaleManager.Sale(CIGSaleManager.Sale.PrivateSaleType).Gold);   // a private sale is a cash and gold sale
        }

        [Fact]
        public void TheFirstPrivateSaleComesAtLevel12AfterTheTutorialAndLasts36Hours()
        {
            // Level 12 alone gives no private sale while the tutorial runs. After quitting the
            // tutorial, the change to level 13 starts one.
            gameState.SetValue("Level", 12);
            Assert.False(CIGSaleManager.Instance.CurrentSale.Private);   // the tutorial is not done
            island.GetComponent<CIGTutorialManager>().QuitTutorial();
            gameState.SetValue("Level", 13);
            CIGSaleManager.Sale sale = CIGSaleManager.Instance.CurrentSale;
            Assert.True(sale.Private);
            // The range leaves a tenth of an hour for the time between the sale starting and this
            // check.
            Assert.InRange((sale.Expiration - DateTime.UtcNow).TotalHours, 35.9, 36);
        }

        [Fact]
        public void AnErrorTheGameLogsIsPostedToTheCrashReports()
        {
            string error = "Test error " + System.Guid.NewGuid().ToString("N");
            Debug.LogError(error);
            Host.Commands.Execute("wait 1");
            Assert.Contains(error, HostSession.Get("/cig2-loc/error.php"));
        }

        [Fact]
        public void AGraphicsErrorIsReportedToTheServerWithTheNextPull()
        {
            Debug.LogError("[EGL] eglSwapBuffers failed");
            Host.Commands.Execute("wait 2");
            long id = CIGWebService.Instance.UserId;
            var user = System.Text.Json.JsonDocument.Parse(HostSession.Get("/users")).RootElement.EnumerateArray().Single(u => u.GetProperty("user_id").GetInt64() == id);
            Assert.Equal(1, user.GetProperty("egl_errors").GetInt32());
        }

        [Fact]
        public void OnlyAPaidPackOfTheShopIsGiven()
        {
            CIG.TROTOStoreProduct Pack(string category)
            {
                // Each pack differs only in its category; the price and the 20 gold are the same
                // for all three.
                return new CIG.TROTOStoreProduct(new System.Collections.Generic.Dictionary<string, object> { { "identifier", "pack_" + category }, { "price", "1" }, { "gold_value", "20" }, { "category", category } });
            }
            CIG.PurchaseHandler purchases = CIGStoreManager.Instance.PurchaseHandler;
            var given = new List<bool>();
            // PayNextPurchase pays only the purchase that follows it. The shop pack is unpaid and
            // the offerwall pack is paid but not from the shop, so only shopSale is given, and its
            // 20 Gold on top of 10 makes 30.
            purchases.Purchase(Pack("shop"), given.Add);                 // not paid
            UnityEngine.Purchasing.StoreBilling.PayNextPurchase();
            purchases.Purchase(Pack("shopSale"), given.Add);
            UnityEngine.Purchasing.StoreBilling.PayNextPurchase();
            purchases.Purchase(Pack("offerwall"), given.Add);            // paid, but no shop pack
            Host.Commands.Execute("wait 0.1");
            Assert.Equal(new[] { false, true, false }, given);
            Assert.Equal(30m, gameState.Balance.GetValue("Gold"));
        }

        [Fact]
        public void TilesStandOnlyOnFreeOpenLandOfTheirType()
        {
            Clear(8, 32, 16, 46);
            GameObject house = Prefab("house_small");
            // The first house stands. A second at the same cell is refused because the cell is
            // taken; the other two refusals fail on land type and on a locked block.
            Assert.NotNull(island.builder.BuildAt(house, new GridIndex(11, 43), false, false));
            Assert.Null(island.builder.BuildAt(house, new GridIndex(11, 43), false, false));   // taken
            Assert.Null(island.builder.BuildAt(house, new GridIndex(13, 42), false, false));   // partly on road land
            Assert.Null(island.builder.BuildAt(house, new GridIndex(11, 35), false, false));   // a locked block

            // A road tile needs at least two road cells and no building land.
            GameObject bridge = ((CIGBuilder)island.builder).bridgePrefab;
            // The bridge fits at (15, 44) on the row of road land but not one row down and two
            // cells west.
            Assert.NotNull(island.builder.BuildAt(bridge, new GridIndex(15, 44), false, false));
            Assert.Null(island.builder.BuildAt(bridge, new GridIndex(13, 45), false, false));
        }

        [Fact]
        public void PastMaxFacilitiesTheFixedGoldPriceHoldsAndEachGoldBuildingOwnedAddsAPenalty()
        {
            Clear(8, 40, 16, 46);
            CIGBuilding house = Prefab("house_small").GetComponent<CIGBuilding>();
            // Setting the prefab's maxFacilities to 1 means the one house built next reaches the
            // limit, after which its price switches from 100 Cash to 5 Gold.
            house.maxFacilities = 1;
            Assert.Equal(new Currencies("Cash", 100m), house.PurchasePrice);
            island.builder.BuildAt(house.gameObject, new GridIndex(11, 43), false, false);
            Assert.Equal(new Currencies("Gold", 5m), house.PurchasePrice);

            CIGBuilding statue = Prefab("statue").GetComponent<CIGBuilding>();
            Assert.Equal(new Currencies("Gold", 3m), statue.PurchasePrice);
            // With a statue owned, the next statue's gold price rises from 3 to 5 Gold.
            island.builder.BuildAt(statue.gameObject, new GridIndex(15, 43), false, false);
            Assert.Equal(new Currencies("Gold", 5m), statue.PurchasePrice);
        }

        [Fact]
        public void GoldStandsInForMissingCashOnlyWhereAllowed()
        {
            bool? paid = null;
            Currencies spent = null;
            // Without gold allowed, the popup for missing cash shows no buy options. Closing it
            // reports not paid and leaves the 20,000 Cash untouched.
            gameState.SpendCurrencies(new Currencies("Cash", 30000m), false, (ok, what) => { paid = ok; spent = what; });
            MoreCashGoldPopupView view = MoreCashGoldPopupView.Instance;
            Assert.True(view.gameObject.activeSelf);
            Assert.Empty(view.Grid.GetComponentsInChildren<BuyMoreCurrencyButton>());
            view.OnCloseClicked();
            Assert.False(paid);
            Assert.Equal(20000m, gameState.Balance.GetValue("Cash"));

            // With gold allowed, the 40,000 missing Cash is offered for 2 Gold. Accepting spends
            // all 20,000 Cash plus 2 Gold, leaving 0 Cash and 8 Gold.
            gameState.SpendCurrencies(new Currencies("Cash", 60000m), true, (ok, what) => { paid = ok; spent = what; });
            Host.Commands.Execute("wait 0.1");
            BuyMoreCurrencyButton option = view.Grid.GetComponentsInChildren<BuyMoreCurrencyButton>().Single();
            Assert.Equal(new Currencies("Gold", 2m), option.Data.Currency);
            option.OnButtonClicked();
            Assert.True(paid);
            Assert.Equal(new Currencies("Cash", 20000m, "Gold", 2m), spent);
            Assert.Equal(0m, gameState.Balance.GetValue("Cash"));
            Assert.Equal(8m, gameState.Balance.GetValue("Gold"));
        }

        [Fact]
        public void AShopOfGivenBuildingsListsThemInTheirOrderUnderItsTitle()
        {
            Host.Commands.Execute("wait 1");
            PopupManager.Instance.CloseRecursive();
            // The key "shop_power" gives the title "Power", and the items follow the list's order,
            // not the shop's own order.
            PopupManager.Instance.OpenShopWithBuildings("shop_power", new List<string> { "statue", "house_small" });
            Host.Commands.Execute("wait 1");
            ShopItemsPopupView view = (ShopItemsPopupView)PopupManager.Instance.fsm.CurrentState.View;
            Assert.Equal("Power", view.TitleLabel.text);
            Assert.Equal(new[] { "statue", "house_small" }, view.GetComponentsInChildren<ShopItem>().Select(item => ((CIGBuilding)item.Item).name));
        }

        [Fact]
        public void SceneryGrowsAPiecePerFourHoursAwayAndAtMostFive()
        {
            int before = SceneryCount();
            // The timestamp is UTC in yyyyMMddHHmmss form. Nine hours away grow two pieces (9 / 4
            // rounded down), and the 25-second wait gives the game time to place them.
            gameState.SetValue(CIGSceneryManager.SceneryTimestampKey, DateTime.UtcNow.AddHours(-9).ToString("yyyyMMddHHmmss"));
            Host.Commands.Execute("wait 25");
            Assert.Equal(before + 2, SceneryCount());

            // 40 hours would give 10 pieces, but at most 5 grow, so the count ends 2 + 5 = 7 above
            // the start.
            gameState.SetValue(CIGSceneryManager.SceneryTimestampKey, DateTime.UtcNow.AddHours(-40).ToString("yyyyMMddHHmmss"));
            Host.Commands.Execute("wait 300");
            Assert.Equal(before + 7, SceneryCount());
        }

        [Fact]
        public void TheBuildScriptPlacesEveryBuildingForFree()
        {
            // Clearing the whole grid removes all scenery, so the script has room for every
            // prefab. The special buildings stay and are counted in placed.
            Clear(0, 0, island.grid.Size.u - 1, island.grid.Size.v - 1);
            CityIsland city = island.GetComponent<CityIsland>();
            int prefabs = city.residential.Length + city.commercial.Length + city.decoration.Length + city.community.Length + city.power.Length;
            int placed = island.grid.Tiles.Count(tile => tile.GetComponent<CIGBuilding>() != null);   // the special buildings
            city.StartBuildScript();
            for (int i = 0; i < 4; i++)
            {
                Host.Commands.Execute("wait 30");   // at frame steps: it places a building every few frames
            }
            city.StopBuildScript();
            // Each prefab of the five lists must have been placed once, next to the special
            // buildings, and at least one road laid.
            Assert.Equal(placed + prefabs, island.grid.Tiles.Count(tile => tile.GetComponent<CIGBuilding>() != null));
            Assert.Contains(island.grid.Tiles, tile => tile.GetComponent<Road>() != null);
            // Nothing was paid (the XP may have brought level and achievement rewards).
            Assert.True(gameState.Balance.GetValue("Cash") >= 20000m && gameState.Balance.GetValue("Gold") >= 10m);
        }

        [Fact]
        public void TheAdCodeReadsTheAppThePlayerAndTheServerSettingsAndMutesAndCountsVideosThroughTheGameInterface()
        {
            IXBERO.Core.IGameInterface game = IXBERO.Core.ServiceLocator.Find<IXBERO.Core.IGameInterface>();
            IXBERO.Core.IAppInfo app = IXBERO.Core.ServiceLocator.Find<IXBERO.Core.IAppInfo>();
            // The app id, version and build number are read through the service locator's
            // IAppInfo, as the ad code sees them.
            Assert.Equal((CIGGameConstants.PackageName, "1.2.9", 21208), (app.GetApplicationId(), app.GetApplicationVersion(), app.GetApplicationBuildNumber()));

            CIGWebService web = CIGWebService.Instance;
            Assert.True(game.IsWebServiceAvailable());
            Assert.Equal(8, game.GetUserKey().Length);
            // The game interface must return the web service's own user id, 8-character key and
            // the same properties object.
            Assert.Equal((web.UserId, web.UserKey), (game.GetUserId(), game.GetUserKey()));
            Assert.Same(web.Properties, game.GetServerSettings());
            Assert.IsType<LanvoRix.Ads.AdMobProvider>(game.GetProviders<LanvoRix.Ads.IInterstitialProvider>().Single());
            Assert.Equal(2, game.GetProviders<LanvoRix.Ads.IVideoProvider>().Count());

            // 61 seconds of game time count as 1 whole minute played.
            Host.Commands.Execute("wait 61");
            Assert.Equal(1, game.GetTotalMinutesPlayed());

            game.MuteAudio();
            Assert.True(CIGAudioManager.Instance.Muted);
            game.RestoreAudio();
            Assert.False(CIGAudioManager.Instance.Muted);
            int watched = Singleton<LanvoRix.Ads.VideoRewards2Manager>.Instance.VideosRewardsThisTimespan;
            ((GameInterface)game).AddVideoWatched();
            Assert.Equal(watched + 1, Singleton<LanvoRix.Ads.VideoRewards2Manager>.Instance.VideosRewardsThisTimespan);
        }
    }
}
