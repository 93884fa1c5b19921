/*
 * Static facade that forwards interstitial, rewarded-video and banner requests to
 * IronSourceAgent.singleton and keeps a little state of its own. Banner calls choose a size from
 * the screen's aspect ratio. They route every banner event through OnBannerEvent, which updates
 * haveVisibleBanner and raises onShowBannerFailed on failure. Initialize records the agent's
 * result in isInitialized; no show method here checks that flag, so callers such as the HUD check
 * it themselves.
 */
using UnityEngine;
using System;

namespace AdsManagement
{

    public static class AdsManager
    {
        /// <summary>
        /// Raised only from OnBannerEvent on AdEvent.Failed, and only when it has at least one
        /// subscriber.
        /// </summary>
        public static event Action onShowBannerFailed;

        public static bool isInitialized { get; private set; }

        /// <summary>
        /// Fixed at true; nothing here inspects the agent.
        /// </summary>
        public static bool haveAdAgent { get { return true; } }

        /// <summary>
        /// Set true by a banner Opened event and false by Failed or HideBanner; the public setter
        /// lets other code change it directly too.
        /// </summary>
        public static bool haveVisibleBanner{ get; set; }

        /// <summary>
        /// Both timers are read straight from the agent on every access; nothing is cached here.
        /// </summary>
        public static float timeSinceLastInterstitial { get { return IronSourceAgent.singleton.timeSinceLastInterstitial; } }
        public static float timeSinceLastRewardedVideo { get { return IronSourceAgent.singleton.timeSinceLastRewardedVideo; } }

        /// <summary>
        /// Compares the longer screen side to the shorter one: 2048x1536 gives about 1.33, under
        /// 1.4, so it counts as a tablet; 1920x1080 gives about 1.78, so it does not. A zero side
        /// makes the ratio infinite or NaN, which reads as false.
        /// </summary>
        public static bool isTabletFormat { get { return (float)Math.Max(Screen.width, Screen.height) / Math.Min(Screen.width, Screen.height) < 1.4f; } }


        public static bool isInterstitialReady ()
        {
            return IronSourceAgent.singleton.isInterstitialReady();
        }

	    public static bool isRewardedVideoAvailable ()
        { 
		    return IronSourceAgent.singleton.isRewardedVideoAvailable();
        }



        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public static void Initialize()
        {
            // The result is stored as is, so a false from the agent leaves isInitialized false and
            // the call can be repeated.
            isInitialized = IronSourceAgent.singleton.Initialize(true, true, false, true);
        }



        /// <summary>
        /// Shows the interstitial.
        /// </summary>
        /// <param name="onEvent">On event.</param>
        public static void ShowInterstitial(Action<AdEvent> onEvent)
        {
            IronSourceAgent.singleton.ShowInterstitial(onEvent);
        }



        /// <summary>
        /// Shows the interstitial.
        /// </summary>
        /// <param name="placementId">Placement identifier.</param>
        /// <param name="onEvent">On event.</param>
        public static void ShowInterstitial(string placementId, Action<AdEvent> onEvent)
        {
            IronSourceAgent.singleton.ShowInterstitial(placementId, onEvent);
        }



        /// <summary>
        /// Shows the rewarded video.
        /// </summary>
        /// <param name="onEvent">On event.</param>
        public static void ShowRewardedVideo(Action<AdEvent> onEvent)
        {
            IronSourceAgent.singleton.ShowRewardedVideo(onEvent);
        }



        /// <summary>
        /// Shows the rewarded video.
        /// </summary>
        /// <param name="placementId">Placement identifier.</param>
        /// <param name="onEvent">On event.</param>
        public static void ShowRewardedVideo(string placementId, Action<AdEvent> onEvent)
        {
            IronSourceAgent.singleton.ShowRewardedVideo(placementId, onEvent);
        }



        /// <summary>
        /// Shows the banner bottom.
        /// </summary>
        public static void ShowBannerBottom()
        {
            // Uses the same size rule as every banner method here: TABLET when isTabletFormat
            // holds, otherwise BANNER.
            IronSourceAgent.singleton.ShowBanner(isTabletFormat ? IronSourceBannerSize.TABLET : IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM, OnBannerEvent);
        }



        /// <summary>
        /// Shows the banner bottom.
        /// </summary>
        /// <param name="placementId">Placement identifier.</param>
        public static void ShowBannerBottom(string placementId)
        {
            IronSourceAgent.singleton.ShowBanner(placementId, isTabletFormat ? IronSourceBannerSize.TABLET : IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM, OnBannerEvent);
        }



        /// <summary>
        /// Shows the banner top.
        /// </summary>
        public static void ShowBannerTop()
        {
            IronSourceAgent.singleton.ShowBanner(isTabletFormat ? IronSourceBannerSize.TABLET : IronSourceBannerSize.BANNER, IronSourceBannerPosition.TOP, OnBannerEvent);
        }



        /// <summary>
        /// Shows the banner top.
        /// </summary>
        /// <param name="placementId">Placement identifier.</param>
        public static void ShowBannerTop(string placementId)
        {
            IronSourceAgent.singleton.ShowBanner(placementId, isTabletFormat ? IronSourceBannerSize.TABLET : IronSourceBannerSize.BANNER, IronSourceBannerPosition.TOP, OnBannerEvent);
        }



        /// <summary>
        /// Hides the banner.
        /// </summary>
        public static void HideBanner()
        {
            IronSourceAgent.singleton.HideBanner();
            // Cleared right away rather than through a banner event, since OnBannerEvent has no
            // case for Closed.
            haveVisibleBanner = false;
        }


        /// <summary>
        /// Raises the banner event event.
        /// </summary>
        /// <param name="adEvent">Ad event.</param>
        private static void OnBannerEvent(AdEvent adEvent)
        {
            // Only Opened and Failed change state; Closed and any other event fall through
            // unhandled.
            switch (adEvent)
            {
                case AdEvent.Opened:
                    haveVisibleBanner = true;
                    break;
                case AdEvent.Failed:
                    Debug.Log("AdsManager - Fail to load banner");
                    haveVisibleBanner = false;
                    if (onShowBannerFailed != null)
                    {
                        onShowBannerFailed();
                    }
                    break;
            }
        }
    }
}
