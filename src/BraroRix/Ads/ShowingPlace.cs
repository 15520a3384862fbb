namespace BraroRix.Ads
{
    /// <summary>
    /// Where a rewarded ad is offered; the value indexes UnityAdsData.RewardAdsIds.
    /// </summary>
    public enum ShowingPlace
    {
        InGame,
        Store
    }
}
