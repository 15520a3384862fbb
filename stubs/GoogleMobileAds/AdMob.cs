// Stand-in for the AdMob ad service (Google Mobile Ads). Initialize sets the service up for an app id; an
// ad unit is ready when the service is set up and the device is online (Stubs.Device.NetworkReachable).
// Show logs "[AdMob] show <ad unit id>" and reports the ad finished two seconds of frames later, as the
// Unity Ads stand-in does, or not finished at once when it is not ready.
using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace GoogleMobileAds
{
    public static class AdMob
    {
        private static bool initialized;

        public static void Initialize(string appId)
        {
            initialized = !string.IsNullOrEmpty(appId);
        }

        public static bool IsReady(string adUnitId)
        {
            return initialized && !string.IsNullOrEmpty(adUnitId) && Stubs.Device.NetworkReachable;
        }

        public static void Show(string adUnitId, Action<bool> onFinished)
        {
            if (!IsReady(adUnitId))
            {
                onFinished(false);
                return;
            }
            Debug.Log("[AdMob] show " + adUnitId);
            Engine.AfterFrames(Advertisement.ShowFrames, () => onFinished(true));
        }
    }
}
