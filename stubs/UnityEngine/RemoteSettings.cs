// Stand-in for the game engine's remote settings (UnityEngine.RemoteSettings). The "server" is
// device.json "remoteSettings". A fetch completes on the first frame after the first subscriber, and
// again after each ForceUpdate. The copy last delivered is kept in remotesettings.json in the data
// folder: it gives the values before a fetch and when there is no network (then Completed says
// wasUpdatedFromServer=false, settingsChanged=false); settingsChanged says a fetch differs from it.
using System;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        private static Action<bool, bool, int> _completed;
        private static bool _subscribed, _pending;
        private static JsonObject _values;

        public static event Action<bool, bool, int> Completed
        {
            add { _completed += value; if (!_subscribed) { _subscribed = true; ForceUpdate(); } }
            remove => _completed -= value;
        }

        private const string KeptFile = "remotesettings.json";

        private static JsonObject Kept => Stubs.Device.Load(KeptFile)?.AsObject() ?? new JsonObject();

        private static JsonObject Values => _values ??= Kept;

        private static double? Number(string key) =>
            Values[key] is JsonValue v && v.TryGetValue(out double d) ? d : null;

        public static int GetInt(string key, int defaultValue) => Number(key) is double d ? (int)d : defaultValue;

        public static float GetFloat(string key, float defaultValue) => Number(key) is double d ? (float)d : defaultValue;

        public static int GetCount() => Values.Count;

        public static void ForceUpdate()
        {
            if (_pending) return;
            _pending = true;
            Engine.NextFrame(Fetch);
        }

        private static void Fetch()
        {
            _pending = false;
            var kept = Kept;
            var online = Stubs.Device.NetworkReachable;
            var changed = false;
            if (online)
            {
                var fetched = Stubs.Device.Settings["remoteSettings"]?.DeepClone() as JsonObject ?? new JsonObject();
                changed = !JsonNode.DeepEquals(fetched, kept);
                Stubs.Device.Save(KeptFile, fetched);
                _values = fetched;
            }
            else _values = kept;
            _completed?.Invoke(online, changed, online ? 200 : 0);
        }

        /// <summary>A new run of the engine: no subscribers, nothing fetched yet.</summary>
        internal static void Reset()
        {
            _completed = null;
            _subscribed = _pending = false;
            _values = null;
        }
    }
}
