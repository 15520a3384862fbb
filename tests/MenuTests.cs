// The menu jobs through the start: main menu and tabs, garage, coin store, settings, more
// games, texts and screen fitting, audio.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test scripts a GameRun with device settings, saved prefs or cloud data plus a list of
    /// inputs. It then checks the text dumps of the screens, the output log, the saved profile, the
    /// prefs and the database.
    /// </summary>
    public class MenuTests
    {
        /// <summary>A run whose device already keeps this profile (an offline player).</summary>
        private static GameRun Kept(string profile) => new GameRun().SavedPrefs(new JsonObject { ["PlayerData"] = profile }.ToJsonString());

        /// <summary>
        /// A screen's menu value reads "car WxH as wxh, tabs ..." (the car sprite's size, its size
        /// on screen, then one alpha for each of the five tabs).
        /// </summary>
        private static string Menu(string screen) => GameRun.Value(screen, "menu");

        /// <summary>
        /// All popups open on a screen, joined by commas; the result is "" when none is open.
        /// </summary>
        private static string Popups(string screen) => string.Join(",", GameRun.Values(screen, "popup"));

        [Fact]
        public void MainMenuShowsTheProfileAndEachTabOpensOnePopupThatItClosesAgain()
        {
            var run = Kept("""{"UserId":"u-1","UserName":"Ann","Coins":1234,"HighScore":56,"Cars":[1,0,2]}""");
            // Screens[0] is the menu before any input, and Screens[i] follows the i-th input. Here
            // s[1] follows ShopTab, s[2] and s[3] follow the two SettingsTab clicks, and s[5]
            // follows the background click.
            run.Play("click ShopTab", "click SettingsTab", "click SettingsTab", "click OtherGamesTab", "click PopupBackground");
            var s = run.Screens;
            Assert.Equal("1234", GameRun.Value(s[0], "text Coins"));
            Assert.Equal("56", GameRun.Value(s[0], "text HighScore"));
            // The saved Cars list [1,0,2] selects the third car, whose 1400x600 sprite is shown at
            // 700x300. With no popup open, every tab sits at alpha 1.
            Assert.Equal("car 1400x600 as 700x300, tabs 1 1 1 1 1", Menu(s[0]));
            Assert.Equal("StorePopup", Popups(s[1]));
            // The opened tab stays at 1 while the other four dim to 0.5; the store is the first
            // tab and settings the fourth.
            Assert.EndsWith("tabs 1 0.5 0.5 0.5 0.5", Menu(s[1]));
            Assert.Equal("SettingsPopup", Popups(s[2]));
            Assert.EndsWith("tabs 0.5 0.5 0.5 1 0.5", Menu(s[2]));
            // A second click on the same tab closes its popup and brings every tab back to 1.
            Assert.Equal("", Popups(s[3]));
            Assert.EndsWith("tabs 1 1 1 1 1", Menu(s[3]));
            Assert.Equal("OtherGamesPopup", Popups(s[4]));
            // A click on the popup background closes the more-games popup as well.
            Assert.Equal("", Popups(s[5]));
            Assert.EndsWith("tabs 1 1 1 1 1", Menu(s[5]));
        }

        [Fact]
        public void GarageBuysACoinCarCountsAdsForAnAdCarAndKeepsOneSelected()
        {
            // The Play Games account makes the run online. The remote settings price the second
            // car at 1500 coins (type 0) and the third at 2 ads (type 1); in the UI these are Car2
            // and Car3.
            var run = new GameRun().Device("""
                { "playGames": { "id": "g-1", "name": "Ann" },
                  "remoteSettings": { "Price_Car_1": 1500, "Price_Car1_Type": 0, "Price_Car_2": 2, "Price_Car2_Type": 1 } }
                """);
            // This first start creates the player's record in the cloud. Its coins are then set to
            // 2500 and written back, so the next Play starts with that balance.
            run.Play();
            var db = run.Database;
            db["Users"].AsObject().Single().Value["Coins"] = 2500;
            run.Cloud(db.ToJsonString());

            // Car2 takes 1500 coins (2500 to 1000). Each Car3 click shows an ad that the 2.5 s
            // wait lets finish, and the second ad makes the car owned. Car1 then selects the first
            // car again.
            run.Play("click SkinsTab", "click Car2", "click Car3", "wait 2.5", "click Car3", "wait 2.5", "click Car1");
            var s = run.Screens;
            Assert.Equal(("1", "3", "1500", "2"), (GameRun.Value(s[1], "text CarsInCollection"), GameRun.Value(s[1], "text TotalCars"),
                GameRun.Value(s[1], "text Car2Price"), GameRun.Value(s[1], "text Car3Price")));
            Assert.Equal("1000", GameRun.Value(s[2], "text Coins"));
            Assert.Equal("2", GameRun.Value(s[2], "text CarsInCollection"));
            // The 820x400 sprite is fitted to a width of 700, so its height is 400 × 700 / 820 ≈
            // 341.463.
            Assert.StartsWith("car 820x400 as 700x341.463", Menu(s[2]));
            Assert.Contains("[PlayGames] achievement cars_1 100", run.Output);
            Assert.Equal("1", GameRun.Value(s[4], "text Car3Price"));
            Assert.Equal("3", GameRun.Value(s[6], "text CarsInCollection"));
            Assert.StartsWith("car 1400x600", Menu(s[6]));
            Assert.Contains("[PlayGames] achievement cars_2 100", run.Output);
            Assert.StartsWith("car 640x360", Menu(run.Screen));
            // Going by these assertions, 2 marks the selected car, 1 an owned one and 0 one not
            // owned, so [2,1,1] means the first car is selected and the others are owned.
            Assert.Equal("[2,1,1]", run.Profile["Cars"].ToJsonString());
            Assert.Equal(1000, (int)run.Profile["Coins"]);
        }

        [Fact]
        public void CoinStoreShowsLocalPricesLeavesUnpaidPacksUnpaidAndPaysTheAdReward()
        {
            // The German country setting formats prices in euros with a decimal comma. RewardValue
            // 7 replaces the default ad reward.
            var run = new GameRun().Device("""{ "country": "DE", "remoteSettings": { "RewardValue": 7 } }""");
            // No payment is armed, so BuyCoins2 is declined. Restore finds nothing, and only the
            // ad's 7 coins reach the balance after the 2.5 s wait.
            run.Play("click ShopTab", "click BuyCoins2", "click RestorePurchases", "click WatchAdButton", "wait 2.5");
            var s = run.Screens;
            Assert.Equal("0,99 €", GameRun.Value(s[1], "text PackPrice1"));
            Assert.Equal("29,99 €", GameRun.Value(s[1], "text PackPrice5"));
            Assert.Equal("7", GameRun.Value(s[1], "text RewardAmount"));
            Assert.Contains("Purchase of coins2 failed: payment declined", run.Output);
            Assert.Equal("0", GameRun.Value(s[2], "text Coins"));
            Assert.Contains("[Billing] restore: 0 purchases", run.Output);
            Assert.Equal("7", run.Text("Coins"));
            Assert.Equal(7, (int)run.Profile["Coins"]);
        }

        [Fact]
        public void TheAdMobShareOfTheAdsComesFromAdMobAndTheRestFromUnityAdsWithTheSameReward()
        {
            // UseAdmob is the share of ads that AdMob serves: at 1 every rewarded ad comes from
            // AdMob, at 0 from Unity Ads. Both pay the default reward of 5.
            foreach (var (share, network, shown) in new[] { (1, "AdMob", "[AdMob] show admob-reward-android"), (0, "UnityAds", "[Ads] show rewardedStore") })
            {
                var run = new GameRun().Device($$"""{ "remoteSettings": { "UseAdmob": {{share}} } }""");
                run.Play("click ShopTab", "click WatchAdButton", "wait 3");
                // The "[log] " prefixes are stripped, so the offer line and the show line can be
                // matched as two lines in a row.
                Assert.Contains($"ad_offer rewarded=True network={network}\n{shown}\n", run.Output.Replace("[log] ", ""));
                Assert.Equal("5", run.Text("Coins"));
            }
        }

        [Fact]
        public void SettingsMuteAndKeepSoundAndMusicConnectFacebookAndOpenSupportAndTheStorePage()
        {
            var run = new GameRun().Device("""{ "facebook": { "id": "fb-1", "name": "Ann Lee" } }""");
            // Sound and music are switched off before the support and rate clicks, so those clicks
            // play their sound muted.
            run.Play("click SettingsTab", "toggle SoundToggle", "toggle MusicToggle", "click Support", "click RateUs", "click ConnectFacebook");
            Assert.Contains("[Audio] ButtonClickSource plays ButtonClick (muted)", run.Output);
            Assert.Contains("OpenEmail(support@studio.example", run.Output);
            Assert.Contains("[Application] OpenURL market://details?id=com.example.app", run.Output);
            // Screens[^2] is the screen just before ConnectFacebook. The label shows there, and it
            // is emptied once the account is connected and its id is stored in the profile.
            Assert.Equal("Connect Facebook", GameRun.Value(run.Screens[^2], "text ConnectFacebookLabel"));
            Assert.Equal("", run.Text("ConnectFacebookLabel"));
            Assert.Equal("fb-1", (string)run.Profile["FacebookId"]);
            // Both toggles are kept as 0 in the prefs, which is why the next start below plays
            // menu music and clicks muted.
            Assert.Equal((0, 0), ((int)run.Prefs["Sound"], (int)run.Prefs["Music"]));

            // A second Play starts the game again from the kept prefs.
            run.Play("click SettingsTab");
            Assert.Contains("[Audio] MusicSource plays MenuMusic (muted)", run.Output);
            Assert.Contains("[Audio] ButtonClickSource plays ButtonClick (muted)", run.Output);
        }

        [Fact]
        public void ASignInAfterTheSettingsScreenIsGoneReachesTheScorePopup()
        {
            // Power-ups and a high score put this profile past the tutorial, so Play starts a
            // normal run.
            var run = Kept("""{"UserId":"u-1","UserName":"Ann","HighScore":50,"Cars":[2,0,0],"PowerUps":[{"Id":1},{"Id":2},{"Id":3}]}""")
                .Device("""{ "facebook": { "id": "fb-1", "name": "Ann Lee" } }""");
            // The settings popup is opened and closed before the run. The 27 s wait lets the run
            // end on the score popup, and its Facebook button must still update that popup without
            // an exception.
            run.Play("click SettingsTab", "click SettingsTab", "click PlayButton", "wait 27", "click ScoreConnectFacebook");
            // Before sign-in, the score popup shows the no-connection label; after it, the label
            // is empty.
            Assert.Equal("No connection", GameRun.Value(run.Screens[^2], "text ScoreNoConnectionLabel"));
            Assert.Equal("", run.Text("ScoreNoConnectionLabel"));
            Assert.DoesNotContain("[exception]", run.Output);
        }

        [Fact]
        public void MoreGamesOpensItsLink()
        {
            var run = new GameRun();
            run.Play("click OtherGamesTab", "click OtherGame1");
            // Following a game's link leaves the more-games popup open.
            Assert.Equal("OtherGamesPopup", Popups(run.Screen));
            Assert.Contains("[Application] OpenURL market://details?id=com.example.othergame", run.Output);
        }

        [Fact]
        public void TextsTakeTheSystemLanguageAndTheCanvasFitsATallScreensSafeArea()
        {
            // Going by the expected canvas, safeArea is x, y, width, height. On 1080x2340 the
            // anchors run from 100/2340 ≈ 0.043 to (100 + 2140)/2340 ≈ 0.957, and the tall screen
            // gets match 0.
            var run = new GameRun().Device("""
                { "language": "Russian", "screen": { "width": 1080, "height": 2340, "safeArea": [0, 100, 1080, 2140] } }
                """);
            run.Play("click SkinsTab");
            Assert.Equal("Играть", run.Text("PlayButtonLabel"));
            Assert.Equal("ГАРАЖ", run.Text("GarageTitle"));
            Assert.Equal("match 0, safe area 0 0.043 1 0.957, best fit 0", GameRun.Value(run.Screen, "canvas"));

            var japanese = new GameRun().Device("""{ "language": "Japanese" }""");
            japanese.Play("screen");
            Assert.Equal("プレイ", japanese.Text("PlayButtonLabel"));
            // A device with no screen setting gets match 1, the full safe area and best fit 3.
            Assert.Equal("match 1, safe area 0 0 1 1, best fit 3", GameRun.Value(japanese.Screen, "canvas"));
        }

        [Fact]
        public void MenuMusicPlaysInTheMenuGameMusicInTheGameMutedWhileAnAdShows()
        {
            var run = new GameRun();
            run.Play("click PlayButton", "wait 3");
            var output = run.Output;
            // Menu music starts before the launch interstitial's video is shown.
            Assert.True(output.IndexOf("[Audio] MusicSource plays MenuMusic\n") < output.IndexOf("[Ads] show video"));
            // The click sound is the first line after the echoed input.
            Assert.Contains("> click PlayButton\n[Audio] ButtonClickSource plays ButtonClick\n", output);
            // Game music starts muted because the launch ad is still showing when the game scene
            // loads.
            Assert.Contains("[Audio] MusicSource plays GameMusic (muted)", output);
            Assert.Equal("Game", run.Scene);
        }

        [Fact]
        public void GarageWithoutCoinsOpensTheStoreAndWithoutAnAdSaysSoInTheLanguage()
        {
            var run = new GameRun().Device("""{ "network": false, "language": "Russian" }""");
            // With 0 coins, Car2 opens the store instead of buying, and SkinsTab returns to the
            // garage. Car3 needs ads, and with no network an info popup over the garage says no
            // video is available.
            run.Play("click SkinsTab", "click Car2", "click SkinsTab", "click Car3");
            var s = run.Screens;
            Assert.Equal("StorePopup", Popups(s[2]));
            Assert.EndsWith("tabs 1 0.5 0.5 0.5 0.5", Menu(s[2]));
            Assert.Equal("0", GameRun.Value(s[2], "text Coins"));
            Assert.Equal("GaragePopup,InfoPopup", Popups(run.Screen));
            Assert.Equal("Сейчас нет доступных видео. Попробуйте позже.", run.Text("InfoText"));
            // The failed ad leaves Car3 at its full price of 10 ads.
            Assert.Equal("10", run.Text("Car3Price"));
        }

        [Fact]
        public void AdCarProgressIsKeptAcrossStartsAndAnAdCountsForItsOwnCarOnly()
        {
            // Car3 needs 3 ads and Car2 needs 2. One watched ad brings Car3 to 2 and leaves Car2
            // at 2, and a fresh start still shows 2 for Car3, so the count is saved.
            var run = new GameRun().Device("""{ "remoteSettings": { "Price_Car_1": 2, "Price_Car1_Type": 1, "Price_Car_2": 3, "Price_Car2_Type": 1 } }""");
            run.Play("click SkinsTab", "click Car3", "wait 2.5");
            Assert.Equal(("2", "2"), (run.Text("Car3Price"), run.Text("Car2Price")));
            run.Play("click SkinsTab");
            Assert.Equal("2", run.Text("Car3Price"));
        }
    }
}
