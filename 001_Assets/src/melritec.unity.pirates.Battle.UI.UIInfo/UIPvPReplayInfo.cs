/*
 * Replay version of the PvP info panel that shows a "Replay" title and, on hiding, restarts the
 * shared timer as a countdown over the whole battle duration before sliding the panel away.
 */
using System;
using System.Collections.Generic;
using melritec.unity.iTweens;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.windows;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.Battle.UI.UIInfo {
	public class UIPvPReplayInfo : UIPvPInfo {
		public UILabel ReplayTitle;

        public override void ShowInfo(string[] objectives, int goldReward, int rumReward, int trophyWin, int trophyLost, int battleTimeSec, int observTimeSec, int timeUpCount)
		{
			ReplayTitle.text = LocalizationManager.GetText("Replay");
            base.ShowInfo(objectives, goldReward, rumReward, trophyWin, trophyLost, battleTimeSec, observTimeSec, timeUpCount);
		}

        protected override void m_Timer_OnTotalTimeElapsed(Timer sender) 
		{
			StopTimer();

            ShowBattleStr();
            AudioManager.Instance.Play(AudioManager.Instance.InfoMessageSound);
		}

        protected override void AttackTimeElapsed(Timer sender)
        {
            StopTimer();
        }

		public override void HideUIInfo(long endBattleDate)
		{
			// Without this guard, a second call would subscribe the timer handlers again.
			if (m_Hided)
				return;

			m_Hided = true;

			InformationWindowsManager.Instance.DisableAllWindows();

			StopTimer();

			TimerLabel.color = Color.black;
            // Converts seconds to 100-nanosecond ticks, then drops the leading "hh:". For example,
            // 95 seconds gives "00:01:35" and then "01:35".
            TimerLabel.text = new System.TimeSpan(m_BattleTimeSec * 10000000L).ToString().Remove(0, 3);
			m_Timer.OnStep += m_Timer_OnStep;
			// When the countdown ends, the replay only stops the timer.
			m_Timer.OnTotalTimeElapsed += AttackTimeElapsed;
			m_Timer.Init(m_BattleTimeSec);
			m_Timer.StartCountdown();

			UIWindowController wndController = SlideObject.AddComponent<UIWindowController>();
			wndController.HideWindow(WindowSlideOffset, iTween.EaseType.linear);
		}
	}
}
