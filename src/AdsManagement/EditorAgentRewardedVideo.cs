/*
 * OnClickSkip and OnClickClose raise onSkip and onClose; EditorAdAgent treats only close as
 * earning the reward.
 */
using System;

namespace AdsManagement
{

    public class EditorAgentRewardedVideo : UnityEngine.MonoBehaviour
    {
        public event System.Action onSkip;

        public event System.Action onClose;

        public void OnClickSkip()
        {
            onSkip();
        }

        public void OnClickClose()
        {
            onClose();
        }

    }

}
