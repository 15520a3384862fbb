// Builds the Menu scene (build index 1): main screen, the five tabs and their popups.
using System;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Currency;
using static Ui;

static class MenuScene
{
    /// <summary>
    /// Order: camera, GameManager, canvas with scaler and safe area, main menu, the prefab holder
    /// and leaderboard row, the tab and popup managers, the five popups with their tabs and
    /// contents, and the info popup last.
    /// </summary>
    public static void Build()
    {
        Obj("Main Camera", null, true, "MainCamera").AddComponent<Camera>();
        var game = Obj("GameManager").AddComponent<GameManager>();

        var canvas = UiObj("Canvas", null);
        canvas.AddComponent<Canvas>();
        // The scaler is added by hand before CanvasHelper and CanvasScalerController.
        canvas.AddComponent<CanvasScaler>();
        var helper = canvas.AddComponent<CanvasHelper>();
        canvas.AddComponent<CanvasScalerController>();
        // All menu UI goes under SafeArea, the rect CanvasHelper holds as SaveAreaTransform;
        // Program prints its anchors.
        var safe = UiObj("SafeArea", canvas.transform).transform;
        helper.SaveAreaTransform = (RectTransform)safe;

        var main = UiObj("MainMenu", safe).AddComponent<UIMainMenu>();
        Label("CoinsLabel", main.transform, "", "coins");
        main.Coins = Label("Coins", main.transform);
        Label("HighScoreLabel", main.transform, "", "score");
        main.Score = Label("HighScore", main.transform);
        main.Car = Img("CarImage", main.transform);
        // Three car sprites of 640x360, 820x400 and 1400x600. Program prints the shown one's
        // texture size against its rect size.
        main.Cars = new[] { Spr(640, 360), Spr(820, 400), Spr(1400, 600) };
        // One click runs both actions in the order given: the volume goes down first, then
        // game.LoadGame.
        Btn("PlayButton", main.transform, "play", () => AudioController.Instance.VolumeDown(), game.LoadGame);

        var prefabs = Holder();
        var row = FriendRow(prefabs);

        var tabs = UiObj("Tabs", safe).AddComponent<UIManager>();
        // Tabs that are not shown take white at half alpha; Program prints each tab's alpha.
        tabs.HidedColor = new Color(1, 1, 1, 0.5f);
        var popups = UiObj("Popups", safe).AddComponent<PopupManager>();
        // A single close action shared by the backdrop and every popup's close button: it hides
        // the popup and then resets the tabs.
        Action close = () => { popups.HidePopUp(); tabs.Hide(); };
        popups.Background = Backdrop("PopupBackground", popups.transform, close);

        var shop = Popup("StorePopup", popups.transform);
        var skins = Popup("GaragePopup", popups.transform);
        var leaders = Popup("LeaderboardPopup", popups.transform);
        var settings = Popup("SettingsPopup", popups.transform);
        var others = Popup("OtherGamesPopup", popups.transform);

        // Each tab highlights itself and opens its popup; pressing it again closes the popup.
        Button Tab(string name, ButtonType type, GameObject popup)
        {
            // Two listeners in order: highlight the tab at the ButtonType's int, then show the
            // popup. The close button's name comes from the tab's, so ShopTab gives ShopClose
            // inside the store popup.
            var b = Btn(name, safe, () => tabs.Show((int)type), () => popups.ShowPopUp(popup));
            Btn(name.Replace("Tab", "Close"), popup.transform, close);
            return b;
        }
        // The shop tab's Button is kept because the garage gets it as StoreButton.
        var shopTab = Tab("ShopTab", ButtonType.Shop, shop);
        tabs.ShopButton = shopTab.GetComponent<Image>();
        tabs.SkinsButton = Tab("SkinsTab", ButtonType.Skins, skins).GetComponent<Image>();
        tabs.LeaderButton = Tab("LeaderboardTab", ButtonType.Leaderboard, leaders).GetComponent<Image>();
        tabs.SettingsButton = Tab("SettingsTab", ButtonType.Settings, settings).GetComponent<Image>();
        tabs.OtherButton = Tab("OtherGamesTab", ButtonType.OtherGames, others).GetComponent<Image>();

        BuildStore(shop, main);
        BuildGarage(skins, main, shopTab);
        BuildLeaderboard(leaders, row);
        BuildSettings(settings);
        Label("OtherGamesTitle", others.transform, "", "more_games");
        // The button is made with no action; On adds UseLink only once the LinkGame component
        // exists on the button's own object.
        var linkButton = Btn("OtherGame1", others.transform);
        var link = linkButton.gameObject.AddComponent<LinkGame>();
        link.AndroidLink = "market://details?id=com.example.othergame";
        On(linkButton, link.UseLink);

        // The info popup sits outside the PopupManager, with its own hide button.
        var info = UiObj("Info", safe).AddComponent<InfoPopup>();
        info.Popup = Popup("InfoPopup", info.transform);
        info.Info = Label("InfoText", info.Popup.transform);
        Btn("InfoClose", info.Popup.transform, info.Hide);
    }

    /// <summary>
    /// The store popup: a title, a scroll list of five coin packs, a watch-ad button, and a restore
    /// button outside the list.
    /// </summary>
    static void BuildStore(GameObject popup, UIMainMenu main)
    {
        var store = popup.AddComponent<StoreController>();
        store.MainMenuUI = main;
        Label("StoreTitle", popup.transform, "", "shop").GetComponent<Services.LocalizationItem>().UseUpperCase = true; // a title in capitals
        // The scroll's content is the same rect the store holds as Content, so the pack buttons
        // and the ad button land inside the scroll.
        var scroll = UiObj("StoreScroll", popup.transform).AddComponent<ScrollRect>();
        store.Content = (RectTransform)UiObj("StoreContent", scroll.transform).transform;
        scroll.content = store.Content;
        store.TopAlpha = Img("StoreTopFade", popup.transform);
        store.BottomAlpha = Img("StoreBottomFade", popup.transform);
        var amounts = new[] { 100, 500, 1200, 2500, 10000 };
        store.TextData = new Text[amounts.Length];
        // product is a new local on each pass, so each lambda keeps its own number: BuyCoins1 buys
        // product 1 and shows 100, and BuyCoins5 buys product 5 and shows 10000.
        for (var i = 0; i < amounts.Length; i++)
        {
            var product = i + 1;
            var buy = Btn("BuyCoins" + product, store.Content, () => store.BuyProduct(product));
            Label("PackCoins" + product, buy.transform, amounts[i].ToString());
            // TextData[i] is the price label of product i + 1, filled by the store.
            store.TextData[i] = Label("PackPrice" + product, buy.transform);
        }
        // The reward amount label sits inside the watch-ad button.
        store.WatchButton = Btn("WatchAdButton", store.Content, "watch_ad", store.WatchAd);
        store.RewardAdText = Label("RewardAmount", store.WatchButton.transform);
        Btn("RestorePurchases", popup.transform, "restore", store.RestorePurchases);
    }

    /// <summary>
    /// The garage popup: two count labels and three car buttons, each with its CarSkinObject.
    /// </summary>
    static void BuildGarage(GameObject popup, UIMainMenu main, Button shopTab)
    {
        var garage = popup.AddComponent<CarSkinController>();
        garage.MainMenu = main;
        garage.StoreButton = shopTab;
        Label("GarageTitle", popup.transform, "", "garage").GetComponent<Services.LocalizationItem>().UseUpperCase = true; // a title in capitals
        garage.CarsInCollection = Label("CarsInCollection", popup.transform);
        garage.TotalCars = Label("TotalCars", popup.transform);
        garage.Skins = new System.Collections.Generic.List<CarSkinObject>();
        // Cars are numbered 1 to 3, as in the Game scene's garage.
        for (var i = 1; i <= 3; i++)
        {
            var button = Btn("Car" + i, popup.transform);
            var skin = button.gameObject.AddComponent<CarSkinObject>();
            On(button, skin.Action);
            skin.Toggle = Tgl("Car" + i + "Selected", button.transform);
            // The toggle only shows which car is selected. With interactable off, Program's toggle
            // command rejects it, and taps go to the car button's skin.Action.
            skin.Toggle.interactable = false;
            // The buy panel is a separate object holding the price label.
            skin.BuyText = UiObj("Car" + i + "Buy", button.transform);
            Label("Car" + i + "Price", skin.BuyText.transform);
            garage.Skins.Add(skin);
        }
    }

    static void BuildSettings(GameObject popup)
    {
        // The settings popup: three toggles with label keys, a Facebook button whose object
        // SettingManager keeps, and buttons for support and rating.
        var settings = popup.AddComponent<SettingManager>();
        Label("SettingsTitle", popup.transform, "", "settings");
        settings.Sound = Tgl("SoundToggle", popup.transform, "sound");
        settings.Music = Tgl("MusicToggle", popup.transform, "music");
        settings.Messages = Tgl("NotificationsToggle", popup.transform, "notifications");
        settings.ConnectFB = Btn("ConnectFacebook", popup.transform, "connect_facebook", settings.ConnectFacebook).gameObject;
        Btn("Support", popup.transform, "support", settings.OpenSupport);
        Btn("RateUs", popup.transform, "rate_us", settings.RateUs);
    }

    static void BuildLeaderboard(GameObject popup, FriendUI row)
    {
        // The shared row template goes to FriendsPopup, with a 64 by 64 texture as its default
        // image.
        var board = popup.AddComponent<FriendsPopup>();
        board.FriendUI = row;
        board.DefaultImage = new Texture2D(64, 64);
        Label("LeaderboardTitle", popup.transform, "", "leaderboard");
        board.GlobalActive = Img("GlobalTabOn", popup.transform).gameObject;
        Label("GlobalTabOnLabel", board.GlobalActive.transform, "", "global");
        board.FriendActive = Img("FriendsTabOn", popup.transform).gameObject;
        Label("FriendsTabOnLabel", board.FriendActive.transform, "", "friends");
        // The off-state tab is the button; pressing it swaps which of the pair shows.
        Action<bool> tabs = global =>
        {
            // tabs(true) shows the global tab's on-look and the friends' off-button, and
            // tabs(false) the reverse, so each pair is always opposite. The lambda reads
            // GlobalInactive and FriendInactive only when it runs, after the lines below have set
            // them.
            board.GlobalActive.SetActive(global);
            board.GlobalInactive.SetActive(!global);
            board.FriendActive.SetActive(!global);
            board.FriendInactive.SetActive(global);
        };
        // The switch on FriendsPopup runs first, then the swap of the tab looks.
        board.GlobalInactive = Btn("GlobalTab", popup.transform, "global", board.SwitchToGlobal, () => tabs(true)).gameObject;
        board.FriendInactive = Btn("FriendsTab", popup.transform, "friends", board.SwitchToFriends, () => tabs(false)).gameObject;
        // Each list has its own scroll whose content is the parent FriendsPopup fills.
        board.GlobalScroll = UiObj("GlobalScroll", popup.transform).AddComponent<ScrollRect>();
        board.GlobalParent = (RectTransform)UiObj("GlobalContent", board.GlobalScroll.transform).transform;
        board.GlobalScroll.content = board.GlobalParent;
        board.FriendScroll = UiObj("FriendsScroll", popup.transform).AddComponent<ScrollRect>();
        board.FriendsParent = (RectTransform)UiObj("FriendsContent", board.FriendScroll.transform).transform;
        board.FriendScroll.content = board.FriendsParent;
        // NoFriends is the label's object, and NoConnection is a panel with its own Facebook
        // button.
        board.NoFriends = Label("NoFriends", popup.transform, "", "no_friends").gameObject;
        board.NoConnection = UiObj("NoConnection", popup.transform);
        Label("NoConnectionLabel", board.NoConnection.transform, "", "no_connection");
        Btn("LeaderboardConnect", board.NoConnection.transform, "connect_facebook", board.ConnectFacebook);
        // The loading indicator is a particle object.
        board.Loading = Particles("Loading", popup.transform);
        Btn("InviteFriends", popup.transform, "invite", board.InviteFriends);
    }

    /// <summary>The leaderboard row prefab (also used by the Game scene's score popup).</summary>
    public static FriendUI FriendRow(Transform prefabs)
    {
        // Background is the row's own Image. Program marks a row with "| you" when that colour
        // equals Selected, orange (1, 0.6, 0).
        var row = Img("FriendRow", prefabs).gameObject.AddComponent<FriendUI>();
        row.Background = row.GetComponent<Image>();
        row.Selected = new Color(1f, 0.6f, 0f);
        row.Id = Label("FriendRank", row.transform);
        row.Pic = UiObj("FriendPicture", row.transform).AddComponent<RawImage>();
        row.Name = Label("FriendName", row.transform);
        row.Score = Label("FriendScore", row.transform);
        return row;
    }
}
