/*
 * Shows one quest row. Display fills the labels and reward sprite, then chooses which button stays
 * visible. Start wires the Claim and Show buttons to raise OnClaimReward or OnShowMeToolTip with
 * the stored id. For timed quests, UpdateDynamicProgress hides both buttons, shows the timer block
 * and attaches a Timer component. The Timer's step events redraw the bar, and its end event brings
 * back the Claim button and marks the quest complete.
 */
using System;
using System.Collections.Generic;
using melritec.unity.pirates.timer;
using UnityEngine;

namespace melritec.unity.pirates.island {
    public class UIQuestItem: MonoBehaviour {
        #region Public variables
        /// <summary>
        /// Raised with the id given to Display and with this item, so one listener can serve every
        /// row.
        /// </summary>
        public Action<int, UIQuestItem> OnClaimReward;
        public Action<int, UIQuestItem> OnShowMeToolTip;
        
        public UILabel DescriptionLabel;
        public UILabel ClaimLabel;
        public UILabel ShowLabel;
        
        public UILabel RewardTitleLabel;
        public UILabel RewardAmountLabel;
        public UILabel StatusLabel;
        public UISprite RewardSprite;
        public UIButtonClick ClaimBtn;
        public UIButtonClick ShowBtn;
        
        [Header("Timer")]
        public GameObject TimeParent;
        public UISprite Sprite_FG;
        public UILabel Label_TimerText;
        #endregion
        
        #region Private variables
        private int m_RewardAmount;
        private UIAtlas m_Atlas = null;
        /// <summary>
        /// Stays -1 until Display runs; the handlers pass this value as it is.
        /// </summary>
        private int m_ID = -1;
        private string m_RewardSpriteName = string.Empty;
        /// <summary>
        /// Full width of the timer foreground, which UpdateLeftTime scales down from.
        /// </summary>
        private float m_TimerFGMaxSize;
        private int m_TotalTime;
        #endregion
        
        #region Properties
        public int RewardAmount {
            get { return m_RewardAmount; }
        }

        public string RewardSpriteName {
            get { return m_RewardSpriteName; }
        }

        public UIAtlas Atlas {
            get { return m_Atlas; }
        }
        #endregion
        
        private void Start() {
            ClaimBtn.AddCallback(ClaimHandler);
            ShowBtn.AddCallback(ShowHandler);
            
            ClaimLabel.text = LocalizationManager.GetText("ClaimRewardedVideoOk");
            ShowLabel.text = LocalizationManager.GetText("QuestShowMeTitle");
            RewardTitleLabel.text = LocalizationManager.GetText("AchivementReward");
        }
        
        /// <summary>
        /// progressState holds the current count as Key and the target as Value; rewardSpriteSize
        /// holds width as Key and height as Value.
        /// </summary>
        public void Display(int id, string description, int rewardAmount, string rewardSpriteName, KeyValuePair<int, int> rewardSpriteSize, KeyValuePair<int, int> progressState, bool isComplete, UIAtlas atlas) {
            m_ID = id;
            m_Atlas = atlas;
            m_RewardAmount = rewardAmount;
            m_RewardSpriteName = rewardSpriteName;
            DescriptionLabel.text = description;
            RewardAmountLabel.text = string.Format("{0}x", rewardAmount);
            RewardSprite.atlas = atlas;
            RewardSprite.spriteName = rewardSpriteName;
            RewardSprite.SetDimensions(rewardSpriteSize.Key, rewardSpriteSize.Value);

            if (!isComplete) {
                // A count such as 3/5 appears only when the target is above 1; a single-step quest
                // gets an empty status.
                StatusLabel.text = (progressState.Value > 1) ? string.Format("{0}/{1}", progressState.Key, progressState.Value) : string.Empty;
                ClaimBtn.gameObject.SetActive(false);
            } else {
                StatusLabel.text = LocalizationManager.GetText("QuestComplete");
                StatusLabel.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.GreenColor);
                ShowBtn.gameObject.SetActive(false);
            }
        }

        private void ClaimHandler(object sender) {
            if (OnClaimReward != null) {
                OnClaimReward(m_ID, this);
            }
        }

        private void ShowHandler(object sender) {
            if (OnShowMeToolTip != null) {
                OnShowMeToolTip(m_ID, this);
            }
        }
        
        public void UpdateDynamicProgress(int curTime, int totalTime) {
            // Zero or negative time leaves the row exactly as Display set it.
            if (curTime <= 0) {
                return;
            }
            
            ClaimBtn.gameObject.SetActive(false);
            ShowBtn.gameObject.SetActive(false);
            TimeParent.SetActive(true);
            
            // Read before UpdateLeftTime shrinks the sprite, because this width counts as 100%.
            m_TimerFGMaxSize = Sprite_FG.localSize.x;
            m_TotalTime = totalTime;
            UpdateLeftTime(curTime);
            
            // Each call adds a new Timer component; OnTimerElapsed destroys it when the countdown
            // ends.
            Timer timer = gameObject.AddComponent<Timer>();
            timer.OnStep += OnTimerStep;
            timer.OnTotalTimeElapsed += OnTimerElapsed;
            timer.Init(curTime);
            timer.StartCountdown();
        }
        
        private void OnTimerStep(Timer sender) {
            UpdateLeftTime((int)sender.CurTime);
        }
        
        private void OnTimerElapsed(Timer sender) {
            Destroy(sender);
            
            ClaimBtn.gameObject.SetActive(true);
            TimeParent.SetActive(false);
            StatusLabel.text = LocalizationManager.GetText("QuestComplete");
            StatusLabel.color = ColorUtils.GetColorOrWhite(ColorUtils.PlayerColors.GreenColor);
        }
        
        private void UpdateLeftTime(int curTime) {
            // This is the fraction of time already elapsed. With totalTime 3600 and curTime 900,
            // (3600-900)/3600 = 0.75, so a 200-wide bar becomes 150. totalTime is the divisor, so
            // it must be positive.
            float timeLeftPercent = (float)(m_TotalTime - curTime) / (float)m_TotalTime;
            int newSize = (int)(m_TimerFGMaxSize * timeLeftPercent);
            Sprite_FG.SetDimensions(newSize, (int)Sprite_FG.localSize.y);
            // Below 30 units the sprite is hidden rather than drawn as a sliver.
            Sprite_FG.enabled = (newSize >= 30);
            Label_TimerText.text = Utils.TimeToStringDays(curTime);
        }
        
        /// <summary>
        /// Passing true switches off both button colliders so clicks are ignored; false turns them
        /// back on.
        /// </summary>
        public void DisableInput(bool state) {
            ClaimBtn.GetComponent<Collider>().enabled = !state;
            ShowBtn.GetComponent<Collider>().enabled = !state;
        }
    }
}
