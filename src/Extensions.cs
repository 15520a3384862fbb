/*
 * Small helpers: a last-keyframe comparison used by GeneratorBehaviour, an in-place shuffle, and
 * field-by-field conversion between AchievementData and PlayerAchievement arrays that casts the
 * type between enum and int.
 */
using System.Collections;
using System.Collections.Generic;
using Utilities.Achievements;
using Utilities.Profile;
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Compares the last keyframe's value to an integer. An empty array throws, so callers must
    /// ensure at least one key exists.
    /// </summary>
    public static bool IsPreviousSame(this Keyframe[] keys, int comparable)
    {
        return keys[keys.Length - 1].value == comparable;
    }

    /// <summary>
    /// Fisher–Yates shuffle. UnityEngine.Random.Range(int, int) excludes its maximum, so rnd lies
    /// in [i, count - 1] and an element may stay where it is. Lists with 0 or 1 items are left
    /// unchanged.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        var count = list.Count;
        for (var i = 0; i < count - 1; i++)
        {
            var rnd = Random.Range(i, count);

            var temp = list[i];
            list[i] = list[rnd];
            list[rnd] = temp;
        }
    }

    /// <summary>
    /// The output keeps the input's length and order; the type enum is rebuilt from its stored int.
    /// </summary>
    public static AchievementData[] ToAchievementsData(this PlayerAchievement[] achievements)
    {
        var dataArray = new AchievementData[achievements.Length];

        for (var i = 0; i < achievements.Length; i++)
        {
            var achieve = achievements[i];

            var data = new AchievementData()
            {
                Id = achieve.Id,
                CurrentValue = achieve.CurrentValue,
                Target = achieve.Target,
                Type = (AchievementType)achieve.AchievementType,
                Completed = achieve.Completed
            };

            dataArray[i] = data;
        }

        return dataArray;
    }

    public static PlayerAchievement[] ToPlayerAchievements(this AchievementData[] data)
    {
        var achievementsArray = new PlayerAchievement[data.Length];

        for (var i = 0; i < data.Length; i++)
        {
            var achieve = data[i];

            var playerAchieve = new PlayerAchievement()
            {
                Id = achieve.Id,
                CurrentValue = achieve.CurrentValue,
                Target = achieve.Target,
                AchievementType = (int)(achieve.Type),
                Completed = achieve.Completed
            };

            achievementsArray[i] = playerAchieve;
        }

        return achievementsArray;
    }
}
