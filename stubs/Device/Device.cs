// Stand-in for the phone itself: the data folder ($GAME_DATA, default ./gamedata) where the other
// stand-ins keep their files, and the device settings file in it (device.json): network reachable or
// not, system language, country, screen, Play Games account, Facebook account and friends, remote
// settings. Every stand-in reads the device through this class.
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace Stubs
{
    public static class Device
    {
        private static JsonObject _settings;

        public static string DataFolder
        {
            get
            {
                var folder = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? "gamedata");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static string FileOf(string name) => Path.Combine(DataFolder, name);

        /// <summary>device.json, read once per process; a missing file is an empty device.</summary>
        public static JsonObject Settings
        {
            get
            {
                if (_settings == null)
                {
                    var file = FileOf("device.json");
                    _settings = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
                }
                return _settings;
            }
        }

        public static bool NetworkReachable => Settings["network"]?.GetValue<bool>() ?? true;

        public static string Language => Settings["language"]?.GetValue<string>() ?? "English";

        public static string Country => Settings["country"]?.GetValue<string>() ?? "US";

        /// <summary>An account object ("playGames", "facebook") or null when none is set.</summary>
        public static JsonObject Account(string name) => Settings[name] as JsonObject;
    }
}
