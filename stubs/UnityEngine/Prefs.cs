// Stand-in for the game engine's PlayerPrefs (kept in playerprefs.json of the data folder: a flat JSON
// object, whole numbers are ints, numbers with a '.' or exponent are floats, strings are strings) and
// JsonUtility (System.Text.Json over public and [SerializeField] fields, enums as numbers).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string File = "playerprefs.json";
        private static readonly object gate = new object();
        private static Dictionary<string, object> values;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                var kept = Stubs.Device.Load(File);
                if (kept == null) return values;
                foreach (var (key, node) in kept.AsObject())
                {
                    var v = node.AsValue();
                    if (v.GetValueKind() == JsonValueKind.String) values[key] = v.GetValue<string>();
                    else if (v.ToJsonString().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && v.TryGetValue<int>(out var i)) values[key] = i;
                    else values[key] = v.GetValue<float>();
                }
                return values;
            }
        }

        private static T Get<T>(string key, T fallback)
        {
            lock (gate) return Values.TryGetValue(key, out var v) && v is T t ? t : fallback;
        }

        private static void Set(string key, object value)
        {
            lock (gate) Values[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static bool HasKey(string key)
        {
            lock (gate) return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            lock (gate) Values.Remove(key);
        }

        public static void Save()
        {
            lock (gate)
            {
                if (values == null) return;
                var o = new JsonObject();
                foreach (var (k, v) in values)
                    o[k] = v is float f ? Float(f) : v is int i ? JsonValue.Create(i) : JsonValue.Create((string)v);
                Stubs.Device.Save(File, o);
            }
        }

        // A float always keeps a '.' or an exponent, so that it reads back as a float.
        private static JsonNode Float(float f)
        {
            var s = f.ToString("R", CultureInfo.InvariantCulture);
            return JsonNode.Parse(s.IndexOfAny(new[] { '.', 'E' }) < 0 ? s + ".0" : s);
        }

        internal static void Unload()
        {
            lock (gate) values = null;
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
        };

        // An object's fields make a JSON object (handed on to System.Text.Json); as in the engine, a
        // top-level array, list or plain value gives "{}".
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            return options.GetTypeInfo(obj.GetType()).Kind == JsonTypeInfoKind.Object ? JsonSerializer.Serialize(obj, obj.GetType(), options) : "{}";
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            if (options.GetTypeInfo(typeof(T)).Kind != JsonTypeInfoKind.Object) throw new ArgumentException("JSON must represent an object type.");
            return JsonSerializer.Deserialize<T>(json, options);
        }

        // The engine's serializer sees fields only: public ones and [SerializeField] ones, never
        // properties, [NonSerialized] fields, fields of types it cannot serialize
        // (dictionaries, classes without [Serializable]) or engine object references.
        private static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (var i = info.Properties.Count - 1; i >= 0; i--)
                if (!(info.Properties[i].AttributeProvider is FieldInfo f) || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Object).IsAssignableFrom(f.FieldType) || !Cloner.Serializable(f.FieldType))
                    info.Properties.RemoveAt(i);
            for (var t = info.Type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = f.GetValue;
                    p.Set = f.SetValue;
                    info.Properties.Add(p);
                }
        }
    }
}
