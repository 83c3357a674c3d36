/*
 * Boss mission panel built on the timed panel. It shows the multiplayer title and the trophy
 * reward and loss, and it ends the mission when the timer's total time runs out.
 */
using System;
using melritec.unity.pirates.timer;
using UnityEngine;

namespace melritec.unity.pirates.ui.inGame.uiInfo
{
    public class UIBossInfo : UITimerInfo
    {
        #region Fields
        public UILabel TrophyText;
        public UILabel TrophyLostText;
        #endregion

        #region Methods

        protected override void ShowInfo()
        {
            base.ShowInfo();

            this.TitleText.text = LocalizationManager.GetText("MultiPlayerTitle");
            this.TrophyText.text = Mission.TrophyReward.ToString();
            this.TrophyLostText.text = string.Format("(-{0})", Mission.TrophyReward);

            // Mission time in seconds becomes a TimeSpan string, for example "00:05:30" for 330.
            // Removing the first three characters leaves "05:30".
            this.TimerLabel.text = new TimeSpan(GetMissionTime() * TimeSpan.TicksPerSecond).ToString().Remove(0, 3);
            
        }

        protected override void m_Timer_OnTotalTimeElapsed(Timer sender)
        {
            base.m_Timer_OnTotalTimeElapsed(sender);

            Mission.Instance.MissionEnd();
        }
        #endregion
    }
}
