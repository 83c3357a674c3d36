using System;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.windows;
using UnityEngine;

namespace melritec.unity.popup
{
    public class PopupManager : MonoBehaviour
    {
        public enum RatemeResult
        {
            RATED,
            REMIND,
            DECLINED
        }

        public static PopupManager Instance;

        private Action<RatemeResult> m_OnRateMeComplete;

        void Awake()
        {
            Instance = this;
        }

        // Rate opens the store page, the second button declines, closing the window means "remind later".
        public void ShowRateMe(string title, string message, string rateStr, string remindStr, string declineStr, Action<RatemeResult> onComplete)
        {
            m_OnRateMeComplete = onComplete;
            InformationWindowsManager.Instance.ShowInfoWindowWithOkCancelClose(title, message, rateStr, declineStr,
                RateHandler, DeclineHandler, RemindHandler);
        }

        private void RateHandler(object sender)
        {
            Application.OpenURL(VersionsData.GetMarketURL());
            RateMeComplete(RatemeResult.RATED);
        }

        private void DeclineHandler(object sender)
        {
            RateMeComplete(RatemeResult.DECLINED);
        }

        private void RemindHandler(object sender)
        {
            RateMeComplete(RatemeResult.REMIND);
        }

        private void RateMeComplete(RatemeResult result)
        {
            if (m_OnRateMeComplete != null)
            {
                m_OnRateMeComplete(result);
            }
        }
    }
}
