// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements). Initialize marks the network set up
// for a game id; a placement is ready when the network is initialized and the device is online
// (Stubs.Device.NetworkReachable). Show logs "[Ads] show <placement>" and reports Finished two
// seconds of real frames later (120 frames, counted through the engine's main-thread context
// (Engine.AfterFrames), so a paused game still sees the ad end), or Failed at once when not ready.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        internal const int ShowFrames = 120;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = !string.IsNullOrEmpty(gameId);
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && !string.IsNullOrEmpty(placementId) && Stubs.Device.NetworkReachable;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Action<ShowResult> report = showOptions?.resultCallback ?? (_ => { });
            if (!IsReady(placementId))
            {
                report(ShowResult.Failed);
                return;
            }
            Debug.Log("[Ads] show " + placementId);
            Engine.AfterFrames(ShowFrames, () => report(ShowResult.Finished));
        }
    }
}
