/*
 * Wraps the Firebase Realtime Database for player data under a Users node and scores under a
 * LeaderBoard node, held as two static references. Init picks the database URL and builds both
 * references. Every other method calls CheckInit first, so Init need not be called beforehand.
 * Writes are started per user id, as raw JSON or single values, and are not awaited; the two reads
 * hand the finished task to the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase;
using Firebase.Database;
using Firebase.Unity.Editor;

namespace Services.Firebase
{
    public static class FirebaseDatabaseManager
    {
        public static bool IsInitialized;
        static DataSnapshot _snapshot;
        private static DatabaseReference _usersReference;
        private static DatabaseReference _leaderBoardReference;

        /// <summary>
        /// The fixed URL is set first and is then replaced by the one from the app options when
        /// that is set, so the options win. IsInitialized becomes true only after both references
        /// exist.
        /// </summary>
        public static void Init()
        {
            var app = FirebaseApp.DefaultInstance;
            FirebaseEditorExtensions.SetEditorDatabaseUrl(app, "https://game-database.example/");
            if (app.Options.DatabaseUrl != null)
                FirebaseEditorExtensions.SetEditorDatabaseUrl(app, app.Options.DatabaseUrl);
            _usersReference = FirebaseDatabase.DefaultInstance.GetReference("Users");
            _leaderBoardReference = FirebaseDatabase.DefaultInstance.GetReference("LeaderBoard");
            IsInitialized = true;
        }

        public static void UpdateAchievements(string userId, string data)
        {
            CheckInit();
            _usersReference.Child(userId).Child("Achievements").SetRawJsonValueAsync(data);
        }

        /// <summary>
        /// Writes the one child chosen by field. A PlayerFields value with no case writes nothing,
        /// but a given time is still saved. For Cars, value has to be a List&lt;int&gt;: [2, 0, 5]
        /// becomes children "0"=2, "1"=0, "2"=5, merged into Cars, so indices beyond the list keep
        /// their old values.
        /// </summary>
        public static void OnUpdate(string userId, PlayerFields field, object value, object time = null)
        {
            CheckInit();
            switch (field)
            {
                case PlayerFields.Coins:
                    _usersReference.Child(userId).Child("Coins").SetValueAsync(value);
                    break;
                case PlayerFields.LeaderBoard:
                    _usersReference.Child(userId).Child("HighScore").SetValueAsync(value);
                    break;
                case PlayerFields.Cars:
                    var cars = value as List<int>;
                    var childUpdates = new Dictionary<string, object>();
                    for (var i = 0; i < cars.Count; i++)
                    {
                        childUpdates.Add(i.ToString(), cars[i]);
                    }
                    _usersReference.Child(userId).Child("Cars").UpdateChildrenAsync(childUpdates);
                    break;
                case PlayerFields.Token:
                    _usersReference.Child(userId).Child("Token").SetValueAsync(value);
                    break;
            }

            if (time != null)
            {
                _usersReference.Child(userId).Child("LastSaveTime").SetValueAsync(time);
            }
        }

        /// <summary>
        /// A null or empty name returns before CheckInit, so nothing is written or initialized.
        /// </summary>
        public static void UpdateLeaderBoard(string userName, string value)
        {
            if (String.IsNullOrEmpty(userName))
            {
                return;
            }
            CheckInit();
            _leaderBoardReference?.Child(userName).SetRawJsonValueAsync(value);
        }

        public static void GetLeaderBoard(Action<Task<DataSnapshot>> onDataDownloaded)
        {
            CheckInit();
            // The callback runs as a continuation of the finished task, faulted or canceled ones
            // included, so it has to check the task state itself.
            _leaderBoardReference?.OrderByValue().GetValueAsync().ContinueWith(onDataDownloaded);
        }

        public static void GetLastSave(string userId, Action<Task<DataSnapshot>> onDataDownloaded)
        {
            CheckInit();
            _usersReference?.Child(userId).GetValueAsync().ContinueWith(onDataDownloaded);
        }

        public static void RegisterNewUser(string userId, string data)
        {
            CheckInit();
            _usersReference?.Child(userId).SetRawJsonValueAsync(data);
        }

        /// <summary>
        /// Runs Init again whenever either reference is still null, which also covers the first
        /// call.
        /// </summary>
        static void CheckInit()
        {
            if (_usersReference == null || _leaderBoardReference == null)
            {
                Init();
            }
        }
    }
}
