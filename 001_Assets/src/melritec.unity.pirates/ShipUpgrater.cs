using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.island;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.ui.island.shipUpgrade;

namespace melritec.unity.pirates
{
    public class ShipUpgrater : MonoBehaviour
    {
        private static ShipUpgrater m_Instance;
        private static Dictionary<string, List<Upgrade>> m_Upgrades = new Dictionary<string, List<Upgrade>>();

        private Timer m_Timer;
        private int m_UpgradingUnitId = -1;
        private int m_RepairingUnitId = -1;
        private UpgradeTypes m_UpgradingType;
        private int m_UpgradingLevel;

        public static ShipUpgrater Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = GameSettings.Instance.gameObject.AddComponent<ShipUpgrater>();
                }
                return m_Instance;
            }
        }

        public bool isAnyShipUpgrading { get { return m_UpgradingUnitId >= 0; } }
        public bool isAnyShipRepairing { get { return m_RepairingUnitId >= 0; } }
        public int UpgradingUnitId { get { return m_UpgradingUnitId; } }
        public int RepairingUnitId { get { return m_RepairingUnitId; } }
        public UpgradeTypes UpgradingType { get { return m_UpgradingType; } }
        public int UpgradingLevel { get { return m_UpgradingLevel; } }
        public Timer CurrentTimer { get { return m_Timer; } }
        public TimeSpan UpgradeTimeLeft { get { return new TimeSpan(0, 0, Mathf.CeilToInt(m_Timer.CurTime)); } }
        public TimeSpan RepairTimeLeft { get { return UpgradeTimeLeft; } }

        public TimeSpan TotalUpgradeTime
        {
            get
            {
                ShipTypes shipType = GameSettings.Instance.Player.GetUnit(m_UpgradingUnitId).shipType;
                return new TimeSpan(0, 0, GetUpgrade(shipType, m_UpgradingType, m_UpgradingLevel).UpgradeSeconds);
            }
        }

        public static void SetShipUpgradesData(ISFSArray data)
        {
            m_Upgrades.Clear();
            foreach (SFSObject info in data)
            {
                ShipTypes shipType = (ShipTypes)Enum.Parse(typeof(ShipTypes), info.GetUtfString("shipType"));
                UpgradeTypes upgradeType = (UpgradeTypes)Enum.Parse(typeof(UpgradeTypes), info.GetUtfString("upgradeType"));
                string items = info.GetUtfString("items");
                GetUpgrades(shipType, upgradeType).Add(new Upgrade(upgradeType, info.GetInt("upgradeLevel"), info.GetInt("goldCost"),
                    string.IsNullOrEmpty(items) ? null : InventoryItem.Parse(items), info.GetInt("value"), info.GetInt("upgradeSeconds")));
            }
        }

        public static Upgrade GetUpgrade(ShipTypes shipType, UpgradeTypes upgradeType, int level)
        {
            return GetUpgrades(shipType, upgradeType)[level];
        }

        public static int GetMaxUpgradeLvl(ShipTypes shipType, UpgradeTypes upgradeType)
        {
            return GetUpgrades(shipType, upgradeType).Count;
        }

        public static int GetShipDamage(ShipTypes shipType, int shipLevel, int cannonsLevel)
        {
            return PlayerTables.GetShipDamageWithLevelBonus(GetUpgrade(shipType, UpgradeTypes.Cannons, cannonsLevel).Value, shipLevel);
        }

        private static List<Upgrade> GetUpgrades(ShipTypes shipType, UpgradeTypes upgradeType)
        {
            string key = shipType + "." + upgradeType;
            List<Upgrade> upgrades;
            if (!m_Upgrades.TryGetValue(key, out upgrades))
            {
                upgrades = new List<Upgrade>();
                m_Upgrades.Add(key, upgrades);
            }
            return upgrades;
        }

        private void Awake()
        {
            m_Timer = gameObject.AddComponent<Timer>();
        }

        private void Start()
        {
            foreach (UnitData unit in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                if (unit.status == UnitStatus.Upgrade && !isAnyShipUpgrading)
                {
                    GameSettings.Instance.Player.RequestUpgradingShip(UpgradingShipReceived);
                }
                else if (unit.status == UnitStatus.Repair && !isAnyShipRepairing)
                {
                    GameSettings.Instance.Player.RequestRepairingShip(RepairingShipReceived);
                }
            }
        }

        public void Upgrade(int leftSeconds, int shipId, UpgradeTypes upgradeType, int upgradeLevel)
        {
            m_UpgradingUnitId = shipId;
            m_UpgradingType = upgradeType;
            m_UpgradingLevel = upgradeLevel;
            UnitData unit = GameSettings.Instance.Player.GetUnit(shipId);
            unit.status = UnitStatus.Upgrade;
            StartTimer(leftSeconds, OnUpgradeTimeElapsed);

            if (Shipyard.Instance != null)
            {
                int totalTime = GetUpgrade(unit.shipType, upgradeType, upgradeLevel).UpgradeSeconds;
                Shipyard.Instance.StartTimerShipUpgrading(leftSeconds, totalTime, totalTime - leftSeconds);
            }
        }

        public void UpgradeComplete(SFSObject data)
        {
            UnitData unit = GameSettings.Instance.Player.GetUnit(data.GetInt("shipId"));
            switch (m_UpgradingType)
            {
                case UpgradeTypes.Body:
                    unit.bodyUpgradeLvl = m_UpgradingLevel;
                    int health = PlayerTables.GetShipHealthWithLevelBonus(GetUpgrade(unit.shipType, UpgradeTypes.Body, m_UpgradingLevel).Value, unit.level);
                    unit.currentHealth += health - unit.health;
                    unit.health = health;
                    break;
                case UpgradeTypes.GunPowder:
                    unit.powderUpgradeLvl = m_UpgradingLevel;
                    break;
                case UpgradeTypes.Cannons:
                    unit.cannonsUpgradeLvl = m_UpgradingLevel;
                    break;
                case UpgradeTypes.Sail:
                    unit.sailUpgradeLvl = m_UpgradingLevel;
                    break;
                case UpgradeTypes.HealPower:
                    unit.healPowerUpgradeLvl = m_UpgradingLevel;
                    break;
            }
            unit.status = UnitStatus.Available;
            m_UpgradingUnitId = -1;
            StopTimer();

            if (UIShipUpgrade.Instance != null)
            {
                UIShipUpgrade.Instance.UpgradeComplete(unit, m_UpgradingType, m_UpgradingLevel);
            }
        }

        public void Repair(int leftSeconds, int shipId)
        {
            m_RepairingUnitId = shipId;
            UnitData unit = GameSettings.Instance.Player.GetUnit(shipId);
            unit.status = UnitStatus.Repair;
            StartTimer(leftSeconds, OnRepairTimeElapsed);

            int totalTime = Mathf.Max(Mathf.RoundToInt((unit.health - unit.currentHealth) / ShipBuilder.GetShipParam(unit.shipType).RepairHealthPerSecond), leftSeconds);
            if (Shipyard.Instance != null)
            {
                Shipyard.Instance.StartTimerShipReparing(leftSeconds, totalTime, totalTime - leftSeconds);
            }
            if (DefenceUnitPlacer.Instance != null)
            {
                DefenceUnitPlacer.Instance.RepairShip(leftSeconds, totalTime, shipId);
            }
        }

        public void RepairComplete(SFSObject data)
        {
            UnitData unit = GameSettings.Instance.Player.GetUnit(data.GetInt("shipId"));
            unit.currentHealth = unit.health;
            unit.status = UnitStatus.Available;
            m_RepairingUnitId = -1;
            StopTimer();

            if (DefenceUnitPlacer.Instance != null)
            {
                DefenceUnitPlacer.Instance.FinishRepairing(unit.id);
            }
            if (UIShipUpgrade.Instance != null)
            {
                UIShipUpgrade.Instance.RepairComplete(unit);
            }
        }

        private void StartTimer(int leftSeconds, Timer.TimeElapsedHandler elapsedHandler)
        {
            m_Timer.ResetEvents();
            m_Timer.Init(leftSeconds);
            m_Timer.OnTotalTimeElapsed += elapsedHandler;
            m_Timer.StartCountdown();
        }

        private void StopTimer()
        {
            m_Timer.StopCountdown();
            m_Timer.ResetEvents();
            if (Shipyard.Instance != null)
            {
                Shipyard.Instance.EndTimer();
            }
        }

        private void OnUpgradeTimeElapsed(Timer sender)
        {
            GameSettings.Instance.Player.RequestUpgradingShip(UpgradingShipReceived);
        }

        private void OnRepairTimeElapsed(Timer sender)
        {
            GameSettings.Instance.Player.RequestRepairingShip(RepairingShipReceived);
        }

        private void UpgradingShipReceived(SFSObject data)
        {
            m_UpgradingType = (UpgradeTypes)Enum.Parse(typeof(UpgradeTypes), data.GetUtfString("upgradeType"));
            m_UpgradingLevel = data.GetInt("upgradeLevel");
            if (data.ContainsKey("leftSeconds"))
            {
                Upgrade(data.GetInt("leftSeconds"), data.GetInt("shipId"), m_UpgradingType, m_UpgradingLevel);
            }
            else
            {
                UpgradeComplete(data);
            }
        }

        private void RepairingShipReceived(SFSObject data)
        {
            if (data.ContainsKey("leftSeconds"))
            {
                Repair(data.GetInt("leftSeconds"), data.GetInt("shipId"));
            }
            else
            {
                RepairComplete(data);
            }
        }
    }
}
