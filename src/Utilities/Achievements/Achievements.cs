/*
 * Editor-created asset holding an AchievementData array, read by AchievementManager for its
 * default achievements.
 */
using UnityEngine;

namespace Utilities.Achievements
{
    [CreateAssetMenu(fileName = "Achievements", menuName = "AchievementsData", order = 10)]
    public class Achievements : ScriptableObject
    {
        public AchievementData[] Data;
    }
}
