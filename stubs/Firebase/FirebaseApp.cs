// Stand-in for the Firebase app core (Firebase, Firebase.Unity.Editor): the default app, its options and
// the dependency check, which always finds the services available. DataFile holds the one lock under
// which the Firebase stand-ins keep their files in the data folder (database.json, auth.json,
// messaging.json, through Stubs.Device): read on each operation, written whole after each change.
using System;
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
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) => app.Options.DatabaseUrl = url;
    }
}
