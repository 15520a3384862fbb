// Stand-in for the phone itself: the data folder ($GAME_DATA, default ./gamedata) where the other
// stand-ins keep their files, and the device settings file in it (device.json): network reachable or
// not, system language, country, screen, Play Games account, Facebook account and friends, remote
// settings, requests that fail. Every stand-in reads the device, and reads and writes its JSON files,
// through this class.
using System;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Stubs
{
    public static class Device
    {
        private static JsonObject _settings;

        /// <summary>How the stand-ins write JSON: text as it is, not escaped to ASCII.</summary>
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private static string DataFolder
        {
            get
            {
                var folder = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? "gamedata");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        private static string FileOf(string name) => Path.Combine(DataFolder, name);

        /// <summary>A JSON file of the data folder; null when there is none.</summary>
        internal static JsonNode Load(string name)
        {
            var file = FileOf(name);
            return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : null;
        }

        /// <summary>Writes a JSON file of the data folder whole: a temporary file renamed over it, so another
        /// process never reads half a file.</summary>
        internal static void Save(string name, JsonNode node)
        {
            var file = FileOf(name);
            var temp = file + "." + Environment.ProcessId + ".tmp";
            File.WriteAllText(temp, node?.ToJsonString(Json) ?? "null");
            File.Move(temp, file, true);
        }

        /// <summary>device.json, read once per process; a missing file is an empty device.</summary>
        public static JsonObject Settings => _settings ??= Load("device.json")?.AsObject() ?? new JsonObject();

        public static bool NetworkReachable => Settings["network"]?.GetValue<bool>() ?? true;

        public static string Language => Settings["language"]?.GetValue<string>() ?? "English";

        public static string Country => Settings["country"]?.GetValue<string>() ?? "US";

        /// <summary>How a request to this address goes wrong by the "requests" setting (address parts to
        /// "error" or "never"): "error" fails it, "never" leaves it unanswered; null answers it.</summary>
        public static string RequestFault(string address) =>
            (Settings["requests"] as JsonObject)?.FirstOrDefault(p => address.Contains(p.Key)).Value?.GetValue<string>();

        /// <summary>An account object ("playGames", "facebook") or null when none is set.</summary>
        public static JsonObject Account(string name) => Settings[name] as JsonObject;
    }
}
