/*
 * Decides at startup which PlayerData becomes PlayerProfile.Player, and sets IsDone when finished
 * so callers can poll it. Offline, it loads the device JSON or registers a local-only player at
 * once. Online, it starts WaitForCase on the given MonoBehaviour and then the Firebase fetch;
 * OnLastSaveDownloaded stores the snapshot and sets _downloaded, which the coroutine waits on.
 * Case 1 (both copies present, different LastSaveTime) lets the user pick through a popup. Case 2
 * loads the single copy, or the cloud copy when the times match. Case 3 registers a new player.
 */
using System;
using System.Collections;
using System.Globalization;
using Firebase.Database;
using Services.Firebase;
using UI;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Utilities.Profile
{
    public class PlayerResolver
    {
        /// <summary>
        /// Holds -1 until WaitForCase runs; every path there sets 1, 2 or 3.
        /// </summary>
        private static int _onlineCaseCode = -1;
        public static bool IsDone = false;

        private static PlayerData _localPlayerData;
        private static PlayerData _downloadedPlayerData;

        public static string CustomUsername;
        
        /// <summary>
        /// Set only by OnLastSaveDownloaded, after the snapshot field, so the snapshot is in place
        /// when the coroutine resumes.
        /// </summary>
        private static bool _downloaded;
        private static DataSnapshot _downloadedPlayerDataSnapshot;
        
        /// <summary>
        /// Hosts the coroutine, which Unity stops if this object's GameObject is deactivated or
        /// destroyed before IsDone is set.
        /// </summary>
        private static MonoBehaviour _monoBehaviour;

        public static void ConnectFacebook()
        {
            FacebookManager.Auth();
        }
        
        public static void ResolveProfile(MonoBehaviour monoBehaviour, string userid = null, string userName = null)
        {
            _monoBehaviour = monoBehaviour;
            
            // Attached on every call, so a later login through ConnectFacebook can link the
            // account to the profile.
            FacebookManager.OnTokenReceived += OnFacebookConnected;
            if (GameManager.OfflineMode)
            {
                if (PlayerPrefs.HasKey("PlayerData"))
                {
                    PlayerProfile.Player = JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("PlayerData"));
                }
                else
                {
                    RegisterLocalPlayer();
                }
                IsDone = true;
            }
            else
            {
                // The coroutine starts before the fetch, so even a fetch that finishes at once is
                // seen through _downloaded.
                _monoBehaviour.StartCoroutine(WaitForCase(userid, userName));
                FirebaseDatabaseManager.GetLastSave(userid, OnLastSaveDownloaded);
            }
        }

        private static void OnFacebookConnected(object sender, Facebook.Unity.AccessToken e)
        {
            if (e == null)
            {
                return;
            }
            // A token whose id equals the profile's UserId is ignored.
            if (e.UserId == PlayerProfile.Player.UserId)
            {
                return;
            }
                
            PlayerProfile.Player.ConnectFacebook(e.UserId);
            // Save() without LockDevice only uploads, so the JSON is also written to PlayerPrefs
            // to keep the device copy's FacebookId in step.
            PlayerProfile.Save();
            string jsonData = JsonUtility.ToJson(PlayerProfile.Player);
            PlayerPrefs.SetString("PlayerData", jsonData);
        }

        private static IEnumerator WaitForCase(string userId, string username)
        {
            Debug.Log("Wait for DateTime");
            // The wait also ends after failed fetches, since OnLastSaveDownloaded sets the flag on
            // every outcome.
            yield return new WaitUntil(() => _downloaded);
            Debug.Log("Continue...");
            // A failed fetch (null snapshot) and an empty remote node both count as "no cloud
            // data"; with no local data either, a new player is registered, after a failed fetch on
            // the device only, as the session is then offline.
            if ((_downloadedPlayerDataSnapshot == null && !PlayerPrefs.HasKey("PlayerData")) ||
                (_downloadedPlayerDataSnapshot != null && _downloadedPlayerDataSnapshot.Value == null &&
                 !PlayerPrefs.HasKey("PlayerData")))
            {
                _onlineCaseCode = 3;
            }
            else
            {
                Debug.Log("Check with PlayerData");
                if (PlayerPrefs.HasKey("PlayerData"))
                {
                    if (_downloadedPlayerDataSnapshot != null && _downloadedPlayerDataSnapshot.Value != null)
                    {
                        Debug.Log("Check Time");
                        // The cloud LastSaveTime is read as its stored string and parsed with the
                        // invariant culture, matching how PlayerData writes it.
                        DateTime onlineTime = DateTime.Parse(
                            _downloadedPlayerDataSnapshot.Child("LastSaveTime").GetValue(false).ToString(),
                            CultureInfo.InvariantCulture);
                        
                        DateTime localTime = DateTime.Parse(
                            JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("PlayerData")).LastSaveTime,
                            CultureInfo.InvariantCulture);
                        
                        // Any difference counts as a conflict, whichever copy is newer; equal
                        // times lead to case 2, which loads the cloud copy.
                        if (onlineTime != localTime)
                        {
                            _onlineCaseCode = 1;
                        }
                        else
                        {
                            _onlineCaseCode = 2;
                        }
                    }
                    else
                    {
                        // If there is a local copy but no cloud copy, case 2 follows and it
                        // reads the local copy.
                        _onlineCaseCode = 2;
                    }
                }
                else if (_downloadedPlayerDataSnapshot?.Value != null)
                {
                    // With no local copy but cloud data present, case 2 loads the cloud copy.
                    _onlineCaseCode = 2;
                }
            }

            Debug.Log("Case code: " + _onlineCaseCode);
            switch (_onlineCaseCode)
            {
                case 1:
                    _localPlayerData = JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString("PlayerData"));
                    _downloadedPlayerData = JsonUtility.FromJson<PlayerData>(_downloadedPlayerDataSnapshot?.GetRawJsonValue());
                    // Only the cloud copy is resolved here; the local copy is resolved later, and
                    // only if the user keeps it.
                    _downloadedPlayerData.Resolve();
                    // Car counts exclude Closed entries; together with save time and coins they go
                    // into the popup so the user can compare the two saves.
                    int localCarCount = GetCarsCount(_localPlayerData);
                    int onlineCarCount = GetCarsCount(_downloadedPlayerData);
                    DecisionTexts localTexts = new DecisionTexts(_localPlayerData.LastSaveTime, localCarCount.ToString(), _localPlayerData.Coins.ToString());
                    DecisionTexts downloadedTexts = new DecisionTexts(_downloadedPlayerData.LastSaveTime, onlineCarCount.ToString(), _downloadedPlayerData.Coins.ToString());
                    UnityEngine.Object.FindObjectOfType<SetupGame>().ShowPopUp(localTexts, downloadedTexts);
                    // DecisionPopup.IsFirstGame is a nullable flag; the coroutine waits until the
                    // popup sets it to true or false.
                    yield return new WaitUntil(() => DecisionPopup.IsFirstGame != null);

                    if (DecisionPopup.IsFirstGame == true)
                    {
                        // True keeps the device copy and uploads the stored device JSON as the
                        // cloud record; that string is the one read before Resolve ran.
                        PlayerProfile.Player = _localPlayerData;
                        PlayerProfile.Player.Resolve();
                        FirebaseDatabaseManager.RegisterNewUser(userId, PlayerPrefs.GetString("PlayerData"));
                        PlayerPrefs.Save();
                    }
                    else if (DecisionPopup.IsFirstGame == false)
                    {
                        // False takes the cloud copy, clears the StoreSetup key and overwrites the
                        // device JSON with the cloud copy.
                        PlayerPrefs.DeleteKey("StoreSetup");
                        PlayerProfile.Player = _downloadedPlayerData;
                        PlayerPrefs.SetString("PlayerData", JsonUtility.ToJson(PlayerProfile.Player));
                        PlayerPrefs.Save();
                    }
                    break;
                
                case 2:
                    // Uses the cloud JSON whenever the snapshot has a value, and the device JSON
                    // otherwise; Resolve then fills empty lists, and the result replaces the
                    // device copy.
                    PlayerProfile.Player = JsonUtility.FromJson<PlayerData>(_downloadedPlayerDataSnapshot?.Value != null ? _downloadedPlayerDataSnapshot.GetRawJsonValue() : PlayerPrefs.GetString("PlayerData"));
                    PlayerProfile.Player.Resolve();
                    PlayerPrefs.SetString("PlayerData", JsonUtility.ToJson(PlayerProfile.Player));
                    
                    PlayerPrefs.Save();
                    break;
                
                case 3:
                    UnityEngine.Analytics.AnalyticsEvent.UserSignup(UnityEngine.Analytics.AuthorizationNetwork.Internal);
                    if (GameManager.OfflineMode)
                        RegisterLocalPlayer();
                    else
                        RegisterPlayer(userId, username);
                    break;
            }
     
            // Set after every case, including after the popup choice in case 1.
            IsDone = true;
        }

        /// <summary>
        /// Counts entries that are not Closed; e.g. three entries, one of them Closed, give 2.
        /// </summary>
        private static int GetCarsCount(PlayerData data)
        {
            int count = 0;
            for (int i = 0; i < data.Cars.Count; i++)
            {
                if (data.Cars[i] != (int)SkinState.Closed)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Runs when the database fetch finishes; a faulted or cancelled fetch is treated like "no
        /// cloud data" rather than an error that stops startup, and the session goes offline so that
        /// the cloud copy it could not read is not overwritten.
        /// </summary>
        private static void OnLastSaveDownloaded(System.Threading.Tasks.Task<DataSnapshot> task)
        {
            if (task.IsFaulted || task.IsCanceled)
            {
                Debug.LogError("Database Error: " + task.Exception);
                GameManager.OfflineMode = true;
            }
            _downloadedPlayerDataSnapshot = task.IsFaulted || task.IsCanceled ? null : task.Result;
            _downloaded = true;
            Debug.Log("Downloaded...");
        }
        
        private static void RegisterLocalPlayer()
        {
            // A fresh GUID and "Player" plus the current UTC ticks give a new id and name without
            // any server call.
            PlayerProfile.Player = new PlayerData(Guid.NewGuid().ToString(), "Player" + DateTime.UtcNow.Ticks);
            string json = JsonUtility.ToJson(PlayerProfile.Player);
            PlayerPrefs.SetString("PlayerData", json);
            PlayerPrefs.Save();
        }

        private static void RegisterPlayer(string userId, string username)
        {
            PlayerProfile.Player = new PlayerData(userId, username);
            string json = JsonUtility.ToJson(PlayerProfile.Player);
            // Delays the launch ad by AdsTimerWhenRegister days (e.g. 3 days from today), stored
            // as a short date string in the device's culture; StoreController writes the same key
            // using the purchase timer.
            PlayerPrefs.SetString("AvaliableAds", DateTime.Now.AddDays(RemotePlayer.AdsTimerWhenRegister).ToShortDateString());
            PlayerPrefs.SetString("PlayerData", json);
            PlayerPrefs.Save();
            // The local JSON is saved before the upload, so the device keeps the new player even
            // if the upload does not go through.
            FirebaseDatabaseManager.RegisterNewUser(PlayerProfile.Player.UserId, json);
        }
    }
}
