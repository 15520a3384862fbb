/// <summary>
/// Price kind with fixed int values: Coins is 0, Ads is 1.
/// </summary>
public enum PriceType
{
    Coins = 0,
    Ads = 1
}
