/*
 * Covers the game's start-up and save handling, each test played through a HostSession. Sessions
 * that must share a save keep its data folder, edit StorageGame.json between sessions where a
 * state is needed, and reopen the folder. Saved files are read through HostSession.Saved, whose
 * entries wrap each value under "v" beside a type tag "t". Tiles turns the saved grid into
 * prefab@u,v strings so two saves can be compared.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The first jobs a player meets (start, restart, autosave, session restart, new game,
    /// migrations, back key), each played through the host.
    /// </summary>
    public class StartJobsTests
    {
        [Fact]
        public void StartShowsTheLoadingScreenThenTheHudAndTracksIt()
        {
            using (var game = new HostSession())
            {
                // The cross-sell card shows 1.5 s in.
                Assert.DoesNotContain("CrossSell(Clone)", game.Do("wait 1", "look"));
                // At 3 seconds the card is up, past its 1.5-second mark.
                string loading = game.Do("wait 2", "look");
                Assert.Contains("CrossSell(Clone)/_label: Ad", loading);
                Assert.Contains("state: loading screen", loading);
                Assert.Contains("[tap CIGLoadingScreen.OnPlayClick]", loading);

                // After play, the HUD must show a new city's starting values.
                string hud = game.Do("tap CIGLoadingScreen.OnPlayClick", "wait 5", "look");
                Assert.Contains("state: HUDState", hud);
                Assert.Contains("HUDView/LevelLabel: 1", hud);
                Assert.Contains("HUDView/MoneyLabel: 20,000", hud);
                Assert.Contains("HUDView/GoldLabel: 10", hud);
                Assert.Contains("HUDView/PopulationLabel: 0/0", hud);
                Assert.Contains("HUDView/JobsLabel: 0/0", hud);
                Assert.Contains("HUDView/HappynessLabel: 0%", hud);
                Assert.Contains("HUDView/PowerLabel: 0%", hud);
            }
            // The analytics log is shared, so these are substring checks over all entries.
            string hits = HostSession.Get("/analytics");
            Assert.Contains("Loadingscreen", hits);
            Assert.Contains("First run", hits);
        }

        [Fact]
        public void TheSavedCityAndSettingsComeBackAfterQuit()
        {
            string data;
            string[] placed;
            using (var game = new HostSession())
            {
                data = game.Data;
                game.Play();
                // Music is switched off before quitting, which the next session checks.
                game.Do("tap HUDView.OnSettingsClicked", "wait 1", "tap SettingsPopupView.OnMusicClicked", "tap SettingsPopupView.OnCloseClicked", "wait 1", "quit");
                Assert.True(game.Exited);
                placed = Tiles(data);
            }
            Assert.NotEmpty(placed);
            // As if the player had spent cash before quitting.
            string file = Path.Combine(data, "StorageGame.json");
            // Only the exact typed Cash entry is replaced. If the stored form differs, nothing
            // changes and the 12,345 check fails.
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"Cash\":{\"t\":\"decimal\",\"v\":\"20000\"}", "\"Cash\":{\"t\":\"decimal\",\"v\":\"12345\"}"));

            using (var game = new HostSession(data))
            {
                string hud = game.Play();
                Assert.Contains("HUDView/MoneyLabel: 12,345", hud);
                Assert.Contains("HUDView/GoldLabel: 10", hud);
                Assert.Contains("HUDView/LevelLabel: 1", hud);
                string settings = game.Do("tap HUDView.OnSettingsClicked", "wait 1", "look");
                Assert.Contains("[tap SettingsPopupView.OnMusicClicked \"Music: off\"]", settings);
                game.Do("quit");
            }
            // Scenery is thinned on later starts; whatever stands is what was saved, where it was.
            string[] restored = Tiles(data);
            Assert.NotEmpty(restored);
            // Each restored tile must be one placed before, but fewer is allowed.
            Assert.All(restored, tile => Assert.Contains(tile, placed));
        }

        [Fact]
        public void NewGameFromSettingsResetsTheStoredGame()
        {
            string data;
            using (var game = new HostSession())
            {
                data = game.Data;
                game.Play();
                game.Do("quit");
            }
            string file = Path.Combine(data, "StorageGame.json");
            // Every value stored as "20000" becomes "500", which the HUD shows as 500.
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"v\":\"20000\"", "\"v\":\"500\""));

            using (var game = new HostSession(data))
            {
                Assert.Contains("HUDView/MoneyLabel: 500", game.Play());
                string confirm = game.Do("tap HUDView.OnSettingsClicked", "wait 1", "tap SettingsPopupView.OnNewGameClicked", "wait 1", "look");
                Assert.Contains("state: GenericPopupState", confirm);
                Assert.Contains("[tap GenericPopupView.OnGreenButtonClicked", confirm);

                // Confirming the new game returns to the loading screen, and play then shows the
                // starting 20,000 again.
                string loading = game.Do("tap GenericPopupView.OnGreenButtonClicked", "wait 3", "look");
                Assert.Contains("state: loading screen", loading);
                Assert.Contains("HUDView/MoneyLabel: 20,000", game.Do("tap CIGLoadingScreen.OnPlayClick", "wait 5", "look"));
            }
        }

        [Fact]
        public void TheGameIsSavedEveryMinuteAndWhenPaused()
        {
            using (var game = new HostSession())
            {
                game.Play();
                // Only a save of everything writes the player's settings file.
                string file = Path.Combine(game.Data, "StoragePlayer.json");
                File.Delete(file);
                // After 30 seconds no save has happened. After 61 in all, the minute has passed.
                game.Do("wait 30");
                Assert.False(File.Exists(file));
                game.Do("wait 31");
                Assert.True(File.Exists(file));

                File.Delete(file);
                // The file is checked right after pause, so the save on pause must finish before
                // the command returns.
                game.Do("pause");
                Assert.True(File.Exists(file));
                game.Do("resume", "quit");
            }
        }

        [Fact]
        public void OnlyALongPauseRestartsTheSession()
        {
            using (var game = new HostSession())
            {
                game.Play();
                // A 60-second pause keeps the session, while 1000 seconds restarts it at the
                // loading screen.
                Assert.DoesNotContain("state: loading screen", game.Do("pause", "wait 60", "resume", "wait 3", "look"));
                Assert.Contains("state: loading screen", game.Do("pause", "wait 1000", "resume", "wait 3", "look"));
                Assert.Contains("HUDView/MoneyLabel: 20,000", game.Do("tap CIGLoadingScreen.OnPlayClick", "wait 5", "look"));
            }
        }

        [Fact]
        public void OldSavesAreMigratedAndTheInstallRecorded()
        {
            // A fresh folder holding only an old-format save.
            string data = HostSession.NewFolder();
            File.WriteAllText(Path.Combine(data, "StorageGame.json"),
                "{\"t\":\"dict\",\"v\":{\"Serializing\":{\"t\":\"dict\",\"v\":{\"LoadingScreen\":{\"t\":\"dict\",\"v\":{\"LoadingSceenShowCount\":{\"t\":\"int\",\"v\":4}}}}},"
                + "\"GameState\":{\"t\":\"dict\",\"v\":{\"lastRatingPopupTime\":{\"t\":\"double\",\"v\":\"63800000000\"},\"ratingPopupCount\":{\"t\":\"int\",\"v\":2}}}}}");
            using (var game = new HostSession(data))
            {
                game.Do("wait 3", "quit");
            }
            JsonElement root = HostSession.Saved(data, "Game");
            // The old value is in seconds: 63800000000 × 10,000,000 ticks per second gives
            // 638000000000000000 ticks. It is stored under the new key as the DateTime's ToBinary
            // value.
            Assert.Equal(new System.DateTime(638000000000000000L).ToBinary(), root.GetProperty("_lastpopupDismissedTime_persistentkey").GetProperty("v").GetInt64());
            JsonElement gameState = root.GetProperty("GameState").GetProperty("v");
            // The old rating keys are removed once migrated.
            Assert.False(gameState.TryGetProperty("lastRatingPopupTime", out _));
            Assert.False(gameState.TryGetProperty("ratingPopupCount", out _));
            // An install that had run before without a record gets the unknown markers.
            JsonElement install = HostSession.Saved(data, "Forever").GetProperty("InstallVersion").GetProperty("v");
            // Install build -1 is the unknown marker.
            Assert.Equal(-1, install.GetProperty("InstallBuild").GetProperty("v").GetInt32());
        }

        [Fact]
        public void TheBackKeyOnTheHudQuitsAndSaves()
        {
            using (var game = new HostSession())
            {
                game.Play();
                // Deleting the save first shows that the file found after back was written by that
                // quit.
                File.Delete(Path.Combine(game.Data, "StorageGame.json"));
                string output = game.Do("back");
                Assert.Contains("(the game has quit)", output);
                Assert.True(game.Exited);
                Assert.True(File.Exists(Path.Combine(game.Data, "StorageGame.json")));
            }
        }

        static string[] Tiles(string data)
        {
            // Each grid tile's fields sit under "v", and u and v are read as ints to build strings
            // such as prefab@12,40.
            return HostSession.Saved(data, "Game").GetProperty("IsometricGrid").GetProperty("v").GetProperty("tiles").GetProperty("v")
                .EnumerateArray()
                .Select(tile => tile.GetProperty("v"))
                .Select(tile => tile.GetProperty("prefab").GetProperty("v").GetString() + "@" + tile.GetProperty("u").GetProperty("v").GetInt32() + "," + tile.GetProperty("v").GetProperty("v").GetInt32())
                .ToArray();
        }
    }
}
