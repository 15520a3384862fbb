using System;

namespace Utilities.Profile
{
    /// <summary>
    /// An achievement as saved in the player's profile; AchievementType is the int value of
    /// Utilities.Achievements.AchievementType.
    /// </summary>
    [Serializable]
    public struct PlayerAchievement
    {
        public string Id;
        public int CurrentValue;
        public int Target;
        public int AchievementType;
        public bool Completed;
    }
}
