using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.playerData.tables.structures;

namespace melritec.unity.pirates.island
{
    public class Warehouse : IslandBuilding
    {
        public static Warehouse Instance;

        private static WarehouseUpgradesData[] m_WarehouseUpgradesData;
        private WarehouseUpgradesData m_CurrentUpgrade;

        public bool NextGradeIsAvaliable
        {
            get { return CurLevel < m_WarehouseUpgradesData.Length; }
        }

        public WarehouseUpgradesData CurrentUpgrade
        {
            get { return m_CurrentUpgrade; }
        }

        public WarehouseUpgradesData MaxUpgrade
        {
            get { return GetWarehouseUpgradeData(m_WarehouseUpgradesData.Length); }
        }

        public WarehouseUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetWarehouseUpgradeData(CurLevel + 1);
                }

                return null;
            }
        }

        public static void SetWarehouseUpgradesData(ISFSArray data)
        {
            m_WarehouseUpgradesData = new WarehouseUpgradesData[data.Count];
            int index = 0;
            foreach (SFSObject param in data)
            {
                m_WarehouseUpgradesData[index] = new WarehouseUpgradesData(param, index + 1);
                index++;
            }
        }

        public static WarehouseUpgradesData GetWarehouseUpgradeData(int level)
        {
            return m_WarehouseUpgradesData[level - 1];
        }

        #region Overrides
        public override void OnAwake()
        {
            Instance = this;
            base.OnAwake();
            m_CurrentUpgrade = GetWarehouseUpgradeData(CurLevel);
            m_BuildCost = m_CurrentUpgrade.BuildCost;
            m_BuildTime = m_CurrentUpgrade.BuildTime;
            if (NextUpgrade != null)
            {
                m_UpgradeCost = NextUpgrade.BuildCost;
                m_UpgradeTime = NextUpgrade.BuildTime;
                m_PortLvl = NextUpgrade.PortLvl;
            }
            NextGrade = NextGradeIsAvaliable;
            m_ResourceType = m_CurrentUpgrade.BuildResourceType;
            UpdateStates();
        }

        public override void OnAwakeOnShowIsland()
        {
            base.OnAwakeOnShowIsland();
            m_CurrentUpgrade = GetWarehouseUpgradeData(CurLevel);
        }

        protected override void CreateMainMenu()
        {
            if (m_menuList.Count > 0)
            {
                return;
            }
            base.CreateMainMenu();

            SetMainMenuPosition();
        }

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            BuildingUpgrade info = base.ShowUpgradeInfo(sender);
            info.ShowBuildingUpgrade(this, new[] { BuildingParamTypes.GoldStorage, BuildingParamTypes.RumStorage },
                new[] { CurrentUpgrade.GoldStorage, CurrentUpgrade.RomeStorage }, new[] { NextUpgrade.GoldStorage, NextUpgrade.RomeStorage },
                new[] { MaxUpgrade.GoldStorage, MaxUpgrade.RomeStorage });
            return info;
        }

        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            int goldStorage = Mathf.Min(GameSettings.Instance.Player.PlayerResources.Gold, CurrentUpgrade.GoldStorage);
            int rumStorage = Mathf.Min(GameSettings.Instance.Player.PlayerResources.Rum, CurrentUpgrade.RomeStorage);

            return new BuildingInfo.InfoParams(new[] { BuildingParamTypes.GoldStorage, BuildingParamTypes.RumStorage },
                new[] { goldStorage, rumStorage }, new[] { CurrentUpgrade.GoldStorage, CurrentUpgrade.RomeStorage });
        }
        #endregion

        // Shows as many fill states of the store as the island's gold and rum fill its capacity.
        public void UpdateStates()
        {
            if (StateList.Count == 0)
            {
                return;
            }

            int stored = GameSettings.Instance.Player.PlayerResources.Gold + GameSettings.Instance.Player.PlayerResources.Rum;
            int capacity = GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold + GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum;
            int shownStates = capacity > 0 ? Mathf.Min(stored * StateList.Count / capacity, StateList.Count) : 0;

            for (int i = 0; i < StateList.Count; i++)
            {
                StateList[i].SetActive(i < shownStates);
            }
        }
    }
}
