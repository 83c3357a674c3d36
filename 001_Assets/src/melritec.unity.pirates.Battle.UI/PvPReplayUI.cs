/*
 * Replay HUD that shows a countdown of the remaining replay time as minutes and seconds. The
 * countdown pauses and resumes with ShowUI. The island button asks for confirmation before loading
 * the island scene.
 */
using UnityEngine;
using System;

using melritec.unity.pirates.windows;
using melritec.unity.pirates.Battle;
using melritec.unity.pirates.Battle.UI;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.Battle.Inputs;

namespace melritec.unity.pirates.Battle.UI
{
	public class PvPReplayUI : MainUIToIsland 
	{
		public GameObject	ReplayDurationRoot;
		public UILabel		ReplayDurationTitle;
		public UILabel		ReplayDurationTime;

		private BaseWindow	m_ExitWnd;

		Timer		m_ReplayDurationTimer;

		public PvPReplayUI()
		{
		}

		public override bool ShowUI
		{
			get
			{
				return base.ShowUI;
			}

			set
			{
				base.ShowUI = value;
				// The timer exists only after SetReplayDurationTime. Before that, including the
				// ShowUI = false from base Awake, only the duration root is toggled.
				if (m_ReplayDurationTimer != null)
				{
					if (value)
					{
						m_ReplayDurationTimer.StartCountdown();
					}
					else
					{
						m_ReplayDurationTimer.StopCountdown();
					}
				}
				ReplayDurationRoot.SetActive(value);
			}
		}

		protected override void Awake()
		{
			base.Awake();

            ReplayDurationTitle.text = LocalizationManager.GetText("ReplayF");
		}

		public void SetReplayDurationTime(int seconds)
		{
			if (m_ReplayDurationTimer == null)
            {
				// The Timer component is added once; later calls reuse it and re-initialize it.
				m_ReplayDurationTimer = gameObject.AddComponent<Timer>();
				m_ReplayDurationTimer.OnStep += ReplayDurationTimer_Timer_OnStep;
            }

			// TimeSpan.ToString gives "hh:mm:ss", and Remove(0, 3) drops the hours. For example,
			// 125 s becomes "00:02:05" and then "02:05".
			ReplayDurationTime.text = new System.TimeSpan(seconds * TimeSpan.TicksPerSecond).ToString().Remove(0, 3);

			m_ReplayDurationTimer.Init(seconds);
			m_ReplayDurationTimer.StartCountdown();
		}

        public void SetText(string text)
        {
            ReplayDurationTitle.text = text;
        }

		private void ReplayDurationTimer_Timer_OnStep(Timer sender)
		{
			// CurTime is truncated to whole seconds and formatted the same way.
			var ts = new System.TimeSpan(0, 0, (int)sender.CurTime);
			ReplayDurationTime.text = ts.ToString().Remove(0, 3);
		}

		protected override void ButtonToIsland_OnMouseUpClick(object sender)
		{
			// A window is created only while m_ExitWnd is null. The close handler hides the window
			// but keeps the reference.
			if (m_ExitWnd == null)
			{
				m_ExitWnd = InformationWindowsManager.Instance.ShowInfoWindowWithOkClose(LocalizationManager.GetText("ToIslandConfirmTitle"), 
                                                                    LocalizationManager.GetText("ToIslandConfirmText"),
                                                                    LocalizationManager.GetText("ConfirmButtonText"),
				                                              		ButtonOkLeaveBattle_OnMouseUpClick,
				                                              		ButtonCloseLeaveBattle_OnMouseUpClick);
			}
		}

		private	void ButtonOkLeaveBattle_OnMouseUpClick(object sender)
		{
			// Leaves the battle by loading the "Player_island" scene by name.
			Application.LoadLevel("Player_island");
		}

		private	void ButtonCloseLeaveBattle_OnMouseUpClick(object sender)
		{
			m_ExitWnd.Hide();
		}
	}
}
