// Stand-in for the ad network (Fyber rewarded videos and interstitials behind the game's AdManager).
// Not the ad service; a plain stand-in: a rewarded ad "plays" at once and reports its result.
using System;
using UnityEngine;

namespace FyberPlugin
{
    public enum AdStatus
    {
        AdAvailable,
        AdNotAvailable,
        AdStarted,
        AdFinished,
        Error
    }
}

public class AdManager
{
    public enum RewardedVideoResult { CLOSE_FINISHED, CLOSE_ABORTED, ERROR }

    public enum IncentivizedAdType { None, BiggerBase, DoubleCoin, FreeCoins }

    public static readonly AdManager Instance = new AdManager();

    public static event Action<string, FyberPlugin.AdStatus, RewardedVideoResult> OnRewardedAdResult;
    public static event Action OnRewardedAdRemoved;

    public float InterstitialMinPlayTime = 30;
    // Set by a test: the next rewarded ad is closed before it ends (then this clears).
    public bool cancelNextAd;

    public bool IsRewardedAdLoaded()
    {
        return true;
    }

    public void ShowRewardedAd()
    {
        Debug.Log("Ad: rewarded video plays");
        RewardedVideoResult result = cancelNextAd ? RewardedVideoResult.CLOSE_ABORTED : RewardedVideoResult.CLOSE_FINISHED;
        cancelNextAd = false;
        OnRewardedAdResult?.Invoke("rewarded", FyberPlugin.AdStatus.AdFinished, result);
    }

    public bool CanShowInterstitialAd(float playTime)
    {
        return playTime >= InterstitialMinPlayTime;
    }

    public void ShowInterstitialAd()
    {
        Debug.Log("Ad: interstitial shows");
    }
}
