using UnityEngine;
using UnityEngine.Advertisements;
using System;

public class AdsManager : BaseSingletonObject
{
    #region AdsManager
    /// <summary>
    /// Check if Rewarded Ad is ready to be loaded
    /// </summary>
    public bool HasRewardedVideo
    {
        get
        {
            return Advertisement.IsReady("rewardedVideo");
        }
    }

    /// <summary>
    /// Show interstitial ad
    /// </summary>
    /// <param name="ShowResultHandler">Handler, which handle what happend after ad is finished</param>
    /// <param name="NoAdHandler">Handler, what happend if ad is not ready</param>
    public void ShowInterstitial(Action<ShowResult> ShowResultHandler = null, Action NoAdHandler = null)
    {
        ShowAd("video", ShowResultHandler, NoAdHandler);
    }

    /// <summary>
    /// Show rewarded ad
    /// </summary>
    /// <param name="ShowResultHandler">Handler, which handle what happend after ad is finished</param>
    /// <param name="NoAdHandler">Handler, what happend if ad is not ready</param>
    public void ShowRewardedAd(Action<ShowResult> ShowResultHandler = null, Action NoAdHandler = null)
    {
        ShowAd("rewardedVideo", ShowResultHandler, NoAdHandler);
    }

    /// <summary>
    /// General ad show method.
    /// </summary>
    /// <param name="placement">placement, which type of ad to show</param>
    /// <param name="ShowResultHandler">Handler, which handle what happend after ad is finished</param>
    /// <param name="NoAdHandler">Handler, what happend if ad is not ready</param>
    private void ShowAd(string placement, Action<ShowResult> ShowResultHandler = null, Action NoAdHandler = null)
    {
        // Readiness is checked on the placement about to be shown.
        if (Advertisement.IsReady(placement))
        {
            // With no handler given, the result goes to the logging fallback so the show call
            // always has a callback.
            Action<ShowResult> ShowHandler = ShowResultHandler == null ? HandleShowResult : ShowResultHandler;
            ShowOptions options = new ShowOptions { resultCallback = ShowHandler };
            Advertisement.Show(placement, options);
        }
        else
        {
            // If no ad is ready and no NoAdHandler is passed, the only outcome is a warning log.
            if (NoAdHandler != null)
            {
                NoAdHandler();
            }
            else
            {
                Debug.LogWarning("Rewarded video is not available. Please check it before using by calling HasRewardedVideo method.");
            }
        }
    }

    /// <summary>
    /// Internal fallback handler, only logs the ad result
    /// </summary>
    /// <param name="result">result value, after ad was finished</param>
    private void HandleShowResult(ShowResult result)
    {
        // Logged as a warning on every call, so each ad shown without a caller-supplied handler
        // leaves a trace.
        Debug.LogWarning("PLEASE PROVIDE HANDLER FOR ADS. THIS IS ONLY INTERNAL TEST HANDLER");

        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
    #endregion AdsManager
}
