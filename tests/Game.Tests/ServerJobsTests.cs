/*
 * Plays the game through HostSession commands and sets up the server over HTTP with
 * HostSession.Get and Post on /users, /give, /properties, /analytics, /products, /codes and /pull.
 * UserId links the running game to its server record through the friend code, and Redeem drives
 * the gift-code screen. Server properties are shared by later sessions, so the tests that set them
 * clear them in a finally block. The analytics log is shared too, so the analytics test reads only
 * the entries added after its count.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.BuildingJobsTests;

namespace Game.Tests
{
    /// <summary>
    /// What the game's servers give, played through the host against the server stand-in, with
    /// the stand-in set up as its operator would: pushed currencies and codes.
    /// </summary>
    public class ServerJobsTests
    {
        /// <summary>The player's id on the server, found by the friend code the HUD's social menu shows.</summary>
        static long UserId(HostSession game)
        {
            // The friend code is read from the look text, taking the word characters after the
            // label. The menu is then closed so the caller's next commands start from the HUD.
            string key = Regex.Match(game.Do("tap HUDView.OnSocialClicked", "wait 1", "look"), "friendcodeLabel: Your friend code: (\\w+)").Groups[1].Value;
            game.Do("tap QuanoTroMenuPopupView.OnCloseClicked", "wait 1");
            // Single throws unless exactly one server user has this key.
            return JsonDocument.Parse(HostSession.Get("/users")).RootElement.EnumerateArray()
                .Single(user => user.GetProperty("user_key").GetString() == key).GetProperty("user_id").GetInt64();
        }

        static string Redeem(HostSession game, string code)
        {
            // Opens the social menu's gifts page, types the code, presses redeem and waits 2
            // seconds for the answer. The look text is returned with the resulting popup still
            // open, and the caller must close it.
            return game.Do("tap HUDView.OnSocialClicked", "wait 1", "tap QuanoTroMenuPopupView.OnGiftsClicked", "wait 1",
                "type SocialPopupView.RedeemInputbox " + code, "tap SocialPopupView.OnRedeemClicked", "wait 2", "look");
        }

        [Fact]
        public void CurrenciesPushedByTheServerArriveWithTheNextPull()
        {
            string data;
            long id;
            using (var game = Island())
            {
                // The data folder is kept so the same save can be reopened after this session
                // ends.
                data = game.Data;
                id = UserId(game);
                // The island starts with 10 gold, so 7 more makes 17.
                HostSession.Post("/give", "user_id=" + id + "&Gold=7");
                // The next pull comes 5 minutes on, after the rating request and the rewards for
                // the time played, which are closed in turn.
                string delivered = game.Do("wait 301");
                // On each of six rounds, the generic popup's red button is pressed if offered,
                // else the reward popup is closed. Gathering every look finds the reward title in
                // whichever round it showed.
                for (int i = 0; i < 6; i++)
                {
                    string look = game.Do("look");
                    delivered += look;
                    game.Do(look.Contains("[tap GenericPopupView.OnRedButtonClicked") ? "tap GenericPopupView.OnRedButtonClicked" : "tap ReceiveRewardPopupView.OnCloseClicked", "wait 1");
                }
                Assert.Contains("ReceiveRewardPopupView/TitleLabel: You received", delivered);
                Assert.Contains("HUDView/GoldLabel: 17", game.Do("look"));
                // Another 301 seconds covers another pull, and gold staying at 17 shows the 7 were
                // given once.
                Assert.Contains("HUDView/GoldLabel: 17", game.Do("wait 301", "look"));   // delivered once
                game.Do("quit");
            }
            // Given while the game is closed, handed over by the loading screen's pull and kept
            // through a quit there, they are delivered as the island starts.
            HostSession.Post("/give", "user_id=" + id + "&Gold=3");
            // This session stays on the loading screen for 3 seconds and quits without pressing
            // play.
            using (var game = new HostSession(data))
            {
                game.Do("wait 3", "quit");
            }
            using (var game = new HostSession(data))
            {
                string start = game.Play();
                Assert.Contains("ReceiveRewardPopupView/TitleLabel: You received", start);
                // 17 plus the 3 given while closed makes 20.
                Assert.Contains("HUDView/GoldLabel: 20", start);
                game.Do("quit");
            }
        }

        [Fact]
        public void ThePullsPayingUserFlagChoosesTheInterstitialsAdUnit()
        {
            using (var game = new HostSession())
            {
                // With the paying flag unset the non-payer unit is chosen.
                Assert.Contains("Interstitial: YOUR_ANDROID_ADMOB_NON_PAYER_AD_UNIT_ID", game.Play());
                game.Do("quit");
            }
            HostSession.Post("/properties", "is_paying_user=true");
            try
            {
                using (var game = new HostSession())
                {
                    Assert.Contains("Interstitial: YOUR_ANDROID_ADMOB_PAYER_AD_UNIT_ID", game.Play());
                    game.Do("quit");
                }
            }
            finally
            {
                // An empty value clears the flag, or later sessions would see a paying user.
                HostSession.Post("/properties", "is_paying_user=");
            }
        }

        [Fact]
        public void AServerSaleShowsOnTheHudAndANewerVersionOffersItsUpdate()
        {
            // Two hours on, in Unix seconds.
            long expiry = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 7200;
            HostSession.Post("/properties", "sale=cash&sale_expiry=" + expiry + "&latest_version=9.9");
            try
            {
                using (var game = new HostSession())
                {
                    // Both come with the loading screen's pull, which the island hears of as it starts.
                    Assert.Contains("You are playing an older version.", game.Play());
                    // The green button accepts the update offer, which opens the store link.
                    string seen = game.Do("tap GenericPopupView.OnGreenButtonClicked", "wait 1", "look");
                    Assert.Contains("OpenURL: market://", seen);
                    Assert.Contains("HUDView/SaleLabel: 1h 5", seen);   // the countdown of the 2 hours
                    game.Do("quit");
                }
            }
            finally
            {
                // Clears all three properties for the sessions of later tests.
                HostSession.Post("/properties", "sale=&sale_expiry=&latest_version=");
            }
        }

        [Fact]
        public void WhatThePlayerDoesReachesTheAnalytics()
        {
            // Entries already in the log are counted so Skip leaves only this session's hits.
            int before = JsonDocument.Parse(HostSession.Get("/analytics")).RootElement.GetArrayLength();
            using (var game = Island())
            {
                var (u, v) = FreeCorners(game)[0];
                game.Do(BuyAt((u, v)));
                // A gold speedup on the new building, then its destruction, then a timewarp. Each
                // step should add one hit from the list below.
                game.Do("touch " + u + " " + v, "wait 1", "tap BuildingPopupView.OnSpeedupGoldClicked", "wait 1", "tap ReceiveRewardPopupView.OnCloseClicked", "wait 1");
                game.Do("touch " + u + " " + v, "wait 1", "tap BuildingPopupView.OnDestroyClicked", "tap GenericPopupView.OnGreenButtonClicked", "wait 6");
                game.Do("tap HUDView.OnSpeedUpTimeClicked", "wait 1", "tap SpeedupPopupView.OnConfirmClicked", "wait 30", "quit");
            }
            var hits = JsonDocument.Parse(HostSession.Get("/analytics")).RootElement.EnumerateArray().Skip(before)
                .Select(hit => hit.GetProperty("category").GetString() + "/" + hit.GetProperty("action").GetString()).ToList();
            // Only presence is checked, so order and extra hits do not matter.
            foreach (string hit in new[] { "Game/First run", "Screen/Loadingscreen", "Screen/Tutorial", "Tutorial/Skipped", "Building/Construction",
                "Gold spent/Speedup construction", "Building/Destroy", "Screen/Timewarp", "Gold spent/Timewarp" })
            {
                Assert.Contains(hit, hits);
            }
        }

        [Fact]
        public void TheCurrencyShopListsTheStorePacksAndAPurchaseIsRefusedAsUnpaid()
        {
            // The product's gold_value of 20 becomes the shop item's label.
            HostSession.Post("/products", "identifier=gold_pack_1&price=0.99&formatted_price=0.99 EUR&gold_value=20&category=shop");
            using (var game = Island())
            {
                string shop = game.Do("tap HUDView.OnShopClicked", "tap ShopPopupView.OnCurrenciesClicked", "wait 1", "look");
                Assert.Contains("[tap ShopItem.OnClicked \"20\"]", shop);
                // The answer waits for the shop's popups to close (back, twice), as queued popups do.
                string refused = game.Do("tap ShopItem.OnClicked #1", "wait 1", "back", "wait 1", "back", "wait 1", "look");
                Assert.Contains("Store: gold_pack_1 not paid", refused);
                Assert.Contains("GenericPopupView/bodyLabel: The purchase was not completed. Nothing was charged.", refused);
                // Gold is still the starting 10, so nothing was taken.
                Assert.Contains("HUDView/GoldLabel: 10", refused);
                game.Do("quit");
            }
        }

        [Fact]
        public void AGiftCodeAndAFriendsCodeAreRedeemedOnceEach()
        {
            // A random eight-character suffix gives each run a code no earlier run has used.
            string gift = "GIFT" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            HostSession.Post("/codes", "code=" + gift + "&Cash=500");
            HostSession.Post("/codes", "code=FRIENDCODE&Gold=2");
            // The user_key in the pull's answer is redeemed below as a friend's code.
            string friend = JsonDocument.Parse(HostSession.Post("/pull", "user_id=-1")).RootElement.GetProperty("user_key").GetString();
            using (var game = Island())
            {
                string granted = Redeem(game, gift);
                // 20,000 starting cash plus the code's 500.
                Assert.Contains("HUDView/MoneyLabel: 20,500", granted);
                Assert.Contains("ReceiveRewardPopupView/TitleLabel: You received", granted);
                game.Do("tap ReceiveRewardPopupView.OnCloseClicked", "wait 1");
                Assert.Contains("GenericPopupView/bodyLabel: You have already used this gift code.", Redeem(game, gift));
                game.Do("tap GenericPopupView.OnCloseClicked", "wait 1");
                Assert.Contains("GenericPopupView/bodyLabel: This code does not exist.", Redeem(game, "NOSUCHCODE"));
                game.Do("tap GenericPopupView.OnCloseClicked", "wait 1");
                // The code is registered with expired=true before it is redeemed.
                HostSession.Post("/codes", "code=" + gift + "OLD&Gold=1&expired=true");
                Assert.Contains("GenericPopupView/bodyLabel: This code has expired.", Redeem(game, gift + "OLD"));
                game.Do("tap GenericPopupView.OnCloseClicked", "wait 1");

                // Gold goes from 10 to 12, the 2 set on the FRIENDCODE entry.
                Assert.Contains("HUDView/GoldLabel: 12", Redeem(game, friend));
                game.Do("tap ReceiveRewardPopupView.OnCloseClicked", "wait 1");
                Assert.Contains("GenericPopupView/bodyLabel: You have already used this friend code.", Redeem(game, friend));
                game.Do("quit");
            }
        }
    }
}
