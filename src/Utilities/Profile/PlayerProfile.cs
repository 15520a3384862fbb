/*
 * Keeps the one PlayerData of the running game in a static field and persists it after every
 * change. The PlayerPrefs key LockDevice picks the storage: when it is present, saves stay on the
 * device as JSON under PlayerData. Otherwise, Save() uploads the whole record through
 * FirebaseDatabaseManager.RegisterNewUser, and Save(field) writes the local JSON and, when
 * totalSave is set and the game is not offline, pushes only the named field. Each save stamps
 * LastSaveTime, which PlayerResolver compares between the device and the cloud.
 */
using System;
using System.Globalization;
using System.Linq;
using Services.Firebase;
using UnityEngine;
using Utilities.Achievements;

///Needed to update player data everywhere in the game
namespace Utilities.Profile
{
    public static class PlayerProfile
    {
        /// <summary>
        /// A public field rather than a property, so PlayerData methods called on it change this
        /// copy in place.
        /// </summary>
        public static PlayerData Player;

        public static void AddCoins(int amount, bool totalSave = false)
        {
            Player.Coins += amount;
            Save(PlayerFields.Coins, totalSave);
        }

        public static void RemoveCoins(int amount, bool totalSave, Action OnReject = null, Action onComplete = null)
        {
            // Rejects without any change when funds are short: with 50 coins, an amount of 80
            // calls OnReject; with 80 coins, 80 succeeds and leaves 0.
            if (Player.Coins < amount)
            {
                OnReject?.Invoke();
                return;
            }
            Player.Coins -= amount;
            Save(PlayerFields.Coins, totalSave);
            onComplete?.Invoke();
        }

        public static void UpdateAchievements(AchievementData[] achievements)
        {
            Player.Achievements = achievements.ToPlayerAchievements().ToList();
            Save(PlayerFields.Achievements, true);
        }

        public static void UpdateHighScore(long highScore)
        {
            // Stores the value as given; comparing it with the old high score is left to the
            // caller.
            Player.HighScore = highScore;
            Save(PlayerFields.LeaderBoard, true);
        }

        public static void Save()
        {
            Player.LastSaveTime = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture);
            if (PlayerPrefs.HasKey("LockDevice"))
            {
                PlayerPrefs.SetString("PlayerData", JsonUtility.ToJson(Player));
                PlayerPrefs.Save();
            }
            else
            {
                // Without LockDevice, this upload is the only write; the PlayerPrefs copy is not
                // updated here.
                FirebaseDatabaseManager.RegisterNewUser(Player.UserId, JsonUtility.ToJson(Player));    
            }
        }
        
        public static void Save(PlayerFields field, bool totalSave = false)
        {
            if (PlayerPrefs.HasKey("LockDevice"))
            {
                Player.LastSaveTime = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture);
                PlayerPrefs.SetString("PlayerData", JsonUtility.ToJson(Player));
                PlayerPrefs.Save();
            }
            else
            {
                Player.LastSaveTime = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture);
                // With totalSave false, or when offline, only the device copy changes, so cloud
                // data can fall behind until a later total save.
                if (totalSave)
                {
                    if (!GameManager.OfflineMode)
                    {
                        switch (field)
                        {
                            case PlayerFields.Coins:
                                FirebaseDatabaseManager.OnUpdate(Player.UserId, PlayerFields.Coins, Player.Coins, Player.LastSaveTime);
                                break;
                            case PlayerFields.LeaderBoard:
                                FirebaseDatabaseManager.OnUpdate(Player.UserId, PlayerFields.LeaderBoard, Player.HighScore, Player.LastSaveTime);

                                // The leaderboard entry is keyed by user name and carries the
                                // score as a string plus the Facebook id.
                                FirebaseDatabaseManager.UpdateLeaderBoard(Player.UserName, JsonUtility.ToJson(new LeaderBoardData()
                                {
                                    HighScore = Player.HighScore.ToString(),
                                    FacebookId = Player.FacebookId
                                }));
                                break;
                            case PlayerFields.Cars:
                                FirebaseDatabaseManager.OnUpdate(Player.UserId, PlayerFields.Cars, Player.Cars, Player.LastSaveTime);
                                break;
                            case PlayerFields.Achievements:
                                // JsonUtility serializes single objects, so the array is assembled
                                // by hand; e.g. two achievements give "[{...},{...}]".
                                FirebaseDatabaseManager.UpdateAchievements(Player.UserId, "[" + string.Join(",", Player.Achievements.Select(a => JsonUtility.ToJson(a))) + "]");
                                break;
                        }
                    }
                }
                PlayerPrefs.SetString("PlayerData", JsonUtility.ToJson(Player));
                PlayerPrefs.Save();
            }
        }


        /// <summary>
        /// Returns the first car whose entry equals SkinState.Selected; when there is none, or the
        /// list is empty, it returns 0.
        /// </summary>
        public static int GetSelectedCarIndex()
        {
            for (int i = 0; i < Player.Cars.Count; i++)
            {
                if (Player.Cars[i] == (int)SkinState.Selected)
                {
                    return i;
                }
            }   

            return 0;
        }
    }
}
