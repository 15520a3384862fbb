// The menu jobs in this process: what the start cannot show (a paid coin pack, the store's fades, an empty
// game link, music after an ad), through the game's own classes. Shares the engine with RulesTests.
using System;
using System.Collections.Generic;
using System.Linq;
using BraroRix.Ads;
using BraroRix.Purchasing;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Achievements;
using Utilities.Currency;
using Utilities.Profile;
using Xunit;
using Billing = Stubs.Billing.Store;

namespace Tests
{
    /// <summary>
    /// The InProcess collection is shared with RulesTests and RunInProcessTests, so xUnit runs
    /// these classes one after another and never in parallel. They all touch the same static state,
    /// such as PlayerProfile.Player, GameManager.OfflineMode and PlayerPrefs.
    /// </summary>
    [Collection("InProcess")]
    public class MenuInProcessTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and Dispose
        /// runs after it. Each test therefore starts from a player with 300 coins in offline mode.
        /// </summary>
        public MenuInProcessTests()
        {
            Engine.Step(); // the engine's main-thread context for this test's thread
            GameManager.OfflineMode = true;
            // The coin assertions below add to this base of 300. Pack 2 brings it to 800 (300 +
            // 500), pack 5 to 10800 (800 + 10000), and pack 1 in the sign-in test to 400 (300 +
            // 100).
            PlayerProfile.Player = new PlayerData { UserId = "u-5", Coins = 300, Cars = new List<int> { 2, 0, 0 } };
        }

        /// <summary>
        /// This pairs with the Engine.Step in the constructor, so the next test gets a fresh engine
        /// context.
        /// </summary>
        public void Dispose() => Engine.Shutdown();

        /// <summary>A component set up before its Awake, as a scene would have it.</summary>
        private static T Make<T>(Action<T> setup) where T : Component
        {
            var go = new GameObject(typeof(T).Name, typeof(RectTransform));
            // In Unity, AddComponent on an inactive GameObject defers Awake until the object is
            // activated. The setup callback can therefore fill the serialized fields first, and
            // SetActive(true) then runs Awake and OnEnable with them in place, as a loaded scene
            // would.
            go.SetActive(false);
            var c = go.AddComponent<T>();
            setup(c);
            go.SetActive(true);
            return c;
        }

        /// <summary>
        /// This adds a bare UI component on an active object, for fields that need no setup before
        /// their owner's Awake.
        /// </summary>
        private static T Ui<T>() where T : Component => new GameObject(typeof(T).Name, typeof(RectTransform)).AddComponent<T>();

        /// <summary>
        /// The PurchaseManager and AdsManager must exist before the store's Awake runs. The menu is
        /// built before the store because the store's MainMenuUI field points to it. The menu is
        /// returned too, so tests can read its coin text.
        /// </summary>
        private static (StoreController, UIMainMenu) Store()
        {
            new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
            Make<AdsManager>(a => a.AdmobAds = ScriptableObject.CreateInstance<AdmobAdsIds>());
            var car = Sprite.Create(new Texture2D(640, 360), new Rect(0, 0, 640, 360), Vector2.zero);
            var menu = Make<UIMainMenu>(m => (m.Coins, m.Score, m.Car, m.Cars) = (Ui<Text>(), Ui<Text>(), Ui<Image>(), new[] { car, car, car }));
            // TextData holds five price texts, one per pack; the test reads TextData[0] as the
            // price of the first pack.
            var store = Make<StoreController>(s =>
            {
                (s.MainMenuUI, s.TopAlpha, s.BottomAlpha, s.Content) = (menu, Ui<Image>(), Ui<Image>(), (RectTransform)Ui<Image>().transform);
                (s.WatchButton, s.RewardAdText, s.TextData) = (Ui<Button>(), Ui<Text>(), Enumerable.Range(0, 5).Select(_ => Ui<Text>()).ToArray());
            });
            return (store, menu);
        }

        [Fact]
        public void OnlyAPaidPackAddsItsCoinsAndCountsPacksCoinsAndSponsorWhileFadesFollowTheScroll()
        {
            // Fourteen achievement entries are listed in the manager's order. The test reads them
            // by index: index 0 and 1 follow the coin balance itself (800, then 10800), and index
            // 7 counts paid packs (1, then 2).
            var defaults = ScriptableObject.CreateInstance<Achievements>();
            var targets = new[] { 100, 1000, 5000, 20000, 50, 150, 300, 1, 1, 5, 1, 1, 2, 3 };
            defaults.Data = targets.Select((t, i) => new AchievementData { Id = "a" + i, Target = t }).ToArray();
            var achievements = new GameObject("Achievements").AddComponent<AchievementManager>();
            achievements.DefaultDataAndroid = defaults;
            achievements.Init();
            new GameObject("RemotePlayer").AddComponent<RemotePlayer>();
            // The key is removed first, so the assertion that a declined purchase writes no date
            // means something.
            PlayerPrefs.DeleteKey("AvaliableAds");
            var (store, menu) = Store();
            // The price is already filled in from the billing stub by the time the store's Awake
            // has run.
            Assert.Equal("$0.99", store.TextData[0].text);

            // No payment was armed, so the stub declines this purchase: the balance stays at 300
            // and no ad-free date is stored.
            store.BuyProduct(2);
            Assert.Equal(300, PlayerProfile.Player.Coins);
            Assert.False(PlayerPrefs.HasKey("AvaliableAds"));

            // PayNextPurchase makes only the next purchase succeed, so it is armed again before
            // each paid pack.
            Billing.PayNextPurchase();
            store.BuyProduct(2);
            Assert.Equal(800, PlayerProfile.Player.Coins);
            // No launch ad for the days after a purchase (7 by default).
            Assert.Equal(DateTime.Now.Date.AddDays(7), DateTime.Parse(PlayerPrefs.GetString("AvaliableAds")));
            Assert.Equal("800", menu.Coins.text);
            var data = achievements.Data;
            Assert.Equal((1, 1, 0, 800), (data[7].CurrentValue, data[9].CurrentValue, data[8].CurrentValue, data[0].CurrentValue));

            Billing.PayNextPurchase();
            store.BuyProduct(5);
            Assert.Equal(10800, PlayerProfile.Player.Coins);
            Assert.Equal((2, 1, 10800), (data[7].CurrentValue, data[8].CurrentValue, data[1].CurrentValue));
            // Restoring grants nothing more. The balance is unchanged, and the stub has no
            // purchase left to restore.
            store.RestorePurchases();
            Assert.Equal(10800, PlayerProfile.Player.Coins);
            Assert.Empty(Billing.Restore());

            // Engine.Step runs an update, so the store reads the new scroll position. At y = 25
            // the top fade is 0.5 and the bottom is 1 - 25/210 ≈ 0.881. At y = 400 the test
            // expects the top at 1 and the bottom held at 0.
            store.Content.anchoredPosition = new Vector2(0, 25);
            Engine.Step();
            Assert.Equal(0.5f, store.TopAlpha.color.a, 3);
            Assert.Equal(1 - 25 / 210f, store.BottomAlpha.color.a, 3);
            store.Content.anchoredPosition = new Vector2(0, 400);
            Engine.Step();
            Assert.Equal((1f, 0f), (store.TopAlpha.color.a, store.BottomAlpha.color.a));
        }

        [Fact]
        public void APaidPackBoughtWithoutSignInStillAddsItsCoins()
        {
            // The boot's achievement manager of an offline player: never initialized.
            AchievementManager.IsInitialized = false;
            // The static instance and its flag are reset because tests in the collection share
            // them; the manager added next stays uninitialized.
            AchievementManager.Instance = null;
            new GameObject("Achievements").AddComponent<AchievementManager>();
            var (store, _) = Store();

            Billing.PayNextPurchase();
            // Pack 1 adds 100 coins (300 to 400), even though no achievement can be reported.
            store.BuyProduct(1);
            Assert.Equal(400, PlayerProfile.Player.Coins);
            Assert.Empty(Billing.Restore());
        }

        [Fact]
        public void AGameLinkWithoutAddressHidesItself()
        {
            // Make activates the object only after the link is set. An empty link makes the object
            // deactivate itself during startup, while any non-empty link leaves it active.
            Assert.False(Make<LinkGame>(l => l.AndroidLink = "").gameObject.activeSelf);
            Assert.True(Make<LinkGame>(l => l.AndroidLink = "market://details?id=x").gameObject.activeSelf);
        }

        [Fact]
        public void MusicComesBackAfterAnAdOnlyWhenItIsOn()
        {
            // Unity Ads data with two placements, plus empty AdMob ids. With these, the reward and
            // interstitial calls below can run inside the engine.
            var ads = Make<AdsManager>(a => (a.UnityAds, a.AdmobAds) = (new UnityAdsData("1", "2", "video", new[] { "inGame", "store" }), ScriptableObject.CreateInstance<AdmobAdsIds>()));
            AudioSource Source() => new GameObject("Source").AddComponent<AudioSource>();
            // Four separate audio sources are created, so the music source can be checked apart
            // from the effect sources.
            var audio = Make<AudioController>(a => (a.ButtonClick, a.MusicSource, a.EffectSource, a.AdditionalEffectSource) = (Source(), Source(), Source(), Source()));
            audio.IsEnableMusic = true;

            // The ad mutes the music at once. After 2.1 s of engine time it has ended, and the
            // music is unmuted only because IsEnableMusic is true.
            ads.ShowRewardAd(ShowingPlace.Store);
            Assert.True(audio.MusicSource.mute);
            Engine.Run(2.1f);
            Assert.False(audio.MusicSource.mute);

            audio.IsEnableMusic = false;
            // With music switched off, the end of this interstitial must leave the source muted.
            ads.ShowInterstitialAd();
            Engine.Run(2.1f);
            Assert.True(audio.MusicSource.mute);
        }
    }
}
