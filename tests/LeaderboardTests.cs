// The leaderboard jobs: leaderboard, Facebook friends and achievements, through the start.
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test writes a cloud leaderboard into database.json under LeaderBoard, one entry per
    /// name, then reads the rows of a printed screen block.
    /// </summary>
    public class LeaderboardTests
    {
        private const string Ann = "\"playGames\": {\"id\": \"g-1\", \"name\": \"Ann\"}";

        /// <summary>
        /// Three Facebook friends. fb-9 has no leaderboard entry, so the friend tests list it with
        /// a score of 0.
        /// </summary>
        private const string Friends = "{" + Ann + ", \"facebook\": {\"id\": \"fb-1\", \"name\": \"Ann Lee\", \"friends\": [{\"id\": \"fb-2\", "
            + "\"name\": \"Bob Smith\"}, {\"id\": \"fb-3\", \"name\": \"Cid Moe\"}, {\"id\": \"fb-9\", \"name\": \"Eve Roe\"}]}}";

        /// <summary>
        /// The score is written as a string, which is how HighScore is read back from the cloud. An
        /// empty FacebookId means the entry has no link.
        /// </summary>
        private static string Entry(string name, long score, string facebookId = "") =>
            $"\"{name}\": {{\"HighScore\": \"{score}\", \"FacebookId\": \"{facebookId}\"}}";

        private static string Board(params string[] entries) => "{\"LeaderBoard\": {" + string.Join(", ", entries) + "}}";

        /// <summary>The leaderboard rows of a screen block, in order: "rank | name | score[ | you]".</summary>
        private static string[] Rows(string screen) => GameRun.Values(screen, "row");

        [Fact]
        public void LeaderboardIsRankedByHighScoreShortensScoresAndIsReadAgainOnlyWhenTheCacheIsOld()
        {
            var run = new GameRun().Device("{" + Ann + "}")
                .Cloud(Board(Entry("Bob", 1500), Entry("Cid", 2500000), Entry("Dee", 90), Entry("Eve", 1000000)));
            // A 45-second run, then back to the menu and the leaderboard.
            run.Play("click PlayButton", "wait 45", "click MenuButton", "click LeaderboardTab");
            // The run's score as the cloud now holds it.
            var score = (string)run.Database["LeaderBoard"]["Ann"]["HighScore"];
            // The run's high score is in the cloud, but the list read at the start is younger than two minutes.
            Assert.Equal(new[] { "1 | Cid | 2.5M", "2 | Eve | 1.0M", "3 | Bob | 1.5K", "4 | Dee | 90", $"... | Ann | {score} | you" },
                Rows(run.Screen));

            run.Play("click LeaderboardTab");
            // A new start reads the board again, and the player ranks fourth, between 1500 and 90.
            // Scores shorten by size: 2500000 is 2.5M, 1000000 is 1.0M, 1500 is 1.5K, and 90 stays
            // whole.
            Assert.Equal(new[] { "1 | Cid | 2.5M", "2 | Eve | 1.0M", "3 | Bob | 1.5K", $"4 | Ann | {score} | you", "5 | Dee | 90" },
                Rows(run.Screen));
        }

        [Fact]
        public void WithNoLeaderboardInTheCloudOrOfflineThePlayerIsListedAloneUnderDots()
        {
            // Runs once online with no board in the cloud, and once offline.
            foreach (var device in new[] { "{" + Ann + "}", "{\"network\": false}" })
            {
                var run = new GameRun().Device(device);
                run.Play("click LeaderboardTab");
                // The single row has no rank, the profile's name and a score of 0.
                Assert.Equal($"... | {(string)run.Profile["UserName"]} | 0 | you", Assert.Single(Rows(run.Screen)));
                Assert.DoesNotContain("Exception", run.Output);
            }
        }

        [Fact]
        public void MoreThanAHundredEntriesShowTheFirstHundredAndThePlayerBelowThemUnderDots()
        {
            // 150 entries, P000 to P149, scoring from 900 down in steps of 5, so P099 scores 900 −
            // 99 × 5 = 405.
            string[] Others() => Enumerable.Range(0, 150).Select(i => Entry("P" + i.ToString("000"), 900 - i * 5)).ToArray();

            // A score of 303 ranks below the first hundred. The player's row after them shows 0,
            // not the cloud's 303.
            var below = new GameRun().Device("{" + Ann + "}").Cloud(Board(Others().Append(Entry("Ann", 303)).ToArray()));
            below.Play("click LeaderboardTab");
            var rows = Rows(below.Screen);
            Assert.Equal(101, rows.Length);
            Assert.Equal("1 | P000 | 900", rows[0]);
            Assert.Equal("100 | P099 | 405", rows[99]);
            Assert.Equal("... | Ann | 0 | you", rows[100]);

            // 898 sits between P000 (900) and P001 (895), so the player is second and no dots row
            // is added.
            var inside = new GameRun().Device("{" + Ann + "}").Cloud(Board(Others().Append(Entry("Ann", 898)).ToArray()));
            inside.Play("click LeaderboardTab");
            rows = Rows(inside.Screen);
            Assert.Equal(100, rows.Length);
            Assert.Equal("2 | Ann | 898 | you", rows[1]);
            // The player appears in exactly one row.
            Assert.Single(rows, r => r.EndsWith("you"));
        }

        [Fact]
        public void FriendsTabAsksToConnectThenListsFriendsByTheirLeaderboardScoreAndInvites()
        {
            var run = new GameRun().Device(Friends)
                .Cloud(Board(Entry("Bob", 2500, "fb-2"), Entry("Cid", 2500000, "fb-3"), Entry("Dee", 90), Entry("Ann", 700, "fb-1")));
            // The third screen block is the friends tab before login; the sixth comes after the
            // login.
            run.Play("click LeaderboardTab", "click FriendsTab", "click LeaderboardConnect", "wait 1", "click FriendsTab", "click InviteFriends");
            var loggedOut = run.Screens[2];
            Assert.Equal("No connection", GameRun.Value(loggedOut, "text NoConnectionLabel"));
            Assert.Empty(Rows(loggedOut));
            // Logging in with the popup open reloaded it: the friends are there without reopening it.
            Assert.Equal(new[] { "1 | Cid | 2.5M", "2 | Bob | 2.5K", "3 | Ann | 700 | you", "4 | Eve | 0" }, Rows(run.Screens[5]));
            Assert.Contains("[Facebook] app invite https://", run.Output);
        }

        [Fact]
        public void FailedOrUnansweredFacebookRequestsStillEndInTheBoardAndTheFriendsThatCame()
        {
            var friends = new[] { "1 | Cid | 2.5M", "2 | Bob | 2.5K", "3 | Ann | 700 | you", "4 | Eve | 0" };
            // Each pair is a fault spliced into the device requests and the friend rows expected.
            // An fb-2 request that never answers, or a failing friends list, shows no rows, while
            // errors on fb-2 and on the picture still list every friend.
            foreach (var (fault, shown) in new[] { ("graph.facebook.com/fb-2/\": \"never", new string[0]),
                ("graph.facebook.com/fb-2/\": \"error\", \"/me/picture\": \"error", friends), ("/me/friends\": \"error", new string[0]) })
            {
                // Inserting at index 1 puts the requests key right after the opening brace of
                // Friends.
                var run = new GameRun().Device(Friends.Insert(1, "\"requests\": {\"" + fault + "\"}, "))
                    .Cloud(Board(Entry("Bob", 2500, "fb-2"), Entry("Cid", 2500000, "fb-3"), Entry("Ann", 700, "fb-1")));
                // The friends tab is tapped again before the friends have come: it shows them when they come.
                run.Play("click LeaderboardTab", "click FriendsTab", "click LeaderboardConnect", "click FriendsTab", "wait 11",
                    "click GlobalTab");
                // However the requests end, no exception is printed, and the global tab still
                // lists the 3 board entries.
                Assert.DoesNotContain("[exception]", run.Output);
                Assert.Equal(shown, Rows(run.Screens[5]));
                Assert.Equal(3, Rows(run.Screen).Length);
            }
        }

        [Fact]
        public void ALoggedInPlayerWithoutFriendsSeesTheNoFriendsLabel()
        {
            var run = new GameRun().Device("{" + Ann + ", \"facebook\": {\"id\": \"fb-1\", \"name\": \"Ann Lee\", \"friends\": []}}")
                .Cloud(Board(Entry("Bob", 500, "fb-2")));
            run.Play("click LeaderboardTab", "click FriendsTab", "click LeaderboardConnect", "wait 1", "click FriendsTab");
            // With an empty friends list there is a NoFriends text and no rows, and no
            // NoConnectionLabel text, since the login worked.
            Assert.NotEqual("", run.Text("NoFriends"));
            Assert.Empty(Rows(run.Screen));
            Assert.Equal("", run.Text("NoConnectionLabel"));
        }

        [Fact]
        public void EveryTierOfACoinGroupTakesTheValueRunAfterRun()
        {
            var run = new GameRun().Device("{" + Ann + "}");
            run.Play("click PlayButton", "wait 45", "click RestartButton", "wait 45");
            // first is the coin total on the third screen block, after the first run; total is the
            // one on the last screen.
            var first = int.Parse(GameRun.Value(run.Screens[2], "text TotalCoins"));
            var total = int.Parse(run.Text("TotalCoins"));
            Assert.True(total > first);
            // The first four achievements hold the coin total after both runs, and the next three
            // hold the coins gained after the first total.
            Assert.Equal(new[] { total, total, total, total, total - first, total - first, total - first },
                run.Profile["Achievements"].AsArray().Take(7).Select(a => (int)a["CurrentValue"]));
            // coins_1000 is never reported with 0 progress.
            Assert.DoesNotContain("[PlayGames] achievement coins_1000 0\n", run.Output);
        }

        [Fact]
        public void RunCoinsAndACarCountTowardsAchievementsReportedOnceAndKeptInProfileAndCloud()
        {
            // Price_Car_2 of 1 with type 1 makes the third car cost one ad.
            var run = new GameRun().Device("{" + Ann + ", \"remoteSettings\": {\"Price_Car_2\": 1, \"Price_Car2_Type\": 1}}");
            run.Play("click PlayButton", "wait 45", "click MenuButton", "click SkinsTab", "click Car3", "wait 3");
            // Each of these two is reported exactly once, and cars_2 reaches 50 with one car
            // bought.
            Assert.Single(Regex.Matches(run.Output, @"\[PlayGames\] achievement run_coins_50 100\n"));
            Assert.Single(Regex.Matches(run.Output, @"\[PlayGames\] achievement cars_1 100\n"));
            Assert.Contains("[PlayGames] achievement cars_2 50", run.Output);

            var profile = run.Profile;
            var cloud = run.Database["Users"][(string)profile["UserId"]];
            foreach (var saved in new[] { profile, cloud })
            {
                // The cloud keeps a list as children keyed by index.
                JsonNode At(int i) => saved["Achievements"] is JsonArray list ? list[i] : saved["Achievements"][i.ToString()];
                // Index 0 follows the coin total, indexes 4 and 11 are completed, and index 12
                // counts 1.
                Assert.Equal((int)profile["Coins"], (int)At(0)["CurrentValue"]);
                Assert.True((bool)At(4)["Completed"]);
                Assert.True((bool)At(11)["Completed"]);
                Assert.Equal(1, (int)At(12)["CurrentValue"]);
            }
        }
    }
}
