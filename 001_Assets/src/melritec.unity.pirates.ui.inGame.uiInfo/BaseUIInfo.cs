/*
 * Base for the in-game mission info panels. On Start it fills the reward and objective labels from
 * the static Mission data using localized keys, and subclasses override ShowInfo to add their own
 * labels, calling this version first.
 */
using System;
using UnityEngine;

namespace melritec.unity.pirates.ui.inGame.uiInfo
{
    public abstract class BaseUIInfo : MonoBehaviour
    {
        public UILabel TitleText;
        public UILabel ObjectiveTitle;
        public UILabel ObjectiveText;
        public UILabel RewardLabel;
        public UILabel RewardMoney;

        protected virtual void Start()
        {
          ShowInfo();
        }

        protected virtual void ShowInfo()
        {
            this.RewardLabel.text = LocalizationManager.GetText("RewardText");
            this.RewardMoney.text = Mission.GoldReward.ToString();

            this.ObjectiveTitle.text = LocalizationManager.GetText("ObjectiveTitle");
            // The localization key is the game type's string form followed by "Objectives".
            this.ObjectiveText.text = LocalizationManager.GetText(Mission.GameType + "Objectives");
        }

        public abstract void HideUIInfo();

        protected virtual int GetMissionTime()
        {
            return Mission.GetMissionTimeData(Mission.GameType, Mission.EnemyPlayer.PlayerUnits.Count);
        }

        public virtual void Close()
        {
        }
    }
}
