/*
 * OnClickClose raises onClose, which EditorAdAgent handles to destroy the interstitial copy.
 */
using UnityEngine;
using System;

namespace AdsManagement
{

    public class EditorAgentInterstitial : MonoBehaviour
    {
        public event System.Action onClose;

        public void OnClickClose()
        {
            onClose();
        }
    }
}
