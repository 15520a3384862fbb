/*
 * Tracks achievement progress in the Data array and reports it through Social.Active. Init must
 * run first: it fills Data from the given player records or a copy of the Android default array,
 * fixes which Data indexes form each ValueType group and sets IsInitialized, which every public
 * entry point checks. OnAchievementAction adds to or sets the value of each index in a group, then
 * either reports a newly completed achievement at once or, with autoPopulate, reports progress for
 * each incomplete one through CalculateAndSend. The delayed path batches reports through
 * WaitAndPopulate, and a successful report saves Data through PlayerProfile.UpdateAchievements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Utilities.Profile;

namespace Utilities.Achievements
{
    public class AchievementManager : MonoBehaviour
    {
        /// <summary>
        /// Set only by Init; until then GetNeededType returns null and both OnAchievementAction
        /// overloads return at once.
        /// </summary>
        public static bool IsInitialized;
        public static AchievementManager Instance;
        public Achievements DefaultDataAndroid;
        public Achievements DefaultDataiOS;

        /// <summary>
        /// Read through the fixed positions set in Init, so the loaded array needs at least 14
        /// entries in that layout.
        /// </summary>
        public AchievementData[] Data;

        //references to data indexes
        private int[] _coinIndexes, _coinInGameIndexes, _packIndexes, _carIndexes;
        private int _adIndex, _sponsorIndex;

        private Dictionary<string, IAchievement> _achievements;
        /// <summary>
        /// True while a WaitAndPopulate timer is pending, so a burst of delayed calls starts only
        /// one timer.
        /// </summary>
        private bool _alreadyInDelay;

        // Set before Init too, so callers reach the entry points that do nothing until Init.
        private void Awake() => Instance = this;

        public void Init(PlayerAchievement[] playersAchievements = null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            
            if (playersAchievements == null)
            {
                // With no saved records, Data starts as a copy of the Android default array.
                Data = (AchievementData[])DefaultDataAndroid.Data.Clone();
            }
            else
            {
                ParseData(playersAchievements);
            }
            // Group layout: indexes 0-3 coins, 4-6 coins in game, 7 and 9 packs, 8 sponsor, 10
            // no-ad, 11-13 cars.
            _coinIndexes = new[] { 0, 1, 2, 3 };
            _coinInGameIndexes = new[] { 4, 5, 6 };
            _packIndexes = new[] { 7, 9 };
            _carIndexes = new[] { 11, 12, 13 };
            _adIndex = 10;
            _sponsorIndex = 8;
            
            _achievements = new Dictionary<string, IAchievement>();

            IsInitialized = true;
        }

        private void ParseData(PlayerAchievement[] achievements)
        {
            Data = achievements.ToAchievementsData();
        }

        /// <summary>
        /// Returns the type of the first incomplete achievement in the group, checked in index
        /// order, or null when all are complete, the type is unmatched or Init has not run; with
        /// coin indexes 0 and 1 complete it returns Data[2].Type.
        /// </summary>
        public AchievementType? GetNeededType(ValueType valueType)
        {
            if (!IsInitialized)
            {
                return null;
            }
            switch (valueType)
            {
                case ValueType.Sponsor:
                    if (!Data[_sponsorIndex].Completed)
                    {
                        return Data[_sponsorIndex].Type;
                    }
                    break;
                case ValueType.NoAd:
                    if (!Data[_adIndex].Completed)
                    {
                        return Data[_adIndex].Type;
                    }
                    break;
                case ValueType.Coins:
                    for (var i = 0; i < _coinIndexes.Length; i++)
                    {
                        if (!Data[_coinIndexes[i]].Completed)
                        {
                            return Data[_coinIndexes[i]].Type;
                        }
                    }
                    break;
                case ValueType.CoinsInGame:
                    for (var i = 0; i < _coinInGameIndexes.Length; i++)
                    {
                        if (!Data[_coinInGameIndexes[i]].Completed)
                        {
                            return Data[_coinInGameIndexes[i]].Type;
                        }
                    }
                    break;
                case ValueType.Packs:
                    for (var i = 0; i < _packIndexes.Length; i++)
                    {
                        if (!Data[_packIndexes[i]].Completed)
                        {
                            return Data[_packIndexes[i]].Type;
                        }
                    }
                    break;
                case ValueType.Cars:
                    for (var i = 0; i < _carIndexes.Length; i++)
                    {
                        if (!Data[_carIndexes[i]].Completed)
                        {
                            return Data[_carIndexes[i]].Type;
                        }
                    }
                    break;
            }
            return null;
        }
        

        /// <summary>
        /// Two seconds after the first delayed call, clears the flag and reports every index of the
        /// group at its latest value.
        /// </summary>
        private IEnumerator WaitAndPopulate(ValueType type)
        {
            yield return new WaitForSeconds(2);
            _alreadyInDelay = false;
            PopulateAchievement(type);
        }


        /// <summary>
        /// Adds one to each index of the group. Without autoPopulate, the first index to reach its
        /// target is marked complete and reported, and the method returns, so later indexes miss
        /// that call's increment: with targets 10 and 100 and both values at 9, the first reaches
        /// 10 and completes while the second stays 9.
        /// </summary>
        public void OnAchievementAction(ValueType type, bool autoPopulate = false)
        {
            int[] indexes = null;
            if (!IsInitialized)
            {
                return;
            }
            switch (type)
            {
                case ValueType.Coins:
                    indexes = _coinIndexes;
                    break;
                case ValueType.CoinsInGame:
                    indexes = _coinInGameIndexes;
                    break;
                case ValueType.Packs:
                    indexes = _packIndexes;
                    break;
                case ValueType.Cars:
                    indexes = _carIndexes;
                    break;
                case ValueType.NoAd:
                    indexes = new[] { _adIndex };
                    break;
                case ValueType.Sponsor:
                    indexes = new[] { _sponsorIndex };
                    break;
            }

            foreach (var index in indexes)
            {
                Data[index].CurrentValue++;
                if (!autoPopulate)
                {
                    // The double cast keeps the fraction, so 7 of 10 gives 0.7, and progress * 100
                    // is the percentage reported.
                    var progress = (double) Data[index].CurrentValue / Data[index].Target;
                    if (progress >= 1 && !Data[index].Completed)
                    {
                        Data[index].Completed = true;
                        PopulateAchievement(Data[index].Id, progress * 100);
                        return;
                    }
                }
                if (autoPopulate)
                {
                    CalculateAndSend(index);
                }
            }
        }

        /// <summary>
        /// Sets each index of the group to currentValue instead of adding one; completion and
        /// autoPopulate behave as in the other overload, with an optional delayed report.
        /// </summary>
        public void OnAchievementAction(ValueType type, int currentValue, bool autoPopulate = false, bool delay = false)
        {
            int[] indexes = null;
            if (!IsInitialized)
            {
                return;
            }
            switch (type)
            {
                case ValueType.Coins:
                    indexes = _coinIndexes;
                    break;
                case ValueType.CoinsInGame:
                    indexes = _coinInGameIndexes;
                    break;
                case ValueType.Packs:
                    indexes = _packIndexes;
                    break;
                case ValueType.Cars:
                    indexes = _carIndexes;
                    break;
                case ValueType.NoAd:
                    indexes = new[] { _adIndex };
                    break;
                case ValueType.Sponsor:
                    indexes = new[] { _sponsorIndex };
                    break;
            }

            foreach (var index in indexes)
            {
                Data[index].CurrentValue = currentValue;
                if (!autoPopulate)
                {
                    var progress = (double)Data[index].CurrentValue / Data[index].Target;
                    if (progress >= 1 && !Data[index].Completed)
                    {
                        Data[index].Completed = true;
                        PopulateAchievement(Data[index].Id, progress * 100);
                        return;
                    }
                }
                // Only the first delayed call starts the timer; every index still takes the value,
                // and WaitAndPopulate reports the whole group later.
                if (delay && !_alreadyInDelay)
                {
                    _alreadyInDelay = true;
                    StartCoroutine(WaitAndPopulate(type));
                }
                // Also true for calls made while the timer runs, so they only store the new value.
                if (_alreadyInDelay)
                {
                    continue;
                }
                if (autoPopulate)
                {
                    CalculateAndSend(index);
                }
            }
        }

        /// <summary>
        /// Skips completed achievements; otherwise reports the percentage, so 30 of 40 reports 75,
        /// and marks completion once the ratio reaches 1, so 50 of 40 reports 125 once and nothing
        /// after.
        /// </summary>
        private void CalculateAndSend(int index)
        {
            if (Data[index].Completed)
            {
                return;
            }
            var progress = (double)Data[index].CurrentValue / Data[index].Target;
            if (progress >= 1)
            {
                Data[index].Completed = true;
            }
            PopulateAchievement(Data[index].Id, progress * 100);
        }

        /// <summary>
        /// Reports each index of the group through CalculateAndSend; reached only from
        /// WaitAndPopulate, which runs after an initialized call.
        /// </summary>
        private void PopulateAchievement(ValueType type)
        {
            int[] indexes = null;
            switch (type)
            {
                case ValueType.Coins:
                    indexes = _coinIndexes;
                    break;
                case ValueType.CoinsInGame:
                    indexes = _coinInGameIndexes;
                    break;
                case ValueType.Packs:
                    indexes = _packIndexes;
                    break;
                case ValueType.Cars:
                    indexes = _carIndexes;
                    break;
                case ValueType.NoAd:
                    indexes = new[] { _adIndex };
                    break;
                case ValueType.Sponsor:
                    indexes = new[] { _sponsorIndex };
                    break;
            }

            foreach (var index in indexes)
            {
                CalculateAndSend(index);
            }
        }

        /// <summary>
        /// Sends the progress percentage for an achievement id; on success the callback saves the
        /// whole Data array, and the log below runs whether or not the report succeeds.
        /// </summary>
        private void PopulateAchievement(string id, double progress = 100)
        {
            Social.Active.ReportProgress(id, progress, success =>
            {
                if (success)
                {
                    PlayerProfile.UpdateAchievements(Data);
                    Debug.Log("Achievement updated");
                }
                else
                {
                    Debug.LogError("Achievement progress reporting failed");
                }
            });
            Debug.Log($"[DUMMY] Achievement {id} populated. Progress: {progress}");
        }
    }
}
