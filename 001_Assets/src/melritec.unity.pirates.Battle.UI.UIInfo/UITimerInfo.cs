/*
 * Base for battle intro panels with a countdown. ShowInfo fills the panel, adds a Timer component
 * and formats the start time. HideUIInfo slides the panel away, starts the countdown and asks the
 * server for its time, so the remaining seconds can be resynced to the battle end date. Each timer
 * step rewrites the mm:ss label and, once the panel is hidden, shows a red fading warning below 30
 * seconds. Expiry stops the timer and requests the battle finish. ShowInfo must run before any
 * timer call, because m_Timer is only created there.
 */
using System;
using System.Collections.Generic;
using melritec.unity.iTweens;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.Battle.UI.UIInfo {
	public abstract class UITimerInfo : BaseUIInfo {
		/// <summary>
		/// The warning text stays opaque for 3 seconds, then fades over the next 2, for 5 seconds
		/// in all.
		/// </summary>
		private static float m_TIMEUP_SHOW_TIME = 3;
        private static float m_TIMEUP_DISAPEAR_TIME = 2;

        public UILabel TimerLabel;
		public UISprite TimerIcon;
		public UILabel TimeisUpText;

        public GameObject SlideObject;
        public Animation TimeUpAnimation;

        protected Timer m_Timer;
        
        /// <summary>
        /// Set by HideUIInfo; the under-30-second warning is only shown after this.
        /// </summary>
        protected bool m_Hided;
        /// <summary>
        /// Limits the warning to one showing until StopTimeIsUp clears it.
        /// </summary>
        private bool m_TimeIsUpShowed;
        private bool m_TimeIsUpAnim;

        /// <summary>
        /// Battle end in milliseconds, compared with the server time reply in ServerTimeRecived.
        /// </summary>
        private long m_EndBattleDate;
        private float m_TimeIsUpAnimTime;

        public string TimerText 
        {
            set
            {
                TimerLabel.text = value;
            }
        }
        
        /// <summary>
        /// Remaining whole seconds, truncated from the timer's float value.
        /// </summary>
        public int LeftSeoconds
        {
            get
            {
                return (int)m_Timer.CurTime;
            }
        }
		
		public virtual void ShowInfo(string[] objectives, int goldReward, int duration)
		{
			ShowInfo(objectives, goldReward);

			// 10,000,000 ticks per second; 95 seconds gives "00:01:35", shown as "01:35" after
			// dropping the hours.
			TimerLabel.text = new System.TimeSpan(duration * 10000000L).ToString().Remove(0, 3);

			// Each call adds a new Timer component to this object, and its step and expiry
			// handlers are attached before Init.
			m_Timer = gameObject.AddComponent<Timer>();
			m_Timer.OnStep += m_Timer_OnStep;
			m_Timer.OnTotalTimeElapsed += m_Timer_OnTotalTimeElapsed;
			m_Timer.Init((float)duration);
            
            TimeisUpText.text = LocalizationManager.GetText("BattleTimeIsUp");
            TimeisUpText.gameObject.SetActive(false);
		}

        protected virtual void Update()
        {
            if (m_TimeIsUpAnim)
            {
                m_TimeIsUpAnimTime += Time.deltaTime;
                if (m_TimeIsUpAnimTime >= m_TIMEUP_SHOW_TIME)
                {
                    // At 4 seconds in, alpha is Lerp(1, 0, (4 - 3) / 2) = 0.5; at 5 seconds the
                    // text is hidden and the animation state reset.
                    TimeisUpText.alpha = Mathf.Lerp(1, 0, (m_TimeIsUpAnimTime - m_TIMEUP_SHOW_TIME) / m_TIMEUP_DISAPEAR_TIME);
                    if (m_TimeIsUpAnimTime >= m_TIMEUP_SHOW_TIME + m_TIMEUP_DISAPEAR_TIME)
                    {
                        TimeisUpText.gameObject.SetActive(false);
                        m_TimeIsUpAnim = false;
                        m_TimeIsUpAnimTime = 0;
                    }
                }
            }
        }
		
		protected virtual void m_Timer_OnTotalTimeElapsed(Timer sender)
		{
			// The timer is stopped and its events reset before the server is asked to end the
			// battle.
			StopTimer();
            GameSettings.Instance.Player.RequestFinishBattle();
		}
		
		protected virtual void m_Timer_OnStep(Timer sender)
		{
			// Uses whole seconds, so 29.7 is shown as 00:29.
			System.TimeSpan timeSpan = new System.TimeSpan(0, 0, (int)sender.CurTime);
			TimerLabel.text = timeSpan.ToString().Remove(0, 3);

            // The warning needs all three: the panel hidden, not yet shown, and under 30 seconds
            // left.
            if (m_Hided && !m_TimeIsUpShowed && sender.CurTime < 30)
                ShowTimeIsUp();
		}

        protected virtual void ShowTimeIsUp()
        {
            m_TimeIsUpShowed = true;
            m_TimeIsUpAnim = true;
            TimerLabel.color = Color.red;
            TimeisUpText.alpha = 1;
            TimeisUpText.gameObject.SetActive(true);
        }

        protected virtual void StopTimeIsUp(Color timeColor)
        {
            // Clears the warning state so it can show again, and gives the label the caller's
            // colour.
            m_TimeIsUpShowed = false;
            m_TimeIsUpAnim = false;
            m_TimeIsUpAnimTime = 0;
            TimerLabel.color = timeColor;
            TimeisUpText.gameObject.SetActive(false);
        }

		public void StopTimer()
		{
			m_Timer.StopCountdown();
			// Callers that keep using the timer afterwards, such as the PvP panel, attach their
			// handlers again.
			m_Timer.ResetEvents();
		}
		
		public override void HideUIInfo(long endBattleDate)
		{
            m_Hided = true;
            m_EndBattleDate = endBattleDate;
            // The countdown runs from its current value straight away, before the server time
            // arrives.
            m_Timer.StartCountdown();

			// A new slide controller is added to SlideObject on each call.
			UIWindowController wndController = SlideObject.AddComponent<UIWindowController>();
			wndController.HideWindow(WindowSlideOffset, iTween.EaseType.linear);

            // The reply corrects the countdown to the server clock.
            GameSettings.Instance.Player.RequestServerTime(ServerTimeRecived);
		}

        private void ServerTimeRecived(SFSObject data)
        {
            long timeMillis = data.GetLong("timeMillis");
            m_Timer.StopCountdown();
            // Remaining seconds are (end date - server time) / 1000, rounded; e.g. a 90,400 ms gap
            // gives 90.4, which becomes 90.
            m_Timer.Init(Mathf.RoundToInt((m_EndBattleDate - timeMillis) / 1000f));
            m_Timer.StartCountdown();
        }

        public override void Close()
        {
            StopTimer();
            base.Close();
        }

        private void OnApplicationPause(bool state)
        {
            // On resume (state false) with no live server connection, the countdown is stopped and
            // its events reset.
            if (!state && !GameSettings.Instance.Player.IsConnected)
            {
                StopTimer();
            }
        }
	}
}
