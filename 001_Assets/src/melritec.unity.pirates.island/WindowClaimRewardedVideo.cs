/*
 * Window showing the resource and amount earned from a rewarded video, with buttons that only hide
 * it. When it disappears and the video was launched from the island's ad object, it clears the
 * spawner flag and removes that object, which also restores its map cell.
 */
using melritec.unity.pirates.island.adspawner;
using melritec.unity.pirates.windows;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.island {
    public class WindowClaimRewardedVideo : DropDownWindow {

        public UIButtonClick CloseButton;
        public UIButtonClick AcceptButton;
        public TextMeshPro TitleLabel;
        public UILabel DescriptionLabel;
        public UILabel AcceptButtonLabel;
        public UILabel RewardLabel;
        public UISprite RewardIcon;

        public override void Init(){
            base.Init();
            Localize();
            SetHandlers();
            Show();
        }

        /// <summary>
        /// Fills the reward icon and amount; this is separate from Init, which only sets the
        /// localized texts and handlers.
        /// </summary>
        public void Initialzie(ResourceTypes resType, int rewardAmount) {
            RewardIcon.spriteName = Utils.GetResourceSpriteName(resType);
            // Resizes the sprite to the new icon's native pixel size.
            RewardIcon.MakePixelPerfect();

            RewardLabel.text = rewardAmount.ToString();
        }

        private void Localize() {
            TitleLabel.text = LocalizationManager.GetText("ClaimRewardedVideoTitle");
            DescriptionLabel.text = LocalizationManager.GetText("ClaimRewardedVideoText");
            AcceptButtonLabel.text = LocalizationManager.GetText("ClaimRewardedVideoOk");
        }

        private void SetHandlers(){
            CloseButton.AddCallback(CloseButtonHanlder);
            AcceptButton.AddCallback(AcceptButtonHandler);

            m_Controller.OnScreenDisappeared += m_Controller_OnScreenDisappeared;
        }

        private void CloseButtonHanlder(object sender){
            Hide();
        }

        private void AcceptButtonHandler(object sender){
            Hide();
        }

        private void m_Controller_OnScreenDisappeared(object sender) {
            // Clearing the flag first means a second disappear event does not call Remove again.
            if(AdSpawner.Instance != null && AdSpawner.Instance.LauchFromSpawner == true) {
                AdSpawner.Instance.LauchFromSpawner = false;
                AdSpawner.Instance.Remove();
            }
        }

    }
}
