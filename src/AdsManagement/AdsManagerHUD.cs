/*
 * Immediate-mode test panel that rebuilds its layout on every OnGUI call and drives AdsManager
 * through buttons. Before initialization it offers only Initialize; afterwards it offers an
 * interstitial, a rewarded video and a banner toggle. isVideoLoading is set when a video is
 * requested and cleared by the Closed or Failed callbacks. While it is set, the panel shows only a
 * full-screen LOADING label.
 */
using UnityEngine;

namespace AdsManagement
{

    public class AdsManagerHUD : MonoBehaviour
    {
        private bool isVideoLoading { get; set; }

        private bool isVideoDisplaying { get; set; }

        private int padding = 10;

        private int spacing = 5;

        private int elementWidth;

        private int elemHeight;

        private int xpos;

        private int ypos;

        /// <summary>
        /// Runs at the start of every OnGUI, and resetting xpos and ypos here is what stops the
        /// ypos increments from piling up across frames.
        /// </summary>
        private void LoadGUISkin()
        {
            elementWidth = Screen.width - padding * 2;
            xpos = padding;
            ypos = padding;


            // Element height is one fifteenth of the longer screen side: on 1920x1080 that is 128
            // pixels, with 64-pixel fonts and a 133-pixel step between rows.
            elemHeight = Mathf.Max(Screen.width, Screen.height) / 15;
            GUI.skin.label.fontSize = elemHeight / 2;
            GUI.skin.label.alignment = TextAnchor.MiddleLeft;
            GUI.skin.textField.fontSize = elemHeight / 2;
            GUI.skin.textField.alignment = TextAnchor.MiddleLeft;
            GUI.skin.button.fontSize = elemHeight / 2;
            GUI.skin.button.alignment = TextAnchor.MiddleCenter;
        }

        void OnGUI()
        {

            LoadGUISkin();

            int interval = elemHeight + spacing;

            // In the editor, once a video reports Opened, the panel draws nothing until Closed
            // clears isVideoDisplaying.
            if (isVideoDisplaying && Application.isEditor) { return; }


            if (isVideoLoading)
            {
                // This alignment change lasts only until the next LoadGUISkin resets it.
                GUI.skin.label.alignment = TextAnchor.MiddleCenter;
                GUI.skin.label.fontStyle = FontStyle.Bold;
                GUI.Label(new Rect(0, 0, Screen.width, Screen.height), "LOADING");

            }
            else if (!AdsManager.isInitialized)
            {
                if (GUI.Button(new Rect(xpos, ypos, elementWidth, elemHeight), "Initialize"))
                {
                    AdsManager.Initialize();
                }

            }
            else
            {
                if (GUI.Button(new Rect(xpos, ypos, elementWidth, elemHeight), "Show Interstitial"))
                {
                    ShowInterstitial();
                }

                ypos += interval;

                if (GUI.Button(new Rect(xpos, ypos, elementWidth, elemHeight), "Show Rewarded Video"))
                {
                    ShowRewardedVideo();
                }

                ypos += interval;

                // The toggle follows AdsManager.haveVisibleBanner, so its label switches only
                // after the banner's Opened event or a hide, not at the click itself.
                if (!AdsManager.haveVisibleBanner)
                {
                    if (GUI.Button(new Rect(xpos, ypos, elementWidth, elemHeight), "Show Banner"))
                    {
                        ShowBanner();
                    }
                }
                else if (GUI.Button(new Rect(xpos, ypos, elementWidth, elemHeight), "Hide banner"))
                {
                    HideBanner();
                }


            }


        }

        private void ShowInterstitial()
        {
            // Set before the request so the next frame shows LOADING; only a Closed or Failed
            // callback clears it.
            isVideoLoading = true;
            AdsManager.ShowInterstitial(OnInterstitialEvent);
        }

        private void ShowRewardedVideo()
        {
            isVideoLoading = true;
            AdsManager.ShowRewardedVideo(OnRewardedEvent);
        }

        private void ShowBanner()
        {
            AdsManager.ShowBannerBottom();
        }

        private void HideBanner()
        {
            AdsManager.HideBanner();
        }

        private void OnInterstitialEvent(AdEvent adEvent)
        {
            switch (adEvent)
            {
                case AdEvent.Opened:
                    Debug.Log("Interstitial Opened");
                    isVideoDisplaying = true;
                    break;
                case AdEvent.Closed:
                    Debug.Log("Interstitial Closed");
                    isVideoDisplaying = false;
                    isVideoLoading = false;
                    break;
                case AdEvent.Failed:
                    Debug.Log("Interstitial Failed");
                    // Failure clears only isVideoLoading; isVideoDisplaying stays as it was.
                    isVideoLoading = false;
                    break;

            }
        }

        private void OnRewardedEvent(AdEvent adEvent)
        {
            switch (adEvent)
            {
                case AdEvent.Opened:
                    Debug.Log("Rewarded video Opened");
                    isVideoDisplaying = true;
                    break;
                case AdEvent.Closed:
                    Debug.Log("Rewarded video Closed");
                    isVideoLoading = false;
                    isVideoDisplaying = false;
                    break;
                case AdEvent.Failed:
                    isVideoLoading = false;
                    Debug.Log("Rewarded video Failed");
                    break;
                // The reward is only logged here; no state changes.
                case AdEvent.Rewarded:
                    Debug.Log("Rewarded video Rewarded");
                    break;
            }
        }



    }
}
