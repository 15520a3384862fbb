// Stand-in for the Firebase app core (Firebase, Firebase.Unity.Editor): the default app, its options and
// the dependency check, which always finds the services available. DataFile is the shared helper with
// which the Firebase stand-ins keep their files in the data folder (database.json, auth.json,
// messaging.json): read on each operation, written whole after each change, under one lock.
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public class AppOptions
    {
        public string DatabaseUrl { get; set; }
    }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        public AppOptions Options { get; } = new AppOptions();

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }

    public class FirebaseException : Exception
    {
        public FirebaseException(string message) : base(message) { }
    }

    internal static class DataFile
    {
        internal static readonly object Gate = new object();
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        internal static JsonNode Load(string name)
        {
            var file = Stubs.Device.FileOf(name);
            return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : null;
        }

        /// <summary>Writes a temporary file and renames it, so another process never reads half a file.</summary>
        internal static void Save(string name, JsonNode node)
        {
            var file = Stubs.Device.FileOf(name);
            var temp = file + "." + Environment.ProcessId + ".tmp";
            File.WriteAllText(temp, node?.ToJsonString(Json) ?? "null");
            File.Move(temp, file, true);
        }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) => app.Options.DatabaseUrl = url;
    }
}
