namespace BraroRix.Purchasing
{
    /// <summary>
    /// Coin packs by store button; none is no pack.
    /// </summary>
    public enum Product
    {
        none,
        coin1,
        coin2,
        coin3,
        coin4,
        coin5
    }
}
