/*
 * Adds a paid time extension to the countdown panel. A static table, filled from server data by
 * SetTimeUpData, gives each mission type a purchase cap, added seconds and crystal price.
 * HideUIInfo enables the buy button only when the player can afford a purchase and has purchases
 * left. A click opens a confirmation window whose accept sends the time-up request. TimeBought
 * applies the new total, disables the button when purchases or crystals run out, and animates the
 * label from the old time to the new one before restarting the countdown.
 */
using System;
using System.Collections.Generic;
using melritec.unity.iTweens;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.windows;
using Sfs2X.Entities.Data;
using Sfs2X.Exceptions;
using Sfs2X.Requests;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.Battle.UI.UIInfo {
	public class UITimerInfoBuyTime : UITimerInfo {
        /// <summary>
        /// Per-mission purchase settings; a MaxBuyAmount of -1 is treated as no cap.
        /// </summary>
        private class TimeUpParams
        {
            public int MaxBuyAmount;
            public int TimeUpAmount;
            public int CrystalCost;

            public TimeUpParams(int maxBuyAmount, int timeUpAmount, int crystalCost)
            {
                MaxBuyAmount = maxBuyAmount;
                TimeUpAmount = timeUpAmount;
                CrystalCost = crystalCost;
            }
        }

        /// <summary>
        /// Static, so all panels share it. SetTimeUpData must have added the current mission type
        /// before HideUIInfo, TimeBought or a buy click look it up, or the dictionary indexer
        /// throws.
        /// </summary>
        private static Dictionary<MissionTypes, TimeUpParams> m_TimeUpParam = new Dictionary<MissionTypes, TimeUpParams>();
     
		public UIButtonClick BuyTimeButton;
        private BaseWindow m_ShowedConfirmWnd;
        private MissionTypes m_MissionType;
        /// <summary>
        /// State of the time-bought label animation, set up by ShowTimeBoughtAnim and advanced in
        /// Update.
        /// </summary>
        private bool m_TimeUpAnim;
        private float m_TimeUpAnimTotalTime;
        private float m_TimeUpAnimTime;
        private float m_TimeUpStartVal;
        private float m_TimeUpEndVal;
        
        /// <summary>
        /// Purchases already made, as passed to ShowInfo; only HideUIInfo compares it with the cap.
        /// </summary>
        private int m_TimeUpCount;

        protected override void Update()
        {
            base.Update();

            if (m_TimeUpAnim)
            {
                m_TimeUpAnimTime += Time.deltaTime;
                // The label shows a value interpolated from start to end over the clip length,
                // while m_Timer_OnStep leaves the label alone.
                TimeSpan timeSpan = new System.TimeSpan(0, 0, (int)Mathf.Lerp(m_TimeUpStartVal, m_TimeUpEndVal, m_TimeUpAnimTime / m_TimeUpAnimTotalTime));
                TimerLabel.text = timeSpan.ToString().Remove(0, 3);
                if (m_TimeUpAnimTime >= m_TimeUpAnimTotalTime)
                {
                    m_TimeUpAnim = false;
                    TimeUpAnimation.Stop();
                    // The countdown resumes from the total set by TimeBought's Init, not from the
                    // animated figure.
                    m_Timer.StartCountdown();
                }
            }
        }

        public virtual void ShowInfo(MissionTypes missionType, string[] objectives, int goldReward, int battleTimeSec, int timeUpConunt)
        {
            ShowInfo(objectives, goldReward, battleTimeSec);

            m_MissionType = missionType;
            m_TimeUpCount = timeUpConunt;

            // The button starts disabled, and HideUIInfo decides whether to enable it.
            SetBuyButtonEnableState(false);
            // A click handler is added on each ShowInfo call.
            BuyTimeButton.OnMouseUpClick += BuyTimeButton_OnMouseUpClick;
        }

        public override void HideUIInfo(long endBattleDate)
		{
			base.HideUIInfo(endBattleDate);
            // When crystals fall short, the button stays in the disabled state set by ShowInfo.
            if (GameSettings.Instance.Player.PlayerResources.CrystalMoney >= m_TimeUpParam[m_MissionType].CrystalCost)
            {
                // A cap of -1 always enables the button; otherwise a cap of 3 with 2 purchases
                // made enables it, and 3 made does not.
                SetBuyButtonEnableState(m_TimeUpParam[m_MissionType].MaxBuyAmount == -1 || m_TimeUpCount < m_TimeUpParam[m_MissionType].MaxBuyAmount);
            }
		}

        public void TimeBought(int time, int buyAmountLeft)
        {
            // Remaining whole seconds before the purchase, used as the animation start.
            int leftTime = (int)m_Timer.CurTime;

            m_Timer.StopCountdown();
            // time is used as the new total in seconds; the timer stays stopped until the
            // animation in Update ends.
            m_Timer.Init(time);
            
            // At 30 seconds or more, the warning is cleared and the label turns black, so the
            // warning can appear again later.
            if (time >= 30)
                StopTimeIsUp(Color.black);

            // Disabled when no purchases remain or the crystals no longer cover another purchase.
            if (buyAmountLeft <= 0 || GameSettings.Instance.Player.PlayerResources.CrystalMoney < m_TimeUpParam[m_MissionType].CrystalCost)
            {
                SetBuyButtonEnableState(false);
            }

            ShowTimeBoughtAnim(leftTime, time);
        }

        protected override void ShowTimeIsUp()
        {
            base.ShowTimeIsUp();
            // The button's attention animation plays only while its collider is enabled, i.e.
            // while a purchase is allowed.
            if (BuyTimeButton.GetComponent<Collider>().enabled)
            {
                BuyTimeButton.GetComponent<Animation>().Play();
            }
        }

        protected override void StopTimeIsUp(Color timeColor)
        {
            base.StopTimeIsUp(timeColor);
            // Also rewinds the time-bought animation progress.
            m_TimeUpAnimTime = 0;
        }

		protected override void m_Timer_OnStep(Timer sender)
		{
            // While the time-bought animation runs, steps do not change the label or trigger the
            // warning.
            if (!m_TimeUpAnim)
                base.m_Timer_OnStep(sender);
		}
        
        private void SetBuyButtonEnableState(bool state)
        {
            // Skipped when the button is missing or inactive. Otherwise the collider controls
            // clicks, and the first child widget is tinted white when enabled and grey when
            // disabled.
            if (BuyTimeButton != null && BuyTimeButton.gameObject.activeSelf)
            {
                BuyTimeButton.GetComponent<Collider>().enabled = state;
                if (state)
                    (BuyTimeButton.GetComponentInChildren(typeof(UIWidget)) as UIWidget).color = Color.white;
                else
                    (BuyTimeButton.GetComponentInChildren(typeof(UIWidget)) as UIWidget).color = Color.grey;
            }
        }

        private void BuyTimeButton_OnMouseUpClick(object sender)
        {
            // A window opens only while none is stored in this field.
            if (m_ShowedConfirmWnd == null)
            {
                TimeUpParams timeUpParam = m_TimeUpParam[m_MissionType];
                // The body fills the localized format with the seconds a purchase adds, and the
                // price is shown as a crystal amount.
                m_ShowedConfirmWnd = BattleWindowsManager.Instance.ShowWindowCurrencyButton(LocalizationManager.GetText("TimeUpTitle"), string.Format(LocalizationManager.GetText("TimeUpText"), timeUpParam.TimeUpAmount), timeUpParam.CrystalCost.ToString(), ConfirmBuyClick, CancelBuyClick, ResourceTypes.Crystals);
            }
        }

        private void ConfirmBuyClick(object sender)
        {
            if (m_ShowedConfirmWnd != null)
            {
                m_ShowedConfirmWnd.Hide();
            }
            // The time-up request is sent after hiding the window, if one is stored.
            GameSettings.Instance.Player.RequestTimeUp();
        }

        private void CancelBuyClick(object sender)
        {
            if (m_ShowedConfirmWnd != null)
            {
                m_ShowedConfirmWnd.Hide();
            }
        }

        private void ShowTimeBoughtAnim(int startTime, int endTime)
        {
            TimeUpAnimation.Play();
            BuyTimeButton.GetComponent<Animation>().Stop();
            m_TimeUpAnimTime = 0;
            // The animation runs for the clip's length.
            m_TimeUpAnimTotalTime = TimeUpAnimation.clip.length;
            m_TimeUpStartVal = startTime;
            // For a new total of 90 and a 1.5-second clip, the end value is 90 - 1.5 + 2 = 90.5,
            // shown as 90.
            m_TimeUpEndVal = endTime - m_TimeUpAnimTotalTime + 2;
            m_TimeUpAnim = true;
        }

        public static void SetTimeUpData(ISFSArray data)
        {
            // The table is rebuilt from scratch. Each missionType string must match a MissionTypes
            // name or Enum.Parse throws, and Add throws on a duplicate type.
            m_TimeUpParam.Clear();
            foreach (SFSObject sfsData in data)
            {
                MissionTypes missionType = (MissionTypes)Enum.Parse(typeof(MissionTypes), sfsData.GetUtfString("missionType"));
                m_TimeUpParam.Add(missionType, new TimeUpParams(sfsData.GetInt ("maxBuyAmount"), sfsData.GetInt ("timeUpAmount"), sfsData.GetInt ("crystalCost")));
            }
        }
	}
}
