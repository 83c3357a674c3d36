/*
 * Multiplayer pre-battle panel built on the timer-and-stars panel. It shows the enemy's name, the
 * trophy gain and loss, and the rum reward. HideUIInfo runs its body only once: it stops the
 * countdown, detaches the observed-elapsed handler, and resets the timer label. When that handler
 * fires, it hides the panel, disables the next-enemy button and all information windows, plays a
 * sound, and shows a battle banner. Update then fades the banner out before it is destroyed.
 */
using System;

using melritec.unity.pirates;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.windows;
using UnityEngine;


namespace melritec.unity.pirates.ui.inGame.uiInfo
{
    public class UIMultiplayerInfo : UITimerAndStarsInfo
    {
        
        #region Properties
        /// <summary>
        /// The setter measures the printed widths of the name and the title. If the two together
        /// exceed m_BGXSize, both widths shrink by the same factor. For example, a title of 200 and
        /// a name of 240 sum to 440, giving a factor of 340/440, so the widths round to 155 and
        /// 185.
        /// </summary>
        string EnemyName
        {
            get { return EnemyNameText.text; }
            set
            {
                float nameWidth = NGUIText.CalculatePrintedSize(value).x;

                float labelWidth = NGUIText.CalculatePrintedSize(EnemyNameTitle.text).x;
                // Half the width difference becomes the title's x position, and the name sits
                // m_NameXOffset further right. In the example this is -20, scaled to about -15.45.
                float labelCenter = (labelWidth - nameWidth) / 2;

                float currentWidth = nameWidth + labelWidth;

                float dimentionsScale = 1f;

                if (currentWidth > m_BGXSize)
                {
                    dimentionsScale = m_BGXSize / currentWidth;
                    labelCenter *= dimentionsScale;
                }

                EnemyNameText.SetDimensions(
                    Mathf.RoundToInt(nameWidth * dimentionsScale),
                    Mathf.RoundToInt(EnemyNameText.localSize.y)
                    );

                EnemyNameTitle.SetDimensions(
                     Mathf.RoundToInt(labelWidth * dimentionsScale),
                     Mathf.RoundToInt(EnemyNameTitle.localSize.y)
                     );

                EnemyNameText.transform.localPosition = Vector3.right * (labelCenter + m_NameXOffset);
                EnemyNameTitle.transform.localPosition = Vector3.right * labelCenter;
                EnemyNameText.text = value;
            }
        }
        #endregion
        #region Fields
        public UILabel RumRewardText;
        public UILabel EnemyNameTitle;
        public UILabel EnemyNameText;

        public UILabel TrophyText;
        public UILabel TrophyLostText;

        public UILabel BattleStr;

        bool m_isBattleStrShowing;
        float m_Time;

        /// <summary>
        /// Guards HideUIInfo so its body runs at most once.
        /// </summary>
        bool m_isShow = false;

        /// <summary>
        /// The banner stays fully visible for m_ShowBattleStrDelay seconds, then fades over
        /// m_ShowBattleStrTime seconds.
        /// </summary>
        float m_ShowBattleStrDelay = 3f;
        float m_ShowBattleStrTime = 3f;

        float m_NameXOffset = 5f;
        float m_BGXSize = 340;
        #endregion

        #region Methods
        protected override void Update()
        {
            base.Update();

            if (m_isBattleStrShowing)
            {
                m_Time += Time.deltaTime;

                if (m_Time >= m_ShowBattleStrDelay)
                {
                    // With the 3-second delay and 3-second fade, at m_Time 4.5 alpha is Lerp(1, 0,
                    // 0.5) = 0.5. Lerp clamps its factor, so alpha stays at 0 afterwards.
                    BattleStr.alpha = Mathf.Lerp(1, 0, (m_Time - m_ShowBattleStrDelay) / m_ShowBattleStrTime);
                }
                if (m_Time >= m_ShowBattleStrDelay + m_ShowBattleStrTime)
                {
                    // Resets the timer so that a later ShowBattleStr starts its fade from zero.
                    m_isBattleStrShowing = false;
                    m_Time = 0;
                }
            }
        }

        void m_Timer_OnObservedTotalTimeElapsed(Timer sender)
        {
            HideUIInfo();

            // Disables the next-enemy choice once the battle begins.
            UIInfoBar.Instance.EnableButtonNextEnemy = false;

            InformationWindowsManager.Instance.DisableAllWindows();

            this.ShowBattleStr();
            AudioManager.Instance.Play(AudioManager.Instance.InfoMessageSound);
        }

        protected override void ShowInfo()
        {
            base.ShowInfo();

            this.EnemyNameTitle.text = LocalizationManager.GetText("EnemyNameTitle");
            this.TitleText.text = LocalizationManager.GetText("MultiPlayerTitle");
            this.TrophyText.text = Mission.TrophyReward.ToString();
            this.TrophyLostText.text = string.Format("(-{0})", Mission.TrophyLost);
            this.RumRewardText.text = Mission.RumReward.ToString();
            this.EnemyName = Mission.EnemyPlayer.PlayerCharacter.characterName;
        }

        protected override int GetMissionTime()
        {
            // Always returns 0, so the timer label reset in HideUIInfo reads "00:00".
            return 0;
        }

        protected void ShowBattleStr()
        {
            // Reparents the banner to this panel's parent so it no longer sits under this panel's
            // transform.
            this.BattleStr.transform.parent = this.transform.parent.transform;
            this.BattleStr.text = LocalizationManager.GetText("BattleBegun");
            // Schedules destruction of the label component once the delay and the fade have both
            // passed, 6 seconds with the defaults.
            GameObject.Destroy(this.BattleStr, m_ShowBattleStrDelay + m_ShowBattleStrTime);
            m_isBattleStrShowing = true;
        }

        private void AttackPlayerRecived(Sfs2X.Entities.Data.SFSObject data)
        {
            // A response without a "success" key throws. Otherwise the mission is flagged to enter
            // battle.
            if (!data.ContainsKey("success"))
            {
                throw new UnityException("Attack error");
            }
            Mission.EnterToBattle = true;
        }

        public override void HideUIInfo()
        {
            if (!m_isShow)
            {
                m_isShow = true;
                this.m_Timer.StopCountdown();
                // Detaches the observed handler so the banner sequence cannot fire after hiding.
                this.m_Timer.OnTotalTimeElapsed -= new Timer.TimeElapsedHandler(m_Timer_OnObservedTotalTimeElapsed);
                this.TimerLabel.color = Color.black;
                this.TimerLabel.text = new TimeSpan(GetMissionTime() * TimeSpan.TicksPerSecond).ToString().Remove(0, 3);

                base.HideUIInfo();
            }
        }
        #endregion

    }
}
