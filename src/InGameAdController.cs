/*
 * Static wrapper over Unity Ads that reduces an ad's result to a bool, which is true only when the
 * ad finished. When no ad is ready, ShowAD returns without ever invoking the callback.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class InGameAdController : MonoBehaviour
{

    public static bool IsReady()
    {
        return Advertisement.IsReady();
    }

    public static void ShowAD(Action<bool> callback)
    {
        if (!IsReady())
        {
            return;
        }
        ShowOptions options = new ShowOptions();
        options.resultCallback = result =>
        {
            ShowAdConvert(result, callback);
        };
        
        Advertisement.Show(null, options);
    }
    public static void ShowAd(Action<bool> callback)
    {
        ShowAD(callback);
    }
    public static void ShowAdConvert(ShowResult callback, Action<bool> finalCallback)
    {
        // Skipped and Failed both map to false; a null callback is ignored.
        if(finalCallback != null)
            finalCallback.Invoke(callback == ShowResult.Finished);
    }
    public static bool IsADShowing()
    {
        return Advertisement.isShowing;
    }
}
