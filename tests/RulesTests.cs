// The rules the jobs rest on, through the game's own classes in this process (one data folder for all).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Firebase.Messaging;
using GooglePlayGames;
using Services.Firebase;
using Services.Player;
using UnityEngine;
using Utilities.Achievements;
using Utilities.Profile;
using Xunit;
using ValueType = Utilities.Achievements.ValueType;

namespace Tests
{
    /// <summary>
    /// This collection is shared with the menu and run in-process tests, so they never run at the
    /// same time as these.
    /// </summary>
    [Collection("InProcess")]
    public class RulesTests
    {
        /// <summary>
        /// A module initializer runs once, when the test assembly loads and before any test.
        /// GAME_DATA then points every in-process test at one new temp folder whose device file
        /// signs in a Play Games account.
        /// </summary>
        [ModuleInitializer]
        internal static void OwnDataFolder()
        {
            var data = Directory.CreateTempSubdirectory("runner-rules-").FullName;
            File.WriteAllText(Path.Combine(data, "device.json"), "{\"playGames\": {\"id\": \"g-7\", \"name\": \"Ann\"}}");
            Environment.SetEnvironmentVariable("GAME_DATA", data);
        }

        [Fact]
        public void GeneratorStartsEasyStaysInRangeAndSpeedsUpEveryFifthChunk()
        {
            // Five chunk indices are available to choose from. The first pick must be 0, and every
            // later one must lie in 0..4.
            var behaviour = new GeneratorBehaviour();
            var speedUps = new List<int>();
            var first = behaviour.GetNextChunkIndex(5, out _);
            for (var i = 1; i < 30; i++)
            {
                // i counts calls after the first. A speed-up flag is expected at i = 5 and i = 10
                // but not at i = 1.
                var index = behaviour.GetNextChunkIndex(5, out var speedUp);
                Assert.InRange(index, 0, 4);
                if (speedUp) speedUps.Add(i);
            }
            Assert.Equal(0, first);
            Assert.Contains(5, speedUps);
            Assert.Contains(10, speedUps);
            Assert.DoesNotContain(1, speedUps);
        }

        [Fact]
        public void RemoveCoinsRefusesASpendLargerThanTheBalance()
        {
            PlayerProfile.Player = new PlayerData { UserId = "u-1", Coins = 30, Cars = new List<int> { 2, 0, 0 } };
            // This pref is set only for this test and removed at its end, so the other tests in
            // the collection never see it.
            PlayerPrefs.SetInt("LockDevice", 1);
            var rejected = false;
            var completed = false;

            // 50 is more than the balance of 30, so only the reject callback runs and the coins
            // stay at 30.
            PlayerProfile.RemoveCoins(50, false, () => rejected = true, () => completed = true);
            Assert.True(rejected);
            Assert.False(completed);
            Assert.Equal(30, PlayerProfile.Player.Coins);

            // 20 fits: the balance drops to 10, and the saved PlayerData JSON in the prefs holds
            // 10 too.
            PlayerProfile.RemoveCoins(20, false, () => rejected = false, () => completed = true);
            Assert.True(completed);
            Assert.Equal(10, PlayerProfile.Player.Coins);
            Assert.Equal(10, JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("PlayerData")).Coins);
            PlayerPrefs.DeleteKey("LockDevice");
        }

        [Fact]
        public void AchievementTierCompletesOnceAndIsReportedToTheProfile()
        {
            PlayGamesPlatform.Activate().localUser.Authenticate(_ => { });
            var defaults = ScriptableObject.CreateInstance<Achievements>();
            // Every entry's target is 3 except index 11, whose target is 1, so one action
            // completes it alone.
            defaults.Data = Enumerable.Range(0, 14).Select(i => new AchievementData { Id = "a" + i, Target = i == 11 ? 1 : 3 }).ToArray();
            var manager = new GameObject("Achievements").AddComponent<AchievementManager>();
            manager.DefaultDataAndroid = defaults;
            PlayerProfile.Player = new PlayerData { UserId = "u-2", Cars = new List<int> { 2, 0, 0 } };
            GameManager.OfflineMode = true;
            manager.Init();

            Assert.Equal(AchievementType.Coins, manager.GetNeededType(ValueType.Coins));
            // One Cars action completes index 11 but leaves index 12 below its target of 3. The
            // profile's copy of the achievements follows the manager.
            manager.OnAchievementAction(ValueType.Cars);
            Assert.True(manager.Data[11].Completed);
            Assert.False(manager.Data[12].Completed);
            Assert.True(PlayerProfile.Player.Achievements[11].Completed);

            // Adding 3 coins reaches index 0's target of 3 and stores 3 in the profile, while
            // index 1 stays incomplete.
            manager.OnAchievementAction(ValueType.Coins, 3);
            Assert.True(manager.Data[0].Completed);
            Assert.Equal(3, PlayerProfile.Player.Achievements[0].CurrentValue);
            Assert.False(manager.Data[1].Completed);
        }

        [Fact]
        public void ASecondSocialLoginDestroysItselfSoAPushGivesCoinsOnce()
        {
            Engine.Step();
            FirebasePushNotificationManager.Init();
            SetupGame.IsDone = true;
            PlayerProfile.Player = new PlayerData { UserId = "u-3", Cars = new List<int> { 2, 0, 0 } };
            // The second SocialLogin removes itself, so Instance stays the first. One push then
            // grants 20 coins instead of twice that; the two Engine.Step calls let the removal and
            // the message handling run.
            var first = new GameObject("SocialLogin").AddComponent<SocialLogin>();
            new GameObject("SocialLogin").AddComponent<SocialLogin>();
            FirebaseMessaging.DeliverMessage(new Dictionary<string, string>());
            Engine.Step();
            Engine.Step();
            Assert.Same(first, SocialLogin.Instance);
            Assert.Equal(20, PlayerProfile.Player.Coins);
            // This class has no Dispose, so the engine is shut down at the end of the test itself.
            Engine.Shutdown();
        }
    }
}
