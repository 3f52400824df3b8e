// The game's MoPub ad manager: interstitials and rewarded videos through the MoPub SDK.
using System;
using UnityEngine;

/// <summary>
/// Shows MoPub interstitials and rewarded videos from two configurable ad units. Awake requests one
/// ad of each kind and subscribes to the SDK's rewarded-video events, which OnDestroy removes.
/// After each show, another ad is requested so the next one can load. ShowRewardedVideo stores a
/// callback that runs only when the reward event arrives for the rewarded unit, and a close or play
/// failure drops it.
/// </summary>
public class MoPubAdManager : MonoBehaviour
{
    private static MoPubAdManager sInstance;
    public static MoPubAdManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new GameObject("@MoPubAdManager").AddComponent<MoPubAdManager>();
                DontDestroyOnLoad(sInstance.gameObject);
            }
            return sInstance;
        }
    }

    public string interstitialAdUnitId = "interstitial";
    public string rewardedVideoAdUnitId = "rewardedvideo";

    private Action rewardedVideoSuccess;

    private void Awake()
    {
        if (sInstance != null && sInstance != this)
        {
            Destroy(gameObject);
            return;
        }
        sInstance = this;
        // A reward event runs the stored callback; a close or a play failure only clears it.
        MoPub.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;
        MoPub.OnRewardedVideoClosedEvent += OnRewardedVideoEnded;
        MoPub.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoEnded;
        MoPub.RequestInterstitialAd(interstitialAdUnitId);
        MoPub.RequestRewardedVideo(rewardedVideoAdUnitId);
    }

    private void OnDestroy()
    {
        // A duplicate destroyed in Awake never subscribed, so only the live instance unsubscribes.
        if (sInstance != this)
            return;
        MoPub.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedReward;
        MoPub.OnRewardedVideoClosedEvent -= OnRewardedVideoEnded;
        MoPub.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoEnded;
    }

    public void ShowInterstitialAd()
    {
        // Bought remove-ads stops every interstitial.
        if (PlayerInfo.Instance.myData.isRemoveADS)
            return;
        if (!MoPub.IsInterstitialReady(interstitialAdUnitId))
            MoPub.RequestInterstitialAd(interstitialAdUnitId);
        MoPub.ShowInterstitialAd(interstitialAdUnitId);
        // Requests the next interstitial right after showing one.
        MoPub.RequestInterstitialAd(interstitialAdUnitId);
    }

    // onSuccess runs once the video has been watched to the end; it may be null.
    public void ShowRewardedVideo(Action onSuccess)
    {
        // A new call replaces any earlier callback that has not run yet.
        rewardedVideoSuccess = onSuccess;
        if (!MoPub.HasRewardedVideo(rewardedVideoAdUnitId))
            MoPub.RequestRewardedVideo(rewardedVideoAdUnitId);
        MoPub.ShowRewardedVideo(rewardedVideoAdUnitId);
        MoPub.RequestRewardedVideo(rewardedVideoAdUnitId);
    }

    private void OnRewardedVideoReceivedReward(string adUnitId, string label, float amount)
    {
        if (adUnitId != rewardedVideoAdUnitId)
            return;
        // Cleared before it runs, so one show pays out at most once even if the reward event
        // repeats.
        Action success = rewardedVideoSuccess;
        rewardedVideoSuccess = null;
        if (success != null)
            success();
    }

    private void OnRewardedVideoEnded(string adUnitId)
    {
        // A video closed or failed without a reward drops the callback, so a later reward cannot
        // run it.
        if (adUnitId == rewardedVideoAdUnitId)
            rewardedVideoSuccess = null;
    }
}
