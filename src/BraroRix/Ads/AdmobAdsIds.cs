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

        /// <summary>
        /// These getters always return the Android IDs; the iOS fields are stored but never read
        /// here.
        /// </summary>
        public string AppId
        {
            get
            {
                return AppIdAndroid;
            }
        }


        public string InsterstitialId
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

        /// <summary>
        /// The cast throws InvalidCastException when data is not AdmobAdsData; fields are copied in
        /// pairs, Android then iOS.
        /// </summary>
        public override void ParseData(System.Object data)
        {
            AdmobAdsData data1 = (AdmobAdsData)data;

            AppIdAndroid = data1.AppId_Android;
            AppIdIos = data1.AppId_IOS;

            InterstitialAndroid = data1.InterstitialAdsIds_Android;
            InterstitialIos = data1.InterstitialAdsIds_IOS;

            RewardAndroid = data1.RewardAdsIds_Android;
            RewardIos = data1.RewardAdsIds_IOS;
        }
    }
}
