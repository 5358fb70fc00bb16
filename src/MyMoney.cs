using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Ads: initializes the ad service on Awake, shows interstitials and rewarded videos.
/// </summary>
public class MyMoney : Singleton<MyMoney>
{
    private const string GAME_ID = "YOUR_GAME_ID";
    private const string INTERSTITIAL = "video";
    private const string REWARDED = "rewardedVideo";

    protected override void Awake()
    {
        base.Awake();
        Advertisement.Initialize(GAME_ID, true);
    }

    public void ShowInterstiial()
    {
        if (Advertisement.IsReady(INTERSTITIAL))
        {
            Advertisement.Show(INTERSTITIAL, new ShowOptions());
        }
    }

    /// <summary>
    /// Calls back true only when the rewarded video was watched to the end; false when none is ready
    /// or it failed or was skipped.
    /// </summary>
    public void ShowRewardAds(Action<bool> onComplete)
    {
        if (!Advertisement.IsReady(REWARDED))
        {
            onComplete(false);
            return;
        }
        var options = new ShowOptions();
        options.resultCallback = result => onComplete(result == ShowResult.Finished);
        Advertisement.Show(REWARDED, options);
    }
}
