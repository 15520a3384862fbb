/*
 * Serializable player save record that JsonUtility turns into the JSON kept in PlayerPrefs and
 * sent to Firebase. The constructor builds a new player's starting data: three car entries, three
 * power-ups at step 0, and the achievement list from AchievementManager's default data. Resolve
 * fills in empty power-up or achievement lists in data loaded from JSON. Because this is a struct,
 * its methods change the instance they are called on: calls on the static PlayerProfile.Player
 * field update the shared profile, while calls on a copy do not.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Services;
using UnityEngine;
using Utilities.Achievements;
using PowerUps;
using Object = UnityEngine.Object;

namespace Utilities.Profile
{
    [Serializable]
    public struct PlayerData
    {
        public string UserId;
        public string UserName;
        public string FacebookId;
        public int Coins;
        public long HighScore;
        public List<int> Cars;
        public List<PowerUpSave> PowerUps;
        public List<PlayerAchievement> Achievements;

        /// <summary>
        /// Stored as a UTC time formatted with the invariant culture, so PlayerResolver can parse
        /// it back the same way on any device and compare local and cloud saves.
        /// </summary>
        public string LastSaveTime;

        public PlayerData(string userId, string userName)
        {
            UserId = userId;
            UserName = userName;
            FacebookId = "";
            Coins = 0;
            HighScore = 0;
            // The capacity comes from GameSettings.CarAmount, but exactly three entries are added;
            // each entry is compared against SkinState values, e.g. by
            // PlayerProfile.GetSelectedCarIndex.
            Cars = new List<int>(GameSettings.CarAmount) {2, 0, 0};
            LastSaveTime = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture);
            PowerUps = new List<PowerUpSave>()
            {
                new PowerUpSave()
                {
                    Id = (int)PowerUpId.Hulk,
                    Step = 0
                },
                new PowerUpSave()
                {
                    Id = (int)PowerUpId.Magnet,
                    Step = 0
                },
                new PowerUpSave()
                {
                    Id = (int)PowerUpId.Airplane,
                    Step = 0
                }
            };
            
            AchievementManager achievementManager = null;
            // AchievementManager.Instance is used only once the manager is initialized; before
            // that, the scene object is looked up directly, which needs one to exist in the loaded
            // scene.
            if (!AchievementManager.IsInitialized)
            {
                achievementManager = Object.FindObjectOfType<AchievementManager>();
            }
            else
            {
                achievementManager = AchievementManager.Instance;
            }
            Achievements = new List<PlayerAchievement>();
            Achievements = achievementManager.DefaultDataAndroid.Data.ToPlayerAchievements().ToList();
        }

        public void Resolve()
        {
            if (PowerUps.Count == 0)
            {
                PowerUps = new List<PowerUpSave>()
                {
                    new PowerUpSave()
                    {
                        Id = (int)PowerUpId.Hulk,
                        Step = 0
                    },
                    new PowerUpSave()
                    {
                        Id = (int)PowerUpId.Magnet,
                        Step = 0
                    },
                    new PowerUpSave()
                    {
                        Id = (int)PowerUpId.Airplane,
                        Step = 0
                    }
                };
            }
            
            
            // A loaded save without achievements gets the full default list; a save with any
            // entries keeps them as they are and gets no new defaults.
            if (Achievements.Count == 0)
            {
                AchievementManager achievementManager = null;
                if (!AchievementManager.IsInitialized)
                {
                    achievementManager = Object.FindObjectOfType<AchievementManager>();
                }
                else
                {
                    achievementManager = AchievementManager.Instance;
                }
            
                Achievements = achievementManager.DefaultDataAndroid.Data.ToPlayerAchievements().ToList();
            }
        }

        public void ConnectFacebook(string id)
        {
            // Each call reports a Facebook signup to Unity Analytics before storing the id.
            UnityEngine.Analytics.AnalyticsEvent.UserSignup(UnityEngine.Analytics.AuthorizationNetwork.Facebook);
            FacebookId = id;
        }
    }
}
