/*
 * Confirmation window asking the player to watch a rewarded video. Close and Discard only hide it.
 * Accept logs an analytics event, hides the window, asks the player object to keep the session
 * alive and starts the video. When the window disappears without Accept, it clears AdSpawner's
 * LauchFromSpawner flag.
 */
using melritec.unity.analytics;
using melritec.unity.pirates.island.adspawner;
using melritec.unity.pirates.windows;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.island{
    public class WindowApproveRewardedVideo : DropDownWindow{

        public UIButtonClick CloseButton;
        public UIButtonClick DiscardButton;
        public UIButtonClick AcceptButton;
        public TextMeshPro TitleLabel;
        public UILabel DescriptionLabel;
        public UILabel Label;
        public UILabel DiscardButtonLabel;
        public UILabel AcceptButtonLabel;

        public override void Init(){
            base.Init();
            Localize();
            SetHandlers();
            Show();
        }

        private void Localize() {
            TitleLabel.text = LocalizationManager.GetText("ApproveRewardedVideoTitle");
            DescriptionLabel.text = LocalizationManager.GetText("ApproveRewardedVideoText");
            DiscardButtonLabel.text = LocalizationManager.GetText("ApproveRewardedVideoCancel");
            AcceptButtonLabel.text = LocalizationManager.GetText("ApproveRewardedVideoOk");
            Label.text = LocalizationManager.GetText("ApproveRewardedVideoOr");
        }

        private void SetHandlers(){
            CloseButton.AddCallback(CloseButtonHanlder);
            DiscardButton.AddCallback(CloseButtonHanlder);
            AcceptButton.AddCallback(AcceptButtonHandler);

            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
        }

        /// <summary>
        /// Shared by Close and Discard; the disappear handler does the flag cleanup.
        /// </summary>
        private void CloseButtonHanlder(object sender){
            Hide();
        }

        private void AcceptButtonHandler(object sender){

            // Unsubscribed before Hide, so closing on accept leaves LauchFromSpawner set; only a
            // close or discard clears it.
            m_Controller.OnScreenDisappeared -= m_Controller_OnScreenDisappeared;
            Analytics.TrackAnalytics(AnalyticsEvents.EventName(AnalyticsEvents.AnalyticsEventTypes.RewardedVideoShowTry));
            Hide();
            GameSettings.Instance.Player.RequestKeepAlive();
            RewardedVideoController.Instance.ShowRewardedVideo();
        }

        private void m_Controller_OnScreenDisappeared(object sender) {
            // AdSpawner.Instance stays null until an AdSpawner's Awake has run.
            if(AdSpawner.Instance != null && AdSpawner.Instance.LauchFromSpawner == true) {
                AdSpawner.Instance.LauchFromSpawner = false;
            }
        }

        /// <summary>
        /// true blocks all three buttons and closing by Esc; false restores them.
        /// </summary>
        public void DisableInput(bool state){
            CloseButton.GetComponent<Collider>().enabled = !state;
            DiscardButton.GetComponent<Collider>().enabled = !state;
            AcceptButton.GetComponent<Collider>().enabled = !state;

            CloseByEsc = !state;
        }
    }
}
