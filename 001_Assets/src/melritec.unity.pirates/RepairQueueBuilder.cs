using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.ui.island;

namespace melritec.unity.pirates
{
    public class RepairQueueBuilder : MonoBehaviour
    {
        public class QueueUnitData
        {
            public UnitData uData;
            public int LeftTime;

            public QueueUnitData(UnitData unitData, int leftTime)
            {
                uData = unitData;
                LeftTime = leftTime;
            }

            public int RepairTime
            {
                get { return Mathf.RoundToInt((uData.health - uData.currentHealth) / ShipBuilder.GetShipParam(uData.shipType).RepairHealthPerSecond); }
            }
        }

        private static RepairQueueBuilder m_Instance;

        private List<QueueUnitData> m_Queue = new List<QueueUnitData>();
        private Timer m_QueueTimer;
        private Timer m_UnitTimer;
        private int m_QueueTotalTime;
        private Action m_QueueStatusReceived;

        public static RepairQueueBuilder Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = GameSettings.Instance.gameObject.AddComponent<RepairQueueBuilder>();
                }
                return m_Instance;
            }
        }

        public bool QueueStarted { get; set; }
        public int TotalQueueTime { get { return Mathf.CeilToInt(m_QueueTimer.CurTime); } }
        public int UnitRepairTime { get { return Mathf.CeilToInt(m_UnitTimer.CurTime); } }

        private void Awake()
        {
            m_QueueTimer = gameObject.AddComponent<Timer>();
            m_UnitTimer = gameObject.AddComponent<Timer>();
        }

        public void GetQueueStatus(Action queueStatusReceived)
        {
            m_QueueStatusReceived = queueStatusReceived;
            GameSettings.Instance.Player.RequestRepairingShipsInOrder(RepairingShipsInOrderReceived);
        }

        private void RepairingShipsInOrderReceived(SFSObject data)
        {
            m_Queue.Clear();
            int totalTime = 0;
            ISFSArray ships = data.GetSFSArray("ships");
            if (ships != null)
            {
                foreach (SFSObject ship in ships)
                {
                    UnitData unitData = GameSettings.Instance.Player.GetUnit(ship.GetInt("id"));
                    unitData.status = (UnitStatus)Enum.Parse(typeof(UnitStatus), ship.GetUtfString("status"));
                    AddUnitsToQueue(unitData, ship.GetInt("leftSeconds"));
                    totalTime += ship.GetInt("leftSeconds");
                }
            }
            QueueStarted = m_Queue.Count > 0;
            if (QueueStarted)
            {
                StartQueueTimer(totalTime);
                StartUnitTimer(0);
            }
            m_QueueStatusReceived();
        }

        public void AddUnitsToQueue(UnitData unitData, int leftTime)
        {
            if (!IsInQueue(unitData.id))
            {
                m_Queue.Add(new QueueUnitData(unitData, leftTime));
            }
        }

        public void Swap(int id1, int id2)
        {
            int index1 = m_Queue.FindIndex(q => q.uData.id == id1);
            int index2 = m_Queue.FindIndex(q => q.uData.id == id2);
            if (index1 >= 0 && index2 >= 0)
            {
                QueueUnitData temp = m_Queue[index1];
                m_Queue[index1] = m_Queue[index2];
                m_Queue[index2] = temp;
            }
        }

        public bool IsInQueue(int id)
        {
            return m_Queue.Exists(q => q.uData.id == id);
        }

        public bool IsFirstUnitInQueue(int id)
        {
            return m_Queue.Count > 0 && m_Queue[0].uData.id == id;
        }

        public QueueUnitData GetUnitRepairData(UnitData unitData)
        {
            return m_Queue.Find(q => q.uData.id == unitData.id);
        }

        public List<QueueUnitData> GetRepairedUnits()
        {
            return m_Queue;
        }

        public void StartQueueTimer(int totalTime)
        {
            QueueStarted = true;
            m_QueueTotalTime = totalTime;
            m_QueueTimer.ResetEvents();
            m_QueueTimer.Init(totalTime);
            m_QueueTimer.OnStep += OnQueueTimerStep;
            m_QueueTimer.StartCountdown();
            if (Dock.Instance != null)
            {
                Dock.Instance.ShowProgressBar(0, totalTime);
            }
        }

        public void ResetQueueTimer(int totalTime)
        {
            StartQueueTimer(totalTime);
        }

        public void StopQueueTimer()
        {
            m_QueueTimer.StopCountdown();
        }

        public void StartUnitTimer(int passedTime)
        {
            m_UnitTimer.ResetEvents();
            m_UnitTimer.Init(m_Queue[0].LeftTime - passedTime);
            m_UnitTimer.OnStep += OnUnitTimerStep;
            m_UnitTimer.OnTotalTimeElapsed += OnUnitTimeElapsed;
            m_UnitTimer.StartCountdown();
            ShowDefenceUnitTimer();
        }

        public void StopUnitTimer()
        {
            m_UnitTimer.StopCountdown();
        }

        public void SpeedUpRepairing()
        {
            foreach (QueueUnitData queueUnit in m_Queue)
            {
                SetRepaired(queueUnit.uData.id);
            }
            m_Queue.Clear();
        }

        public void ShowDefenceUnitTimer()
        {
            if (DefenceUnitPlacer.Instance != null && m_Queue.Count > 0)
            {
                DefenceUnitPlacer.Instance.RepairShip(UnitRepairTime, m_Queue[0].RepairTime, m_Queue[0].uData.id);
            }
        }

        private void SetRepaired(int id)
        {
            UnitData unitData = GameSettings.Instance.Player.GetUnit(id);
            unitData.currentHealth = unitData.health;
            unitData.status = UnitStatus.Available;
        }

        private void OnQueueTimerStep(Timer sender)
        {
            if (IslandUnitRepair.Instance != null)
            {
                IslandUnitRepair.Instance.UpdateQueueTimeLabel(TotalQueueTime);
            }
            if (Dock.Instance != null)
            {
                if (Dock.Instance.ProgressBar == null)
                {
                    Dock.Instance.ShowProgressBar(m_QueueTotalTime - TotalQueueTime, m_QueueTotalTime);
                }
                Dock.Instance.UpdateProgressBar(m_QueueTotalTime, TotalQueueTime);
            }
        }

        private void OnUnitTimerStep(Timer sender)
        {
            if (IslandUnitRepair.Instance != null)
            {
                IslandUnitRepair.Instance.UpdateCellTimeOnTimerStep(UnitRepairTime);
            }
        }

        private void OnUnitTimeElapsed(Timer sender)
        {
            int id = m_Queue[0].uData.id;
            m_Queue.RemoveAt(0);
            SetRepaired(id);

            if (DefenceUnitPlacer.Instance != null)
            {
                DefenceUnitPlacer.Instance.FinishRepairing(id);
            }
            if (IslandUnitRepair.Instance != null)
            {
                IslandUnitRepair.Instance.CellTimeElapsed();
                IslandUnitRepair.Instance.RemoveRepairedUnit(id);
            }

            if (m_Queue.Count > 0)
            {
                StartUnitTimer(0);
                if (IslandUnitRepair.Instance != null)
                {
                    IslandUnitRepair.Instance.SetRepairTimeToTargetUnit(m_Queue[0].LeftTime, m_Queue[0].uData.id);
                    IslandUnitRepair.Instance.SetLerpCellProgressBar(0);
                }
                return;
            }

            QueueStarted = false;
            StopQueueTimer();
            if (IslandUnitRepair.Instance != null)
            {
                IslandUnitRepair.Instance.QueueTimeElapsed();
                IslandUnitRepair.Instance.SetQueueFinished();
            }
            if (Dock.Instance != null)
            {
                Dock.Instance.ShowFireWork();
                Dock.Instance.HideProgressBar();
            }
        }
    }
}
