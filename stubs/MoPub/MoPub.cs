// Stand-in for the MoPub ads SDK: ads load at once, show nothing, and a rewarded video reports being watched to the end.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MoPub
{
    public static int InterstitialsShown, RewardedVideosShown;
    public static bool RewardedVideoWatchedToEnd = true;  // a test may set false to simulate closing the video early

    public static event Action<string> OnRewardedVideoClosedEvent, OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;

    static readonly HashSet<string> loaded = new HashSet<string>();

    static MoPub() { EngineLoop.OnReset += Reset; }
    static void Reset()
    {
        InterstitialsShown = RewardedVideosShown = 0; RewardedVideoWatchedToEnd = true; loaded.Clear();
        OnRewardedVideoClosedEvent = OnRewardedVideoFailedToPlayEvent = null; OnRewardedVideoReceivedRewardEvent = null;
    }

    public static void RequestInterstitialAd(string adUnitId) { loaded.Add("i:" + adUnitId); }
    public static bool IsInterstitialReady(string adUnitId) { return loaded.Contains("i:" + adUnitId); }
    public static void ShowInterstitialAd(string adUnitId)
    {
        if (!loaded.Remove("i:" + adUnitId)) return;
        InterstitialsShown++;
    }

    public static void RequestRewardedVideo(string adUnitId) { loaded.Add("r:" + adUnitId); }
    public static bool HasRewardedVideo(string adUnitId) { return loaded.Contains("r:" + adUnitId); }
    /// <summary>
    /// The reward and closed events fire before this returns, reward first. In MoPub they arrive
    /// later from the native SDK. With nothing loaded, only the failed-to-play event fires.
    /// </summary>
    public static void ShowRewardedVideo(string adUnitId)
    {
        if (!loaded.Remove("r:" + adUnitId)) { OnRewardedVideoFailedToPlayEvent?.Invoke(adUnitId); return; }
        RewardedVideosShown++;
        if (RewardedVideoWatchedToEnd) OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, "reward", 1f);
        OnRewardedVideoClosedEvent?.Invoke(adUnitId);
    }
}
