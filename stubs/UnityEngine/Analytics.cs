// Stand-in for the game engine's analytics (UnityEngine.Analytics): each event writes one line,
// `[Analytics] <event> key=value ...`, and is accepted (AnalyticsResult.Ok).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }
    public enum ScreenName { None, MainMenu, Settings, Inventory, Leaderboard }
    public enum AuthorizationNetwork { None, Internal, Facebook }
    public enum AcquisitionType { Soft, Premium }
    public enum AdvertisingNetwork { None, AdMob, UnityAds }
    public enum StoreType { Soft, Premium }

    public static class AnalyticsEvent
    {
        private static AnalyticsResult Send(string name, IDictionary<string, object> data, params (string key, object value)[] fields)
        {
            var all = fields.Where(f => f.value != null)
                .Concat((data ?? new Dictionary<string, object>()).Select(p => (p.Key, p.Value)))
                .Select(f => f.Item1 + "=" + Convert.ToString(f.Item2, CultureInfo.InvariantCulture));
            Console.WriteLine(string.Join(" ", new[] { "[Analytics]", name }.Concat(all)));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null) =>
            Send(customEventName, eventData);

        public static AnalyticsResult ScreenVisit(ScreenName screenName, IDictionary<string, object> eventData = null) =>
            ScreenVisit(screenName.ToString(), eventData);

        public static AnalyticsResult ScreenVisit(string screenName, IDictionary<string, object> eventData = null) =>
            Send("screen_visit", eventData, ("screen_name", screenName));

        public static AnalyticsResult TutorialStart(string tutorialId = null, IDictionary<string, object> eventData = null) =>
            Send("tutorial_start", eventData, ("tutorial_id", tutorialId));

        public static AnalyticsResult TutorialStep(int stepIndex, string tutorialId = null, IDictionary<string, object> eventData = null) =>
            Send("tutorial_step", eventData, ("step_index", stepIndex), ("tutorial_id", tutorialId));

        public static AnalyticsResult TutorialComplete(string tutorialId = null, IDictionary<string, object> eventData = null) =>
            Send("tutorial_complete", eventData, ("tutorial_id", tutorialId));

        public static AnalyticsResult UserSignup(AuthorizationNetwork authorizationNetwork, IDictionary<string, object> eventData = null) =>
            Send("user_signup", eventData, ("authorization_network", authorizationNetwork));

        public static AnalyticsResult AdOffer(bool rewarded, AdvertisingNetwork network = AdvertisingNetwork.None,
            string placementId = null, IDictionary<string, object> eventData = null) =>
            Send("ad_offer", eventData, ("rewarded", rewarded), ("network", network), ("placement_id", placementId));

        public static AnalyticsResult StoreItemClick(StoreType storeType, string itemId, string itemName = null,
            IDictionary<string, object> eventData = null) =>
            Send("store_item_click", eventData, ("type", storeType), ("item_id", itemId), ("item_name", itemName));

        public static AnalyticsResult GameStart(IDictionary<string, object> eventData = null) => Send("game_start", eventData);

        public static AnalyticsResult GameOver(string levelName = null, IDictionary<string, object> eventData = null) =>
            Send("game_over", eventData, ("level_name", levelName));

        public static AnalyticsResult ItemAcquired(AcquisitionType currencyType, string transactionContext, float amount,
            string itemId, float balance, IDictionary<string, object> eventData = null) =>
            Item("item_acquired", currencyType, transactionContext, amount, itemId, balance, eventData);

        public static AnalyticsResult ItemSpent(AcquisitionType currencyType, string transactionContext, float amount,
            string itemId, float balance, IDictionary<string, object> eventData = null) =>
            Item("item_spent", currencyType, transactionContext, amount, itemId, balance, eventData);

        private static AnalyticsResult Item(string name, AcquisitionType type, string context, float amount, string itemId,
            float balance, IDictionary<string, object> eventData) =>
            Send(name, eventData, ("currency_type", type), ("transaction_context", context), ("amount", amount),
                ("item_id", itemId), ("balance", balance));
    }
}
