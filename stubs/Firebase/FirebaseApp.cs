// Stand-in for the Firebase app core (Firebase, Firebase.Unity.Editor): the default app, its options and
// the dependency check, which reports the Play services code of device.json ("playServices": 0 available,
// 1 missing, 2 update required, 3 disabled, 9 invalid, 18 updating) and cannot fix it. DataFile holds the one lock under
// which the Firebase stand-ins keep their files in the data folder (database.json, auth.json,
// messaging.json, through Stubs.Device): read on each operation, written whole after each change.
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavailableMissing, UnavailableUpdating, UnavailableUpdaterequired, UnavailableOther }

    public class AppOptions
    {
        public string DatabaseUrl { get; set; }
    }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        public AppOptions Options { get; } = new AppOptions();

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            switch (Stubs.Device.Settings["playServices"]?.GetValue<int>() ?? 0)
            {
                case 0: return Task.FromResult(DependencyStatus.Available);
                case 1: return Task.FromResult(DependencyStatus.UnavailableMissing);
                case 2: return Task.FromResult(DependencyStatus.UnavailableUpdaterequired);
                case 3: return Task.FromResult(DependencyStatus.UnavailableDisabled);
                case 9: return Task.FromResult(DependencyStatus.UnavailableInvalid);
                case 18: return Task.FromResult(DependencyStatus.UnavailableUpdating);
                default: return Task.FromResult(DependencyStatus.UnavailableOther);
            }
        }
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
