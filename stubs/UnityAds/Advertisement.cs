// Stand-in for Unity Ads (UnityEngine.Advertisements): no network; after Initialize every placement is ready and a
// shown video finishes on a later frame, unless a test says otherwise through UnityAdsHost.
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements.Hosting;
using UnityEngine.Hosting;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static void Initialize(string gameId, bool testMode)
        {
            UnityAdsHost.GameId = gameId;
            Debug.Log("Unity Ads initialized: " + gameId + (testMode ? " (test mode)" : ""));
        }

        public static bool IsReady(string placementId)
        {
            return UnityAdsHost.GameId != null && UnityAdsHost.Ready;
        }

        // The result reaches the callback on a later frame, once the "video" is over.
        public static void Show(string placementId, ShowOptions showOptions)
        {
            var result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            UnityAdsHost.Shown.Add(placementId);
            var callback = showOptions != null ? showOptions.resultCallback : null;
            Later.Run(() => { if (callback != null) callback(result); });
        }
    }
}

namespace UnityEngine.Advertisements.Hosting
{
    // Test switches: whether ads are ready (all, or per placement) and how a shown video ends.
    public static class UnityAdsHost
    {
        public static bool Ready = true;
        public static readonly List<string> Shown = new List<string>();
        public static string GameId { get; internal set; }

        public static void Reset()
        {
            Ready = true;
            Shown.Clear();
            GameId = null;
        }
    }
}
