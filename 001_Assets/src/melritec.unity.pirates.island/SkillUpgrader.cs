using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates.island
{
    public class SkillUpgrader : MonoBehaviour
    {
        private static SkillUpgrader m_Instance;

        private Timer m_Timer;
        private int m_LeftTime;

        public static SkillUpgrader Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = GameSettings.Instance.gameObject.AddComponent<SkillUpgrader>();
                }
                return m_Instance;
            }
        }

        public bool SkillIsUpgrading { get; private set; }
        public ShipTypes UpgradingShipType { get; set; }
        public int SkillTotalTime { get; set; }
        public UILabel TimerLabel { get; set; }
        public bool FinishNowClicked { get; set; }
        public int SkillLeftTime { get { return m_LeftTime; } }
        public int SkillCurTime { get { return m_LeftTime - Mathf.CeilToInt(m_Timer.CurTime); } }

        private void Awake()
        {
            m_Timer = gameObject.AddComponent<Timer>();
        }

        public void StartTimer(int time, UILabel timerLabel)
        {
            m_LeftTime = time;
            TimerLabel = timerLabel;
            SkillIsUpgrading = true;
            m_Timer.ResetEvents();
            m_Timer.Init(time);
            m_Timer.OnStep += OnTimerStep;
            m_Timer.OnTotalTimeElapsed += OnTimeElapsed;
            m_Timer.StartCountdown();
        }

        public void LearningShipSkillReceived(SFSObject data)
        {
            if (data.ContainsKey("NoResources"))
            {
                IslandUIManager.Instance.ShowTreasureNoResourcesWnd();
                return;
            }
            if (data.ContainsKey("leftSeconds"))
            {
                StartTimer(data.GetInt("leftSeconds"), TimerLabel);
                return;
            }
            if (FinishNowClicked)
            {
                FinishNowClicked = false;
                GameSettings.Instance.Player.PlayerResources.CrystalMoney = data.GetInt("crystals");
                IslandUIManager.Instance.UpdateUIResources();
            }

            m_Timer.StopCountdown();
            m_Timer.ResetEvents();
            SkillIsUpgrading = false;
            GameSettings.Instance.Player.PlayerCharacter.AddPassiveSkillLvl(UpgradingShipType, 1);

            if (Laboratory.Instance != null)
            {
                Laboratory.Instance.EndTimer();
            }
            if (IslandLaboratory.Instance != null)
            {
                IslandLaboratory.Instance.OnLearningShipSkillReceived();
            }
        }

        private void OnTimerStep(Timer sender)
        {
            if (TimerLabel != null)
            {
                TimerLabel.text = (SkillLeftTime - SkillCurTime).TimeToStringDays();
            }
        }

        private void OnTimeElapsed(Timer sender)
        {
            GameSettings.Instance.Player.RequestLearningShipSkill(LearningShipSkillReceived);
        }
    }
}
