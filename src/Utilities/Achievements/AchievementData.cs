using System;

namespace Utilities.Achievements
{
    /// <summary>
    /// Progress of one achievement; Id is the platform's achievement id.
    /// </summary>
    [Serializable]
    public struct AchievementData
    {
        public string Id;
        public int CurrentValue;
        public int Target;
        public AchievementType Type;
        public bool Completed;
    }
}
