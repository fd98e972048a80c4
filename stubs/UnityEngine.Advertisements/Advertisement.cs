// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad is ready and finishes, unless a test says otherwise.
using System;
using System.Collections.Generic;
using UnityStub;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // Test setters: whether an ad is ready (and placements that are not ready even so), and how
        // the next ads end.
        public static bool StubReady = true;
        public static readonly List<string> StubNotReady = new List<string>();
        public static ShowResult StubResult = ShowResult.Finished;

        // Placements shown so far, in order.
        public static readonly List<string> StubShown = new List<string>();

        public static bool IsReady(string placementId)
        {
            return StubReady && !StubNotReady.Contains(placementId);
        }

        // The ad plays over the game; its result arrives on the next frame.
        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (!IsReady(placementId))
            {
                Debug.Log("[Advertisement] Show " + placementId + ": not ready");
                Report(showOptions, ShowResult.Failed);
                return;
            }
            StubShown.Add(placementId);
            ShowResult result = StubResult;
            Debug.Log("[Advertisement] Show " + placementId + " -> " + result);
            Report(showOptions, result);
        }

        private static void Report(ShowOptions showOptions, ShowResult result)
        {
            if (showOptions != null && showOptions.resultCallback != null)
            {
                Action<ShowResult> callback = showOptions.resultCallback;
                NextFrame.Run(() => callback(result));
            }
        }

        public static void ResetStub()
        {
            StubReady = true;
            StubNotReady.Clear();
            StubResult = ShowResult.Finished;
            StubShown.Clear();
        }
    }
}
