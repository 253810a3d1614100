/*
 * Plays the game through a HostSession and checks the features that guide the player. The session
 * takes text commands such as tap, touch, drag, wait, back and look, and returns what the screen
 * shows, including OpenURL lines. Most tests start from Island and use BuyAt and FreeCorners from
 * BuildingJobsTests. Settle reads the tutorial popups between steps. A test that needs a restart
 * keeps the session's Data folder and opens a new HostSession on it. Tests end with quit, after
 * which the tutorial test reads the saved game file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.BuildingJobsTests;

namespace Game.Tests
{
    /// <summary>
    /// What guides the player, played through the host: the tutorial, achievements, the language,
    /// the settings, the rating request and the popup queue.
    /// </summary>
    public class GuidanceJobsTests
    {
        /// <summary>
        /// Lets the popups that come after an action come, reads each tutorial text and goes on
        /// with Continue; any other popup (a reward, a level-up, the rating request) is closed.
        /// </summary>
        static void Settle(HostSession game, List<string> texts)
        {
            // Each round waits 2 seconds of game time. Rounds 0 to 2 always run, so a popup that
            // comes late is still seen. From round 3 on, a screen with no popup ends the loop, and
            // twelve rounds cap it at 24 seconds.
            for (int i = 0; i < 12; i++)
            {
                string look = game.Do("wait 2", "look");
                Match text = Regex.Match(look, "GenericPopupView/bodyLabel: (.*)");
                // Other generic popups use the same body label, so the title must also say
                // Tutorial.
                if (text.Success && look.Contains("GenericPopupView/titleLabel: Tutorial"))
                {
                    texts.Add(text.Groups[1].Value.Trim());
                    game.Do("tap GenericPopupView.OnGreenButtonClicked");
                }
                else if (look.Contains("(popup open)"))
                {
                    // Closing any other popup with back lets the tutorial show its next step.
                    game.Do("back");
                }
                else if (i > 2)
                {
                    return;
                }
            }
        }

        [Fact]
        public void TheTutorialWalksANewIslandFromWelcomeToFinished()
        {
            using (var game = new HostSession())
            {
                var texts = new List<string>();
                game.Play();
                Settle(game, texts);
                // Four spots are used: one for BuyAt's default, then one each for Power,
                // Decorations and Commercial.
                var free = FreeCorners(game, 3);
                var (u, v) = free[0];
                // Each step is a batch of host commands joined by newlines and split again when
                // played. The road is touched at (u−1, v+1) and dragged to (u, v+1), the row next
                // to the first building.
                string[] steps =
                {
                    string.Join("\n", BuyAt(free[0])),
                    "touch " + u + " " + v + "\nwait 1\ntap BuildingPopupView.OnSpeedupGoldClicked",
                    "tap HUDView.OnRoadsClicked\ntap RoadSelectionPopupView.OnRoadClicked\ntouch " + (u - 1) + " " + (v + 1) + "\ndrag " + u + " " + (v + 1) + "\ntap HUDConfirmView.OnOKButtonClicked",
                    string.Join("\n", BuyAt(free[1], "Power")),
                    "touch " + free[1].u + " " + free[1].v + "\nwait 1\ntap BuildingPopupView.OnSpeedupGoldClicked",
                    string.Join("\n", BuyAt(free[2], "Decorations")),
                    string.Join("\n", BuyAt(free[3], "Commercial")),
                    "tap HUDView.OnCityAdvisorClicked\nwait 1\ntap GenericPopupView.OnCloseClicked",
                    "tap HUDView.OnSocialClicked\nwait 1\nback",
                    // Opening the timewarp finishes it (at level 4 the tutorial would first point there).
                    "tap HUDView.OnSpeedUpTimeClicked\nwait 1\ntap SpeedupPopupView.OnCloseClicked",
                };
                foreach (string step in steps)
                {
                    // Settling after each step collects the tutorial texts that step brought on
                    // and closes any reward popups.
                    game.Do(step.Split('\n'));
                    Settle(game, texts);
                }
                string[] expected =
                {
                    "Welcome, mayor!", "Your city needs people.", "Building takes time.", "Houses need a road.", "Your house needs power.",
                    "Tap the windmill", "Happy citizens", "Your citizens need jobs.", "Not sure what to do next?", "Tap the social button",
                    "Well done!",
                };
                // Texts are matched in order by prefix, and the counts must be equal. On failure
                // the message lists every text that was read.
                Assert.True(expected.Length == texts.Count && expected.Zip(texts, (e, t) => t.StartsWith(e)).All(ok => ok), string.Join(" | ", texts));
                Assert.DoesNotContain("[tap HUDView.OnQuitTutorialClicked]", game.Do("look"));
                game.Do("quit");
                // Each saved value is an object with a type tag t and a value v, so every level is
                // reached through v.
                Assert.Equal(14, HostSession.Saved(game.Data, "Game").GetProperty("Serializing").GetProperty("v").GetProperty("Island").GetProperty("v")
                    .GetProperty("tutorialState").GetProperty("v").GetInt32());   // Finished
            }
        }

        [Fact]
        public void AnInviteSharesALinePaysItsAchievementAndHidesItsButtonForTwoHours()
        {
            using (var game = Island())
            {
                // The sharing manager's check shows the HUD's invite button within 20 seconds.
                Assert.Contains("[tap HUDView.OnProgressInviteFriendsClicked]", game.Do("wait 21", "look"));
                // The video button on the achievement popup makes the share. The shared line and
                // the reward for one invite both show in the same look.
                string shared = game.Do("tap HUDView.OnProgressInviteFriendsClicked", "wait 1", "tap AchievementPopupView.OnVideoClicked", "wait 1", "look");
                Assert.Matches("Share: [A-Z].+", shared);   // one of Resources/share_lines
                Assert.Contains("ReceiveRewardPopupView/TitleLabel: Invite 1 friend", shared);
                Assert.Contains("HUDView/MoneyLabel: 21,000", shared);
                // Even 61 seconds later, well past the 20-second check, the button stays hidden.
                Assert.DoesNotContain("[tap HUDView.OnProgressInviteFriendsClicked]", game.Do("tap ReceiveRewardPopupView.OnCloseClicked", "wait 61", "look"));
                game.Do("quit");
            }
        }

        [Fact]
        public void FiveBuildingsReachTheBuildingsAchievementsFirstLevelAndItPays()
        {
            using (var game = Island())
            {
                // Four buildings leave the achievement one short at 4 of 5. The fifth pays it, and
                // the next level's target becomes 10.
                var free = FreeCorners(game);
                foreach (var corner in free.Take(4))
                {
                    game.Do(BuyAt(corner));
                }
                Assert.Contains("AchievementPopupView/ProgressAmountLabel: 4/5", game.Do("tap HUDView.OnProgressBuildingsClicked", "wait 1", "look"));
                game.Do("tap AchievementPopupView.OnCloseClicked", "wait 1");
                string reward = game.Do(BuyAt(free[4]).Append("wait 1").Append("look").ToArray());
                Assert.Contains("ReceiveRewardPopupView/TitleLabel: Build 5 buildings", reward);
                Assert.Contains("HUDView/MoneyLabel: 20,500", reward);   // 5 × 100 for the houses, 1,000 paid
                Assert.Contains("AchievementPopupView/ProgressAmountLabel: 5/10", game.Do("tap ReceiveRewardPopupView.OnCloseClicked", "wait 1", "tap HUDView.OnProgressBuildingsClicked", "wait 1", "look"));
                game.Do("quit");
            }
        }

        [Fact]
        public void GermanFromTheLanguageListShowsAtOnceAndAfterARestart()
        {
            string data;
            using (var game = Island())
            {
                data = game.Data;
                // Picking German from the language list changes the labels at once, as the music
                // toggle's German text shows.
                string german = game.Do("tap HUDView.OnSettingsClicked", "tap SettingsPopupView.OnLanguageClicked", "wait 1", "tap LanguagePopupView.OnLanguageSelected German", "wait 1", "look");
                Assert.Contains("[tap SettingsPopupView.OnMusicClicked \"Musik: an\"]", german);
                game.Do("quit");
            }
            // A new session on the same data folder reads the saved language, so even the loading
            // screen is in German.
            using (var game = new HostSession(data))
            {
                Assert.Contains("LoadingScreen/VersionLabel: Deine Version: 1.2.9", game.Do("wait 3", "look"));
                game.Do("quit");
            }
        }

        [Fact]
        public void SettingsStayAndTheirLinksOpen()
        {
            string data;
            using (var game = Island())
            {
                data = game.Data;
                // Both taps go to the same open settings popup: effects are switched off and the
                // terms link opens.
                string settings = game.Do("tap HUDView.OnSettingsClicked", "wait 1", "tap SettingsPopupView.OnEffectsClicked", "tap SettingsPopupView.OnTermsOfServiceClicked", "look");
                Assert.Contains("OpenURL: https://www.studio.example/terms-of-service/", settings);
                // The seasonal button is expected exactly when the local date check holds, so the
                // test follows the clock rather than a fixed answer.
                Assert.Equal(DateTime.Now.Month == 12 || (DateTime.Now.Month == 1 && DateTime.Now.Day < 4), settings.Contains("[tap SettingsPopupView.OnChristmasClicked"));
                game.Do("quit");
            }
            using (var game = new HostSession(data))
            {
                game.Play();
                // After the restart the effects toggle still reads off, so the setting was saved
                // in the session's data.
                Assert.Contains("[tap SettingsPopupView.OnEffectsClicked \"Sound effects: off\"]", game.Do("tap HUDView.OnSettingsClicked", "wait 1", "look"));
                game.Do("quit");
            }
        }

        [Fact]
        public void AWatchedVideoCountsAndTheNextWaitsItsGap()
        {
            using (var game = Island())
            {
                // On a fresh island the videos button shows within a few seconds.
                Assert.Contains("[tap HUDView.OnProgressVideosClicked]", game.Do("wait 3", "look"));
                string watched = game.Do("tap HUDView.OnProgressVideosClicked", "wait 1", "tap AchievementPopupView.OnVideoClicked", "wait 2", "look");
                Assert.Contains("ReceiveRewardPopupView/TitleLabel: Watch 1 video", watched);
                // The next reward waits its 5 minutes (of the device's clock).
                Assert.DoesNotContain("[tap HUDView.OnProgressVideosClicked]", game.Do("tap ReceiveRewardPopupView.OnCloseClicked", "wait 1", "look"));
                game.Do("quit");
            }
        }

        [Fact]
        public void TheStudiosLinksOpenTheirAddresses()
        {
            using (var game = new HostSession())
            {
                // Each link tap on the loading screen writes one OpenURL line to the session's
                // output.
                string loading = game.Do("wait 3", "tap CIGLoadingScreen.OnFacebookClick", "tap CIGLoadingScreen.OnTwitterClick", "tap CIGLoadingScreen.OnSSClick",
                    "tap CIGLoadingScreen.OnWallOfFameClick", "tap CIGLoadingScreen.OnPrivacyPolicyClicked");
                foreach (string address in new[] { "https://www.facebook.com/ExampleStudioGames", "https://twitter.com/ExampleStudio", "http://www.studio.example/",
                    "http://www.studio.example/vips-wall-of-fame", "http://www.studio.example/privacy-policy/" })
                {
                    // Carriage returns are removed so the trailing newline can match. The newline
                    // also stops a short address from matching as the start of a longer one.
                    Assert.Contains("OpenURL: " + address + "\n", loading.Replace("\r", ""));
                }
                // Starting play, closing the first popup and quitting the tutorial clears the way
                // to the HUD's own buttons.
                game.Do("tap CIGLoadingScreen.OnPlayClick", "wait 6", "tap GenericPopupView.OnCloseClicked", "wait 1",
                    "tap HUDView.OnQuitTutorialClicked", "wait 1", "tap GenericPopupView.OnGreenButtonClicked", "wait 1");
                Assert.Contains("OpenURL: http://social.example/studio-page", game.Do("tap HUDView.OnFacebookClicked"));
                string social = game.Do("wait 1", "tap HUDView.OnSocialClicked", "wait 1", "tap QuanoTroMenuPopupView.OnFAQClicked", "tap QuanoTroMenuPopupView.OnGiftsClicked", "wait 1",
                    "tap SocialPopupView.OnFacebookClicked", "tap SocialPopupView.OnTwitterClicked");
                Assert.Contains("OpenURL: http://www.studio.example/faq/", social);
                Assert.Contains("OpenURL: https://www.facebook.com/ExampleCityStudio", social);
                Assert.Contains("OpenURL: https://twitter.com/ExampleCityStudio", social);
                game.Do("quit");
            }
        }

        [Fact]
        public void TheStudiosOtherGamesAreListedAndPromotedOnALevel10Island()
        {
            // Two games are registered with the host's games list, one of them under this game's
            // own package name.
            HostSession.Post("/games", "package=" + CIGGameConstants.PackageName + "&name=This game");
            HostSession.Post("/games", "package=com.example.skytown&name=Sky Town");
            // The saved island's level is set to 10 through the same t/v wrapping before the
            // session opens it.
            string data = SavedIsland(save => save["GameState"]["v"]["Level"] = new System.Text.Json.Nodes.JsonObject { ["t"] = "int", ["v"] = 10 });
            using (var game = new HostSession(data))
            {
                game.Play();
                // The promo is not shown within 5 seconds of play, but it is by 11.
                Assert.DoesNotContain("PromoPopupState", game.Do("wait 5", "look"));
                Assert.Contains("state: PromoPopupState", game.Do("wait 6", "look"));
                Assert.Contains("OpenURL: market://details?id=com.example.skytown", game.Do("tap PromoPopupView.OnPromoClicked"));

                // Once shown, no other promo comes; the list leaves out this game itself.
                Assert.DoesNotContain("PromoPopupState", game.Do("tap PromoPopupView.OnCloseClicked", "wait 3", "look"));
                // The other-games list is opened from settings and must hold the other game but
                // not this one.
                string list = game.Do("tap HUDView.OnSettingsClicked", "tap SettingsPopupView.OnOtherGamesClicked", "look");
                Assert.Contains("Grid/00/titleLabel: Sky Town", list);
                Assert.DoesNotContain("This game", list);
                Assert.Contains("OpenURL: market://details?id=com.example.skytown", game.Do("tap OtherGameItem.OnDownloadButtonClick #1"));
                game.Do("quit");
            }
        }

        [Fact]
        public void TheRatingRequestComesAtAQuietMomentAndYesOpensTheStorePage()
        {
            using (var game = Island())
            {
                // There is no request after 60 seconds. After 130 seconds and a closed reward
                // popup, it comes within 11 more.
                Assert.DoesNotContain("Do you like", game.Do("wait 60", "look"));
                string asked = game.Do("wait 70", "tap ReceiveRewardPopupView.OnCloseClicked", "wait 11", "look");
                Assert.Contains("GenericPopupView/bodyLabel: Do you like Tropic Town - Island City Bay?", asked);
                // The first yes leads to a second popup whose green button reads Rate now, and
                // that one opens the store page.
                Assert.Contains("[tap GenericPopupView.OnGreenButtonClicked \"Rate now\"]", game.Do("tap GenericPopupView.OnGreenButtonClicked", "wait 1", "look"));
                Assert.Contains("OpenURL: market://details?id=", game.Do("tap GenericPopupView.OnGreenButtonClicked", "wait 1"));
                game.Do("quit");
            }
        }
    }
}
