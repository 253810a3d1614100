/*
 * Checks traffic and what rides on it through HostSession commands. IslandWithoutChristmas gives a
 * city five minutes old with the seasonal setting off when in season. Lay builds the road or rail
 * commands as one newline-joined string, and Vehicles reads car cells and balloons from a look.
 * The tests loop with bounded waits until a moving car, train or craft shows what they need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using Xunit;
using static Game.Tests.BuildingJobsTests;

namespace Game.Tests
{
    /// <summary>
    /// Traffic and what rides on it, played through the host: cars on the roads, their balloons,
    /// a train at its station, the city advisor, Christmas and sounds.
    /// </summary>
    public class TrafficJobsTests
    {
        /// <summary>The season as CIGSettings.IsChristmasTime reads the local date.</summary>
        static bool Christmas
        {
            // In season from 1 December through 3 January, by the local clock.
            get { return DateTime.Now.Month == 12 || (DateTime.Now.Month == 1 && DateTime.Now.Day < 4); }
        }

        /// <summary>
        /// The island five minutes on, with the Christmas setting off (its switch shows only in
        /// the season).
        /// </summary>
        static HostSession IslandWithoutChristmas()
        {
            var game = Island();
            // The balloons' cooldowns count from the first minutes played.
            game.Do("wait 300");
            // Dismiss closes whatever popups the five minutes brought.
            game.Do(Dismiss);
            if (Christmas)
            {
                // Only in season, since the switch is not shown otherwise.
                game.Do("tap HUDView.OnSettingsClicked", "wait 1", "tap SettingsPopupView.OnChristmasClicked", "tap SettingsPopupView.OnCloseClicked", "wait 1");
            }
            return game;
        }

        static string Lay(string kind, params string[] path)
        {
            // The first cell is touched, each later cell is dragged to, and OK confirms. Callers
            // split the string on newlines back into commands.
            return string.Join("\n", new[] { "tap HUDView.OnRoadsClicked", "tap RoadSelectionPopupView.On" + kind + "Clicked", "touch " + path[0] }
                .Concat(path.Skip(1).Select(cell => "drag " + cell)).Append("tap HUDConfirmView.OnOKButtonClicked"));
        }

        /// <summary>The cells and balloons of the vehicles a look shows.</summary>
        static List<(int u, int v, string balloon)> Vehicles(string look)
        {
            // Matches lines indented four spaces as "u v: kind". Group 5 holds the balloon name
            // and is empty when a car shows none.
            return Regex.Matches(look, @"^    (\d+) (\d+): (car_\w+|taxi|santa_car)(, shows Mission \((\w+)\))?", RegexOptions.Multiline)
                .Select(m => (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), m.Groups[5].Value)).ToList();
        }

        [Fact]
        public void CarsDriveTheRoadsAndTheirBalloonsPayOrAdvise()
        {
            using (var game = IslandWithoutChristmas())
            {
                // A closed loop round the rectangle from u 10 to 25 and v 40 to 44.
                game.Do(Lay("Road", "10 44", "25 44", "25 40", "10 40", "10 43").Split('\n'));
                var first = Vehicles(game.Do("wait 5", "look"));
                Assert.NotEmpty(first);
                // The lists of cells and balloons differ 3 seconds later once the cars move.
                Assert.NotEqual(first, Vehicles(game.Do("wait 3", "look")));

                bool paid = false, advised = false;
                // At most 60 rounds of 2 seconds, ending early once both kinds are seen.
                for (int i = 0; i < 60 && !(paid && advised); i++)
                {
                    // Car balloons are skipped once advice is seen. With no match, FirstOrDefault
                    // gives a tuple whose balloon is null.
                    var balloon = Vehicles(game.Do("wait 2", "look")).FirstOrDefault(v => v.balloon == "Cash" || v.balloon == "XP" || (v.balloon == "Car" && !advised));
                    if (balloon.balloon == null)
                    {
                        continue;
                    }
                    string tapped = game.Do("touch " + balloon.u + " " + balloon.v, "look");
                    if (balloon.balloon == "Car")
                    {
                        advised |= tapped.Contains("Citizens want more roads. Build some?");
                        // Red declines the offer and closes the popup.
                        game.Do("tap GenericPopupView.OnRedButtonClicked", "wait 1");
                    }
                    else
                    {
                        paid |= tapped.Contains("Managers/UI3D/Pling(Clone)/Value:");
                    }
                }
                Assert.True(paid, "a cash or XP balloon paid on a tap");
                Assert.True(advised, "a car balloon asked for roads");
                game.Do("quit");
            }
        }

        [Fact]
        public void AStationWithRailsAlongItsSideEarnsWhenItsTrainStops()
        {
            // As if the player had reached level 4, where the station unlocks.
            string data = SavedIsland(save => save["GameState"]["v"]["Level"] = new JsonObject { ["t"] = "int", ["v"] = 4 });
            using (var game = new HostSession(data))
            {
                game.Play();
                var free = FreeCorners(game, 3);
                var (u, v) = free.First(c => c.v == 43 && c.u >= 15);   // its rail loop reaches u - 3
                var house = free.First(c => c.v == 47);
                // #4 picks the fourth Commercial item, and 121 seconds lets it finish building.
                game.Do(BuyAt((u, v), "Commercial").Select(c => c.Replace("#1", "#4")).Append("wait 121").ToArray());
                game.Do(Dismiss);
                game.Do(BuyAt(house).Append("wait 11").ToArray());
                // A road from the house's front row towards lower u.
                game.Do(Lay("Road", house.u + " 48", (house.u - 1) + " 48").Split('\n'));
                // One rail beside it is a way in, but the rails must run along its whole side.
                string missing = game.Do(Lay("Rail", (u + 1) + " " + v).Split('\n').Append("look").ToArray());
                Assert.Contains(u + " " + v + ": train_station, Normal, level 0, shows MissingRailsBalloon", missing);
                Assert.Contains("GenericPopupView/bodyLabel: This station needs a railway.", game.Do("touch " + u + " " + v, "wait 1", "look"));
                game.Do("tap GenericPopupView.OnCloseClicked", "wait 1");

                // The rails run from u+1 to u-3 and from v 40 to 44, ending at u 40.
                game.Do(Lay("Rail", (u + 1) + " 40", (u + 1) + " 44", (u - 3) + " 44", (u - 3) + " 40", u + " 40").Split('\n'));
                Assert.DoesNotContain("MissingRailsBalloon", game.Do("look"));
                string stopped = "";
                // Up to 20 looks 3 seconds apart, waiting for the train to stop.
                for (int i = 0; i < 20 && !stopped.Contains("train_station, Normal, level 0, shows cashProfitIcon"); i++)
                {
                    stopped = game.Do("wait 3", "look");
                }
                Assert.Contains("train_station, Normal, level 0, shows cashProfitIcon", stopped);
                string money = Regex.Match(stopped, "MoneyLabel: ([0-9,]+)").Groups[1].Value;
                // Carriage returns are dropped so the \n after the old amount matches. The label
                // changing shows that the tap paid.
                Assert.DoesNotContain("MoneyLabel: " + money + "\n", game.Do("touch " + u + " " + v, "look").Replace("\r", ""));
                game.Do("quit");
            }
        }

        [Fact]
        public void TheAdvisorLeadsToWhatTheCityNeeds()
        {
            // In the city's first minutes, whatever the season and the balloons' timing.
            using (var game = Island())
            {
                string advice = game.Do("tap HUDView.OnCityAdvisorClicked", "wait 1", "look");
                Assert.Contains("GenericPopupView/bodyLabel: Citizens want more roads. Build some?", advice);
                Assert.Contains("state: RoadSelectionPopupState", game.Do("tap GenericPopupView.OnGreenButtonClicked", "wait 1", "look"));
                game.Do("quit");
            }
        }

        [Fact]
        public void InTheSeasonTheSantaCraftPassesAndATapGivesAGift()
        {
            using (var game = Island())
            {
                // The craft flies on between a look and a touch, so a touch may miss it: try again.
                bool seen = false, gift = false;
                // Each round closes popups first so the look and touch reach the map.
                for (int i = 0; i < 60 && !gift; i++)
                {
                    game.Do(Dismiss);
                    Match craft = Regex.Match(game.Do("look"), @"^    (\d+) (\d+): santa_craft", RegexOptions.Multiline);
                    seen |= craft.Success;
                    gift = craft.Success && game.Do("touch " + craft.Groups[1].Value + " " + craft.Groups[2].Value, "look").Contains("Managers/UI3D/Pling(Clone)/Value: 1");
                }
                // Outside the season the craft must never appear, so both flags must equal
                // Christmas.
                Assert.Equal(Christmas, seen);
                Assert.Equal(Christmas, gift);
                game.Do("quit");
            }
        }

        [Fact]
        public void SoundsPlayOnlyWhileEffectsAreOn()
        {
            using (var game = Island())
            {
                string tapped = game.Do("tap HUDView.OnSettingsClicked", "wait 1");
                Assert.Contains("Sound: Pling", tapped);   // the button's click
                Assert.Contains("Sound: Popup", tapped);
                // The music button toggles, stopping the looping music and then starting it again.
                Assert.Contains("Sound stopped: Music", game.Do("tap SettingsPopupView.OnMusicClicked"));
                Assert.Contains("Sound: Music (looping)", game.Do("tap SettingsPopupView.OnMusicClicked"));
                game.Do("tap SettingsPopupView.OnEffectsClicked", "tap SettingsPopupView.OnCloseClicked", "wait 1");
                // With effects off, the same taps that played sounds above play none.
                Assert.DoesNotContain("Sound:", game.Do("tap HUDView.OnSettingsClicked", "wait 1"));
                game.Do("quit");
            }
        }
    }
}
