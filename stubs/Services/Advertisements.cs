/*
 * Stand-in for the Unity Ads service (an ad service, not rebuilt). Ads are ready, and a shown ad
 * reports Finished to its callback at once. StandInResult lets a test make ads not ready (null) or
 * report Skipped or Failed.
 */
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
        /// <summary>Not Unity API: what a shown ad reports; null makes no ad ready.</summary>
        public static ShowResult? StandInResult = ShowResult.Finished;

        public static bool IsReady(string placementId) { return StandInResult != null; }

        public static void Show(string placementId) { Show(placementId, null); }

        public static void Show(string placementId, ShowOptions options)
        {
            if (StandInResult == null)
                return;
            Console.WriteLine("Ad shown: " + placementId + " (" + StandInResult + ")");
            options?.resultCallback?.Invoke(StandInResult.Value);
        }
    }
}
