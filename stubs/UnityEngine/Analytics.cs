// Stand-in for the game engine's analytics (UnityEngine.Analytics): each event writes one line,
// `[Analytics] <event> key=value ...`, and is accepted (AnalyticsResult.Ok).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }
    public enum ScreenName { MainMenu, Settings, Inventory, Leaderboard }
    public enum AuthorizationNetwork { Internal, Facebook }
    public enum AcquisitionType { Soft }
    public enum AdvertisingNetwork { AdMob, UnityAds }
    public enum StoreType { Premium }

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

        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData) =>
            Send(customEventName, eventData);

        public static AnalyticsResult ScreenVisit(ScreenName screenName, IDictionary<string, object> eventData = null) =>
            ScreenVisit(screenName.ToString(), eventData);

        public static AnalyticsResult ScreenVisit(string screenName, IDictionary<string, object> eventData = null) =>
            Send("screen_visit", eventData, ("screen_name", screenName));

        public static AnalyticsResult TutorialStart(string tutorialId) =>
            Send("tutorial_start", null, ("tutorial_id", tutorialId));

        public static AnalyticsResult TutorialStep(int stepIndex, string tutorialId) =>
            Send("tutorial_step", null, ("step_index", stepIndex), ("tutorial_id", tutorialId));

        public static AnalyticsResult TutorialComplete(string tutorialId) =>
            Send("tutorial_complete", null, ("tutorial_id", tutorialId));

        public static AnalyticsResult UserSignup(AuthorizationNetwork authorizationNetwork) =>
            Send("user_signup", null, ("authorization_network", authorizationNetwork));

        public static AnalyticsResult AdOffer(bool rewarded, AdvertisingNetwork network) =>
            Send("ad_offer", null, ("rewarded", rewarded), ("network", network));

        public static AnalyticsResult StoreItemClick(StoreType storeType, string itemId) =>
            Send("store_item_click", null, ("type", storeType), ("item_id", itemId));

        public static AnalyticsResult GameStart() => Send("game_start", null);

        public static AnalyticsResult GameOver() => Send("game_over", null);

        public static AnalyticsResult ItemAcquired(AcquisitionType currencyType, string transactionContext, float amount,
            string itemId, float balance) =>
            Item("item_acquired", currencyType, transactionContext, amount, itemId, balance);

        public static AnalyticsResult ItemSpent(AcquisitionType currencyType, string transactionContext, float amount,
            string itemId, float balance) =>
            Item("item_spent", currencyType, transactionContext, amount, itemId, balance);

        private static AnalyticsResult Item(string name, AcquisitionType type, string context, float amount, string itemId,
            float balance) =>
            Send(name, null, ("currency_type", type), ("transaction_context", context), ("amount", amount),
                ("item_id", itemId), ("balance", balance));
    }
}
