// The boot jobs through the start: offline and online start, the save choice, the Facebook-linked
// start, push, remote settings and the achievements of an online profile.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each GameRun gets its own temporary data folder, so tests share no files. Device, Cloud and
    /// SavedPrefs write the JSON files the host reads at the start, and results are read back after
    /// the process quits from the printed screens, playerprefs.json and database.json.
    /// </summary>
    public class BootTests
    {
        /// <summary>
        /// A fragment, not an object: tests wrap it in braces, either alone or followed by other
        /// device keys after a comma.
        /// </summary>
        const string Ann = "\"playGames\": { \"id\": \"g-1\", \"name\": \"Ann\" }";
        /// <summary>
        /// The key of this account under "Users" in the cloud database; User and EditUser index by
        /// it.
        /// </summary>
        static readonly string AnnId = FirebaseId("g-1");

        /// <summary>The Firebase user id the Auth stand-in gives a Play Games account on its first sign-in.</summary>
        static string FirebaseId(string account) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("playgames.google.com:authcode-" + account)), 0, 8).ToLowerInvariant();

        /// <summary>
        /// Returns null when there is no database.json or no entry for the account, which is how
        /// tests assert that nothing reached the cloud.
        /// </summary>
        static JsonNode User(GameRun run) => run.Database?["Users"]?[AnnId];

        /// <summary>
        /// Reads the whole database, changes the account's node in place and writes it all back, so
        /// the next Play starts from the edited cloud copy. The account must already exist.
        /// </summary>
        static void EditUser(GameRun run, Action<JsonNode> edit)
        {
            var db = run.Database;
            edit(db["Users"][AnnId]);
            run.Cloud(db.ToJsonString());
        }

        static int[] Ints(JsonNode array) => array.AsArray().Select(n => (int)n).ToArray();

        [Fact]
        public void OfflineStartMakesADeviceProfileThatTheNextStartLoads()
        {
            var run = new GameRun().Device("{ \"network\": false }");
            run.Play();
            Assert.Contains("---> Offline: True", run.Output);
            Assert.Equal("Menu", run.Scene);
            var profile = run.Profile;
            var id = (string)profile["UserId"];
            // A device profile gets a GUID as its id, a generated name and the default garage, in
            // which only the first car has state 2.
            Assert.True(Guid.TryParse(id, out _));
            Assert.StartsWith("Player", (string)profile["UserName"]);
            Assert.Equal(new[] { 2, 0, 0 }, Ints(profile["Cars"]));
            Assert.Equal(new[] { 1, 2, 3 }, profile["PowerUps"].AsArray().Select(p => (int)p["Id"]));
            Assert.Equal(14, profile["Achievements"].AsArray().Count);
            Assert.Equal("coins_100", (string)profile["Achievements"][0]["Id"]);

            // Network, Play services that need an update (the Firebase check fails), no Play Games
            // account: offline again, the same profile, the menu.
            run.Device("{ \"playServices\": 2 }").Play();
            Assert.Contains("---> Offline: True", run.Output);
            Assert.Equal("Menu", run.Scene);
            Assert.Equal(id, (string)run.Profile["UserId"]);
            // The database is still null, so neither offline start wrote anything to the cloud.
            Assert.Null(run.Database);
        }

        [Fact]
        public void OnlineFirstStartRegistersThePlayerInTheCloudAndOnTheDevice()
        {
            var run = new GameRun().Device("{" + Ann + "}");
            run.Play();
            Assert.Contains("Signed in. User: " + AnnId, run.Output);
            // Case code 3 is printed here, on a first start when neither the cloud nor the device
            // holds a copy yet.
            Assert.Contains("Case code: 3", run.Output);
            Assert.Equal("Menu", run.Scene);
            // The account is registered in the cloud under its Firebase id and its Play Games
            // name, and the device profile takes the same id.
            Assert.Equal(AnnId, (string)User(run)["UserId"]);
            Assert.Equal("Ann", (string)User(run)["UserName"]);
            Assert.Equal(AnnId, (string)run.Profile["UserId"]);
            // Registration holds ads back: without remote settings, AvaliableAds is set to today's
            // date plus 3 days.
            Assert.Equal(DateTime.Now.Date.AddDays(3), DateTime.Parse((string)run.Prefs["AvaliableAds"]));
        }

        [Fact]
        public void OnlineStartUsesTheOnlyCopyThereIsCloudOrDevice()
        {
            var cloud = new GameRun().Device("{" + Ann + "}");
            cloud.Play();
            // The cloud copy now has 321 coins, and deleting playerprefs.json makes the device
            // look like a fresh install.
            EditUser(cloud, u => u["Coins"] = 321);
            File.Delete(Path.Combine(cloud.Data, "playerprefs.json"));
            // A fresh install whose cloud read fails: the start goes on offline, the cloud save stays.
            cloud.Device("{" + Ann + ", \"requests\": { \"Users/\": \"error\" } }").Play();
            // The failed read still ends in the menu and leaves the cloud coins untouched.
            Assert.Equal("Menu", cloud.Scene);
            Assert.Equal(321, (int)User(cloud)["Coins"]);
            // The offline start wrote a new device profile, so it is deleted again before the
            // online start.
            File.Delete(Path.Combine(cloud.Data, "playerprefs.json"));
            cloud.Device("{" + Ann + "}").Play();
            // Case code 2 with only the cloud copy: its 321 coins reach both the menu and the
            // device profile.
            Assert.Contains("Case code: 2", cloud.Output);
            Assert.Equal("321", cloud.Text("Coins"));
            Assert.Equal(321, (int)cloud.Profile["Coins"]);

            // A profile made offline, then an online start: no cloud copy, the device copy goes on.
            var device = new GameRun().Device("{ \"network\": false, " + Ann + " }");
            device.Play();
            var id = (string)device.Profile["UserId"];
            device.Device("{" + Ann + "}").Play();
            Assert.Contains("Signed in. User: " + AnnId, device.Output);
            // Case code 2 again, this time for a device-only copy: the offline profile's id is
            // kept and no cloud user is made.
            Assert.Contains("Case code: 2", device.Output);
            Assert.Equal("Menu", device.Scene);
            Assert.Equal(id, (string)device.Profile["UserId"]);
            Assert.Null(User(device));
        }

        [Fact]
        public void SaveChoiceShowsBothCopiesAndKeepsTheChosenOne()
        {
            var local = new GameRun().Device("{" + Ann + "}");
            // Opening the skins tab stores the StoreSetup garage cache in prefs; it is checked
            // after the cloud choice.
            local.Play("click SkinsTab"); // the garage cache is made
            var deviceTime = (string)local.Profile["LastSaveTime"];
            // The cloud copy now differs in coins, save time and cars. Cars is written as an
            // object keyed by index, the form in which the cloud keeps lists.
            EditUser(local, u =>
            {
                u["Coins"] = 777;
                u["LastSaveTime"] = "01/02/2020 03:04:05";
                u["Cars"] = new JsonObject { ["0"] = 1, ["1"] = 2, ["2"] = 0 };
            });
            var cloud = new GameRun();
            // The second run starts from copies of the same files, so each run can take a
            // different side of the same conflict.
            foreach (var file in Directory.GetFiles(local.Data))
                File.Copy(file, Path.Combine(cloud.Data, Path.GetFileName(file)));

            // The wait lets the choice finish before quit. The popup is the first screen printed,
            // while the game is still in the Boot scene.
            local.Play("click ChooseLocal", "wait 1");
            var popup = local.Screens[0];
            Assert.Equal("Boot", GameRun.Value(popup, "scene"));
            Assert.Equal("DecisionPopup", GameRun.Value(popup, "popup"));
            // The popup prints the time with dots where the profile has slashes.
            Assert.Equal(deviceTime.Replace('/', '.'), GameRun.Value(popup, "text LocalTime"));
            // Owned cars are the nonzero states. The device's 2,0,0 counts 1 and the cloud's 1,2,0
            // counts 2, and both have 3 cars in all.
            Assert.Equal("1", GameRun.Value(popup, "text LocalCars"));
            Assert.Equal("0", GameRun.Value(popup, "text LocalCoins"));
            Assert.Equal("01.02.2020 03:04:05", GameRun.Value(popup, "text CloudTime"));
            Assert.Equal("2", GameRun.Value(popup, "text CloudCars"));
            Assert.Equal("777", GameRun.Value(popup, "text CloudCoins"));
            Assert.Equal("3", GameRun.Value(popup, "text LocalCarsTotal"));
            Assert.Equal("3", GameRun.Value(popup, "text CloudCarsTotal"));
            Assert.Equal("Menu", local.Scene);
            Assert.Equal("0", local.Text("Coins"));
            // Keeping the device copy also overwrites the cloud user with it, save time included.
            Assert.Equal(0, (int)User(local)["Coins"]);
            Assert.Equal(deviceTime, (string)User(local)["LastSaveTime"]);

            cloud.Play("click ChooseCloud", "wait 1", "click SkinsTab");
            Assert.Equal("777", cloud.Text("Coins"));
            Assert.Equal("2", cloud.Text("CarsInCollection"));
            Assert.Equal(777, (int)cloud.Profile["Coins"]);
            var garage = JsonNode.Parse((string)cloud.Prefs["StoreSetup"]);
            // Choosing the cloud rebuilds the garage cache from the cloud's car states.
            Assert.Equal(new[] { 1, 2, 0 }, garage["Data"].AsArray().Select(c => (int)c["State"]));
        }

        [Fact]
        public void FacebookLinkedStartAsksFacebookAndLinksTheIdItAnswers()
        {
            var run = new GameRun().Device("{" + Ann + "}");
            run.Play();
            // The cloud now records a Facebook link for this user.
            EditUser(run, u => u["FacebookId"] = "fb-1");

            // No Facebook account: the login fails, the start goes on, the link stays.
            run.Play();
            // The device has no Facebook account, so the login error is printed with Is Connected
            // set to False.
            Assert.Contains("[Facebook] Get Responce. Error: No Facebook account on this device. Is Connected: False", run.Output);
            Assert.Equal("Menu", run.Scene);
            Assert.Equal("fb-1", (string)User(run)["FacebookId"]);

            // With a Facebook account on the device the login succeeds, and the id it answers
            // replaces fb-1 in both the cloud and the profile.
            run.Device("{" + Ann + ", \"facebook\": { \"id\": \"fb-9\", \"name\": \"Ann Lee\" } }").Play();
            Assert.Contains("Is Connected: True", run.Output);
            Assert.Equal("Menu", run.Scene);
            Assert.Equal("fb-9", (string)User(run)["FacebookId"]);
            Assert.Equal("fb-9", (string)run.Profile["FacebookId"]);
        }

        [Fact]
        public void PushTokenIsStoredAPushGivesCoinsAndTheLocaleTopicFollowsTheToggle()
        {
            var run = new GameRun().Device("{" + Ann + ", \"country\": \"GB\" }");
            // One push and a short wait for it, then the settings toggle is switched off and on
            // again.
            run.Play("push", "wait 0.1", "click SettingsTab", "toggle NotificationsToggle", "toggle NotificationsToggle");
            var messaging = JsonNode.Parse(File.ReadAllText(Path.Combine(run.Data, "messaging.json")));
            // The token the messaging service wrote to messaging.json is also stored on the cloud
            // user.
            Assert.Equal((string)messaging["token"], (string)User(run)["Token"]);
            // The profile starts with 0 coins, so the 20 coins come from the push reward alone.
            Assert.Equal(20, (int)run.Profile["Coins"]);
            var subscribe = run.Output.IndexOf("[Messaging] subscribe /topics/en\n");
            var unsubscribe = run.Output.IndexOf("[Messaging] unsubscribe /topics/en\n");
            // The start subscribes before the toggle unsubscribes. The next check finds a second
            // subscribe after that unsubscribe, made when the toggle is switched back on.
            Assert.InRange(subscribe, 0, unsubscribe);
            Assert.True(run.Output.IndexOf("[Messaging] subscribe /topics/en\n", unsubscribe) > unsubscribe);
            // After off and on, en is the only topic left for this GB English device.
            Assert.Equal(new[] { "/topics/en" }, messaging["topics"].AsArray().Select(t => (string)t));
            Assert.Equal(1, (int)run.Prefs["Subscribed"]);

            // Subscribed is already 1 here, and this start prints no subscribe line at all.
            run.Play(); // only the first start subscribes
            Assert.DoesNotContain("[Messaging] subscribe", run.Output);
        }

        [Fact]
        public void LocaleTopicIsEnUsForEnglishInTheUsElseTheLanguage()
        {
            var us = new GameRun().Device("{" + Ann + "}");
            us.Play();
            // With no language or country in device.json the topic is en_us. A Russian language
            // gives plain ru, with no country part.
            Assert.Contains("[Messaging] subscribe /topics/en_us\n", us.Output);
            var ru = new GameRun().Device("{" + Ann + ", \"language\": \"Russian\" }");
            ru.Play();
            Assert.Contains("[Messaging] subscribe /topics/ru\n", ru.Output);
        }

        /// <summary>
        /// Price_Car_N and Price_CarN_Type set the price and pay type of the garage car shown as
        /// Car(N+1). Type 0 is coins and type 1 is ads, so Car2 costs 1500 coins and Car3 costs 3
        /// ads.
        /// </summary>
        const string Remote = "\"remoteSettings\": { \"Price_Car_1\": 1500, \"Price_Car1_Type\": 0, \"Price_Car_2\": 3, \"Price_Car2_Type\": 1, " +
                              "\"RewardValue\": 7, \"UseAdmob\": 0.3, \"AdsTimerWhenRegister\": 5, \"AdsTimerWhenPurchase\": 8 }";

        [Fact]
        public void RemoteSettingsReachGarageStoreAndAdTimerAndAreCached()
        {
            var run = new GameRun().Device("{ \"playGames\": { \"id\": \"g-3\", \"name\": \"Cy\" }, " + Remote + " }");
            run.Play("click SkinsTab", "click Car2", "click SkinsTab", "click Car3");
            // The second screen is the garage from the first SkinsTab, and the third is the store
            // popup that Car2 opens.
            var garage = run.Screens[1];
            Assert.Equal("1500", GameRun.Value(garage, "text Car2Price"));
            Assert.Equal("3", GameRun.Value(garage, "text Car3Price"));
            var store = run.Screens[2]; // car 2 costs coins the player lacks: the store opens
            Assert.Equal("StorePopup", GameRun.Value(store, "popup"));
            Assert.Equal("7", GameRun.Value(store, "text RewardAmount"));
            Assert.Contains("[Ads] show rewardedStore", run.Output); // car 3 is paid in ads
            Assert.DoesNotContain("[Ads] show video", run.Output); // the registration holds ads back 5 days
            // AdsTimerWhenRegister of 5 replaces the default hold of 3 days.
            Assert.Equal(DateTime.Now.Date.AddDays(5), DateTime.Parse((string)run.Prefs["AvaliableAds"]));
            var prefs = run.Prefs;
            // Each remote value is cached in prefs under its own key, in the order listed.
            Assert.Equal(new[] { 1500, 3, 0, 1, 7, 5, 8 }, new[] { "Car1_Price", "Car2_Price", "Car1_PriceType", "Car2_PriceType",
                "RewardAds", "AdsTimerWhenRegister", "AdsTimerWhenPurchase" }.Select(k => (int)prefs[k]));
            Assert.Equal(0.3, (double)prefs["UseAdmob"], 3);

            // Offline and with no remote settings, the garage prices and the reward amount come
            // from the cache.
            run.Device("{ \"network\": false }").Play("click SkinsTab", "click ShopTab");
            Assert.Equal("1500", GameRun.Value(run.Screens[1], "text Car2Price"));
            Assert.Equal("3", GameRun.Value(run.Screens[1], "text Car3Price"));
            Assert.Equal("7", run.Text("RewardAmount"));
        }

        [Fact]
        public void OnlyChangedRemoteSettingsRewriteTheCacheAndTheyMergeIntoTheGarage()
        {
            var run = new GameRun().Device("{" + Remote + "}");
            // There is no account here; only the remote settings are read.
            run.Play("click SkinsTab");
            var prefs = run.Prefs;
            // The cached price is changed by hand. With the same remote settings, the next start
            // leaves the cache alone while the garage still shows the remote 1500.
            prefs["Car1_Price"] = 1;
            run.SavedPrefs(prefs.ToJsonString()).Play("click SkinsTab");
            Assert.Equal(1, (int)run.Prefs["Car1_Price"]);
            Assert.Equal("1500", run.Text("Car2Price"));

            // These are new values, so the cache is rewritten to 900. Price_Car2_Type 0 makes the
            // third car a coin car, so every Type in the merged garage cache is 0.
            run.Device("{ \"remoteSettings\": { \"Price_Car_1\": 900, \"Price_Car_2\": 4, \"Price_Car2_Type\": 0 } }").Play("click SkinsTab");
            Assert.Equal(900, (int)run.Prefs["Car1_Price"]);
            Assert.Equal("900", run.Text("Car2Price"));
            Assert.Equal("4", run.Text("Car3Price"));
            var data = JsonNode.Parse((string)run.Prefs["StoreSetup"])["Data"].AsArray();
            Assert.Equal(new[] { 2, 0, 0 }, data.Select(c => (int)c["State"]));
            Assert.Equal(new[] { 0, 0, 0 }, data.Select(c => (int)c["Type"]));
        }

        [Fact]
        public void OnlineAchievementsStartFromTheProfile()
        {
            var run = new GameRun().Device("{" + Ann + "}");
            run.Play();
            EditUser(run, u =>
            {
                u["Coins"] = 5000;
                // The cloud keeps achievements keyed by index: 11 is cars_1 and 12 is cars_2.
                u["Achievements"]["11"]["CurrentValue"] = 1; // cars_1 done
                u["Achievements"]["11"]["Completed"] = true;
                u["Achievements"]["12"]["CurrentValue"] = 1; // cars_2 half way
            });
            // The car's price is 2000 coins, so 5000 coins leave 3000.
            run.Play("click SkinsTab", "click Car2");
            Assert.Equal("3000", run.Text("Coins"));
            // Buying the second car completes cars_2 at 100. The already completed cars_1 is not
            // reported again.
            Assert.Contains("[PlayGames] achievement cars_2 100\n", run.Output);
            Assert.DoesNotContain("achievement cars_1", run.Output);
            // The profile's achievement 12 reaches 2 and is completed, and the cloud copy holds
            // the same value.
            var cars2 = run.Profile["Achievements"][12];
            Assert.Equal(2, (int)cars2["CurrentValue"]);
            Assert.True((bool)cars2["Completed"]);
            Assert.Equal(2, (int)User(run)["Achievements"]["12"]["CurrentValue"]);
        }
    }
}
