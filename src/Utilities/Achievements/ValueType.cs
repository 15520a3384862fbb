namespace Utilities.Achievements
{
    /// <summary>
    /// The player action an achievement group counts.
    /// </summary>
    public enum ValueType
    {
        Coins,
        CoinsInGame,
        Packs,
        Cars,
        NoAd,
        Sponsor
    }
}
