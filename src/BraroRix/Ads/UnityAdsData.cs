using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace BraroRix.Ads
{
    [System.Serializable]
    public struct UnityAdsData
    {
        public string AppId_Android;
        public string AppId_IOS;

        public string InterstitialAdsIds;
        public string[] RewardAdsIds;


        public UnityAdsData(string appid_a, string appid_ios, string interstitialAdsIds, string[] rewardAdsIds)
        {
            AppId_IOS = appid_ios;
            AppId_Android = appid_a;

            InterstitialAdsIds = interstitialAdsIds;

            // RewardAdsIds keeps the caller's array itself, so later changes to that array show
            // through every copy of this struct.
            RewardAdsIds = rewardAdsIds;
        }
    }
}
