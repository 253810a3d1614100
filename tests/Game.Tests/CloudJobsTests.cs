/*
 * Tests the social features in two ways. Some drive the game through HostSession (social menu,
 * account creation and login, leaderboards), while others build the IXBERO.Cloud controllers in
 * this process and pump Engine.Frame until each request ends. The constructor runs before every
 * test, resetting the engine, giving it a new data folder and pointing CIGGameConstants.ServerUrl
 * at the host's server. Player registers an install and creates a player name; Gifts, Friend and
 * Invites wrap a player for the gift and friend-reward controllers; Done waits for any request.
 * Tests that point ServerUrl elsewhere set it back before their last requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using IXBERO.Cloud;
using UnityEngine;
using Xunit;
using static Game.Tests.BuildingJobsTests;

namespace Game.Tests
{
    /// <summary>
    /// The cloud account, the leaderboards, friend gifts and friend rewards against the server
    /// stand-in: played through the host, and the library controllers called in this process as
    /// a caller would.
    /// </summary>
    public class CloudJobsTests
    {
        /// <summary>A player name no other test of this run takes.</summary>
        static string NewName()
        {
            // The first 12 hex digits of a new Guid behind "P" give a 13-character name.
            return "P" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// Opens the social menu, then "You", then the create form; types the name and password,
        /// ticks the box and presses create. The closing look makes Do return the form's text.
        /// </summary>
        static string[] Create(string name, string password)
        {
            return new[]
            {
                "tap HUDView.OnSocialClicked", "wait 1", "tap QuanoTroMenuPopupView.OnYouClicked", "wait 1", "tap SSPLoginPopupView.OnCreateClicked", "wait 1",
                "type SSPCreatePopupView.PlayerNameInputbox " + name, "type SSPCreatePopupView.PasswordInputbox " + password, "tap SSPCreatePopupView.OnTickClicked",
                "tap SSPCreatePopupView.OnCreateClicked", "wait 1", "look",
            };
        }

        /// <summary>
        /// The same path as Create up to the login popup, then types the name and password and logs
        /// in.
        /// </summary>
        static string[] Login(string name, string password)
        {
            return new[]
            {
                "tap HUDView.OnSocialClicked", "wait 1", "tap QuanoTroMenuPopupView.OnYouClicked", "wait 1",
                "type SSPLoginPopupView.PlayerNameInputbox " + name, "type SSPLoginPopupView.PasswordInputbox " + password, "tap SSPLoginPopupView.OnLoginClicked", "wait 1", "look",
            };
        }

        [Fact]
        public void TheSocialMenuShowsTheFriendCodeAndComingSoonForFriendsAndTheNewsletter()
        {
            using (var game = Island())
            {
                // The friend code is eight capital letters or digits.
                Assert.Matches("friendcodeLabel: Your friend code: [A-Z0-9]{8}", game.Do("tap HUDView.OnSocialClicked", "wait 1", "look"));
                string friends = game.Do("tap QuanoTroMenuPopupView.OnFriendsClicked", "wait 1", "look");
                Assert.Contains("GenericPopupView/titleLabel: Friends", friends);
                Assert.Contains("GenericPopupView/bodyLabel: Coming soon!", friends);
                // The green button closes the Friends popup before the newsletter is opened.
                string newsletter = game.Do("tap GenericPopupView.OnGreenButtonClicked", "wait 1", "tap QuanoTroMenuPopupView.OnNewsletterClicked", "wait 1", "look");
                Assert.Contains("GenericPopupView/titleLabel: Newsletter", newsletter);
                game.Do("quit");
            }
        }

        [Fact]
        public void APlayerNameIsCreatedLoggedInWithOnTheNextStartAndLoggedOut()
        {
            string name = NewName();
            // Installs are counted first; opening a new island must add exactly one.
            int installs = JsonDocument.Parse(HostSession.Get("/cloud/installs")).RootElement.GetArrayLength();
            string data;
            using (var game = Island())
            {
                data = game.Data;
                Assert.Equal(installs + 1, JsonDocument.Parse(HostSession.Get("/cloud/installs")).RootElement.GetArrayLength());
                string form = game.Do(Create(name, "abc"));
                Assert.Contains("[tap SSPCreatePopupView.OnTickClicked]", form);
                Assert.DoesNotContain("[tap SSPCreatePopupView.OnCreateClicked]", form);   // a password of 3 letters is too short
                // An eight-letter password makes the create button appear, and the account is
                // created.
                game.Do("type SSPCreatePopupView.PasswordInputbox secret12", "tap SSPCreatePopupView.OnCreateClicked", "wait 1");
                game.Do("quit");
            }
            using (var game = new HostSession(data))
            {
                game.Play();
                // On the second start the player is still logged in, so "You" shows the profile
                // with the name in bold tags.
                string profile = game.Do("wait 1", "tap HUDView.OnSocialClicked", "wait 1", "tap QuanoTroMenuPopupView.OnYouClicked", "wait 1", "look");
                Assert.Contains("GenericPopupView/bodyLabel: [b]" + name + "[/b]", profile);
                // The red button logs out, which the login form used below depends on.
                game.Do("tap GenericPopupView.OnRedButtonClicked", "wait 1");

                Assert.Contains("GenericPopupView/bodyLabel: Wrong player name or password.", game.Do(Login(name, "wrong123")));
                game.Do("tap GenericPopupView.OnCloseClicked", "wait 1");
                // Creating the same name again is refused by the server.
                Assert.Contains("GenericPopupView/bodyLabel: This player name is taken.", game.Do(Create(name, "secret12")));
                game.Do("tap GenericPopupView.OnCloseClicked", "wait 1");
                game.Do(Login(name, "secret12"));
                Assert.Contains("[b]" + name + "[/b]", game.Do("tap HUDView.OnSocialClicked", "wait 1", "tap QuanoTroMenuPopupView.OnYouClicked", "wait 1", "look"));
                game.Do("quit");
            }
        }

        [Fact]
        public void TheLeaderboardsListTheServersScoresWithThePlayersRowOnceItsScoreIsSubmitted()
        {
            // The rivals get the game's own country code so they show on the national board.
            string country = new NativeAndroidBindings().CountryCode;
            string rival = NewName();
            for (int i = 1; i <= 6; i++)
            {
                // Six rivals score 91 to 96 with equal other fields.
                HostSession.Post("/cloud/score", "sagid=" + rival + i + "&username=" + rival + i + "&country=" + country + "&primary=" + (90 + i) + "&secondary=5&tertiary=50&quaternary=0");
            }
            // Rival X has the highest score but another country code, so it appears on the top
            // board and not on the national one.
            HostSession.Post("/cloud/score", "sagid=" + rival + "X&username=" + rival + "X&country=ZZ&primary=99&secondary=0&tertiary=0&quaternary=0");
            using (var game = Island())
            {
                // The last registered install belongs to the session just opened.
                string install = JsonDocument.Parse(HostSession.Get("/cloud/installs")).RootElement.EnumerateArray().Last().GetString();
                // Not logged in: nothing is submitted, and the footer offers the login.
                string anonymous = game.Do("wait 16", "tap HUDView.OnLeaderboardsClicked", "wait 1", "look");
                Assert.Contains("[tap LeaderboardsPopupView.OnLoginClicked \"Log in to see your rank.\"]", anonymous);
                Assert.Contains("nameLabel: " + rival + "6", anonymous);
                // A rank of 0 means the install is not on the server's boards.
                Assert.Equal(0, JsonDocument.Parse(HostSession.Post("/cloud/boards", "sagid=" + install + "&size=10")).RootElement.GetProperty("rank").GetInt32());
                // The account is created from the leaderboards' login button, with the rivals'
                // base name, which none of them uses.
                game.Do("tap LeaderboardsPopupView.OnLoginClicked", "wait 1", "tap SSPLoginPopupView.OnCreateClicked", "wait 1",
                    "type SSPCreatePopupView.PlayerNameInputbox " + rival, "type SSPCreatePopupView.PasswordInputbox secret12", "tap SSPCreatePopupView.OnTickClicked",
                    "tap SSPCreatePopupView.OnCreateClicked", "wait 1");

                // The next submission, 900 s after the first, puts the player on the server's boards.
                game.Do("wait 900");
                Assert.NotEqual(0, JsonDocument.Parse(HostSession.Post("/cloud/boards", "sagid=" + install + "&size=10")).RootElement.GetProperty("rank").GetInt32());
                // Dismiss clears the popups that 900 seconds of play bring.
                game.Do(Dismiss);
                string boards = game.Do("tap HUDView.OnLeaderboardsClicked", "wait 1", "look");
                Assert.DoesNotContain("[tap LeaderboardsPopupView.OnLoginClicked", boards);
                // The top board ends with the player's row; the personal board after it keeps the 4
                // rows above the player: rivals 1 to 4, not 5 and 6.
                boards = boards.Replace("\r", string.Empty);
                // The player's row on the top board is found first; starting one character past it
                // skips that row, so the next Contains must find the player's row again, on the
                // personal board.
                string personal = boards.Substring(boards.IndexOf("nameLabel: " + rival + "\n", StringComparison.Ordinal) + 1);
                Assert.Contains("nameLabel: " + rival + "\n", personal);
                Assert.Contains("nameLabel: " + rival + "4", personal);
                Assert.DoesNotContain("nameLabel: " + rival + "5", personal);
                Assert.Contains("nameLabel: " + rival + "X", boards);
                string national = game.Do("tap LeaderboardsPopupView.OnLocalClicked", "look");
                Assert.Contains("nameLabel: " + rival + "6", national);
                // Rival X's other country keeps it off the national board.
                Assert.DoesNotContain("nameLabel: " + rival + "X", national);
                game.Do("quit");
            }
        }

        /// <summary>The invites this player sent, as the friends controller a caller hands in.</summary>
        sealed class Invites : IFriendsController
        {
            /// <summary>
            /// No invites unless a test sets them.
            /// </summary>
            public IEnumerable<string> Invited { get; set; } = new string[0];

            public CloudRequest<FriendErrors?> RefreshLists()
            {
                return null;
            }
        }

        /// <summary>
        /// xUnit makes a new instance for every test, so each one starts from a reset engine and an
        /// empty data folder.
        /// </summary>
        public CloudJobsTests()
        {
            Engine.Reset();
            Engine.DataPath = HostSession.NewFolder();
            CIGGameConstants.ServerUrl = HostSession.ServerUrl;
        }

        static T Done<T>(T request) where T : CustomYieldInstruction
        {
            // No real time passes: the request only advances when a frame is run, so frames are
            // run until keepWaiting turns false.
            while (request.keepWaiting)
            {
                Engine.Frame();
            }
            // Returned as given so a caller can read Error or Result inline.
            return request;
        }

        /// <summary>A registered install with a new player name, logged in.</summary>
        static PlayernameController Player()
        {
            var player = new PlayernameController(CIGQuanoTroServices.QuanoTroGameId, 21208, Guid.NewGuid().ToString());
            // Registration finishes over frames; the name is created only once the install is
            // registered.
            player.RegisterInstall();
            while (!player.IsInstallRegistered)
            {
                Engine.Frame();
            }
            Assert.Null(Done(player.CreatePlayerName(NewName(), "secret12")).Error);
            return player;
        }

        static GiftController Gifts(PlayernameController player, Dictionary<string, object> playerIndependent)
        {
            // The player fills both roles the storage and gift controllers ask for; the storage
            // starts empty, while the player-independent dictionary is handed in so tests can
            // share it between controllers.
            return new GiftController(new SSPStorageController(player, player, new Dictionary<string, object>()), player, player, playerIndependent);
        }

        static IFriend Friend(PlayernameController player)
        {
            // The friend carries the player's account uuid and name and no game info.
            return new Friend(player.PlayerUuid, player.PlayerName, new Dictionary<string, GameInfo>());
        }

        [Fact]
        public void GiftsAreSentFiveADayOnceAFriendAndClaimedOnce()
        {
            PlayernameController alice = Player();
            PlayernameController bob = Player();
            GiftController aliceGifts = Gifts(alice, new Dictionary<string, object>());
            Assert.Null(Done(aliceGifts.SendGift(new Gift("g1", alice.PlayerName, "Gold", 5), Friend(bob))).Error);
            // A second gift to the same friend is refused with MaxReached.
            Assert.Equal(GiftErrors.MaxReached, Done(aliceGifts.SendGift(new Gift("g2", alice.PlayerName, "Gold", 5), Friend(bob))).Error);
            // A gift to herself is sent, but her own inbox skips what this install sent.
            Assert.Null(Done(aliceGifts.SendGift(new Gift("g3", alice.PlayerName, "Gold", 5), Friend(alice))).Error);
            // The gift to herself was sent, yet her inbox is empty.
            Assert.Empty(Done(aliceGifts.Inbox()).Result);
            for (int i = 0; i < 3; i++)
            {
                // Three more friends make five sent today: g1, g3, f0, f1 and f2 (g2 was refused).
                Assert.Null(Done(aliceGifts.SendGift(new Gift("f" + i, alice.PlayerName, "Gold", 5), Friend(Player()))).Error);
            }
            Assert.False(aliceGifts.CanSendGift(Friend(Player())));   // five sent today

            GiftController bobGifts = Gifts(bob, new Dictionary<string, object>());
            IList<IGift> inbox = Done(bobGifts.Inbox()).Result;
            Assert.Equal(new[] { "g1" }, inbox.Select(gift => gift.GiftId));
            // Claiming returns the gift once; a second claim of the same inbox returns nothing and
            // the inbox is then empty.
            Assert.Equal(new[] { "g1" }, Done(bobGifts.ClaimGifts(inbox)).Result.Select(gift => gift.GiftId));
            Assert.Empty(Done(bobGifts.ClaimGifts(inbox)).Result);
            Assert.Empty(Done(bobGifts.Inbox()).Result);
        }

        [Fact]
        public void GiftRecordsOfAnotherTypeAreStartedAfresh()
        {
            PlayernameController alice = Player();
            var storage = new SSPStorageController(alice, alice, new Dictionary<string, object>());
            // The stored gift records are replaced with a list and a dictionary of another type,
            // as is the player-independent record.
            storage.Get("SSP_Gift_Storage").Contents["Sent_Gifts"] = new List<object>();
            storage.Get("SSP_Gift_Storage").Contents["Claimed_Gifts"] = new Dictionary<string, object>();
            var gifts = new GiftController(storage, alice, alice, new Dictionary<string, object> { ["PlayerIndependentSendGifts"] = new List<object>() });
            IFriend bob = Friend(Player());
            Assert.Null(Done(gifts.SendGift(new Gift("g1", alice.PlayerName, "Gold", 5), bob)).Error);
            // After one gift the record is kept again, so a second to bob is not allowed.
            Assert.False(gifts.CanSendGift(bob));
            Assert.Single(Done(gifts.ClaimGifts(new List<IGift> { new Gift("g0", "Bob", "Gold", 5) })).Result);
        }

        static System.Collections.IEnumerator WrongType()
        {
            // A string result handed to a request that expects an int.
            yield return new YieldResult<string>("not a number");
        }

        [Fact]
        public void ARequestWhoseRoutineThrowsStillEnds()
        {
            var request = new CloudRequest<int, string>(WrongType());
            // At most three frames; the request must have ended within them despite the failure.
            for (int i = 0; i < 3 && request.keepWaiting; i++)
            {
                Engine.Frame();
            }
            Assert.True(request.IsDone);
        }

        [Fact]
        public void AClaimTheServerDoesNotSaveIsRolledBack()
        {
            PlayernameController bob = Player();
            PlayernameController alice = Player();
            Assert.Null(Done(Gifts(alice, new Dictionary<string, object>()).SendGift(new Gift("g1", alice.PlayerName, "Gold", 5), Friend(bob))).Error);
            GiftController bobGifts = Gifts(bob, new Dictionary<string, object>());
            IList<IGift> inbox = Done(bobGifts.Inbox()).Result;

            // Port 1 on the local host refuses the connection, so every request fails.
            CIGGameConstants.ServerUrl = "http://127.0.0.1:1";
            Assert.Equal(MessageErrors.GeneralError, Done(bobGifts.ClaimGifts(inbox)).Error);
            var rewards = new FriendRequestRewardController(new SSPStorageController(bob, bob, new Dictionary<string, object>()), new Invites(), new Dictionary<string, object>());
            // The friend-reward claim fails the same way.
            Assert.Equal(MessageErrors.GeneralError, Done(rewards.ClaimFriendRewards(new[] { Friend(alice) })).Error);

            CIGGameConstants.ServerUrl = HostSession.ServerUrl;
            // Back on the server, the same gift is claimed: the failed claim left it unclaimed.
            Assert.Equal(new[] { "g1" }, Done(bobGifts.ClaimGifts(inbox)).Result.Select(gift => gift.GiftId));
            Assert.Equal(new[] { alice.PlayerUuid }, Done(rewards.ClaimFriendRewards(new[] { Friend(alice) })).Result.Select(friend => friend.AccountUuid));
        }

        [Fact]
        public void FriendRewardsSkipOwnInvitesAndClaimedOnesUpToFifty()
        {
            PlayernameController player = Player();
            // The friend named "Own" is among the invites, so no reward is claimed for it.
            var invites = new Invites { Invited = new[] { "Own" } };
            var playerIndependent = new Dictionary<string, object>();
            var rewards = new FriendRequestRewardController(new SSPStorageController(player, player, new Dictionary<string, object>()), invites, playerIndependent);
            // Sixty friends plus the invited one inserted at the front.
            var friends = Enumerable.Range(0, 60).Select(i => (IFriend)new Friend("account" + i, "Friend" + i, new Dictionary<string, GameInfo>())).ToList();
            friends.Insert(0, new Friend("own", "Own", new Dictionary<string, GameInfo>()));

            IList<IFriend> claimed = Done(rewards.ClaimFriendRewards(friends)).Result;
            // The invited friend is skipped and the first 50 of the others are claimed, in order.
            Assert.Equal(Enumerable.Range(0, 50).Select(i => "account" + i), claimed.Select(friend => friend.AccountUuid));
            Assert.Empty(Done(rewards.ClaimFriendRewards(friends)).Result);
            // The cap holds for another player on this install too.
            var other = new FriendRequestRewardController(new SSPStorageController(player, player, new Dictionary<string, object>()), invites, playerIndependent);
            // Skip(55) gives account54 to account59, none claimed yet, but the shared
            // player-independent record already holds 50 claims, so none is claimed.
            Assert.Empty(Done(other.ClaimFriendRewards(friends.Skip(55).ToList())).Result);
        }
    }
}
