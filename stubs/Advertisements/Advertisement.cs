// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad network; always ready, Show logs the placement and answers at once, Finished unless a test set another result.
using System;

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
        // For tests: the answer of the next Show only; afterwards Show answers Finished again.
        public static ShowResult? NextResult { get; set; }

        public static bool IsReady()
        {
            return true;
        }

        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log($"Advertisement shown: {placementId}");
            ShowResult result = NextResult ?? ShowResult.Finished;
            NextResult = null;
            showOptions?.resultCallback?.Invoke(result);
        }

        public static void ResetForTests()
        {
            NextResult = null;
        }
    }
}
