using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.ui.island.shipShop;

namespace melritec.unity.pirates
{
    public class ShipBuilder : MonoBehaviour
    {
        public class ShipParams
        {
            public int BuildGoldCost;
            public int BuildTimeSeconds;
            public float RepairHealthPerSecond;
            public int RepairGoldBase;
            public int repairGoldPercentStep;
        }

        private static ShipBuilder m_Instance;
        private static Dictionary<ShipTypes, ShipParams> m_ShipsParams = new Dictionary<ShipTypes, ShipParams>();

        private Timer m_Timer;
        private int m_BuildingUnitId = -1;
        private ShipTypes m_BuildUnitType;
        private string m_BuildUnitName;

        public static ShipBuilder Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = GameSettings.Instance.gameObject.AddComponent<ShipBuilder>();
                }
                return m_Instance;
            }
        }

        public bool IsAnyShipBuilding { get { return m_BuildingUnitId >= 0; } }
        public int BuildingUnitId { get { return m_BuildingUnitId; } }
        public ShipTypes BuildUnitType { get { return m_BuildUnitType; } }
        public string BuildUnitName { get { return m_BuildUnitName; } }
        public Timer CurrentTimer { get { return m_Timer; } }
        public TimeSpan TimeLeft { get { return new TimeSpan(0, 0, Mathf.CeilToInt(m_Timer.CurTime)); } }
        public TimeSpan TotalBuildTime { get { return new TimeSpan(0, 0, GetShipParam(m_BuildUnitType).BuildTimeSeconds); } }

        public static void SetShipsData(ISFSArray data)
        {
            m_ShipsParams.Clear();
            foreach (SFSObject info in data)
            {
                ShipParams param = new ShipParams();
                param.BuildGoldCost = info.GetInt("buildGoldCost");
                param.BuildTimeSeconds = info.GetInt("buildTimeSeconds");
                param.RepairHealthPerSecond = info.GetFloat("repairHealthPerSecond");
                param.RepairGoldBase = info.GetInt("repairGoldBase");
                param.repairGoldPercentStep = info.GetInt("repairGoldPercentStep");
                m_ShipsParams[(ShipTypes)Enum.Parse(typeof(ShipTypes), info.GetUtfString("shipType"))] = param;
            }
        }

        public static ShipParams GetShipParam(ShipTypes type)
        {
            return m_ShipsParams[type];
        }

        private void Awake()
        {
            m_Timer = gameObject.AddComponent<Timer>();
        }

        private void Start()
        {
            foreach (UnitData unit in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (unit.status == UnitStatus.Build && !IsAnyShipBuilding)
                {
                    GameSettings.Instance.Player.RequestBuildingShip(BuildingShipReceived);
                    break;
                }
            }
        }

        public void Build(int leftSeconds, ShipTypes type, string unitName, int unitId)
        {
            m_BuildingUnitId = unitId;
            m_BuildUnitType = type;
            m_BuildUnitName = unitName;
            GameSettings.Instance.Player.GetUnit(unitId).status = UnitStatus.Build;

            m_Timer.ResetEvents();
            m_Timer.Init(leftSeconds);
            m_Timer.OnTotalTimeElapsed += OnBuildTimeElapsed;
            m_Timer.StartCountdown();

            if (Shipyard.Instance != null)
            {
                int totalTime = GetShipParam(type).BuildTimeSeconds;
                Shipyard.Instance.StartTimerShipConstruction(leftSeconds, totalTime, totalTime - leftSeconds);
            }
        }

        public void BuildComplete(SFSObject data)
        {
            UnitData unit = GameSettings.Instance.Player.GetUnit(data.GetInt("id"));
            unit.status = UnitStatus.Available;

            m_Timer.StopCountdown();
            m_Timer.ResetEvents();
            m_BuildingUnitId = -1;

            if (Shipyard.Instance != null)
            {
                Shipyard.Instance.EndTimer();
            }
            if (UIShipShop.Instance != null)
            {
                UIShipShop.Instance.BuidComplete(unit.shipType);
            }
        }

        private void OnBuildTimeElapsed(Timer sender)
        {
            GameSettings.Instance.Player.RequestBuildingShip(BuildingShipReceived);
        }

        private void BuildingShipReceived(SFSObject data)
        {
            if (data.ContainsKey("leftSeconds"))
            {
                UnitData unit = GameSettings.Instance.Player.GetUnit(data.GetInt("id"));
                Build(data.GetInt("leftSeconds"), unit.shipType, unit.unitName, unit.id);
            }
            else
            {
                BuildComplete(data);
            }
        }
    }
}
