// Builds the Boot scene (build index 0): services, sign-in, profile resolution and the save-choice popup.
using BraroRix.Ads;
using BraroRix.Purchasing;
using Services;
using Services.Player;
using UI;
using UnityEngine;
using Utilities.Achievements;
using static Ui;

static class BootScene
{
    public static void Build()
    {
        // Tagged MainCamera so that Camera.main finds it; the Boot scene draws nothing else in
        // world space.
        Obj("Main Camera", null, true, "MainCamera").AddComponent<Camera>();
        // AudioController subscribes to AdsManager.Instance in its Awake, so the ads come first.
        var ads = Obj("AdsManager").AddComponent<AdsManager>();
        // Reward placements in ShowingPlace order: InGame, Store.
        ads.UnityAds = new UnityAdsData("1000001", "1000002", "video", new[] { "rewardedInGame", "rewardedStore" });
        // The AdMob ids go on a ScriptableObject made in memory by CreateInstance, and ParseData
        // then copies the plain AdmobAdsData fields into it.
        ads.AdmobAds = ScriptableObject.CreateInstance<AdmobAdsIds>();
        ads.AdmobAds.ParseData(new AdmobAdsData
        {
            AppId_Android = "admob-app-android", AppId_IOS = "admob-app-ios",
            InterstitialAdsIds_Android = "admob-interstitial-android", InterstitialAdsIds_IOS = "admob-interstitial-ios",
            RewardAdsIds_Android = "admob-reward-android", RewardAdsIds_IOS = "admob-reward-ios",
        });
        // Purchasing and the remote player are added as bare components, with no fields set here.
        Obj("PurchaseManager").AddComponent<PurchaseManager>();
        Obj("RemotePlayer").AddComponent<RemotePlayer>();
        BuildAudio();
        // The font by language that localized texts take (the "Font Map" asset): one font for all.
        var fonts = ScriptableObject.CreateInstance<FontMap>();
        // A single FontConfig whose only language is English, pointing at the shared Ui.Font.
        fonts.Fonts = new[] { new FontConfig { Languages = new[] { SystemLanguage.English }, Font = Ui.Font } };
        // Registered under the asset's name, so a lookup of "Font Map" through Resources gets this
        // in-memory instance.
        Resources.Register("Font Map", fonts);

        var achievements = Obj("AchievementManager").AddComponent<AchievementManager>();
        // Android and iOS each get their own list from a separate call, so a change to one does
        // not reach the other.
        achievements.DefaultDataAndroid = DefaultAchievements();
        achievements.DefaultDataiOS = DefaultAchievements();

        Obj("SocialLogin").AddComponent<SocialLogin>();
        Obj("LeaderboardManager").AddComponent<LeaderboardManager>();
        // Kept in a local because the decision popup built below is handed to it as its Popup.
        var setup = Obj("SetupGame").AddComponent<SetupGame>();

        var canvas = UiObj("BootCanvas", null);
        canvas.AddComponent<Canvas>();
        // Every part of the popup hangs below this object: the attention window, the window with
        // two save slots, the two choice buttons and the loading panel.
        var popup = UiObj("Decision", canvas.transform).AddComponent<DecisionPopup>();
        setup.Popup = popup;
        popup.AttentionWindow = Popup("DecisionPopup", popup.transform);
        // Empty text plus the key choose_save; in the Menu scene this same form of Label carries a
        // LocalizationItem, which supplies the text.
        Label("DecisionTitle", popup.AttentionWindow.transform, "", "choose_save");
        popup.Window = UiObj("DecisionWindow", popup.AttentionWindow.transform);
        // Local becomes Data1 and Cloud becomes Data2; FirstGame sits under Data1 and SecondGame
        // under Data2, so button and slot stay paired in that order.
        popup.Data1 = SaveSlot("Local", "device_save", popup.Window.transform);
        popup.Data2 = SaveSlot("Cloud", "cloud_save", popup.Window.transform);
        // DecisionPopup.Show adds the choice listeners itself; the scene only gives each button its sound.
        popup.FirstGame = Btn("ChooseLocal", popup.Data1.transform);
        popup.SecondGame = Btn("ChooseCloud", popup.Data2.transform);
        // Starts inactive (the false argument), so the window with the two slots shows first.
        popup.Loading = UiObj("DecisionLoading", popup.AttentionWindow.transform, false);
        Label("DecisionLoadingLabel", popup.Loading.transform, "", "loading");
    }

    /// <summary>
    /// One save slot: an object named prefix + "Save" with a localized title and four empty labels
    /// for DecisionData to fill. For prefix Local it makes LocalSave, LocalSaveTitle, LocalTime,
    /// LocalCars, LocalCarsTotal and LocalCoins.
    /// </summary>
    static DecisionData SaveSlot(string prefix, string key, Transform parent)
    {
        var data = UiObj(prefix + "Save", parent).AddComponent<DecisionData>();
        Label(prefix + "SaveTitle", data.transform, "", key);
        data.Time = Label(prefix + "Time", data.transform);
        data.CarsInCollection = Label(prefix + "Cars", data.transform);
        data.CarsTotal = Label(prefix + "CarsTotal", data.transform);
        data.Coins = Label(prefix + "Coins", data.transform);
        return data;
    }

    /// <summary>
    /// One AudioController object with four AudioSource children. Only the button-click source gets
    /// a clip up front, and SoundContainer holds the named sounds.
    /// </summary>
    static void BuildAudio()
    {
        var go = Obj("AudioController");
        var audio = go.AddComponent<AudioController>();
        audio.ButtonClick = Source("ButtonClickSource", go.transform, "ButtonClick");
        audio.MusicSource = Source("MusicSource", go.transform, null);
        // The music source loops on its own, whatever clip it is given.
        audio.MusicSource.loop = true;
        audio.EffectSource = Source("EffectSource", go.transform, null);
        audio.AdditionalEffectSource = Source("AdditionalEffectSource", go.transform, null);
        audio.SoundContainer = ScriptableObject.CreateInstance<SoundContainer>();
        // Every name AudioController looks up.
        var names = new[] { "MenuMusic", "GameMusic", "Turn", "Crash", "Revive", "CollectPowerup", "PowerDown", "CollectCoin" };
        // The array is sized from the names, so adding a name here also adds its sound.
        audio.SoundContainer.Sounds = new GameSound[names.Length];
        // Each clip takes its sound's name. Loop follows the name's ending, so MenuMusic and
        // GameMusic loop and the six effects do not; every sound plays at volume 1.
        for (var i = 0; i < names.Length; i++)
            audio.SoundContainer.Sounds[i] = new GameSound { Name = names[i], Clip = new AudioClip(names[i]), Loop = names[i].EndsWith("Music"), Volume = 1 };
    }

    /// <summary>
    /// A null clip name leaves the source with no clip.
    /// </summary>
    static AudioSource Source(string name, Transform parent, string clip)
    {
        var source = Obj(name, parent).AddComponent<AudioSource>();
        if (clip != null) source.clip = new AudioClip(clip);
        return source;
    }

    /// <summary>
    /// The 14 defaults in the order AchievementManager's index tables expect: coins 0-3, coins in a
    /// run 4-6, packs 7 and 9, sponsor 8, no ads 10, cars 11-13; targets rise inside each group.
    /// </summary>
    static Achievements DefaultAchievements()
    {
        // Both platforms get this same order; moving an entry would shift the index groups the
        // summary lists.
        var list = ScriptableObject.CreateInstance<Achievements>();
        list.Data = new[]
        {
            Entry("coins_100", AchievementType.Coins, 100),
            Entry("coins_1000", AchievementType.Coins, 1000),
            Entry("coins_5000", AchievementType.Coins, 5000),
            Entry("coins_20000", AchievementType.Coins, 20000),
            Entry("run_coins_50", AchievementType.CoinsInGame, 50),
            Entry("run_coins_150", AchievementType.CoinsInGame, 150),
            Entry("run_coins_300", AchievementType.CoinsInGame, 300),
            Entry("packs_1", AchievementType.Packs, 1),
            Entry("sponsor", AchievementType.Sponsor, 1),
            Entry("packs_5", AchievementType.Packs, 5),
            Entry("no_ads", AchievementType.NoAd, 1),
            Entry("cars_1", AchievementType.Cars, 1),
            Entry("cars_2", AchievementType.Cars, 2),
            Entry("cars_3", AchievementType.Cars, 3),
        };
        return list;
    }

    static AchievementData Entry(string id, AchievementType type, int target)
    {
        return new AchievementData { Id = id, Type = type, Target = target };
    }
}
