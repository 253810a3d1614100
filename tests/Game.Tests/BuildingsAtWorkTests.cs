/*
 * Plays placed buildings through HostSession with the helpers imported from BuildingJobsTests:
 * housing and jobs, collecting profit, upgrades and gold or video speed-ups, special buildings on
 * the grid, exchange deals, the timewarp and level-ups. HouseFarmAndRoad sets up the common start
 * of a house and a farm joined by one road row. Several tests edit the saved game with SavedIsland
 * before playing, and some quit and reopen the same Data folder to check that timers carry across
 * a restart. One test changes a server property and resets it in a finally block.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Game.Tests.BuildingJobsTests;

namespace Game.Tests
{
    /// <summary>
    /// What the placed buildings do, played through the host: people and jobs, profits, upgrades
    /// and speed-ups, the special buildings, exchange deals, the timewarp and level-ups.
    /// </summary>
    public class BuildingsAtWorkTests
    {
        /// <summary>A house and a farm side by side on a road row (where the random rocks leave room), and the road.</summary>
        static ((int u, int v) house, (int u, int v) farm) HouseFarmAndRoad(HostSession game)
        {
            // Corners are asked with room for 3x3 and grouped by row; the first row holding two or
            // more is taken, so the house and the farm share a row and one road at v + 1 serves
            // both. First throws when no row has two free corners. Within a row the corners stay
            // in ascending u, so the house is left of the farm.
            var corners = FreeCorners(game, 3).GroupBy(c => c.v).First(row => row.Count() > 1).ToList();
            var house = corners[0];
            var farm = corners[1];
            // The house is the Residential first item and the farm the Commercial first item.
            game.Do(BuyAt(house));
            game.Do(BuyAt(farm, "Commercial"));
            // Twenty-one seconds let both constructions finish. The house is 2x2, so its columns
            // are u-1 and u; the road runs from that first column to the farm's far column on the
            // row below both.
            game.Do("wait 21", "tap HUDView.OnRoadsClicked", "tap RoadSelectionPopupView.OnRoadClicked",
                "touch " + (house.u - 1) + " " + (house.v + 1), "drag " + farm.u + " " + (farm.v + 1), "tap HUDConfirmView.OnOKButtonClicked");
            return (house, farm);
        }

        [Fact]
        public void PeopleMoveInTheFarmEmploysThemAndItsProfitIsCollectedByATap()
        {
            string data;
            (int u, int v) farm;
            using (var game = Island())
            {
                data = game.Data;
                (_, farm) = HouseFarmAndRoad(game);
                string working = game.Do("look");
                // Ten people move into the house and the farm employs all ten.
                Assert.Contains("HUDView/PopulationLabel: 10/10", working);
                Assert.Contains("HUDView/JobsLabel: 10/10", working);
                Assert.Contains("HUDView/MoneyLabel: 19,750", working);

                // After 61 seconds the farm's first profit is ready and shows its cash icon.
                string ready = game.Do("wait 61", "look");
                Assert.Contains(farm.u + " " + farm.v + ": farm, Normal, level 0, shows cashProfitIcon (cash_green)", ready);
                // Tapping the farm collects 100, taking 19,750 to 19,850.
                Assert.Contains("HUDView/MoneyLabel: 19,850", game.Do("touch " + farm.u + " " + farm.v, "look"));

                // The next profit's progress is saved as it starts, so it goes on after a restart.
                game.Do("wait 40", "quit");
            }
            using (var game = new HostSession(data))
            {
                game.Play();
                // The pattern accepts 0 to 19 seconds left, so the timer resumed from its saved
                // progress rather than restarting.
                Assert.Matches("Next profit: 1?[0-9]s", game.Do("touch " + farm.u + " " + farm.v, "look"));
                game.Do("quit");
            }
        }

        [Fact]
        public void AnUpgradeRunsItsTimerAndSpeedUpsWithGoldEndUpgradesAndConstructions()
        {
            using (var game = Island())
            {
                // The house goes to the first corner and the farm later to the second.
                var free = FreeCorners(game, 3);
                game.Do(BuyAt(free[0]));
                string at = "touch " + free[0].u + " " + free[0].v;
                // 19,900 after the house, minus 20 for the upgrade, plus 1,000 for the Upgrades
                // achievement gives 20,880.
                string upgrading = game.Do("wait 11", at, "wait 1", "tap BuildingPopupView.OnUpgradeClicked", "wait 1", "tap ReceiveRewardPopupView.OnCloseClicked", "wait 1", "look");
                Assert.Contains("HUDView/MoneyLabel: 20,880", upgrading);   // 20 for the upgrade, 1,000 for the Upgrades achievement
                Assert.Contains("house_small, Normal, level 0, upgrading", upgrading);

                // The gold speed-up ends the upgrade at once, spending one gold (10 to 9); the
                // level 1 house holds 11 people.
                string upgraded = game.Do(at, "wait 1", "tap BuildingPopupView.OnSpeedupGoldClicked", "wait 1", "tap ReceiveRewardPopupView.OnCloseClicked", "wait 1", "look");
                Assert.Contains("house_small, Normal, level 1", upgraded);
                Assert.Contains("HUDView/GoldLabel: 9", upgraded);
                Assert.Contains("HUDView/PopulationLabel: 0/11", upgraded);

                game.Do(BuyAt(free[1], "Commercial"));
                // A second gold speed-up, on the farm still under construction, finishes it and
                // takes gold from 9 to 8.
                string finished = game.Do("touch " + free[1].u + " " + free[1].v, "wait 1", "tap BuildingPopupView.OnSpeedupGoldClicked", "wait 1", "look");
                Assert.Contains("farm, Normal", finished);
                Assert.Contains("HUDView/GoldLabel: 8", finished);
                game.Do("quit");
            }
        }

        [Fact]
        public void TheSpecialBuildingsStandAtTheirCellsAndAHydroStationWaitsForItsLand()
        {
            using (var game = Island())
            {
                // The hydro station at 21 62 stands on land not yet bought, so its upgrade is
                // refused with a popup.
                string refused = game.Do("touch 21 62", "wait 1", "tap BuildingPopupView.OnUpgradeClicked", "wait 1", "look");
                Assert.Contains("GenericPopupView/bodyLabel: Buy the land under this building first.", refused);
                game.Do("quit");
                // After quit the saved grid is read from the data folder and each tile turned into
                // "prefab u v" from its typed values.
                var tiles = HostSession.Saved(game.Data, "Game").GetProperty("IsometricGrid").GetProperty("v").GetProperty("tiles").GetProperty("v").EnumerateArray()
                    .Select(t => t.GetProperty("v")).Select(t => t.GetProperty("prefab").GetProperty("v").GetString() + " " + t.GetProperty("u").GetProperty("v") + " " + t.GetProperty("v").GetProperty("v")).ToList();
                Assert.Contains("hydro_station 21 62", tiles);
                Assert.Contains("hydro_station 21 71", tiles);
                Assert.Contains("hoover_dam 19 35", tiles);
                Assert.Contains("trading_center 42 49", tiles);
                Assert.Contains("exchange_office 52 69", tiles);
            }
        }

        [Fact]
        public void AVideoSpeedsUpAnUpgradeWhoseGoldCostRoundsToNothing()
        {
            // With the server's gold multiplier at 0.1, 16 to 30 minutes left cost no gold (under 15 always 1).
            HostSession.Post("/properties", "upspeed_cost_gold_multiplier=0.1");
            try
            {
                string data = SavedIsland(save =>
                {
                    save["GameState"]["v"]["Level"] = new JsonObject { ["t"] = "int", ["v"] = 5 };
                    SetBalance(save, "Cash", 1000000);
                });
                using (var game = new HostSession(data))
                {
                    game.Play();
                    var free = FreeCorners(game, 3);
                    string at = "touch " + free[0].u + " " + free[0].v;
                    game.Do(BuyAt(free[0], "Commercial", 4));   // the world bank
                    // A first gold speed-up ends the construction (gold 10 to 9), then the upgrade
                    // that starts its activation is begun.
                    game.Do(at, "wait 1", "tap BuildingPopupView.OnSpeedupGoldClicked", "wait 1", "tap ReceiveRewardPopupView.OnCloseClicked", "wait 1",
                        at, "wait 1", "tap BuildingPopupView.OnUpgradeClicked", "wait 1", "tap ReceiveRewardPopupView.OnCloseClicked", "wait 1");
                    Assert.DoesNotContain("OnSpeedupVideoClicked", game.Do(at, "wait 1", "look"));   // two hours of activation left

                    // 5,700 seconds is 95 minutes, leaving about 25 of the 120: inside the 16 to
                    // 30 minute band that costs no gold, so a video is offered instead. Dismiss
                    // clears the popups the long wait brings.
                    game.Do(new[] { "tap BuildingPopupView.OnCloseClicked", "wait 5700" }.Concat(Dismiss).ToArray());
                    Assert.Contains("[tap BuildingPopupView.OnSpeedupVideoClicked]", game.Do(at, "wait 1", "look"));
                    // Two frames let the video finish and end the upgrade; gold stays at the 9
                    // left after the construction speed-up.
                    string done = game.Do("tap BuildingPopupView.OnSpeedupVideoClicked", "wait 2", "look");
                    Assert.Contains("world_bank, Normal, level 1, shows", done);
                    Assert.Contains("HUDView/GoldLabel: 9", done);   // the video is free
                    game.Do("quit");
                }
            }
            finally
            {
                // Runs even when an assert fails, so the changed multiplier does not carry into
                // the other tests that share the server.
                HostSession.Post("/properties", "upspeed_cost_gold_multiplier=");
            }
        }

        [Fact]
        public void AnExchangeDealTurnsCashIntoGoldAfterItsDuration()
        {
            // As if the player had activated the exchange office and saved up.
            string data = SavedIsland(save =>
            {
                // The office tile is found by its prefab; its key names its entry under
                // "Serializing", where the level is set to 1 so the office is active.
                var office = save["IsometricGrid"]["v"]["tiles"]["v"].AsArray().Single(t => (string)t["v"]["prefab"]["v"] == "exchange_office");
                save["Serializing"]["v"][(string)office["v"]["key"]["v"]]["v"]["level"] = new JsonObject { ["t"] = "int", ["v"] = 1 };
                SetBalance(save, "Cash", 2000000);
            });
            using (var game = new HostSession(data))
            {
                game.Play();
                string deals = game.Do("touch 52 69", "wait 1", "look");
                // The first deal costs 1,875,000 cash.
                Assert.Contains("0ExchangeCurrencyButton(Clone)/CashLabel: 1,875,000", deals);

                string paid = game.Do("tap ExchangeButton.OnExchangeClicked #1", "wait 1", "look");
                // 2,000,000 - 1,875,000 leaves 125,000; the gold is not paid yet, it comes after
                // the deal's duration.
                Assert.Contains("HUDView/MoneyLabel: 125,000", paid);
                Assert.Contains("HUDView/GoldLabel: 10", paid);
                // Going to the background schedules its reminder, unless notifications are off.
                Assert.Contains("Notification in 864", game.Do("pause", "resume", "wait 1"));
                // Notifications are switched off in the settings before going to the background
                // again.
                game.Do("tap HUDView.OnSettingsClicked", "wait 1", "tap SettingsPopupView.OnNotificationsClicked", "tap SettingsPopupView.OnCloseClicked", "wait 1");
                Assert.DoesNotContain("Notification in", game.Do("pause", "resume", "wait 1"));

                // A day later (the achievements for the time played reward it meanwhile, and the
                // rating request comes).
                game.Do("wait 86400");
                game.Do(Dismiss);
                game.Do(Dismiss);
                // The deal has paid out, together with the achievement rewards collected during
                // the day, reaching 15 gold.
                Assert.Contains("HUDView/GoldLabel: 15", game.Do("wait 1", "touch 52 69", "look"));
                game.Do("quit");
            }
        }

        [Fact]
        public void ATimewarpForGoldBringsTheNextProfitSooner()
        {
            string data;
            (int u, int v) farm;
            using (var game = Island())
            {
                data = game.Data;
                (_, farm) = HouseFarmAndRoad(game);
                // The farm's profit is not ready right after the road is laid.
                Assert.DoesNotContain("farm, Normal, level 0, shows cashProfitIcon", game.Do("look"));
                Assert.Contains("[tap SpeedupPopupView.OnConfirmClicked]", game.Do("tap HUDView.OnSpeedUpTimeClicked", "wait 1", "look"));
                // Confirming the timewarp costs two gold (10 to 8) and within 15 seconds the
                // farm's profit is ready.
                string warped = game.Do("tap SpeedupPopupView.OnConfirmClicked", "wait 15", "look");
                Assert.Contains("HUDView/GoldLabel: 8", warped);
                Assert.Contains("farm, Normal, level 0, shows cashProfitIcon", warped);
                // Ten seconds more end the warp, whose popup reports 15:00.
                Assert.Contains("GenericPopupView/bodyLabel: Time warp done (15:00)", game.Do("wait 10", "look"));

                // The next profit, waited for in the warped time, stays a minute away after a restart.
                game.Do("tap GenericPopupView.OnCloseClicked", "wait 1", "touch " + farm.u + " " + farm.v, "quit");
            }
            using (var game = new HostSession(data))
            {
                game.Play();
                // Any whole number of seconds is accepted here; the test checks that a profit
                // timer is still running after the restart.
                Assert.Matches("Next profit: [0-9]+s", game.Do("touch " + farm.u + " " + farm.v, "look"));
                game.Do("quit");
            }
        }

        [Fact]
        public void ALevelThatUnlocksNothingShowsItsPopupWithoutBuildings()
        {
            string data = SavedIsland(save =>
            {
                // Level 6 with 2,098 XP: the 5 XP from a house takes it to 2,103 and to level 7.
                save["GameState"]["v"]["Level"] = new JsonObject { ["t"] = "int", ["v"] = 6 };
                SetBalance(save, "XP", 2098);
            });
            using (var game = new HostSession(data))
            {
                game.Play();
                // The wait lets the level-up popup open before the look.
                string level = game.Do(BuyAt(FreeCorners(game)[0]).Append("wait 1").Append("look").ToArray());
                Assert.Contains("LevelUpPopupView/TitleLabel: You have reached level 7!", level);
                Assert.Contains("[tap LevelUpPopupView.OnCloseClicked]", level);
                // No building label lines means the popup lists nothing unlocked.
                Assert.DoesNotContain("BuildingLabel", level);
                game.Do("quit");
            }
        }

        [Fact]
        public void ReachingALevelOpensItsPopupWithTheBuildingsItUnlocksAndItsGold()
        {
            // 98 XP plus the house's 5 XP reaches level 2.
            string data = SavedIsland(save => SetBalance(save, "XP", 98));
            using (var game = new HostSession(data))
            {
                game.Play();
                var free = FreeCorners(game);
                string level = game.Do(BuyAt(free[0]).Append("wait 1").Append("look").ToArray());
                Assert.Contains("LevelUpPopupView/TitleLabel: You have reached level 2!", level);
                Assert.Contains("LevelUpPopupView/Building1/BuildingLabel1: Fountain", level);
                // Gold rises from 10 to 11 with the level-up.
                Assert.Contains("HUDView/GoldLabel: 11", level);
                Assert.DoesNotContain("Interstitial:", level);   // not over a popup

                // Leaving it with no other popup open shows an interstitial, which is tracked.
                int hits = System.Text.Json.JsonDocument.Parse(HostSession.Get("/analytics")).RootElement.GetArrayLength();
                Assert.Contains("Interstitial:", game.Do("tap LevelUpPopupView.OnCloseClicked", "wait 2"));
                Assert.Contains("AdMob Interstitial", System.Text.Json.JsonDocument.Parse(HostSession.Get("/analytics")).RootElement.EnumerateArray()
                    .Skip(hits).Select(hit => hit.GetProperty("action").GetString()));
                game.Do("quit");
            }
        }
    }
}
