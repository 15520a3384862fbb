/*
 * Holds AdMob app, interstitial and reward ad ids for Android and iOS, copied in by ParseData from
 * an AdmobAdsData value. The AppId, InterstitialId and RewardId getters return only the Android
 * fields; the iOS fields are stored but not read by these getters.
 */
using System;
using UnityEngine;

namespace BraroRix.Ads
{


    public class AdmobAdsIds : Utilities.PELDADORScriptableObject
    {
        public string AppIdAndroid;
        public string AppIdIos;

        public string InterstitialAndroid;
        public string InterstitialIos;

        public string RewardAndroid;
        public string RewardIos;

        public string AppId
        {
            get
            {
                return AppIdAndroid;
            }
        }


        public string InterstitialId
        {
            get
            {
                return InterstitialAndroid;
            }
        }


        public string RewardId
        {
            get
            {
                return RewardAndroid;
            }
        }

        public override void ParseData(System.Object data)
        {
            // The cast accepts only an AdmobAdsData; data of any other type makes it throw before
            // any field is set.
            AdmobAdsData adsData = (AdmobAdsData)data;

            AppIdAndroid = adsData.AppId_Android;
            AppIdIos = adsData.AppId_IOS;

            InterstitialAndroid = adsData.InterstitialAdsIds_Android;
            InterstitialIos = adsData.InterstitialAdsIds_IOS;

            RewardAndroid = adsData.RewardAdsIds_Android;
            RewardIos = adsData.RewardAdsIds_IOS;
        }
    }
}
