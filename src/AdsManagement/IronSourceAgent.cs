/*
 * Wraps the ironSource SDK in one agent kept across scene loads: Awake registers the first
 * instance and adds its handlers to the SDK's static events, and OnDestroy removes them. Each Show
 * call stores a callback for its ad kind (interstitial, rewarded video or banner) and then asks
 * the SDK. The SDK's events then reach that stored callback as AdEvent values. Rewarded video
 * keeps a little state so that Rewarded always follows Closed, and the agent also counts seconds
 * since the last interstitial close and the last reward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace AdsManagement
{

    /// <summary>
    /// Adapter from the ironSource SDK's static events to one callback per ad request, as
    /// EditorAdAgent reports its editor ads: Opened, then Closed, then Rewarded for a rewarded video
    /// watched to the end; Failed when an ad cannot show.
    /// </summary>
    public class IronSourceAgent : MonoBehaviour
    {
        private const string APP_KEY = "YOUR_IRONSOURCE_APP_KEY";

        /// <summary>
        /// Awake reads this field to decide whether an agent is already registered, so only one
        /// agent ever subscribes.
        /// </summary>
        private static IronSourceAgent s_singleton = null;

        /// <summary>
        /// Gets the singleton; the first access creates its GameObject, kept across scene loads.
        /// </summary>
        public static IronSourceAgent singleton
        {
            get
            {
                if (s_singleton == null)
                {
                    // AddComponent runs the new agent's Awake at once, which already registers it
                    // and subscribes it to the SDK events; the assignment below then stores the
                    // same component again.
                    GameObject singletonObject = new GameObject();
                    singletonObject.name = "IronSourceAgent";
                    IronSourceAgent.singleton = singletonObject.AddComponent<IronSourceAgent>();
                }

                return s_singleton;
            }
            private set
            {
                s_singleton = value;
                // value must be a live component, since its gameObject is read; the object then
                // survives scene loads with the agent.
                DontDestroyOnLoad(value.gameObject);
            }
        }

        /// <summary>
        /// One slot per ad kind: each Show call replaces the callback, and every later SDK event of
        /// that kind goes to it.
        /// </summary>
        private Action<AdEvent> interstitialEventAction { get; set; }

        private Action<AdEvent> rewardedVideoEventAction { get; set; }

        private Action<AdEvent> bannerEventAction { get; set; }

        /// <summary>
        /// Set from the moment a banner is requested, not only once it has loaded; a load failure
        /// or HideBanner clears it.
        /// </summary>
        private bool haveBanner;

        /// <summary>
        /// The SDK may report the reward before or after the close; it is passed on after Closed.
        /// </summary>
        private bool rewardedVideoOpen;
        /// <summary>
        /// A reward the SDK has reported but which is not yet passed on, because the video is still
        /// open.
        /// </summary>
        private bool rewardPending;

        /// <summary>
        /// -1 until the first ad of the kind has closed, then counts up from 0 each close.
        /// </summary>
        private float m_timeSinceLastInterstitial = -1;
        public float timeSinceLastInterstitial { get { return m_timeSinceLastInterstitial; } }

        /// <summary>
        /// This timer is reset by GiveReward, at the reward, while the interstitial one is reset at
        /// the close.
        /// </summary>
        private float m_timeSinceLastRewardedVideo = -1;
        public float timeSinceLastRewardedVideo { get { return m_timeSinceLastRewardedVideo; } }

        private void Awake()
        {
            if (s_singleton == null)
            {
                // The first agent registers itself; any later one destroys its object and returns
                // before subscribing.
                IronSourceAgent.singleton = this;
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            SubscribeToSdkEvents(true);
        }

        /// <summary>
        /// The SDK's events are static: the agent leaves them when it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            // ReferenceEquals compares the references themselves, not Unity's overloaded equality,
            // so only the registered agent removes its handlers; a duplicate never added any.
            if (ReferenceEquals(s_singleton, this))
            {
                SubscribeToSdkEvents(false);
            }
        }

        /// <summary>
        /// Adds or removes the same nine handlers; both lists must stay matched, or a handler would
        /// remain on the static events after the agent is gone.
        /// </summary>
        private void SubscribeToSdkEvents(bool subscribe)
        {
            if (subscribe)
            {
                IronSourceEvents.onInterstitialAdOpenedEvent += OnInterstitialOpened;
                IronSourceEvents.onInterstitialAdClosedEvent += OnInterstitialClosed;
                IronSourceEvents.onInterstitialAdShowFailedEvent += OnInterstitialShowFailed;
                IronSourceEvents.onRewardedVideoAdOpenedEvent += OnRewardedVideoOpened;
                IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoRewarded;
                IronSourceEvents.onRewardedVideoAdClosedEvent += OnRewardedVideoClosed;
                IronSourceEvents.onRewardedVideoAdShowFailedEvent += OnRewardedVideoShowFailed;
                IronSourceEvents.onBannerAdLoadedEvent += OnBannerLoaded;
                IronSourceEvents.onBannerAdLoadFailedEvent += OnBannerLoadFailed;
            }
            else
            {
                IronSourceEvents.onInterstitialAdOpenedEvent -= OnInterstitialOpened;
                IronSourceEvents.onInterstitialAdClosedEvent -= OnInterstitialClosed;
                IronSourceEvents.onInterstitialAdShowFailedEvent -= OnInterstitialShowFailed;
                IronSourceEvents.onRewardedVideoAdOpenedEvent -= OnRewardedVideoOpened;
                IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnRewardedVideoRewarded;
                IronSourceEvents.onRewardedVideoAdClosedEvent -= OnRewardedVideoClosed;
                IronSourceEvents.onRewardedVideoAdShowFailedEvent -= OnRewardedVideoShowFailed;
                IronSourceEvents.onBannerAdLoadedEvent -= OnBannerLoaded;
                IronSourceEvents.onBannerAdLoadFailedEvent -= OnBannerLoadFailed;
            }
        }

        /// <summary>
        /// Starts the SDK with the ad units asked for, and loads a first interstitial.
        /// </summary>
        public bool Initialize(bool rewardedVideo, bool interstitial, bool offerwall, bool banner)
        {
            List<string> adUnits = new List<string>();
            if (rewardedVideo) adUnits.Add(IronSourceAdUnits.REWARDED_VIDEO);
            if (interstitial) adUnits.Add(IronSourceAdUnits.INTERSTITIAL);
            if (offerwall) adUnits.Add(IronSourceAdUnits.OFFERWALL);
            if (banner) adUnits.Add(IronSourceAdUnits.BANNER);
            // The app key and the requested units go to the SDK together in a single init call.
            IronSource.Agent.init(APP_KEY, adUnits.ToArray());

            if (interstitial)
            {
                IronSource.Agent.loadInterstitial();
            }
            // Returns true whatever the flags or the SDK's state.
            return true;
        }

        void Update()
        {
            // Time.deltaTime is scaled time, so these timers stop while Time.timeScale is 0; at 60
            // frames per second, 120 frames after a close the value is about 2.
            if (m_timeSinceLastInterstitial >= 0)
            {
                m_timeSinceLastInterstitial += Time.deltaTime;
            }
            if (m_timeSinceLastRewardedVideo >= 0)
            {
                m_timeSinceLastRewardedVideo += Time.deltaTime;
            }
        }

        void OnApplicationPause(bool isPaused)
        {
            // The SDK is told when the application pauses or resumes.
            IronSource.Agent.onApplicationPause(isPaused);
        }

        public bool isInterstitialReady()
        {
            return IronSource.Agent.isInterstitialReady();
        }

        public bool isRewardedVideoAvailable()
        {
            return IronSource.Agent.isRewardedVideoAvailable();
        }

        public bool isRewardedVideoPlacementCapped(string placementName)
        {
            // Whether the named placement has reached its cap.
            return IronSource.Agent.isRewardedVideoPlacementCapped(placementName);
        }

        /// <summary>
        /// Only the most recent callback is kept.
        /// </summary>
        public void ShowInterstitial(Action<AdEvent> onEvent)
        {
            interstitialEventAction = onEvent;
            // The show result comes later through the SDK events, not from this call.
            IronSource.Agent.showInterstitial();
        }

        public void ShowInterstitial(string placementId, Action<AdEvent> onEvent)
        {
            interstitialEventAction = onEvent;
            IronSource.Agent.showInterstitial(placementId);
        }

        private void OnInterstitialOpened()
        {
            interstitialEventAction(AdEvent.Opened);
        }

        private void OnInterstitialShowFailed(IronSourceError error)
        {
            interstitialEventAction(AdEvent.Failed);
        }

        private void OnInterstitialClosed()
        {
            // The timer is reset before the callback, so the callback reads 0.
            m_timeSinceLastInterstitial = 0;
            interstitialEventAction(AdEvent.Closed);
            // The next interstitial loads while the game goes on.
            IronSource.Agent.loadInterstitial();
        }

        public void ShowRewardedVideo(Action<AdEvent> onEvent)
        {
            rewardedVideoEventAction = onEvent;
            IronSource.Agent.showRewardedVideo();
        }

        public void ShowRewardedVideo(string placementId, Action<AdEvent> onEvent)
        {
            rewardedVideoEventAction = onEvent;
            IronSource.Agent.showRewardedVideo(placementId);
        }

        private void OnRewardedVideoOpened()
        {
            // A new video clears any reward left over from an earlier one.
            rewardedVideoOpen = true;
            rewardPending = false;
            rewardedVideoEventAction(AdEvent.Opened);
        }

        private void OnRewardedVideoRewarded(IronSourcePlacement placement)
        {
            // Example: reward before close, with open true, stays pending and is sent after
            // Closed; reward after close, with open false, is sent at once. Either way Closed
            // comes first.
            rewardPending = true;
            if (!rewardedVideoOpen)
            {
                GiveReward();
            }
        }

        /// <summary>
        /// Without a reward (skipped video) only Closed is sent.
        /// </summary>
        private void OnRewardedVideoClosed()
        {
            rewardedVideoOpen = false;
            rewardedVideoEventAction(AdEvent.Closed);
            if (rewardPending)
            {
                GiveReward();
            }
        }

        private void OnRewardedVideoShowFailed(IronSourceError error)
        {
            rewardedVideoEventAction(AdEvent.Failed);
        }

        private void GiveReward()
        {
            // Cleared first so that a later close cannot send the reward a second time.
            rewardPending = false;
            m_timeSinceLastRewardedVideo = 0;
            rewardedVideoEventAction(AdEvent.Rewarded);
        }

        /// <summary>
        /// Only one banner at a time: a second request is ignored and its callback never called.
        /// </summary>
        public void ShowBanner(IronSourceBannerSize size, IronSourceBannerPosition position, Action<AdEvent> onEvent)
        {
            // A null placement is passed through to the SDK's loadBanner.
            ShowBanner(null, size, position, onEvent);
        }

        public void ShowBanner(string placementId, IronSourceBannerSize size, IronSourceBannerPosition position, Action<AdEvent> onEvent)
        {
            // Checked against the flag, which is set at request time, so a request during a
            // pending load is ignored too.
            if (haveBanner)
            {
                return;
            }
            haveBanner = true;
            bannerEventAction = onEvent;
            IronSource.Agent.loadBanner(size, position, placementId);
        }

        private void OnBannerLoaded()
        {
            // A banner that has loaded is reported as Opened.
            bannerEventAction(AdEvent.Opened);
        }

        private void OnBannerLoadFailed(IronSourceError error)
        {
            // Cleared so that a later ShowBanner may try again.
            haveBanner = false;
            bannerEventAction(AdEvent.Failed);
        }

        /// <summary>
        /// With no banner shown, nothing happens and no Closed event is sent.
        /// </summary>
        public void HideBanner()
        {
            if (!haveBanner)
            {
                return;
            }
            // The flag is cleared and the banner destroyed before Closed, so the callback may
            // already request a new banner.
            haveBanner = false;
            IronSource.Agent.destroyBanner();
            bannerEventAction(AdEvent.Closed);
        }
    }
}
