/*
 * Queue-entry unit view with a repair timer label and a progress bar whose width grows toward 315
 * pixels. StartLerpProgressBar fixes the starting width from the time already passed, Update
 * widens the bar each frame while the timer is initialized, and StopLerpProgressBar resets it and
 * clears the label. The label shows the remaining repair time, or a green "+time" when the entry
 * is marked added.
 */
using Assets.Scripts.SeaFight.Battle.BattleObjects.Ships;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.ui.shipManager;
using UnityEngine;

namespace melritec.unity.pirates {
    public class UnitViewQueue : UnitView {

        public UILabel TimerLabel;
        public melritec.unity.pirates.timer.Timer ProgressTimer;
        public UISprite ProgressTimerFG;
        public bool IsQueueItem;
        public bool InQueue;
        public bool DemonstrateUpgrade;

        private int m_RepairTime;
        private int m_RepairCost;
        private int m_Height = 82;
        private int m_CurSize;
        private float m_CurTime;
        private float m_TotalTime;
        private bool m_TimerInit;
        private bool m_IsAddedItem;
        private UIShipManagerUnit m_UnitSprite;

        private const int m_MIN_SIZE = 24;
        private const int m_MAX_SIZE = 315;


        public bool IsAdded {
            get { return m_IsAddedItem; }
            set { m_IsAddedItem = value; }
        }

        public int RepairCost {
            get { return m_RepairCost; }
            set { m_RepairCost = value; }
        }

        public int RepairTime {
            get { return m_RepairTime; }
            // Setting the time also refreshes the label, leaving it empty for zero or less.
            set {
                m_RepairTime = value;
                UpdateRepairTime(m_RepairTime);
            }
        }

        public UIShipManagerUnit UnitSprite {
            get { return m_UnitSprite; }
            set { m_UnitSprite = value; }
        }

        /// <summary>
        /// Ignored while already running, so StopLerpProgressBar must come first to restart;
        /// RepairTime must be set beforehand because it becomes the remaining duration.
        /// </summary>
        public void StartLerpProgressBar(int timePassed = 0) {
            if(m_TimerInit) {
                return;
            }
            m_TotalTime = m_RepairTime;
            // Height is taken from the sprite's current size and kept, while only the width
            // changes.
            m_Height = (int) ProgressTimerFG.localSize.y;
            ProgressTimerFG.gameObject.SetActive(false);
            // Starting width is the passed share of the whole: 60 passed with 180 left gives
            // 60/240 = 0.25 of 315, truncated to 78; widths under 24 become 0.
            m_CurSize = (int) Mathf.Lerp(0, m_MAX_SIZE, timePassed / (m_TotalTime + timePassed));
            m_CurSize = m_CurSize < m_MIN_SIZE ? 0 : m_CurSize;
            if(m_CurSize == 0) {
                ProgressTimerFG.gameObject.SetActive(false);
            }
            ProgressTimerFG.SetDimensions(m_CurSize, m_Height);
            m_TimerInit = true;
        }

        public void StopLerpProgressBar() {
            if(m_TimerInit) {
                m_TimerInit = false;
                m_CurTime = 0f;
                m_TotalTime = 0f;
                ProgressTimer.ResetEvents();
                ProgressTimer.StopCountdown();
                ProgressTimerFG.gameObject.SetActive(false);
            }
            // Going through the setter clears the label, since a zero time shows an empty string.
            RepairTime = 0;
        }

        public void SetIsAdded(bool state) {
            m_IsAddedItem = state;
            TimerLabel.color = state ? Color.green : Color.white;
            if(state) {
                TimerLabel.text = string.Format("+{0}", Utils.TimeToStringDays(m_RepairTime));
            } else {
                UpdateRepairTime(m_RepairTime);
            }
        }

        private void UpdateRepairTime(float repairTime) {
            TimerLabel.text = repairTime > 0 ? Utils.TimeToStringDays(repairTime) : string.Empty;
        }

        public void UpdateLeftTime(int leftTime) {
            TimerLabel.text = Utils.TimeToStringDays(leftTime);
        }

        private void Update() {
            if(m_TimerInit) {
                m_CurTime += Time.deltaTime;
                // Mathf.Lerp clamps t to 1, so after m_TotalTime seconds the width stays at 315.
                var curValue = Mathf.Lerp(m_CurSize, m_MAX_SIZE, m_CurTime/m_TotalTime);
                // The bar stays hidden until it is at least 24 pixels wide.
                if(curValue >= m_MIN_SIZE) {
                    if(!ProgressTimerFG.gameObject.activeSelf) {
                        ProgressTimerFG.gameObject.SetActive(true);
                    }
                    ProgressTimerFG.SetDimensions((int)curValue, m_Height);
                }
                if(m_CurTime >= m_RepairTime) {
                    curValue = m_MAX_SIZE;
                }
            }
        }
    }
}
