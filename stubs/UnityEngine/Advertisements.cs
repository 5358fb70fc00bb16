// Stand-in for the Unity Ads service: it shows nothing, logs the placement and reports the ad as
// watched to the end. ADS_RESULT (Finished, Skipped or Failed) or a test's simulatedResult makes it
// report another outcome.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static ShowResult simulatedResult = ShowResult.Finished;

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Debug.Log("Ads: initialized " + gameId);
        }

        public static bool IsReady(string placementId) => isInitialized;

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Ads: show " + placementId + " -> " + simulatedResult);
            options?.resultCallback?.Invoke(simulatedResult);
        }
    }
}
