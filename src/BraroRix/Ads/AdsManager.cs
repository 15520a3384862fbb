using System;
using GoogleMobileAds;
using UnityEngine;
using UnityEngine.Advertisements;
using Services.Utilities;

namespace BraroRix.Ads
{
    /// <summary>
    /// Shows interstitial and rewarded ads: the share RemotePlayer.UseAdmob of them through AdMob with
    /// the ids of AdmobAds, the rest through the Unity ad network with the ids of UnityAds.
    /// RewardAdsIds holds one reward placement per ShowingPlace, in enum order. Kept across scene
    /// loads; a second instance destroys itself.
    /// </summary>
    public class AdsManager : SingletonPersistent<AdsManager>
    {
        #region Variables

        public UnityAdsData UnityAds;
        public AdmobAdsIds AdmobAds;
        public bool TestMode;

        public event Action AdShowed;
        public event Action AdFinished;
        /// <summary>
        /// Raised only when a rewarded ad was watched to the end.
        /// </summary>
        public event EventHandler OnRewarded;

        // The AdMob share of the ads shown so far, less the ads AdMob served.
        private float _admobShare;

        #endregion

        public bool IsAdInMenuReady => IsReady(GetRewardPlacement(ShowingPlace.Store), AdmobAds.RewardId);

        public bool IsAdInGameReady => IsReady(GetRewardPlacement(ShowingPlace.InGame), AdmobAds.RewardId);

        /// <summary>
        /// Whether the ad shown next comes from Unity Ads: AdMob serves one each time its share of
        /// the ads adds up to a whole ad.
        /// </summary>
        public bool IsUnityAds => _admobShare + RemotePlayer.UseAdmob < 1;

        protected override void OnInstanceAwake()
        {
            Advertisement.Initialize(UnityAds.AppId_Android, TestMode);
            AdMob.Initialize(AdmobAds.AppId);
        }

        public void ShowInterstitialAd()
        {
            Show(UnityAds.InterstitialAdsIds, AdmobAds.InterstitialId, false);
        }

        public void ShowRewardAd(ShowingPlace place)
        {
            Show(GetRewardPlacement(place), AdmobAds.RewardId, true);
        }

        private bool IsReady(string placement, string admobId)
        {
            return IsUnityAds ? Advertisement.IsReady(placement) : AdMob.IsReady(admobId);
        }

        private string GetRewardPlacement(ShowingPlace place)
        {
            var ids = UnityAds.RewardAdsIds;
            return ids != null && (int)place < ids.Length ? ids[(int)place] : null;
        }

        /// <summary>
        /// An ad that is not ready is skipped, and no event is raised for it.
        /// </summary>
        private void Show(string placement, string admobId, bool rewarded)
        {
            var unity = IsUnityAds;
            if (!IsReady(placement, admobId))
            {
                Debug.LogWarning("Ad is not ready: " + (unity ? placement : admobId));
                return;
            }
            _admobShare += RemotePlayer.UseAdmob - (unity ? 0 : 1);
            if (AdShowed != null) AdShowed();
            Action<bool> ended = finished =>
            {
                if (AdFinished != null) AdFinished();
                if (rewarded && finished && OnRewarded != null)
                {
                    OnRewarded(this, EventArgs.Empty);
                }
            };
            if (unity)
            {
                Advertisement.Show(placement, new ShowOptions { resultCallback = result => ended(result == ShowResult.Finished) });
            }
            else
            {
                AdMob.Show(admobId, ended);
            }
        }
    }
}
