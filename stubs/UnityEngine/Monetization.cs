// Stand-in for the ads service (UnityEngine.Monetization): no ad is fetched or shown; a shown ad is a
// line on standard output, and a rewarded one always reports that it was watched to the end.
using System;

namespace UnityEngine.Monetization
{
    public enum ShowResult
    {
        Finished,
        Skipped,
        Failed
    }

    public class ShowAdCallbacks
    {
        public Action<ShowResult> finishCallback;
    }

    public class ShowAdPlacementContent
    {
        readonly string placementId;

        internal ShowAdPlacementContent(string placementId)
        {
            this.placementId = placementId;
        }

        public void Show()
        {
            Console.WriteLine("Ad played: " + placementId);
        }

        public void Show(ShowAdCallbacks callbacks)
        {
            Show();
            callbacks.finishCallback?.Invoke(ShowResult.Finished);
        }
    }

    public static class Monetization
    {
        static bool initialized;

        public static bool isSupported { get { return true; } }

        public static void Initialize(string gameId, bool testMode)
        {
            initialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return initialized;
        }

        public static ShowAdPlacementContent GetPlacementContent(string placementId)
        {
            return new ShowAdPlacementContent(placementId);
        }
    }
}
