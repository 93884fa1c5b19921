// Stand-in for the ironSource ad mediation SDK (IronSource.Agent, IronSourceEvents and their data types). No network:
// an ad "plays" for a moment of engine time (realtime, so a paused game still sees it end) and reports through the
// SDK's static events; banners only print.
using System;
using System.Collections;
using UnityEngine;

public enum IronSourceBannerPosition { TOP = 1, BOTTOM = 2 }

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");
    public static readonly IronSourceBannerSize TABLET = new IronSourceBannerSize("TABLET");

    public IronSourceBannerSize(string description) { Description = description; }

    public string Description { get; }
}

public class IronSourceError
{
    readonly int code;
    readonly string description;

    public IronSourceError(int errorCode, string errorDescription) { code = errorCode; description = errorDescription; }
    public int getCode() => code;
    public string getDescription() => description;
}

public class IronSourcePlacement
{
    readonly string placementName, rewardName;
    readonly int rewardAmount;

    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        this.placementName = placementName; this.rewardName = rewardName; this.rewardAmount = rewardAmount;
    }
    public string getPlacementName() => placementName;
    public string getRewardName() => rewardName;
    public int getRewardAmount() => rewardAmount;
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo", INTERSTITIAL = "interstitial", OFFERWALL = "offerwall", BANNER = "banner";
}

/// <summary>The SDK's callbacks; also the hidden component on which the stand-in runs its ad timers.</summary>
public class IronSourceEvents : MonoBehaviour
{
    public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action onInterstitialAdOpenedEvent, onInterstitialAdClosedEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onBannerAdLoadedEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;

    static IronSourceEvents runner;

    // Runs the steps one after the other, each after its delay in realtime seconds.
    internal static void Run(params (float delay, Action step)[] steps)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("IronSourceEvents");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            runner = go.AddComponent<IronSourceEvents>();
        }
        runner.StartCoroutine(Play(steps));
    }

    static IEnumerator Play((float delay, Action step)[] steps)
    {
        foreach (var (delay, step) in steps)
        {
            yield return new WaitForSecondsRealtime(delay);
            step();
        }
    }

    // The runner goes only when the engine is reset: the ads that were playing are gone with it.
    void OnDestroy() => IronSource.Agent.Interrupted();

    internal static void RewardedOpened() => onRewardedVideoAdOpenedEvent?.Invoke();
    internal static void RewardedRewarded(IronSourcePlacement p) => onRewardedVideoAdRewardedEvent?.Invoke(p);
    internal static void RewardedClosed() => onRewardedVideoAdClosedEvent?.Invoke();
    internal static void RewardedShowFailed(IronSourceError e) => onRewardedVideoAdShowFailedEvent?.Invoke(e);
    internal static void InterstitialOpened() => onInterstitialAdOpenedEvent?.Invoke();
    internal static void InterstitialClosed() => onInterstitialAdClosedEvent?.Invoke();
    internal static void InterstitialShowFailed(IronSourceError e) => onInterstitialAdShowFailedEvent?.Invoke(e);
    internal static void BannerLoaded() => onBannerAdLoadedEvent?.Invoke();
}

public class IronSource
{
    /// <summary>Seconds an ad takes to open, and then to play before it closes (realtime).</summary>
    const float OpenDelay = 0.5f, PlayTime = 2f;

    static IronSource agent;
    public static IronSource Agent => agent ?? (agent = new IronSource());

    bool initialized, interstitialReady, interstitialLoading, showing;

    static void Log(string s) => Console.WriteLine("[IronSource] " + s);

    /// <summary>
    /// The app key is ignored and nothing is contacted, while the real SDK uses the key to identify
    /// the app to its servers.
    /// </summary>
    public void init(string appKey, params string[] adUnits)
    {
        Log("init " + string.Join(",", adUnits));
        initialized = true;
    }

    internal void Interrupted() => showing = interstitialLoading = false;

    /// <summary>
    /// This only logs, while the real SDK acts on the pause state.
    /// </summary>
    public void onApplicationPause(bool isPaused) => Log(isPaused ? "paused" : "resumed");

    // ---- rewarded video ----
    public bool isRewardedVideoAvailable() => initialized && !showing;
    /// <summary>
    /// A placement is never capped here, while the real SDK reports the capping set up for the
    /// placement.
    /// </summary>
    public bool isRewardedVideoPlacementCapped(string placementName) => false;
    public void showRewardedVideo() => showRewardedVideo("DefaultRewardedVideo");

    public void showRewardedVideo(string placementName)
    {
        if (!isRewardedVideoAvailable()) { IronSourceEvents.RewardedShowFailed(new IronSourceError(509, "Show Fail - No ads to show")); return; }
        Log("rewarded video " + placementName);
        showing = true;
        IronSourceEvents.Run(
            (OpenDelay, IronSourceEvents.RewardedOpened),
            (PlayTime, () =>
            {
                showing = false;
                // The reward is always one "Virtual Item", not the reward configured for the
                // placement as in the real SDK.
                IronSourceEvents.RewardedRewarded(new IronSourcePlacement(placementName, "Virtual Item", 1));
                IronSourceEvents.RewardedClosed();
                Log("rewarded video closed");
            }));
    }

    // ---- interstitial ----
    public bool isInterstitialReady() => interstitialReady;

    public void loadInterstitial()
    {
        if (!initialized || interstitialReady || interstitialLoading) return;
        interstitialLoading = true;
        // Loading always succeeds after the open delay, while the real SDK can also report a load
        // failure.
        IronSourceEvents.Run((OpenDelay, () => { interstitialLoading = false; interstitialReady = true; }));
    }

    public void showInterstitial() => showInterstitial("DefaultInterstitial");

    public void showInterstitial(string placementName)
    {
        if (!interstitialReady || showing) { IronSourceEvents.InterstitialShowFailed(new IronSourceError(509, "Show Fail - No ads to show")); return; }
        Log("interstitial " + placementName);
        interstitialReady = false;
        showing = true;
        IronSourceEvents.Run(
            (OpenDelay, IronSourceEvents.InterstitialOpened),
            (PlayTime, () => { showing = false; IronSourceEvents.InterstitialClosed(); Log("interstitial closed"); }));
    }

    // ---- banner ----
    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position, string placementName)
    {
        if (!initialized) return;
        IronSourceEvents.Run((OpenDelay, () => { Log("banner " + size.Description + " shown at " + position); IronSourceEvents.BannerLoaded(); }));
    }

    public void destroyBanner() => Log("banner destroyed");
}
