/*
 * Checks, in this process, the rules that saving and the scheduler rest on. Most tests write
 * through Storage or a persistent singleton, save, then call Relaunch so the data is read back
 * from copied files. The consent test drives the consent requester directly. The scheduler test
 * moves game time with Engine.Run. Storage keeps three lifecycles, Game, Player and Forever, and
 * the test shows that a new game empties only Game.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using IXBERO.Core;
using IXBERO.Scheduling;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules that saving, loading and the game's timed routines rest on, run in this process
    /// on the engine stand-in, each from a fresh data folder.
    /// </summary>
    public class FrameworkRulesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from a reset engine and
        /// its own empty data folder, and no files pass from one test to another.
        /// </summary>
        public FrameworkRulesTests()
        {
            Engine.Reset();
            Engine.DataPath = HostSession.NewFolder();
        }

        /// <summary>
        /// Only files already on disk are carried over, which is why each test calls SaveAll before
        /// relaunching.
        /// </summary>
        static void Relaunch()
        {
            // A fresh folder holding the same files reads them again, as a new process would.
            string copy = HostSession.NewFolder();
            foreach (string file in Directory.GetFiles(Engine.DataPath))
            {
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            }
            Engine.DataPath = copy;
        }

        [Fact]
        public void StoredValuesComeBackWithTheirTypes()
        {
            var root = Storage.Get(StorageLifecycle.Game).Root;
            // Int and long must come back as the same boxed types, because unboxing a boxed long
            // with an (int) cast throws.
            root["int"] = 5;
            root["long"] = 5L;
            root["double"] = 0.1;
            root["bool"] = true;
            // The quotes and the newline check that text is escaped on write and restored exactly.
            root["text"] = "a \"quoted\" line\n";
            root["list"] = new List<object> { 1, "two" };
            root["balance"] = new Currencies("Cash", 1.50m, "Gold", 3m);
            // GetDictionary gives a dictionary nested under the key, and it is written in the same
            // save as the root.
            Storage.Get(StorageLifecycle.Game).GetDictionary("nested")["level"] = 7;
            Storage.SaveAll(false);

            Relaunch();
            root = Storage.Get(StorageLifecycle.Game).Root;
            Assert.Equal(5, (int)root["int"]);
            Assert.Equal(5L, (long)root["long"]);
            Assert.Equal(0.1, (double)root["double"]);
            Assert.True((bool)root["bool"]);
            Assert.Equal("a \"quoted\" line\n", (string)root["text"]);
            Assert.Equal(new List<object> { 1, "two" }, (List<object>)root["list"]);
            Assert.Equal(new Currencies("Cash", 1.5m, "Gold", 3m), (Currencies)root["balance"]);
            Assert.Equal(7, (int)Storage.Get(StorageLifecycle.Game).GetDictionary("nested")["level"]);
        }

        [Fact]
        public void NewGameEmptiesOnlyTheGameAndAnUnreadableFileStartsEmpty()
        {
            Storage.Get(StorageLifecycle.Game).Root["city"] = 1;
            Storage.Get(StorageLifecycle.Player).Root["music"] = false;
            Storage.Get(StorageLifecycle.Forever).Root["install"] = 21208;
            int started = 0;
            System.Action count = () => started++;
            Storage.NewGameStarted += count;
            // NewGame raises NewGameStarted once. The handler is removed again right after, so it
            // counts only this call.
            Storage.NewGame();
            Storage.NewGameStarted -= count;
            Storage.SaveAll(false);

            Relaunch();
            Assert.Equal(1, started);
            Assert.False(Storage.Get(StorageLifecycle.Game).Root.ContainsKey("city"));
            Assert.False((bool)Storage.Get(StorageLifecycle.Player).Root["music"]);
            Assert.Equal(21208, (int)Storage.Get(StorageLifecycle.Forever).Root["install"]);

            // A truncated JSON document in the Player file does not stop loading; the Player root
            // comes back empty instead.
            File.WriteAllText(Path.Combine(Engine.DataPath, "StoragePlayer.json"), "{\"t\":\"dict\",\"v\":{\"music\":");
            Relaunch();
            Assert.Empty(Storage.Get(StorageLifecycle.Player).Root);
        }

        [Fact]
        public void PersistentFieldsAreWrittenWithTheirLifecycle()
        {
            // A fresh instance after the relaunch reads 42 back from the saved Player data, not
            // from the earlier object.
            new Shares().lastShareTime = 42L;
            Storage.SaveAll(false);

            Relaunch();
            Assert.Equal(42L, new Shares().lastShareTime);
        }

        /// <summary>
        /// Stores its [Persistent] fields under the key Shares in the Player lifecycle;
        /// OnNewGameState has nothing to reset.
        /// </summary>
        class Shares : StatefulSingleton<Shares>
        {
            [Persistent]
            public long lastShareTime;

            protected override void OnNewGameState()
            {
            }

            protected override string GetStorageKey()
            {
                return "Shares";
            }

            protected override StorageLifecycle GetLifecycle()
            {
                return StorageLifecycle.Player;
            }
        }

        [Fact]
        public void TheConsentDialogsAnswerIsKeptUntilReset()
        {
            GameObject callback = new GameObject("Consent");
            ConsentListener listener = callback.AddComponent<ConsentListener>();
            CIG.ConsentRequester.ResetConsent();
            // The last two arguments name the GameObject and the method that receive the answer,
            // which is why the listener's object is called Consent.
            CIG.ConsentRequester.ShowConsentDialog("title", "message", "terms", "accept", "Consent", "OnConsent");
            Assert.True(CIG.ConsentRequester.IsShowingConsentDialog);
            Assert.False(CIG.ConsentRequester.HasRequestedConsent);

            AndroidPlugins.ConsentPlugin.Answer(true);   // the player accepts
            // An answer of true reaches OnConsent as the string accepted, and the dialog counts as
            // closed and answered.
            Assert.Equal("accepted", listener.Answer);
            Assert.False(CIG.ConsentRequester.IsShowingConsentDialog);
            Assert.True(CIG.ConsentRequester.HasRequestedConsent);
            Assert.True(CIG.ConsentRequester.HasConsent);
            // The stamp is in Unix milliseconds and must fall within the last minute.
            Assert.InRange(CIG.ConsentRequester.ConsentRequestTimeStamp, System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 60000, System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());

            CIG.ConsentRequester.ResetConsent();
            Assert.False(CIG.ConsentRequester.HasRequestedConsent);
            Assert.False(CIG.ConsentRequester.HasConsent);
            // Reset clears the request flag and the consent, and sets the stamp back to zero.
            Assert.Equal(0, CIG.ConsentRequester.ConsentRequestTimeStamp);
        }

        class ConsentListener : MonoBehaviour
        {
            public string Answer;

            void OnConsent(string answer)
            {
                Answer = answer;
            }
        }

        [Fact]
        public void ScheduledRoutinesWaitOnGameTimeAndAStoppedInnerOneResumesItsParent()
        {
            // A yielded double is an absolute game time to wait until; a yielded IEnumerator runs
            // as a nested routine, and its end resumes the parent.
            var scheduler = new GameObject("Scheduler").AddComponent<Scheduler>();
            var steps = new List<string>();
            IEnumerator inner = Forever(steps);
            double finish = Timing.time + 10;

            IEnumerator wait = Wait(finish);
            scheduler.StartRoutine(wait);
            scheduler.StartRoutine(Outer(steps, finish, inner));
            // StartRoutine runs a routine up to its first yield at once, so waiting is recorded
            // before any time passes.
            Assert.Equal(new[] { "waiting" }, steps);
            Assert.Equal(10, Scheduler.TimeLeft(wait), 3);

            // After 5 of the 10 seconds nothing moves on and TimeLeft reports about 5. A further 6
            // seconds passes the finish, so Outer records waited and starts inner.
            Engine.Run(5);
            Assert.Equal(new[] { "waiting" }, steps);
            Assert.Equal(5, Scheduler.TimeLeft(wait), 1);
            Engine.Run(6);
            Assert.Equal(new[] { "waiting", "waited", "inner" }, steps);

            // Inner never ends by itself, so stopping it counts as its end: Outer resumes at once,
            // and the stopped routine reports no time left.
            scheduler.StopRoutine(inner);
            Assert.Equal(new[] { "waiting", "waited", "inner", "after inner" }, steps);
            Assert.Equal(0, Scheduler.TimeLeft(inner));
        }

        static IEnumerator Outer(List<string> steps, double finish, IEnumerator inner)
        {
            steps.Add("waiting");
            yield return finish;
            steps.Add("waited");
            yield return inner;
            steps.Add("after inner");
        }

        static IEnumerator Forever(List<string> steps)
        {
            steps.Add("inner");
            while (true)
            {
                // Yielding null keeps the routine alive without ever finishing it.
                yield return null;
            }
        }

        static IEnumerator Wait(double finish)
        {
            yield return finish;
        }
    }
}
