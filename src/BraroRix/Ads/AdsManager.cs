using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Services.Utilities;

namespace BraroRix.Ads
{
    /// <summary>
    /// Shows interstitial and rewarded ads through the Unity ad network with the ids of UnityAds.
    /// RewardAdsIds holds one reward placement per ShowingPlace, in enum order. Kept across scene
    /// loads; a second instance destroys itself.
    /// </summary>
    public class AdsManager : SingletonPersistent<AdsManager>
    {
        #region Variables

        public UnityAdsData UnityAds;
        public bool TestMode;

        public event Action AdShowed;
        public event Action AdFinished;
        /// <summary>
        /// Raised only when a rewarded ad was watched to the end.
        /// </summary>
        public event EventHandler OnRewarded;

        #endregion

        public bool IsAdInMenuReady => Advertisement.IsReady(GetRewardPlacement(ShowingPlace.Store));

        public bool IsAdInGameReady => Advertisement.IsReady(GetRewardPlacement(ShowingPlace.InGame));

        /// <summary>
        /// Only the Unity network is wired in, so every ad comes from it; the AdMob share of
        /// RemotePlayer.UseAdmob has no network to go to.
        /// </summary>
        public bool IsUnityAds => true;

        protected override void OnInstanceAwake()
        {
            Advertisement.Initialize(UnityAds.AppId_Android, TestMode);
        }

        public void ShowInterstitialAd()
        {
            Show(UnityAds.InterstitialAdsIds, false);
        }

        public void ShowRewardAd(ShowingPlace place)
        {
            Show(GetRewardPlacement(place), true);
        }

        private string GetRewardPlacement(ShowingPlace place)
        {
            var ids = UnityAds.RewardAdsIds;
            return ids != null && (int)place < ids.Length ? ids[(int)place] : null;
        }

        /// <summary>
        /// An ad that is not ready is skipped, and no event is raised for it.
        /// </summary>
        private void Show(string placement, bool rewarded)
        {
            if (!Advertisement.IsReady(placement))
            {
                Debug.LogWarning("Ad is not ready: " + placement);
                return;
            }
            if (AdShowed != null) AdShowed();
            Advertisement.Show(placement, new ShowOptions
            {
                resultCallback = result =>
                {
                    if (AdFinished != null) AdFinished();
                    if (rewarded && result == ShowResult.Finished && OnRewarded != null)
                    {
                        OnRewarded(this, EventArgs.Empty);
                    }
                }
            });
        }
    }
}
