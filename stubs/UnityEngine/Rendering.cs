// Stand-in for the game engine's rendering side (Screen, Camera, renderers, Animator, ParticleSystem)
// and its art placeholders (Material, Texture2D, Sprite, Font): plain data with a name, nothing drawn.
// The screen comes from device.json "screen" (width, height, safeArea [x, y, w, h]); default 1080x1920.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class Screen
    {
        private static JsonObject Settings => Stubs.Device.Settings["screen"] as JsonObject;
        public static int width => Settings?["width"]?.GetValue<int>() ?? 1080;
        public static int height => Settings?["height"]?.GetValue<int>() ?? 1920;

        public static Rect safeArea => Settings?["safeArea"] is JsonArray a
            ? new Rect((float)a[0], (float)a[1], (float)a[2], (float)a[3])
            : new Rect(0, 0, width, height);
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> Cameras = new List<Camera>();
        public float fieldOfView = 60f;

        public Camera() => Cameras.Add(this);

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                Cameras.RemoveAll(c => c == null);
                return Cameras.Find(c => c.gameObject != null && c.enabled && c.gameObject.activeInHierarchy
                                         && c.CompareTag("MainCamera"));
            }
        }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Material : Object
    {
        public Material(string name) => this.name = name;
    }

    public class Font : Object
    {
        public Font(string name) => this.name = name;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public static Texture2D whiteTexture { get; } = new Texture2D(4, 4) { name = "white" };

        /// <summary>A downloaded picture's placeholder, sized by the url's width= and height= (else 64x64).</summary>
        internal static Texture2D Placeholder(string url, string name)
        {
            int size(string key)
            {
                var m = Regex.Match(url, "[?&]" + key + @"=(\d+)");
                return m.Success ? int.Parse(m.Groups[1].Value) : 64;
            }
            return new Texture2D(size("width"), size("height")) { name = name };
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, name = texture != null ? texture.name : "" };
    }

    /// <summary>Keeps its parameters; a trigger reads as a set bool (GetBool) until nothing consumes it.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _parameters = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name) => _parameters[name] = true;
    }

    /// <summary>Nothing is emitted: Play and Stop change nothing; main reads the duration and start lifetime.</summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private float _duration = 5f;
        [SerializeField] private MinMaxCurve _startLifetime = 5f;

        public MainModule main => new MainModule(this);

        public void Play() { }

        public void Stop() { }

        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) => _system = system;
            public float duration => _system._duration;
            public MinMaxCurve startLifetime => _system._startLifetime;
        }

        public struct MinMaxCurve
        {
            // As in the engine, a constant is kept as the max; the min stays 0.
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }
}
