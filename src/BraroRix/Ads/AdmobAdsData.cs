/*
 * Serializable AdMob app ids and interstitial and reward ad ids, each kept separately for Android
 * and iOS.
 */
namespace BraroRix.Ads
{
    [System.Serializable]
    public struct AdmobAdsData
    {
        public string AppId_Android;
        public string AppId_IOS;

        public string InterstitialAdsIds_Android;
        public string InterstitialAdsIds_IOS;

        public string RewardAdsIds_Android;
        public string RewardAdsIds_IOS;
    }
}
