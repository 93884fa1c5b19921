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
    public static readonly IronSourceBannerSize LARGE = new IronSourceBannerSize("LARGE");
    public static readonly IronSourceBannerSize RECTANGLE = new IronSourceBannerSize("RECTANGLE");
    public static readonly IronSourceBannerSize SMART = new IronSourceBannerSize("SMART");
    public static readonly IronSourceBannerSize TABLET = new IronSourceBannerSize("TABLET");

    public IronSourceBannerSize(string description) { Description = description; }
    public IronSourceBannerSize(int width, int height) { Description = "CUSTOM"; Width = width; Height = height; }

    public string Description { get; }
    public int Width { get; }
    public int Height { get; }
}

public class IronSourceError
{
    readonly int code;
    readonly string description;

    public IronSourceError(int errorCode, string errorDescription) { code = errorCode; description = errorDescription; }
    public int getErrorCode() => code;
    public int getCode() => code;
    public string getDescription() => description;
    public override string ToString() => code + " : " + description;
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
    public override string ToString() => placementName + " : " + rewardName + " : " + rewardAmount;
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo", INTERSTITIAL = "interstitial", OFFERWALL = "offerwall", BANNER = "banner";
}

/// <summary>The SDK's callbacks; also the hidden component on which the stand-in runs its ad timers.</summary>
public class IronSourceEvents : MonoBehaviour
{
    public static event Action onSdkInitializationCompletedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdStartedEvent, onRewardedVideoAdEndedEvent, onRewardedVideoAdClosedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent, onRewardedVideoAdClickedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action onInterstitialAdReadyEvent, onInterstitialAdOpenedEvent, onInterstitialAdShowSucceededEvent, onInterstitialAdClosedEvent, onInterstitialAdClickedEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent, onInterstitialAdShowFailedEvent;
    public static event Action onBannerAdLoadedEvent, onBannerAdClickedEvent, onBannerAdScreenPresentedEvent, onBannerAdScreenDismissedEvent, onBannerAdLeftApplicationEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;

    static IronSourceEvents runner;

    // Runs the steps one after the other, each after its delay in realtime seconds.
    internal static void Run(params (float delay, Action step)[] steps)
    {
        if (runner == null)
        {
            // A new runner means the engine was reset: the ads that were playing are gone.
            IronSource.Agent.Interrupted();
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
            if (delay > 0f) yield return new WaitForSecondsRealtime(delay);
            step();
        }
    }

    internal static void SdkInitialized() => onSdkInitializationCompletedEvent?.Invoke();
    internal static void RewardedAvailability(bool available) => onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    internal static void RewardedOpened() => onRewardedVideoAdOpenedEvent?.Invoke();
    internal static void RewardedStarted() => onRewardedVideoAdStartedEvent?.Invoke();
    internal static void RewardedEnded() => onRewardedVideoAdEndedEvent?.Invoke();
    internal static void RewardedRewarded(IronSourcePlacement p) => onRewardedVideoAdRewardedEvent?.Invoke(p);
    internal static void RewardedClosed() => onRewardedVideoAdClosedEvent?.Invoke();
    internal static void RewardedShowFailed(IronSourceError e) => onRewardedVideoAdShowFailedEvent?.Invoke(e);
    internal static void InterstitialReady() => onInterstitialAdReadyEvent?.Invoke();
    internal static void InterstitialOpened() => onInterstitialAdOpenedEvent?.Invoke();
    internal static void InterstitialShowSucceeded() => onInterstitialAdShowSucceededEvent?.Invoke();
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

    public static string pluginVersion() => "stand-in";

    static void Log(string s) => Console.WriteLine("[IronSource] " + s);

    public void init(string appKey) => init(appKey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER);

    public void init(string appKey, params string[] adUnits)
    {
        Log("init " + string.Join(",", adUnits));
        initialized = true;
        IronSourceEvents.Run((0f, IronSourceEvents.SdkInitialized), (OpenDelay, () => IronSourceEvents.RewardedAvailability(true)));
    }

    internal void Interrupted() => showing = interstitialLoading = false;

    public void validateIntegration() => Log("integration valid");
    public void setConsent(bool consent) => Log("consent " + consent);
    public void setUserId(string userId) => Log("user " + userId);
    public void setMetaData(string key, string value) => Log("meta " + key + "=" + value);
    public void setAdaptersDebug(bool enabled) { }
    public void shouldTrackNetworkState(bool track) { }
    public void onApplicationPause(bool isPaused) => Log(isPaused ? "paused" : "resumed");

    // ---- rewarded video ----
    public bool isRewardedVideoAvailable() => initialized && !showing;
    public bool isRewardedVideoPlacementCapped(string placementName) => false;
    public IronSourcePlacement getPlacementInfo(string placementName) => new IronSourcePlacement(placementName ?? "DefaultRewardedVideo", "Virtual Item", 1);
    public void showRewardedVideo() => showRewardedVideo("DefaultRewardedVideo");

    public void showRewardedVideo(string placementName)
    {
        if (!isRewardedVideoAvailable()) { IronSourceEvents.RewardedShowFailed(new IronSourceError(509, "Show Fail - No ads to show")); return; }
        Log("rewarded video " + placementName);
        showing = true;
        IronSourceEvents.Run(
            (OpenDelay, () => { IronSourceEvents.RewardedOpened(); IronSourceEvents.RewardedStarted(); }),
            (PlayTime, () =>
            {
                showing = false;
                IronSourceEvents.RewardedEnded();
                IronSourceEvents.RewardedRewarded(getPlacementInfo(placementName));
                IronSourceEvents.RewardedClosed();
                Log("rewarded video closed");
            }));
    }

    // ---- interstitial ----
    public bool isInterstitialReady() => interstitialReady;
    public bool isInterstitialPlacementCapped(string placementName) => false;

    public void loadInterstitial()
    {
        if (!initialized || interstitialReady || interstitialLoading) return;
        interstitialLoading = true;
        IronSourceEvents.Run((OpenDelay, () => { interstitialLoading = false; interstitialReady = true; IronSourceEvents.InterstitialReady(); }));
    }

    public void showInterstitial() => showInterstitial("DefaultInterstitial");

    public void showInterstitial(string placementName)
    {
        if (!interstitialReady || showing) { IronSourceEvents.InterstitialShowFailed(new IronSourceError(509, "Show Fail - No ads to show")); return; }
        Log("interstitial " + placementName);
        interstitialReady = false;
        showing = true;
        IronSourceEvents.Run(
            (OpenDelay, () => { IronSourceEvents.InterstitialOpened(); IronSourceEvents.InterstitialShowSucceeded(); }),
            (PlayTime, () => { showing = false; IronSourceEvents.InterstitialClosed(); Log("interstitial closed"); }));
    }

    // ---- banner ----
    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position) => loadBanner(size, position, null);

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position, string placementName)
    {
        if (!initialized) return;
        IronSourceEvents.Run((OpenDelay, () => { Log("banner " + size.Description + " shown at " + position); IronSourceEvents.BannerLoaded(); }));
    }

    public void displayBanner() => Log("banner displayed");
    public void hideBanner() => Log("banner hidden");
    public void destroyBanner() => Log("banner destroyed");
    public bool isBannerPlacementCapped(string placementName) => false;
}
