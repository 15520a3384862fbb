// Stand-in for the game engine's scene management: scenes are build callbacks that the host
// registers by name and build index; a load is applied at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
        private static Scene active;
        private static (string name, AsyncOperation op)? pending;

        /// <summary>Host side: makes a scene loadable by name and build index.</summary>
        public static void RegisterScene(string name, int buildIndex, Action build) => scenes[name] = (buildIndex, build);

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => Queue(sceneName);

        public static void LoadScene(int sceneBuildIndex) => Queue(NameOf(sceneBuildIndex));

        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(sceneName);

        private static string NameOf(int index)
        {
            foreach (var s in scenes) if (s.Value.index == index) return s.Key;
            return "#" + index;
        }

        private static AsyncOperation Queue(string name)
        {
            if (name == null || !scenes.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            pending = (name, op);
            return op;
        }

        internal static void ApplyPending()
        {
            if (pending is not (string name, AsyncOperation op)) return;
            if (!op.allowSceneActivation) return;
            pending = null;
            active = new Scene { name = name };
            Engine.BuildScene(scenes[name].build);
            op.isDone = true;
        }

        internal static void Reset()
        {
            pending = null;
            active = default;
        }
    }
}
