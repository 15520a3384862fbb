// Stand-in for the Firebase Realtime Database (Firebase.Database): a JSON tree kept in database.json in
// the data folder. Writes are applied to the file at once (the real SDK syncs them later, also offline);
// reads fail while the device has no network, and the device's "requests" setting may fail a read of a
// path or leave it unanswered. Arrays are stored as children keyed 0..n-1 and read back as lists; null
// values and empty nodes are removed, as the server does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public class DatabaseException : Exception
    {
        public DatabaseException(string message) : base(message) { }
    }

    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

        public DatabaseReference GetReference(string path) => new DatabaseReference(Tree.Split(path));
    }

    public class Query
    {
        internal readonly string[] Path;
        private readonly bool _byValue;

        internal Query(string[] path, bool byValue) { Path = path; _byValue = byValue; }

        public Query OrderByValue() => new Query(Path, true);

        public Task<DataSnapshot> GetValueAsync()
        {
            var fault = Stubs.Device.RequestFault(string.Join("/", Path));
            if (fault == "never") return new TaskCompletionSource<DataSnapshot>().Task;
            if (!Stubs.Device.NetworkReachable || fault == "error")
                return Task.FromException<DataSnapshot>(new DatabaseException("Unable to reach the database: the network is unreachable."));
            var node = Tree.Read(Path);
            if (_byValue && node is JsonObject children)
                node = new JsonObject(children.OrderBy(c => c, Comparer<KeyValuePair<string, JsonNode>>.Create(Tree.CompareByValue))
                    .Select(c => KeyValuePair.Create(c.Key, c.Value?.DeepClone())).ToList());
            return Task.FromResult(new DataSnapshot(node));
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(string[] path) : base(path, false) { }

        public DatabaseReference Child(string path) => new DatabaseReference(Path.Concat(Tree.Split(path)).ToArray());

        public Task SetValueAsync(object value) => Tree.Write((Path, Tree.ToNode(value)));

        public Task SetRawJsonValueAsync(string json)
        {
            JsonNode node;
            try { node = JsonNode.Parse(json); }
            catch (JsonException e) { throw new DatabaseException("Invalid JSON: " + e.Message); }
            return Tree.Write((Path, node));
        }

        public Task UpdateChildrenAsync(IDictionary<string, object> update)
        {
            // The changes are applied one after another, so if one key's path lies under
            // another's, the later one wins. The real SDK rejects an update in which one key's
            // path is an ancestor of another's.
            return Tree.Write(update.Select(u => (Path.Concat(Tree.Split(u.Key)).ToArray(), Tree.ToNode(u.Value))).ToArray());
        }
    }

    public class DataSnapshot
    {
        private readonly JsonNode _node;

        internal DataSnapshot(JsonNode node) { _node = node; }

        public object Value => Tree.ToValue(_node);

        /// <summary>
        /// useExportFormat is ignored and the plain Value comes back, whereas the real SDK with
        /// true also returns the priority information stored with the data.
        /// </summary>
        public object GetValue(bool useExportFormat) => Value;

        public string GetRawJsonValue() => _node == null ? null : JsonSerializer.Serialize(Value, Stubs.Device.Json);

        public DataSnapshot Child(string path)
        {
            var node = _node;
            foreach (var part in Tree.Split(path))
                node = (node as JsonObject)?[part];
            return new DataSnapshot(node);
        }
    }

    internal static class Tree
    {
        private const string File = "database.json";

        internal static string[] Split(string path)
        {
            var parts = (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Any(p => p.IndexOfAny(".#$[]".ToCharArray()) >= 0))
                throw new DatabaseException("Invalid path '" + path + "': keys may not contain '.', '#', '$', '[' or ']'.");
            return parts;
        }

        internal static JsonNode Read(string[] path)
        {
            lock (Firebase.DataFile.Gate)
            {
                var node = Stubs.Device.Load(File);
                foreach (var key in path)
                    node = (node as JsonObject)?[key];
                return node;
            }
        }

        internal static Task Write(params (string[] path, JsonNode value)[] changes)
        {
            changes = changes.Select(c => (c.path, Normalize(c.value))).ToArray();
            lock (Firebase.DataFile.Gate)
            {
                var root = Stubs.Device.Load(File);
                foreach (var (path, value) in changes)
                    root = Put(root, path, 0, value);
                Stubs.Device.Save(File, root);
            }
            return Task.CompletedTask;
        }

        /// <summary>Sets path[i..] under node to value; returns the new node (null when it became empty).</summary>
        private static JsonNode Put(JsonNode node, string[] path, int i, JsonNode value)
        {
            if (i == path.Length) return value;
            if (!(node is JsonObject children))
            {
                if (value == null) return node;
                children = new JsonObject();
            }
            var child = children[path[i]];
            var result = Put(child, path, i + 1, value);
            if (result == null) children.Remove(path[i]);
            else if (!ReferenceEquals(result, child)) children[path[i]] = result;
            return children.Count == 0 ? null : children;
        }

        /// <summary>A detached copy in stored form: arrays become index-keyed children, nulls and empty nodes go.</summary>
        private static JsonNode Normalize(JsonNode node)
        {
            IEnumerable<KeyValuePair<string, JsonNode>> children;
            if (node is JsonArray array) children = array.Select((c, i) => KeyValuePair.Create(i.ToString(), c));
            else if (node is JsonObject obj) children = obj;
            else return node?.DeepClone();
            var result = new JsonObject();
            foreach (var child in children)
            {
                Split(child.Key);
                var value = Normalize(child.Value);
                if (value != null) result[child.Key] = value;
            }
            return result.Count == 0 ? null : result;
        }

        internal static JsonNode ToNode(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case int _: case long _: case short _: case byte _: case sbyte _: case uint _: case ushort _:
                    return JsonValue.Create(Convert.ToInt64(value));
                case float _: case double _: case decimal _: case ulong _:
                    return JsonValue.Create(Convert.ToDouble(value));
                case IDictionary map:
                    var obj = new JsonObject();
                    foreach (DictionaryEntry entry in map) obj[entry.Key.ToString()] = ToNode(entry.Value);
                    return obj;
                case IEnumerable list:
                    return new JsonArray(list.Cast<object>().Select(ToNode).ToArray());
                default: throw new DatabaseException("Cannot store a value of type " + value.GetType().FullName + ".");
            }
        }

        internal static object ToValue(JsonNode node)
        {
            switch (node)
            {
                case null: return null;
                case JsonObject obj:
                    if (obj.All(c => int.TryParse(c.Key, out var i) && i >= 0 && i < obj.Count && i.ToString() == c.Key))
                    {
                        var list = new object[obj.Count];
                        foreach (var c in obj) list[int.Parse(c.Key)] = ToValue(c.Value);
                        return list.ToList();
                    }
                    var map = new Dictionary<string, object>();
                    foreach (var c in obj) map[c.Key] = ToValue(c.Value);
                    return map;
                default:
                    var value = node.AsValue();
                    switch (value.GetValueKind())
                    {
                        case JsonValueKind.String: return value.GetValue<string>();
                        case JsonValueKind.True: return true;
                        case JsonValueKind.False: return false;
                        case JsonValueKind.Number:
                            if (value.TryGetValue<long>(out var whole)) return whole;
                            var d = value.GetValue<double>();
                            return d == Math.Floor(d) && Math.Abs(d) < 9e18 ? (object)(long)d : d;
                        default: return null;
                    }
            }
        }

        /// <summary>The server's order by value: null, false, true, numbers, strings, then objects; ties by key.</summary>
        internal static int CompareByValue(KeyValuePair<string, JsonNode> a, KeyValuePair<string, JsonNode> b)
        {
            int rank(JsonNode n) => n is JsonObject ? 5 : n == null ? 0 : n.GetValueKind() switch
            {
                JsonValueKind.False => 1, JsonValueKind.True => 2, JsonValueKind.Number => 3, JsonValueKind.String => 4, _ => 0
            };
            var ra = rank(a.Value);
            var order = ra.CompareTo(rank(b.Value));
            if (order == 0 && ra == 3) order = a.Value.GetValue<double>().CompareTo(b.Value.GetValue<double>());
            if (order == 0 && ra == 4) order = string.CompareOrdinal(a.Value.GetValue<string>(), b.Value.GetValue<string>());
            if (order != 0) return order;
            var ia = int.TryParse(a.Key, out var na);
            var ib = int.TryParse(b.Key, out var nb);
            return ia && ib ? na.CompareTo(nb) : ia != ib ? (ia ? -1 : 1) : string.CompareOrdinal(a.Key, b.Key);
        }
    }
}
