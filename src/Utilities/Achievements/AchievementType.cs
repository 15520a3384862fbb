namespace Utilities.Achievements
{
    /// <summary>
    /// Kind of an achievement; saved in the profile as its int value.
    /// </summary>
    public enum AchievementType
    {
        Coins = 0,
        CoinsInGame = 1,
        Packs = 2,
        Sponsor = 3,
        NoAd = 4,
        Cars = 5
    }
}
