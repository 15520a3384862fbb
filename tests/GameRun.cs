// Runs the start (host/) as a player would: its own data folder, typed commands, and what it printed.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Tests
{
    public sealed class GameRun
    {
        public string Data { get; } = Directory.CreateTempSubdirectory("runner-").FullName;

        public string Output { get; private set; } = "";

        public GameRun Device(string json)
        {
            File.WriteAllText(Path.Combine(Data, "device.json"), json);
            return this;
        }

        public GameRun Cloud(string json)
        {
            File.WriteAllText(Path.Combine(Data, "database.json"), json);
            return this;
        }

        /// <summary>What the device keeps in PlayerPrefs before the start (an existing player).</summary>
        public GameRun SavedPrefs(string json)
        {
            File.WriteAllText(Path.Combine(Data, "playerprefs.json"), json);
            return this;
        }

        private int? _seed;

        /// <summary>The engine's random seed (GAME_SEED) for a run that needs another layout.</summary>
        public GameRun Seed(int seed)
        {
            _seed = seed;
            return this;
        }

        /// <summary>Starts the game, types the commands and returns everything it printed.</summary>
        public string Play(params string[] commands)
        {
            var host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
            var info = new ProcessStartInfo("dotnet", $"\"{host}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.Environment["GAME_DATA"] = Data;
            if (_seed != null) info.Environment["GAME_SEED"] = _seed.ToString();
            using var process = Process.Start(info);
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            foreach (var command in commands.Append("quit"))
                process.StandardInput.WriteLine(command);
            process.StandardInput.Close();
            if (!process.WaitForExit(180000))
                process.Kill(true);
            Output = output.Result + error.Result;
            return Output;
        }

        /// <summary>The last screen block printed.</summary>
        public string Screen => Screens.LastOrDefault() ?? "";

        public string[] Screens => Regex.Matches(Output, @"== screen\n(.*?)\n==", RegexOptions.Singleline)
            .Select(m => m.Groups[1].Value).ToArray();

        public static string Value(string screen, string key) => Values(screen, key).FirstOrDefault() ?? "";

        /// <summary>Every line of a screen block with this key, in order (popups, leaderboard rows).</summary>
        public static string[] Values(string screen, string key) =>
            Regex.Matches(screen, "^" + Regex.Escape(key) + ": (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value.Trim()).ToArray();

        public string Text(string name) => Value(Screen, "text " + name);

        public string Scene => Value(Screen, "scene");

        public JsonNode Prefs => Json("playerprefs.json");

        public JsonNode Database => Json("database.json");

        /// <summary>The player's profile as the device keeps it.</summary>
        public JsonNode Profile => JsonNode.Parse((string)Prefs["PlayerData"]);

        private JsonNode Json(string file)
        {
            var path = Path.Combine(Data, file);
            return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
        }
    }
}
