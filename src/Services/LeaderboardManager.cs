/*
 * Keeps a cached copy of the database leaderboard as a dictionary ordered by descending high
 * score. GetLeaderBoard serves the cache for two minutes after each download. Otherwise it runs
 * Download, which asks FirebaseDatabaseManager for the data and waits for the flag that
 * OnReceiveLeaderBoard sets when the task ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Database;
using MiniJSON;
using Services.Firebase;
using UnityEngine;

namespace Services
{
    public class LeaderboardManager : MonoBehaviour
    {
        public static LeaderboardManager Instance;

        private DateTime _nextCheck;
        public Dictionary<string, object> LeaderBoard;
        string _currentLeaderBoard;
        private bool _downloaded;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }

            if (!GameManager.OfflineMode)
            {
                GetLeaderBoard(null);
            }
        }

        private System.Collections.IEnumerator Download()
        {
            _downloaded = false;
            FirebaseDatabaseManager.GetLeaderBoard(OnReceiveLeaderBoard);
            yield return new WaitUntil(() => _downloaded);
            // The two-minute window starts when a download ends, failed or empty ones included, so
            // a failure is not retried at once.
            _nextCheck = DateTime.UtcNow.AddMinutes(2);
            // An empty or failed download keeps the previous LeaderBoard, or an empty one when there was none.
            if (string.IsNullOrEmpty(_currentLeaderBoard))
            {
                Debug.LogWarning("Empty Leaderboard");
                LeaderBoard ??= new Dictionary<string, object>();
                yield break;
            }
            LeaderBoard = Json.Deserialize(_currentLeaderBoard) as Dictionary<string,object>;
            // Each entry has to be an object holding a HighScore number. For example, a with 5 and
            // b with 12 are rebuilt in the order b, then a.
            LeaderBoard = LeaderBoard?.OrderByDescending(x => long.Parse(((Dictionary<string, object>) x.Value)["HighScore"].ToString())).ToDictionary(x => x.Key, x => x.Value);
        }

        public void GetLeaderBoard(Action onComplete)
        {
            // _nextCheck starts at DateTime.MinValue, so the first call always downloads.
            if (LeaderBoard != null && DateTime.UtcNow < _nextCheck)
            {
                onComplete?.Invoke();
                return;
            }
            StartCoroutine(DownloadLeaderBoard(onComplete));
        }

        /// <summary>
        /// Returns the zero-based index of userName in the order LeaderBoard enumerates, or -1 when
        /// it is absent. After a download, 0 is the entry with the top score.
        /// </summary>
        public int GetPlayerPosition(string userName)
        {
            var position = 0;
            foreach (var user in LeaderBoard)
            {
                if (user.Key == userName)
                {
                    return position;
                }
                position++;
            }

            return -1;
        }

        System.Collections.IEnumerator DownloadLeaderBoard(Action onComplete)
        {
            yield return StartCoroutine(Download());
            onComplete?.Invoke();
        }

        public void OnReceiveLeaderBoard(Task<DataSnapshot> result)
        {
            // Only a completed task with a non-null value replaces the stored JSON. The flag is
            // set in every case, so the waiting coroutine always resumes.
            if (!result.IsFaulted && !result.IsCanceled && result.Result?.Value != null)
            {
                _currentLeaderBoard = result.Result.GetRawJsonValue();
            }
            _downloaded = true;
        }
    }
}
