namespace Services.Firebase
{
    /// <summary>
    /// The profile field a save sends to the database.
    /// </summary>
    public enum PlayerFields
    {
        Coins,
        LeaderBoard,
        Cars,
        Achievements,
        Token
    }
}
