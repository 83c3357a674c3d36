/*
 * Drives the PvP intro panel through two countdowns: an observation countdown started by ShowInfo,
 * then the battle countdown. When observation ends, the timer is stopped and a begin-battle
 * request is sent. Its reply hides the panel with the server's end date, shows a fading "battle
 * begun" label, plays a sound and raises OnObservTimeElapsed. HideUIInfo re-arms the timer with
 * the battle length, and its expiry goes to the base finish-battle handling through
 * AttackTimeElapsed.
 */
using System;
using System.Collections.Generic;
using melritec.unity.iTweens;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.Battle.UI.UIInfo {
	public class UIPvPInfo: UITimerAndStarsInfo {
		
		public delegate void ObservHandler();
		/// <summary>
		/// Raised once the begin-battle reply has been handled.
		/// </summary>
		public event ObservHandler OnObservTimeElapsed;
		
		public UILabel RumRewardText;
		public UILabel TrophyText;
		public UILabel TrophyLostText;
		public UILabel BattleStr;
		
		private bool m_isBattleStrShowing;
		private float m_ShowBattleStrDelay = 3f;
		private float m_ShowBattleStrTime = 3f;
		private float m_Time;
		private float m_NameXOffset = 5f;
		private float m_BGXSize = 340f;
		
		/// <summary>
		/// Kept for HideUIInfo, because the timer first counts the observation time.
		/// </summary>
		protected int m_BattleTimeSec;
		
		protected override void Update()
		{
			base.Update();
			
			if (m_isBattleStrShowing)
			{
				m_Time += Time.deltaTime;
				if (m_Time >= m_ShowBattleStrDelay) 
				{
					// With a 3-second delay and 3-second fade, at 4.5 seconds alpha is Lerp(1, 0,
					// 0.5) = 0.5; at 6 seconds the showing ends and the clock resets.
					BattleStr.alpha = Mathf.Lerp(1f, 0f, (m_Time - m_ShowBattleStrDelay) / m_ShowBattleStrTime);
				}
				if (m_Time >= m_ShowBattleStrDelay + m_ShowBattleStrTime)
				{
					m_isBattleStrShowing = false;
					m_Time = 0f;
				}
			}
			
		}
        public virtual void ShowInfo(string[] objectives, int goldReward, int rumReward, int trophyWin, int trophyLost, int battleTimeSec, int observTimeSec, int timeUpCount)
		{
            // The observation time is passed as the base duration, so the Timer is first created
            // with that length.
            ShowInfo(MissionTypes.PvPMission, objectives, goldReward, observTimeSec, timeUpCount);

			m_BattleTimeSec = battleTimeSec;
			TitleText.text = LocalizationManager.GetText("MultiPlayerTitle");
			RumRewardText.text = rumReward.ToString();
			TrophyText.text = trophyWin.ToString();
			TrophyLostText.text = "(-" + trophyLost + ")";

			// Unlike panels whose countdown starts in HideUIInfo, the observation countdown is
			// initialized again and started at once.
			m_Timer.Init(observTimeSec);
			m_Timer.StartCountdown();
		}
		
		protected override void m_Timer_OnTotalTimeElapsed(Timer sender) 
		{
            ObservedTimeElapsed();
		}

		private void ObservedTimeElapsed() 
		{
			StopTimer();

            GameSettings.Instance.Player.RequestBeginBattle(BeginBattleRecived);
		}

        private void BeginBattleRecived(SFSObject data)
        {
            long endBattleDate = data.GetLong("endBattleDate");
            HideUIInfo(endBattleDate);
            ShowBattleStr();

            AudioManager.Instance.Play(AudioManager.Instance.InfoMessageSound);

            if (OnObservTimeElapsed != null)
                OnObservTimeElapsed();
        }

        protected virtual void AttackTimeElapsed(Timer sender)
        {
            // Skips the observation handling above and reaches UITimerInfo's expiry, which stops
            // the timer and requests the battle finish.
            base.m_Timer_OnTotalTimeElapsed(sender);
        }

		protected void ShowBattleStr()
		{
			// Moves the label out from under this panel to sit beside it under the same parent.
			BattleStr.transform.parent = transform.parent.transform;
			BattleStr.text = LocalizationManager.GetText("BattleBegun");
            // Destroys the label component after the 6 seconds of delay plus fade that Update
            // uses.
            Destroy(BattleStr, m_ShowBattleStrDelay + m_ShowBattleStrTime);
            m_isBattleStrShowing = true;
		}

        private void AttackPlayerRecived(SFSObject data)
        {
            if (!data.ContainsKey("success"))
                throw new UnityException("Attack error");
        }

		public override void HideUIInfo(long endBattleDate)
		{
			// m_Hided is set by the base HideUIInfo, so later calls return here without touching
			// the timer.
			if (m_Hided)
				return;

			InformationWindowsManager.Instance.DisableAllWindows();

			StopTimer();

			TimerLabel.color = Color.black;
            // TimeSpan ticks are 10,000,000 per second; dropping the first three characters turns
            // "00:03:00" for 180 seconds into "03:00".
            TimerLabel.text = new System.TimeSpan(m_BattleTimeSec * 10000000L).ToString().Remove(0, 3);
			// Both handlers are attached after StopTimer, which calls ResetEvents on the timer;
			// expiry now goes to AttackTimeElapsed.
			m_Timer.OnStep += m_Timer_OnStep;
            m_Timer.OnTotalTimeElapsed += AttackTimeElapsed;
            m_Timer.Init(m_BattleTimeSec);

			base.HideUIInfo(endBattleDate);
		}
	}
}
