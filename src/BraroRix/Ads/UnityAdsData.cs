/*
 * Serializable value holding Unity Ads app ids per platform, one interstitial id and a list of
 * reward ids.
 */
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


        public UnityAdsData(string appIdAndroid, string appIdIos, string interstitialAdsIds, string[] rewardAdsIds)
        {
            AppId_IOS = appIdIos;
            AppId_Android = appIdAndroid;

            InterstitialAdsIds = interstitialAdsIds;

            // Only the array reference is stored, so later edits to the caller's array show
            // through here.
            RewardAdsIds = rewardAdsIds;
        }
    }
}
