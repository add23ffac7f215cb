// Stand-in for Unity Ads (UnityEngine.Advertisements). Plain ads stand-in: an ad is always ready,
// showing one takes no time, and every ad is watched to the end: Show calls
// options.resultCallback(ShowResult.Finished) before it returns.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        /// <summary>True while an ad is being shown (only during Show).</summary>
        public static bool isShowing { get; private set; }

        /// <summary>An ad is always ready.</summary>
        public static bool IsReady()
        {
            return true;
        }

        /// <summary>Shows an ad of the placement (null = default placement); it is watched to the end.</summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            isShowing = true;
            try
            {
                if (showOptions != null && showOptions.resultCallback != null)
                    showOptions.resultCallback(ShowResult.Finished);
            }
            finally
            {
                isShowing = false;
            }
        }
    }

    public class ShowOptions
    {
        /// <summary>Called with the outcome when the ad closes.</summary>
        public Action<ShowResult> resultCallback { get; set; }
    }

    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
