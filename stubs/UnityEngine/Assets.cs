// Stand-in for the game engine's asset loading (TextAsset, Resources, AssetBundle). Resources.Load
// finds what the host registered (Resources.Register), else a TextAsset read from the folder
// Resources/ next to the running program (path + .json/.txt/.bytes). An AssetBundle is a folder (or
// one file); LoadAsset(name) gives a TextAsset of the file named so (extension aside).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text) => this.text = text;

        internal static TextAsset Read(string file, string name) => new TextAsset(File.ReadAllText(file)) { name = name };
    }

    public static class Resources
    {
        private static readonly string[] Extensions = { ".json", ".txt", ".bytes" };
        private static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) => Assets[path] = asset;

        public static T Load<T>(string path) where T : Object
        {
            if (!Assets.TryGetValue(path, out var asset))
            {
                var file = Extensions.Select(e => Path.Combine(AppContext.BaseDirectory, "Resources", path + e))
                    .FirstOrDefault(File.Exists);
                if (file == null) return null;
                Assets[path] = asset = TextAsset.Read(file, Path.GetFileName(path));
            }
            return asset as T;
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    public class AssetBundle : Object
    {
        private string[] _files;

        public static AssetBundle LoadFromFile(string path)
        {
            var files = Directory.Exists(path) ? Directory.GetFiles(path) : File.Exists(path) ? new[] { path } : null;
            if (files == null) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return new AssetBundle { _files = files, name = Path.GetFileName(path) };
        }

        public Object LoadAsset(string name)
        {
            var file = _files.FirstOrDefault(f =>
                string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
            return file == null ? null : TextAsset.Read(file, name);
        }
    }
}
