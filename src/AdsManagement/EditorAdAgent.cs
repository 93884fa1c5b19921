/*
 * Stands in for the ad network inside the editor by instantiating prefab copies from Resources in
 * place of real ads. It is a lazily created singleton that survives scene loads. Initialize must
 * run before any show call, since the show methods instantiate the prefabs it loads. Each ad kind
 * keeps one callback and one live instance. The prefab's components report clicks back through
 * events; the handlers destroy the instance and send Closed, plus Rewarded for a finished rewarded
 * video. The agent also measures the time since the last completed interstitial and rewarded
 * video.
 */
using UnityEngine;
using System.Collections;
using System;

namespace AdsManagement
{

    public class EditorAdAgent : MonoBehaviour
    {
        private static EditorAdAgent s_singleton = null;

        /// <summary>
        /// Gets the singleton.
        /// </summary>
        /// <value>The singleton.</value>
        public static EditorAdAgent singleton
        {
            get
            {
                // The first access builds a new GameObject and adds this component; AddComponent
                // runs Awake at once, which already stores the instance, and the setter then
                // stores the same one again.
                if (s_singleton == null)
                {
                    GameObject singletonObject = new GameObject();
                    singletonObject.name = "EditorAdAgent";
                    EditorAdAgent.singleton = singletonObject.AddComponent<EditorAdAgent>();
                }

                return s_singleton;
            }
            private set
            {
                s_singleton = value;
                // Every instance assigned here is marked to persist across scene loads.
                DontDestroyOnLoad(value.gameObject);
            }
        }

        private GameObject interstitialPrefab { get; set; }

        private Action<AdEvent> interstitialEventAction { get; set; }

        private GameObject currentInterstitial { get; set; }

        private GameObject rewardedVideoPrefab { get; set; }

        private Action<AdEvent> rewardedVideoEventAction { get; set; }

        private GameObject currentRewardedVideo { get; set; }

        private GameObject bannerTopPrefab { get; set; }

        private GameObject bannerBottomPrefab { get; set; }

        private GameObject currentBanner { get; set; }

        private Action<AdEvent> bannerEventAction { get; set; }

        /// <summary>
        /// -1 means no completion yet; Update starts counting only once a close handler sets it to
        /// 0.
        /// </summary>
        private float m_timeSinceLastInterstitial = -1;
        public float timeSinceLastInterstitial { get { return m_timeSinceLastInterstitial; } }

        private float m_timeSinceLastRewardedVideo = -1;
        public float timeSinceLastRewardedVideo { get { return m_timeSinceLastRewardedVideo; } }

        private void Awake()
        {
            // A second agent, for example one placed in a scene, removes its own GameObject so
            // that only the first one stays.
            if (s_singleton == null)
            {
                EditorAdAgent.singleton = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public bool Initialize()
        {

            interstitialPrefab = Resources.Load("EditorIniterstitial") as GameObject;
            rewardedVideoPrefab = Resources.Load("EditorRewardedVideo") as GameObject;
            bannerTopPrefab = Resources.Load("EditorPhoneBannerTop") as GameObject;
            bannerBottomPrefab = Resources.Load("EditorPhoneBannerBottom") as GameObject;

            // Returns true without checking whether any prefab was found.
            return true;
        }

        void Update()
        {
            if (m_timeSinceLastInterstitial >= 0)
            {
                // Counts in scaled frame time: 0 right after a close, then about 3.0 after three
                // seconds of frames at normal time scale.
                m_timeSinceLastInterstitial += Time.deltaTime;
            }
            if (m_timeSinceLastRewardedVideo >= 0)
            {
                m_timeSinceLastRewardedVideo += Time.deltaTime;
            }
        }

        /// <summary>
        /// Shows interstitial.
        /// </summary>
        /// <param name="onEvent">On event.</param>
        public void ShowInterstitial(Action<AdEvent> onEvent)
        {
            interstitialEventAction = onEvent;
            // The prefab appears half a second later in scaled time; a newer call replaces the
            // stored callback before that happens.
            StartCoroutine(ShowInterstitialWithDelay(0.5f));
        }

        private IEnumerator ShowInterstitialWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);

            currentInterstitial = Instantiate(interstitialPrefab);
            // Hidden from the Hierarchy window but still active in the scene.
            currentInterstitial.hideFlags = HideFlags.HideInHierarchy;

            EditorAgentInterstitial editorInterstitial = currentInterstitial.GetComponent<EditorAgentInterstitial>();
            // Opened is sent only after the instance exists and its close handler is attached.
            editorInterstitial.onClose += OnInterstitialClosed;

            interstitialEventAction(AdEvent.Opened);
        }

        /// <summary>
        /// Raises the interstitial closed event.
        /// </summary>
        private void OnInterstitialClosed()
        {
            Destroy(currentInterstitial.gameObject);
            currentInterstitial = null;
            interstitialEventAction(AdEvent.Closed);

            // The timer restarts only when an interstitial is closed, not when one opens.
            m_timeSinceLastInterstitial = 0;
        }



        /// <summary>
        /// Shows rewarded video.
        /// </summary>
        /// <param name="onEvent">On event.</param>
        public void ShowRewardedVideo(Action<AdEvent> onEvent)
        {
            rewardedVideoEventAction = onEvent;
            StartCoroutine(ShowRewardedVideoWithDelay(0.5f));
        }

        private IEnumerator ShowRewardedVideoWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);

            currentRewardedVideo = Instantiate(rewardedVideoPrefab);
            currentRewardedVideo.hideFlags = HideFlags.HideInHierarchy;
            EditorAgentRewardedVideo editorRewardedVideo = currentRewardedVideo.GetComponent<EditorAgentRewardedVideo>();
            editorRewardedVideo.onSkip += OnRewardedVideoSkipped;
            editorRewardedVideo.onClose += OnRewardedVideoClosed;
            rewardedVideoEventAction(AdEvent.Opened);
        }

        private void OnRewardedVideoSkipped()
        {
            // Skipping sends Closed without Rewarded and leaves the rewarded-video timer
            // unchanged.
            Destroy(currentRewardedVideo.gameObject);
            currentRewardedVideo = null;
            rewardedVideoEventAction(AdEvent.Closed);
        }

        private void OnRewardedVideoClosed()
        {
            Destroy(currentRewardedVideo.gameObject);
            currentRewardedVideo = null;

            // Closed comes before Rewarded, so a listener sees the video closed before it sees the
            // reward.
            rewardedVideoEventAction(AdEvent.Closed);
            rewardedVideoEventAction(AdEvent.Rewarded);

            m_timeSinceLastRewardedVideo = 0;
        }


        /// <summary>
        /// Shows banner.
        /// </summary>
        /// <param name="onEvent">On event.</param>
        public void ShowBannerBottom(Action<AdEvent> onEvent)
        {
            // Only one banner exists at a time: a second show call returns early, keeps the
            // earlier callback and sends no Opened.
            if (currentBanner != null)
            {
                return;
            }

            bannerEventAction = onEvent;
            currentBanner = Instantiate(bannerBottomPrefab);
            currentBanner.hideFlags = HideFlags.HideInHierarchy;
            bannerEventAction(AdEvent.Opened);
        }

        public void ShowBannerTop(Action<AdEvent> onEvent)
        {

            if (currentBanner != null)
            {
                return;
            }

            bannerEventAction = onEvent;
            currentBanner = Instantiate(bannerTopPrefab);
            currentBanner.hideFlags = HideFlags.HideInHierarchy;
            bannerEventAction(AdEvent.Opened);
        }


        /// <summary>
        /// Hides the banner.
        /// </summary>
        public void HideBanner()
        {

            // With no banner, nothing is destroyed and no Closed event is sent.
            if (currentBanner == null)
            {
                return;
            }

            Destroy(currentBanner.gameObject);
            currentBanner = null;
            bannerEventAction(AdEvent.Closed);
        }
    }
}
