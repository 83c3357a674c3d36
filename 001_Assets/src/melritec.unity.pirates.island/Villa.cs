using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.playerData.tables.structures;

namespace melritec.unity.pirates.island
{
    public class Villa : ResourceStructure
    {
        private static VillaUpgradesData[] m_VillaUpgradesData;

        public bool NextGradeIsAvaliable
        {
            get { return CurLevel < m_VillaUpgradesData.Length; }
        }

        public VillaUpgradesData MaxUpgrade
        {
            get { return GetVillaUpgradeData(m_VillaUpgradesData.Length); }
        }

        public VillaUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetVillaUpgradeData(CurLevel + 1);
                }

                return null;
            }
        }

        public static void SetVillaUpgradesData(ISFSArray data)
        {
            m_VillaUpgradesData = new VillaUpgradesData[data.Count];
            int index = 0;
            foreach (SFSObject structure in data)
            {
                m_VillaUpgradesData[index] = new VillaUpgradesData(structure, index + 1);
                index++;
            }
        }

        public static VillaUpgradesData GetVillaUpgradeData(int level)
        {
            return m_VillaUpgradesData[level - 1];
        }

        public override void OnAwake()
        {
            base.OnAwake();
            m_CurrentUpgrade = GetVillaUpgradeData(CurLevel);
            m_BuildCost = m_CurrentUpgrade.BuildCost;
            m_BuildTime = m_CurrentUpgrade.BuildTime;
            if (NextUpgrade != null)
            {
                m_UpgradeCost = NextUpgrade.BuildCost;
                m_UpgradeTime = NextUpgrade.BuildTime;
                m_PortLvl = NextUpgrade.PortLvl;
                m_NextGrade = NextGradeIsAvaliable;
            }

            m_ResourceType = m_CurrentUpgrade.BuildResourceType;
            m_CollectEffect = PrefabsLibrary.Instance.GoldCollectEffect;
            m_CollectionIconSpriteName = Utils.GOLD_SPRITE;
            m_CollectionIconSpriteNameFull = Utils.GOLD_TWICE_SPRITE;
            m_CollectionIconSpriteSizeX = 120;
            m_CollectionIconSpriteSizeY = 130;
            m_CollectionIconSpriteSizeFullX = 140;
            m_CollectionIconSpriteSizeFullY = 130;
        }

        public override void OnAwakeOnShowIsland()
        {
            base.OnAwakeOnShowIsland();
            m_CurrentUpgrade = GetVillaUpgradeData(CurLevel);
        }

        protected override void CreateMainMenu()
        {
            if (m_menuList.Count > 0)
            {
                return;
            }

            base.CreateMainMenu();
            if (BuildingIsConstructing || m_buildingIsUpgrading)
            {
                return;
            }

            AddMainMenuItem(OnCollectResources, MenuIconTypes.CollectGoldFromFactory);
            m_CollectResourceInMainMenuIcon = m_menuList[m_menuList.Count - 1].GetComponent<UISprite>();
            SetMainMenuPosition();
        }

        protected override void CollectStructureResourcesReceived(SFSObject data)
        {
            base.CollectStructureResourcesReceived(data);
            if (!data.ContainsKey("NoResourcesToCollect"))
            {
                int collectedRes = data.GetInt("gold") - GameSettings.Instance.Player.PlayerResources.Gold;
                GameSettings.Instance.Player.PlayerResources.Gold = data.GetInt("gold");
                ResourceCollectedHandler(collectedRes, data.GetInt("storedRecourceCount"), Color.yellow, AudioManager.Instance.BuildingCollectGoldSound, AudioManager.Instance.AddGoldSound);

                analytics.Analytics.TrackCurrencyAccrualAnalytics(collectedRes, "gold", analytics.Analytics.AccuralTypes.Earned);
            }

            CanCollectResources = true;
        }

        protected override bool ResourceIsMoreOrEqualMax()
        {
            return GameSettings.Instance.Player.PlayerResources.Gold >= GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold;
        }

        protected override bool ResourceIsLesslMax()
        {
            return GameSettings.Instance.Player.PlayerResources.Gold < GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxGold;
        }

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            var bu = base.ShowUpgradeInfo(sender);
            bu.ShowBuildingUpgrade(this, new[] { BuildingParamTypes.ProductionRate, BuildingParamTypes.Capacity },
                new[] { CurrentUpgrade.ProductionRate, CurrentUpgrade.MaxCapacity },
                new[] { NextUpgrade.ProductionRate, NextUpgrade.MaxCapacity },
                new[] { MaxUpgrade.ProductionRate, MaxUpgrade.MaxCapacity });
            return bu;
        }

        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            m_BuildingInfo = info;
            return new BuildingInfo.InfoParams(new[] { BuildingParamTypes.ProductionRate, BuildingParamTypes.Capacity },
                new[] { CurrentUpgrade.ProductionRate, m_CurResourceState },
                new[] { MaxUpgrade.ProductionRate, CurrentUpgrade.MaxCapacity });
        }
    }
}
