// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad reports it was watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static void Show(string placementId = null, ShowOptions showOptions = null) => showOptions?.resultCallback?.Invoke(ShowResult.Finished);
    }
}
