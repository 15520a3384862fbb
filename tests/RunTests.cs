// The run jobs through the start: a run, crash and revive, power-ups, tutorial, opponents,
// restart and menu. The layouts are those of the default seed unless a test names another.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class RunTests
    {
        /// <summary>
        /// An online device with a Play Games account and a Facebook account that has three
        /// friends.
        /// </summary>
        private const string Online = """
            {"playGames": {"id": "g-6", "name": "Ann"},
             "facebook": {"id": "fb-1", "name": "Ann Lee", "friends": [{"id": "fb-2", "name": "Bob Smith"},
                 {"id": "fb-3", "name": "Cid Moe"}, {"id": "fb-4", "name": "Dee Roe"}]}}
            """;

        /// <summary>A run whose device keeps a profile past the tutorial (or at 0, before it).</summary>
        private static GameRun Kept(long highScore, int coins, string facebookId = "", string ads = null)
        {
            // HighScore and PowerUps put the profile past the tutorial. A high score of 0 gives
            // the tutorial instead.
            var run = new GameRun();
            var profile = new JsonObject
            {
                ["UserId"] = "u-6", ["UserName"] = "Ann", ["FacebookId"] = facebookId, ["Coins"] = coins, ["HighScore"] = highScore,
                ["Cars"] = new JsonArray(2, 0, 0), ["LastSaveTime"] = "01/01/2024 00:00:00",
                ["PowerUps"] = new JsonArray(new JsonObject { ["Id"] = 1 }, new JsonObject { ["Id"] = 2 }, new JsonObject { ["Id"] = 3 }),
                ["Achievements"] = new JsonArray(),
            };
            var prefs = new JsonObject { ["PlayerData"] = profile.ToJsonString() };
            // The optional ads date is stored as AvaliableAds, which holds back the launch
            // interstitial until that day.
            if (ads != null) prefs["AvaliableAds"] = ads;
            return run.SavedPrefs(prefs.ToJsonString());
        }

        private static string V(string screen, string key) => GameRun.Value(screen, key);

        private static long Score(string screen) => long.Parse(V(screen, "text Score"));

        /// <summary>
        /// InvariantCulture makes "0.85" parse with a dot whatever the machine's culture is.
        /// </summary>
        private static double Number(string text) => double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>The one popup open on a screen.</summary>
        private static string Popup(string screen) => Assert.Single(GameRun.Values(screen, "popup"));

        /// <summary>
        /// The part is escaped, so characters such as "(" in "(Clone)" match literally.
        /// </summary>
        private static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void ARunRampsUpCollectsCoinsAtRisingPitchStaysOnTheRoadAndSpeedsUpAsChunksPass()
        {
            var run = Kept(500, 300);
            // Screens: s[2] is after 1.6 s of play, s[3] one second later, s[4] after 3.5 s more,
            // s[5..7] after the three swipes and s[9] after the final 17 s.
            run.Play("click PlayButton", "wait 1.6", "wait 1", "wait 3.5", "swipe left", "swipe left", "swipe right", "key Space", "wait 17");
            var s = run.Screens;
            Assert.Equal("Game", V(s[2], "scene"));
            Assert.StartsWith("speed 1.", V(s[2], "run"));
            Assert.Equal("speed 12", V(s[4], "run"));
            // Three and a half seconds near full speed score far more than the first second.
            Assert.True(Score(s[4]) - Score(s[3]) > 3 * (Score(s[3]) - Score(s[2])));
            // The run starts from 300 coins, so over 310 means coins were picked up.
            Assert.True(int.Parse(V(s[4], "text Coins")) > 310);
            Assert.Contains("plays CollectCoin\n", run.Output);
            // Consecutive coins raise the pitch, so the log holds plain, 1.2 and 3 pitch plays.
            Assert.Contains("plays CollectCoin at pitch 1.2\n", run.Output);
            Assert.Contains("plays CollectCoin at pitch 3\n", run.Output);
            // Two lefts from the centre give -1 and -1: the second is refused at the edge lane.
            // The right then returns the car to 0.
            Assert.Equal(new[] { "-1", "-1", "0" }, s[5..8].Select(x => V(x, "car lane")));
            Assert.Contains("Increase Hardness...(speedup)", run.Output);
            // After 17 s more, at least five chunks have passed and a speed-up has raised the
            // speed to 14.
            Assert.StartsWith("speed 14", V(s[9], "run"));
            Assert.True(int.Parse(V(s[9], "chunks")) >= 5);
        }

        [Fact]
        public void ACrashOffersPaidAndFreeRevivesThenEndsTheSessionSavingScoreCoinsCloudAndFriendsRanking()
        {
            var run = Kept(50, 20, "fb-1").Device(Online)
                .Cloud("""{"LeaderBoard": {"Bob": {"HighScore": "400", "FacebookId": "fb-2"}}}""");
            // s[2] is the first crash, s[3] follows the paid revive and s[4] the second crash.
            // s[5] follows the refused paid click, s[6] the ad revive, s[8] the third crash and
            // s[9] the score popup.
            run.Play("click PlayButton", "wait 9", "click ReviveButton", "wait 4", "click ReviveButton", "click FreeReviveButton",
                "wait 2.5", "wait 4", "wait 6");
            var s = run.Screens;
            Assert.Equal("SavePopUp", Popup(s[2]));
            Assert.Contains("car hidden", V(s[2], "run"));
            Assert.Contains("plays Crash", run.Output);
            // The countdown starts at 5, and the first revive costs 50; each crash of the session
            // doubles it (50, 100, 200).
            Assert.Equal("5!", V(s[2], "text ReviveTimer"));
            Assert.Equal("50", V(s[2], "text RevivePrice"));
            var coins = int.Parse(V(s[2], "text Coins"));
            Assert.True(coins >= 50);
            // Paid: the car is back and the price comes off the balance.
            Assert.Equal(coins - 50, int.Parse(V(s[3], "text Coins")));
            Assert.DoesNotContain("popup:", s[3]);
            // The next crash asks 100, more than the balance: the button does nothing; the ad revives.
            Assert.Equal("100", V(s[4], "text RevivePrice"));
            Assert.Equal((V(s[4], "text Coins"), "100"), (V(s[5], "text Coins"), V(s[5], "text RevivePrice")));
            // The process's second ad, after the launch interstitial: AdMob's at the default share of one half.
            Assert.Contains("[AdMob] show admob-reward-android", run.Output);
            Assert.DoesNotContain("popup:", s[7]);
            // The third asks 200 and no more ads; the countdown's end shows the score.
            Assert.Equal("200", V(s[8], "text RevivePrice"));
            // With no ad left to offer, the free revive label is empty.
            Assert.Equal("", V(s[8], "text FreeReviveButtonLabel"));
            var score = V(s[9], "text FinalScore");
            Assert.Equal(V(s[9], "text Coins"), V(s[9], "text TotalCoins"));
            Assert.Equal(long.Parse(score), (long)run.Profile["HighScore"]);
            Assert.Equal(int.Parse(V(s[9], "text Coins")), (int)run.Profile["Coins"]);
            Assert.Equal(long.Parse(score), (long)run.Database["Users"]["u-6"]["HighScore"]);
            Assert.Equal(score, (string)run.Database["LeaderBoard"]["Ann"]["HighScore"]);
            Assert.Equal("", V(s[9], "text ScoreNoConnectionLabel"));
            // Friends without a score rank below with 0.
            var rows = GameRun.Values(s[9], "row");
            // The friend with 400 ranks first and the player second. Four rows in all means the
            // two friends with no board entry are listed below with 0.
            Assert.Equal(new[] { "1 | Bob | 400", $"2 | Ann | {score} | you" }, rows.Take(2));
            Assert.Equal(4, rows.Length);
        }

        [Fact]
        public void OnlineTheRunsCoinsReachTheCloudSoTheNextStartShowsThemWithOrWithoutANewHighScore()
        {
            // A new device with only Play Games: the first run starts without a kept profile, and
            // the 45 s wait lets it end.
            var run = new GameRun().Device("""{"playGames": {"id": "g-10", "name": "Ann"}}""");
            run.Play("click PlayButton", "wait 45");
            var (score, coins) = (long.Parse(run.Text("FinalScore")), run.Text("TotalCoins"));
            run.Play("click PlayButton", "wait 45");
            // Screens[0] of the second Play is the menu at start. Its coins equal the first run's
            // total, read back from the cloud.
            Assert.Equal(("Menu", coins), (V(run.Screens[0], "scene"), V(run.Screens[0], "text Coins")));
            // This run's score is below the first's: no new high score.
            Assert.True(long.Parse(run.Text("FinalScore")) < score);
            coins = run.Text("TotalCoins");
            // Play with no inputs only starts the game, to check the menu after the second run.
            run.Play();
            Assert.Equal(("Menu", coins), (run.Scene, run.Text("Coins")));
        }

        [Fact]
        public void SpaceFliesTheAirplaneOverObstaclesAndTheHulkCentresTheCarAndKnocksThemAwayBothEndingAtATurnOff()
        {
            // Seed 21 picks the layout in which the airplane and then the hulk are met at these
            // times.
            var run = Kept(500, 300).Seed(21);
            run.Play("click PlayButton", "wait 1.6", "key Space", "wait 1", "wait 15.25", "swipe right", "wait 1.9", "swipe left", "wait 1.1833",
                "swipe left", "click ReviveButton", "wait 1.35", "swipe right", "wait 0.1", "swipe right", "wait 1.5", "wait 15");
            var s = run.Screens;
            // s[3] is taken right after Space: the airplane is active with a full indicator and
            // the view still at 60.
            Assert.Equal("airplane, indicator 1 open, fov 60", V(s[3], "power-ups"));
            // Up in the air, the view widens, speed gets the boost and the indicator drains.
            Assert.EndsWith(" boost", V(s[4], "run"));
            var flying = Regex.Match(V(s[4], "power-ups"), @"^airplane, indicator ([\d.]+) open, fov ([\d.]+)$").Groups;
            Assert.InRange(Number(flying[1].Value), 0.8, 0.95);
            Assert.InRange(Number(flying[2].Value), 85, 90);
            // Its ten seconds passed long before: it ended at the TurnOff chunk after them, with no crash.
            Assert.StartsWith("speed 14", V(s[5], "run"));
            Assert.Matches(@"^none, indicator 0, fov 6\d", V(s[5], "power-ups"));
            // The log up to the first echoed right swipe covers the whole airplane flight.
            var landed = run.Output[..run.Output.IndexOf("> swipe right")];
            Assert.Equal(2, Count(landed, "plays PowerDown"));
            Assert.DoesNotContain("Crash", landed);
            // The hulk, taken in the right lane: the car is centred and grows (the view widens to 95) ...
            Assert.Equal("1", V(s[15], "car lane"));
            Assert.Equal(("0", "hulk, indicator 0.95 open, fov 95"), (V(s[16], "car lane"), V(s[16], "power-ups")));
            // ... and obstacles, animals too, that it meets fly away, until the TurnOff chunk after its end.
            var hulk = run.Output[run.Output.IndexOf("Type=Hulk")..];
            // Each knocked-away obstacle logs a "(Clone)" object name, so at least ten were met.
            Assert.True(Count(hulk, "(Clone)") >= 10);
            Assert.Contains("[log] Pig(Clone)", hulk);
            Assert.DoesNotContain("Crash", hulk);
            Assert.Equal("none, indicator 0, fov 60", V(s[17], "power-ups"));
            Assert.Equal(2, Count(hulk, "plays PowerDown"));
        }

        [Fact]
        public void TheMagnetDrainsItsIndicatorAndEndsByItself()
        {
            // Seed 28 places a magnet on the path these inputs take.
            var run = Kept(500, 300).Seed(28);
            run.Play("click PlayButton", "wait 1.6", "wait 6.0833", "swipe right", "wait 2.25", "swipe left", "wait 5.1666", "swipe left", "wait 0.55");
            var s = run.Screens;
            Assert.Contains("Collect PowerUp Type=Magnet", run.Output);
            // s[3], s[5] and s[7] are after the three waits. Their indicator values must fall each
            // time and end below 0.1.
            var fills = new[] { 3, 5, 7 }.Select(i => Number(Regex.Match(V(s[i], "power-ups"), @"^magnet, indicator ([\d.]+) open").Groups[1].Value)).ToArray();
            Assert.True(fills[0] < 1 && fills[1] < fills[0] && fills[2] < 0.1, string.Join(" ", fills));
            Assert.Equal("none, indicator 0, fov 60", V(s[9], "power-ups"));
            // Only one power-down sound plays, for the magnet's own end, and no crash popup
            // follows.
            Assert.Equal(1, Count(run.Output, "plays PowerDown"));
            Assert.DoesNotContain("popup:", s[9]);
        }

        [Fact]
        public void TheTutorialLocksTheCarAsksForLeftThenRightOnlyOnceItIsSafeAndEndsAtFullSpeed()
        {
            // A new run with no kept profile starts the tutorial.
            var run = new GameRun();
            // Screens: s[3] follows the first left swipe, s[6] the second, s[8] to s[11] the four
            // right swipes and s[12] the last 1 s wait.
            run.Play("click PlayButton", "wait 1.5", "swipe left", "wait 0.5", "swipe right", "swipe left", "wait 1.75",
                "swipe right", "swipe right", "swipe right", "swipe right", "wait 1");
            var s = run.Screens;
            Assert.Contains("tutorial_start", run.Output);
            // The first left swipe is ignored while the car is locked, and the score stays hidden
            // during the tutorial.
            Assert.Equal(("0", ""), (V(s[3], "car lane"), V(s[3], "text Score")));
            // The first zone allows only a left move; the second allows a right one once the centre
            // obstacle is behind: the player who swipes as soon as it does not crash.
            Assert.Equal(new[] { "0", "0", "0", "-1", "-1", "-1" }, s[3..9].Select(x => V(x, "car lane")));
            // The right swipes taken once the centre obstacle is behind bring the car back to lane
            // 0 by s[11].
            Assert.Equal("0", V(s[11], "car lane"));
            Assert.DoesNotContain("Crash", run.Output);
            Assert.Equal("speed 12", V(s[12], "run"));
            Assert.NotEqual("", V(s[12], "text Score"));
            Assert.Contains("tutorial_complete", run.Output);
            // The finished tutorial is kept in the prefs, so it does not start again.
            Assert.Equal(1, (int)run.Prefs["FinishTutorial"]);
        }

        [Fact]
        public void TheTutorialsDangerZonesMoveAnIdleCarPastBothObstacles()
        {
            var run = new GameRun();
            // No swipes at all: by s[3], the first danger zone has moved the car to -1, and the
            // second brings it back to 0 without a crash.
            run.Play("click PlayButton", "wait 1.5", "wait 2", "wait 3.5");
            Assert.Equal("-1", V(run.Screens[3], "car lane"));
            Assert.Equal(("0", "speed 12"), (V(run.Screen, "car lane"), V(run.Screen, "run")));
            Assert.Contains("tutorial_complete", run.Output);
            Assert.DoesNotContain("Crash", run.Output);
        }

        [Fact]
        public void OnlineWithFacebookFriendsAreRivalsOneAtATimeThenPlaceholdersAndNoneWithoutFacebook()
        {
            // Two friends have scores of 20 and 60. fb-9 is on the board but not a friend, so the
            // 9000 never shows as a rival.
            const string board = """
                {"LeaderBoard": {"Bob": {"HighScore": "20", "FacebookId": "fb-2"}, "Cid": {"HighScore": "60", "FacebookId": "fb-3"},
                                 "Zed": {"HighScore": "9000", "FacebookId": "fb-9"}}}
                """;
            // Bob's picture fails to download: he is still a rival.
            var run = Kept(500, 300, "fb-1").Device(Online.Insert(1, "\"requests\": {\"graph.facebook.com/fb-2/\": \"error\"}, ")).Cloud(board);
            run.Play("click PlayButton", "wait 1.6", "wait 2.5", "wait 2.5");
            var s = run.Screens;
            // The lowest friend's score, 20, is the first rival, met at the start speed; the next
            // friend, 60, follows in s[3].
            Assert.Equal(("20", "speed 1.32, rival 20"), (V(s[2], "text OpponentScore"), V(s[2], "run")));
            Assert.Equal("60", V(s[3], "text OpponentScore"));
            // Two friends have scores: five placeholders follow, 2500 apart above the last one.
            Assert.Equal("", V(s[4], "text OpponentScore"));
            // The first placeholder is 60 + 2500 = 2560, and it has no score text.
            Assert.EndsWith("rival 2560 hidden", V(s[4], "run"));

            // With no Facebook id, the same board gives no rival at all.
            var alone = Kept(500, 300).Device(Online).Cloud(board);
            alone.Play("click PlayButton", "wait 1.6");
            Assert.Equal("Game", alone.Scene);
            Assert.DoesNotContain("rival", V(alone.Screen, "run"));

            // A failed friends request leaves the placeholders.
            var failed = Kept(500, 300, "fb-1").Device(Online.Insert(1, "\"requests\": {\"/me/friends\": \"error\"}, ")).Cloud(board);
            failed.Play("click PlayButton", "wait 1.6");
            // No friend is known, so the placeholders start from 0: 0 + 2500 = 2500.
            Assert.Contains("rival 2500", V(failed.Screen, "run"));
        }

        [Fact]
        public void TheScorePopupRestartsOrGoesToTheMenuAndTheProcessShowsOneInterstitialUnlessAdsWait()
        {
            var run = Kept(50, 300);
            // s[2] and s[4] are the score popups of the two runs, s[3] follows the restart and
            // s[5] the menu click.
            run.Play("click PlayButton", "wait 15", "click RestartButton", "wait 30", "click MenuButton");
            var s = run.Screens;
            Assert.Equal("ScorePopup", Popup(s[2]));
            Assert.Equal("Game", V(s[3], "scene"));
            Assert.DoesNotContain("popup:", s[3]);
            Assert.Equal("ScorePopup", Popup(s[4]));
            // The second run's score, above the first's, is the high score the menu shows.
            Assert.True(long.Parse(V(s[4], "text FinalScore")) > long.Parse(V(s[2], "text FinalScore")));
            Assert.Equal(("Menu", V(s[4], "text FinalScore")), (V(s[5], "scene"), V(s[5], "text HighScore")));
            Assert.Equal(2, Count(run.Output, "game_start"));
            // Two runs start, but only one launch interstitial is shown in the process.
            Assert.Equal(1, Count(run.Output, "[Ads] show video"));

            // An ads date three days ahead, in the short date format of the current culture, holds
            // back the launch interstitial.
            var later = Kept(50, 300, ads: DateTime.Now.AddDays(3).ToShortDateString());
            later.Play("click PlayButton", "wait 2");
            Assert.Equal("Game", later.Scene);
            Assert.DoesNotContain("[Ads] show video", later.Output);
        }

        [Fact]
        public void TheEleventhCrashAfterTenPaidRevivesEndsTheSessionAndSavesIt()
        {
            // The prices double from 50, so ten revives cost 50 × (2^10 - 1) = 51150 and 60000
            // covers them.
            var run = Kept(50, 60000);
            run.Play(new[] { "click PlayButton", "wait 9" }.Concat(Enumerable.Repeat(new[] { "click ReviveButton", "wait 4" }, 10).SelectMany(c => c)).ToArray());
            var s = run.Screens;
            // s[^3] is the tenth crash, priced at 50 × 2^9 = 25600. s[^1] follows the eleventh
            // crash.
            Assert.Equal("25600", V(s[^3], "text RevivePrice"));
            Assert.Equal("ScorePopup", Popup(s[^1]));
            Assert.Contains("game_over", run.Output);
            Assert.Equal(long.Parse(V(s[^1], "text FinalScore")), (long)run.Profile["HighScore"]);
            Assert.Equal(int.Parse(V(s[^1], "text TotalCoins")), (int)run.Profile["Coins"]);
            // All ten prices were paid, so less than 1000 of the balance can come from the run.
            Assert.True((int)run.Profile["Coins"] < 60000 - 51150 + 1000);
        }

        [Fact]
        public void WithoutNetworkNoAdRevivesAndTheScorePopupHasNoFriends()
        {
            // With no network and 0 coins, neither a paid nor an ad revive can happen.
            var run = Kept(500, 0).Device("""{"network": false}""");
            run.Play("click PlayButton", "wait 9", "click FreeReviveButton", "wait 6");
            // The free button keeps its label, but it is not interactable, so clicking it logs an
            // error and shows no ad.
            Assert.Equal("Free", V(run.Screens[2], "text FreeReviveButtonLabel"));
            Assert.Contains("error: no active interactable button FreeReviveButton", run.Output);
            Assert.DoesNotContain("[Ads] show", run.Output);
            Assert.Equal("No connection", V(run.Screen, "text ScoreNoConnectionLabel"));
            Assert.DoesNotContain("row:", run.Screen);
        }
    }

    /// <summary>What the start cannot show of a run: how often a rival is passed.</summary>
    [Collection("InProcess")]
    public class RunInProcessTests : IDisposable
    {
        /// <summary>
        /// The engine is shut down after each test, like the menu in-process tests.
        /// </summary>
        public void Dispose() => Engine.Shutdown();

        [Fact]
        public void ARivalPassedFinishesOnce()
        {
            Engine.Step();
            GameManager.OfflineMode = true;
            new GameObject("Car").AddComponent<PlayerController>().enabled = false;
            var session = new GameObject("Session").AddComponent<Session>();
            var opponent = new GameObject("Opponent").AddComponent<Opponent>();
            opponent.MovePlatform = new GameObject("Platform", typeof(RectTransform)).GetComponent<RectTransform>();
            opponent.Data = new GameObject("Data");
            (opponent.PlayerImage, opponent.Score) = (opponent.Data.AddComponent<RawImage>(), opponent.Data.AddComponent<Text>());
            var finished = 0;
            opponent.OnFinishOpponent += (_, _) => finished++;
            // A rival with a score of 20 and no picture. A session score of 30 passes it, and over
            // one second of engine time the finish event must fire once, not on every frame.
            opponent.UpdateOpponent(null, "20");
            session.CurrentScore = 30;
            Engine.Run(1);
            Assert.Equal(1, finished);
        }
    }
}
