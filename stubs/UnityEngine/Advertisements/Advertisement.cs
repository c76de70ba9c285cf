// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad is always ready and reports it was watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static bool isSupported => true;

        public static void Initialize(string gameId, bool testMode = false) => isInitialized = true;

        public static bool IsReady(string placementId = null) => true;

        public static void Show(string placementId = null, ShowOptions showOptions = null) => showOptions?.resultCallback?.Invoke(ShowResult.Finished);

        public static void Show(ShowOptions showOptions) => Show(null, showOptions);
    }
}
