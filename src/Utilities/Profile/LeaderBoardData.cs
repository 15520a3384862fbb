using System;

namespace Utilities.Profile
{
    /// <summary>
    /// A leaderboard entry as written to the database.
    /// </summary>
    [Serializable]
    public struct LeaderBoardData
    {
        public string HighScore;
        public string FacebookId;
    }
}
