/*
 * Drives the game through HostSession command scripts ("tap", "touch", "drag", "wait", "look",
 * "quit") and asserts on the text a "look" returns, for building the city: placing, roads,
 * relocating, demolishing, rocks, land blocks, panning and hiding. The static helpers here are
 * also imported by the other test classes: BuyAt makes the shop-and-place commands, Cells and
 * FreeCorners read grid cells out of look text, Island opens a new game past the tutorial, and
 * SavedIsland with SetBalance edits the saved JSON before a second start. Each test ends its
 * session with "quit" inside a using block; tests that restart keep the first session's Data
 * folder and hand it to a new HostSession.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Building the city, played through the host: shop and place a house, roads, relocate,
    /// demolish, rocks, buying land, the "you need more" popup, hiding the buildings.
    /// </summary>
    public class BuildingJobsTests
    {
        /// <summary>Buys the shop's item (the first by default) and drags it so its far corner is at the cell.</summary>
        internal static string[] BuyAt((int u, int v) cell, string shop = "Residential", int item = 1)
        {
            // The six commands run in this order: open the shop, pick the category, pick the item
            // by its place in the list ("#1" is the first), confirm the build, drag the preview so
            // its far corner lands on the cell, then confirm the placement.
            return new[]
            {
                "tap HUDView.OnShopClicked", "tap ShopPopupView.On" + shop + "Clicked", "tap ShopItem.OnClicked #" + item,
                "tap BuyBuildingPopupView.OnBuildClicked", "drag " + cell.u + " " + cell.v, "tap HUDConfirmView.OnOKButtonClicked",
            };
        }

        /// <summary>
        /// Far corners on the open blocks (u 10 to 29) where a building of that size fits (building
        /// land, a road row below) and that no rock, tree or sign shown by look covers.
        /// </summary>
        internal static List<(int u, int v)> FreeCorners(HostSession game, int size = 2)
        {
            // The pattern \w+ matches any tile name, so every tile line the look lists counts as
            // taken, whatever it is.
            var taken = Cells(game.Do("look"), @"\w+");
            // Rows v 43 and 47 come first in the outer loop, so the result runs row by row from
            // left to right, ten candidates at most. A corner (u, v) covers columns u-size+1 to u
            // and rows v-size+1 to v; u - size >= 9 keeps that span on column 10 or above, so with
            // size 2 corner (11, 43) covers 10..11 by 42..43, while with size 3 the same corner is
            // dropped (11 - 3 = 8).
            return (from v in new[] { 43, 47 } from u in new[] { 11, 15, 19, 23, 27 }
                    where u - size >= 9 && !taken.Any(c => c.u <= u && c.u > u - size && c.v <= v && c.v > v - size)
                    select (u, v)).ToList();
        }

        /// <summary>Closes the popups that come with time: achievement rewards and the rating request (no).</summary>
        internal static readonly string[] Dismiss =
        {
            "tap ReceiveRewardPopupView.OnCloseClicked", "tap GenericPopupView.OnRedButtonClicked", "wait 1",
            "tap ReceiveRewardPopupView.OnCloseClicked", "tap GenericPopupView.OnRedButtonClicked", "wait 1",
        };

        /// <summary>
        /// A new island played (the tutorial skipped) and quit, its saved game then changed as if the
        /// player had played on; returns its data folder.
        /// </summary>
        internal static string SavedIsland(Action<JsonNode> edit)
        {
            // Declared outside the using block so the folder path stays readable after the session
            // is disposed.
            string data;
            using (var game = Island())
            {
                data = game.Data;
                // The save file is read only after this session has quit and been disposed, so the
                // edit works on what the game wrote.
                game.Do("quit");
            }
            string file = Path.Combine(data, "StorageGame.json");
            // Every saved value is wrapped as an object with a type "t" and a value "v", which is
            // why the callback receives root["v"] and edits go through ["v"] at each level.
            JsonNode root = JsonNode.Parse(File.ReadAllText(file));
            edit(root["v"]);
            // Written back as compact JSON over the same file; the next HostSession given this
            // folder starts from the edited game.
            File.WriteAllText(file, root.ToJsonString());
            return data;
        }

        internal static void SetBalance(JsonNode game, string currency, int amount)
        {
            // The balance entry for the currency is replaced whole (or added) as a "decimal" typed
            // node whose value is the number as a string, for example Cash 50 becomes
            // {"t":"decimal","v":"50"}.
            game["GameState"]["v"]["Balance"]["v"][currency] = new JsonObject { ["t"] = "decimal", ["v"] = amount.ToString() };
        }

        /// <summary>Plays into the island and skips the tutorial, whose popups would cover it.</summary>
        internal static HostSession Island(string data = null)
        {
            var game = new HostSession(data);
            game.Play();
            // The waits separate the steps: close the opening popup, quit the tutorial, confirm
            // with the green button.
            game.Do("wait 1", "tap GenericPopupView.OnCloseClicked", "wait 1", "tap HUDView.OnQuitTutorialClicked", "wait 1", "tap GenericPopupView.OnGreenButtonClicked", "wait 1");
            return game;
        }

        /// <summary>The cells of the island lines of a look whose tile name matches.</summary>
        internal static List<(int u, int v)> Cells(string look, string name)
        {
            // Island lines start with four spaces and then "u v: name"; Multiline lets ^ match
            // each line. The name is put into the pattern unescaped, so callers can pass an
            // alternation such as "rock_small|rock_large|palm_tree". Cells come back in the order
            // the look lists them.
            return Regex.Matches(look, @"^    (\d+) (\d+): (" + name + ")", RegexOptions.Multiline)
                .Select(m => (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value))).ToList();
        }

        [Fact]
        public void AHouseFromTheShopIsBuiltWhereDraggedAndARoadBesideItConnectsIt()
        {
            using (var game = Island())
            {
                string shop = game.Do("tap HUDView.OnShopClicked", "tap ShopPopupView.OnResidentialClicked", "look");
                Assert.Contains("[tap ShopItem.OnClicked \"Small House\"]", shop);
                Assert.Contains("item(Clone)/Price: Level 2", shop);

                // Labels may carry \r\n line breaks, so \r is removed before matching the
                // \n-separated text.
                Assert.Contains("BuyBuildingPopupView/InfoLabel: Price: 100 Cash\nSize: 2x2\nXP: 5 XP", game.Do("tap ShopItem.OnClicked #1", "look").Replace("\r", string.Empty));
                // Cell 12 42 is tried first only to see the preview refused there; the real spot
                // comes from FreeCorners.
                string placing = game.Do("tap BuyBuildingPopupView.OnBuildClicked", "drag 12 42", "look");
                Assert.Contains("placing: can build here no", placing);   // partly on road land
                Assert.Contains("12 42: house_small, Preview", placing);

                var (u, v) = FreeCorners(game)[0];
                string at = u + " " + v + ": house_small, ";
                string built = game.Do("drag " + u + " " + v, "tap HUDConfirmView.OnOKButtonClicked", "look");
                // Starting cash 20,000 minus the 100 price gives 19,900.
                Assert.Contains("HUDView/MoneyLabel: 19,900", built);
                Assert.Contains(at + "Constructing", built);

                // Eleven seconds outlast the construction; with no road the standing house shows
                // missingRoadIcon, and its 5 XP shows as level progress.
                string standing = game.Do("wait 11", "look");
                Assert.Contains(at + "Normal, level 0, shows missingRoadIcon", standing);
                Assert.Contains("HUDView/LevelProgressLabel: 5%", standing);

                // The building popup is closed again so the following road commands reach the HUD.
                string popup = game.Do("touch " + u + " " + v, "wait 1", "look", "tap BuildingPopupView.OnCloseClicked", "wait 1");
                Assert.Contains("BuildingPopupView/TitleLabel: Small House", popup);
                Assert.Contains("[tap BuildingPopupView.OnRelocateClicked]", popup);

                // Cell 9 is on a locked block, so only the cells from 10 on are laid.
                string roads = game.Do("tap HUDView.OnRoadsClicked", "tap RoadSelectionPopupView.OnRoadClicked", "touch 9 " + (v + 1), "drag " + u + " " + (v + 1), "tap HUDConfirmView.OnOKButtonClicked", "look");
                // The road row sits one below the house's far row. Range(10, u - 9) gives columns
                // 10 to u; for u = 11 that is (10, v+1) and (11, v+1). Sorting by u makes the
                // comparison independent of look order.
                Assert.Equal(Enumerable.Range(10, u - 9).Select(c => (c, v + 1)), Cells(roads, "Road").OrderBy(c => c.u));
                // With the road laid the line ends right after "level 0", so the missingRoadIcon
                // is gone.
                Assert.Contains(at + "Normal, level 0\n", roads.Replace("\r", string.Empty));
                game.Do("quit");
            }
        }

        [Fact]
        public void ABuildingMovesForFreeAndIsDemolishedAfterItsTimer()
        {
            using (var game = Island())
            {
                var free = FreeCorners(game);
                game.Do(BuyAt(free[0]));
                game.Do("wait 11");
                string moved = game.Do("touch " + free[0].u + " " + free[0].v, "wait 1", "tap BuildingPopupView.OnRelocateClicked",
                    "drag " + free[1].u + " " + free[1].v, "tap HUDConfirmView.OnOKButtonClicked", "look");
                // Exactly one house, at the new corner: relocating leaves nothing at the old one.
                Assert.Equal(new[] { free[1] }, Cells(moved, "house_small"));
                // Still 19,900 after the move, so relocating costs nothing.
                Assert.Contains("HUDView/MoneyLabel: 19,900", moved);

                string demolishing = game.Do("touch " + free[1].u + " " + free[1].v, "wait 1", "tap BuildingPopupView.OnDestroyClicked", "tap GenericPopupView.OnGreenButtonClicked", "wait 1", "look");
                Assert.Contains(free[1].u + " " + free[1].v + ": house_small, Demolishing, level 0, shows demolishIcon", demolishing);
                // Five more seconds outlast the demolish timer; the house no longer appears.
                Assert.Empty(Cells(game.Do("wait 5", "look"), "house_small"));
                game.Do("quit");
            }
        }

        [Fact]
        public void WithoutEnoughCashTheMissingCashIsPaidWithGold()
        {
            // The house costs 100, so with 50 cash the purchase is 50 short.
            string data = SavedIsland(save => SetBalance(save, "Cash", 50));
            using (var game = new HostSession(data))
            {
                game.Play();
                var free = FreeCorners(game);
                // Do takes an array, so the appended look is turned back into one.
                string more = game.Do(BuyAt(free[0]).Append("look").ToArray());
                Assert.Contains("MoreCashGoldPopup/TitleLabel: You need 50 Cash more.", more);
                Assert.Contains("PaymentButton(Clone)/Amount1Label: 1", more);

                string paid = game.Do("tap BuyMoreCurrencyButton.OnButtonClicked", "look");
                // All 50 cash is spent and the shortfall costs one gold (10 to 9); the house is
                // then placed.
                Assert.Contains("HUDView/MoneyLabel: 0", paid);
                Assert.Contains("HUDView/GoldLabel: 9", paid);
                Assert.Contains(free[0].u + " " + free[0].v + ": house_small, Constructing", paid);

                // Closing it cancels the next purchase: nothing is placed or spent.
                string closed = game.Do(BuyAt(free[1]).Append("tap MoreCashGoldPopupView.OnCloseClicked").Append("look").ToArray());
                // Only the first house stands, and gold stays at 9.
                Assert.Single(Cells(closed, "house_small"));
                Assert.Contains("HUDView/GoldLabel: 9", closed);
                game.Do("quit");
            }
        }

        [Fact]
        public void SelectedRocksAreRemovedForCashAndNothingSelectedCostsNothing()
        {
            using (var game = Island())
            {
                // Demolish mode confirmed with nothing selected returns to the HUD state and
                // leaves the 20,000 cash untouched.
                string nothing = game.Do("tap HUDView.OnDemolishClicked", "tap HUDConfirmView.OnOKButtonClicked", "look");
                Assert.Contains("state: HUDState", nothing);
                Assert.Contains("HUDView/MoneyLabel: 20,000", nothing);

                // Two of the rocks and trees the new island has scattered, on screen.
                var rocks = Cells(nothing, "rock_small|rock_large|palm_tree").Take(2).ToList();
                // Take(2) may yield a single cell; the test only needs at least one.
                Assert.NotEmpty(rocks);
                var commands = new List<string> { "tap HUDView.OnDemolishClicked" };
                commands.AddRange(rocks.Select(c => "touch " + c.u + " " + c.v));
                commands.Add("look");
                // Each touched rock or tree reports "Normal, selected", so the count matches the
                // number touched.
                Assert.Equal(rocks.Count, Regex.Matches(game.Do(commands.ToArray()), "Normal, selected").Count);
                string asked = game.Do("tap HUDConfirmView.OnOKButtonClicked", "look");
                // 3,000 cash per rock, formatted with invariant group separators: two rocks ask
                // for "6,000".
                Assert.Contains("Remove these rocks for " + (3000 * rocks.Count).ToString("N0", CultureInfo.InvariantCulture) + " cash?", asked);

                string removed = game.Do("tap GenericPopupView.OnGreenButtonClicked", "wait 3", "look");
                Assert.Contains("ReceiveRewardPopupView/TitleLabel: Remove 1 rock", removed);
                // The removal is paid and the "Remove 1 rock" reward adds 1,000: with two rocks
                // 20,000 - 6,000 + 1,000 = 15,000.
                Assert.Contains("HUDView/MoneyLabel: " + (20000 - 3000 * rocks.Count + 1000).ToString("N0", CultureInfo.InvariantCulture), removed);
                Assert.DoesNotContain(rocks, c => Cells(removed, "rock_small|rock_large|palm_tree").Contains(c));
                game.Do("quit");
            }
        }

        [Fact]
        public void RocksWhoseCashIsPartlyPaidWithGoldAreRemoved()
        {
            string data = SavedIsland(save => SetBalance(save, "Cash", 1000));
            using (var game = new HostSession(data))
            {
                // The text Play returns lists the island like a look, so rocks are read from it
                // directly.
                var rocks = Cells(game.Play(), "rock_small|rock_large|palm_tree").Take(2).ToList();
                game.Do(new[] { "tap HUDView.OnDemolishClicked" }.Concat(rocks.Select(c => "touch " + c.u + " " + c.v)).ToArray());
                // 1,000 cash does not cover the selected rocks, so after confirming, the popup for
                // the missing cash offers to pay with one gold.
                Assert.Contains("PaymentButton(Clone)/Amount1Label: 1", game.Do("tap HUDConfirmView.OnOKButtonClicked", "tap GenericPopupView.OnGreenButtonClicked", "wait 1", "look"));
                string removed = game.Do("tap BuyMoreCurrencyButton.OnButtonClicked", "wait 3", "look");
                Assert.Contains("HUDView/GoldLabel: 9", removed);
                Assert.DoesNotContain(rocks, c => Cells(removed, "rock_small|rock_large|palm_tree").Contains(c));
                game.Do("quit");
            }
        }

        [Fact]
        public void ABoughtBlockOpensWithItsBridgeAndItsChestPaysOnATap()
        {
            string data;
            using (var game = Island())
            {
                data = game.Data;
                // Touching the buy sign at 25 55 opens the offer for its block.
                string offer = game.Do("touch 25 55", "look");
                Assert.Contains("BuyExpansionPopupView/GoldLabel: Buy for 1 gold", offer);
                Assert.Contains("BuyExpansionPopupView/CashLabel: Buy for 10,000 cash", offer);

                // Paying one gold (10 to 9) opens the block: the bridge appears at 21 58 and a
                // chest replaces the sign at 25 55.
                string bought = game.Do("tap BuyExpansionPopupView.OnBuyWithGoldClicked", "wait 1", "look");
                Assert.Contains("HUDView/GoldLabel: 9", bought);
                Assert.Contains("ReceiveRewardPopupView/TitleLabel: Buy 1 expansion", bought);
                Assert.Contains("21 58: bridge", bought);
                Assert.Contains("25 55: chest", bought);
                Assert.DoesNotContain("25 55: buy_sign", bought);

                string collected = game.Do("tap ReceiveRewardPopupView.OnCloseClicked", "wait 1", "touch 25 55", "look");
                // Tapping the chest pays one gold back, 9 to 10.
                Assert.Contains("HUDView/GoldLabel: 10", collected);
                Assert.DoesNotContain("25 55: chest", collected);

                // The next block costs a quarter more. A chest not collected before a quit pays at
                // the next start.
                Assert.Contains("Buy for 12,500 cash", game.Do("touch 15 55", "look"));
                // The next block is bought with gold (10 to 9) and the session quits before its
                // chest is tapped.
                game.Do("tap BuyExpansionPopupView.OnBuyWithGoldClicked", "quit");
            }
            using (var game = new HostSession(data))
            {
                // The uncollected chest pays at this start, bringing gold back to 10.
                Assert.Contains("HUDView/GoldLabel: 10", game.Play());
                game.Do("quit");
            }
        }

        [Fact]
        public void ADragWithNothingPlacedPansTheIslandWhileNoPopupIsOpen()
        {
            using (var game = Island())
            {
                // The tiles in view (vehicles, which move by themselves, left out).
                string tiles = @"\w+,";
                var before = Cells(game.Do("look"), tiles);
                // The drag happens while the settings popup is open, so the view must stay where
                // it was.
                game.Do("tap HUDView.OnSettingsClicked", "wait 1", "drag 5 45", "tap SettingsPopupView.OnCloseClicked", "wait 1");
                Assert.Equal(before, Cells(game.Do("look"), tiles));
                // The same drag with no popup open pans the view.
                var panned = Cells(game.Do("drag 5 45", "look"), tiles);
                Assert.NotEqual(before, panned);
                // The island follows the finger from the middle towards the sign at 5 45, which leaves the view.
                Assert.Contains((5, 45), before);
                Assert.DoesNotContain((5, 45), panned);
                game.Do("quit");
            }
        }

        [Fact]
        public void TheEyeHidesTheBuildingsAndTheLevelButtonTheBadges()
        {
            using (var game = Island())
            {
                var free = FreeCorners(game);
                game.Do(BuyAt(free[0]));
                string at = free[0].u + " " + free[0].v + ": house_small, Normal, ";
                // After construction the eye hides the buildings; the house line then reads
                // "hidden".
                string hidden = game.Do("wait 11", "tap HUDView.OnEyeClicked", "look");
                Assert.Contains("island (buildings hidden)", hidden);
                Assert.Contains(at + "level 0, hidden", hidden);

                // The eye is tapped again to show the buildings, then the level button brings back
                // the badge icons.
                string shown = game.Do("tap HUDView.OnEyeClicked", "tap HUDView.OnShowUpgradesClicked", "look");
                Assert.Contains(at + "shows missingRoadIcon", shown);
                game.Do("quit");
            }
        }
    }
}
