/*
 * Defines a rum-producing resource building whose per-level stats come from one static table
 * shared by all instances. SetRumFactoryUpgradesData must fill that table before any instance
 * wakes, because every level lookup indexes into it. On wake, the current and next level rows are
 * copied into the base class's cost, time and resource fields, along with the rum-specific
 * collection visuals. When the server answers a collect request, the player's rum total is
 * replaced with the server's value, and the difference is reported to the collection handler,
 * achievements and analytics.
 */
using System;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class RumFactory : ResourceStructure
    {
        /// <summary>
        /// Holds one row per level, where level N is stored at index N-1; it is null until
        /// SetRumFactoryUpgradesData runs.
        /// </summary>
        private static melritec.unity.pirates.playerData.tables.structures.RumFacotryUpgradesData[] m_RumFactoryUpgradesData;

        public bool NextGradeIsAvaliable
        {
            // True while a higher row exists; for example, with 5 rows, levels 1 to 4 give true
            // and level 5 gives false.
            get { return CurLevel < m_RumFactoryUpgradesData.Length; }
        }

        public playerData.tables.structures.RumFacotryUpgradesData MaxUpgrade
        {
            // Returns the last row of the table, which is the highest level.
            get { return GetRumFactoryUpgradeData(m_RumFactoryUpgradesData.Length); }
        }
        
        public playerData.tables.structures.RumFacotryUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    // The guard above keeps CurLevel + 1 within the table, so this lookup cannot
                    // run past the last row.
                    return GetRumFactoryUpgradeData(CurLevel + 1);
                }

                return null;
            }
        }

        public static void SetRumFactoryUpgradesData(ISFSArray data)
        {
            // Replaces any earlier table, so the latest server array wins.
            m_RumFactoryUpgradesData = new melritec.unity.pirates.playerData.tables.structures.RumFacotryUpgradesData[data.Count];
            int index = 0;
            foreach (SFSObject structure in data)
            {
                // Each row is built with its 1-based level, so the first element in the array
                // becomes level 1.
                m_RumFactoryUpgradesData[index] = new melritec.unity.pirates.playerData.tables.structures.RumFacotryUpgradesData(structure, index + 1);
                index++;
            }
        }

        public static playerData.tables.structures.RumFacotryUpgradesData GetRumFactoryUpgradeData(int level)
        {
            // Levels are 1-based, so level 0 or a level above the row count throws an out-of-range
            // exception.
            return m_RumFactoryUpgradesData[level - 1];
        }

        public static int GetMaxRumFactoryLevel()
        {
            return m_RumFactoryUpgradesData.Length;
        }

        public override void OnAwake()
        {
            base.OnAwake();
            m_CurrentUpgrade = GetRumFactoryUpgradeData(CurLevel);
            m_BuildCost = m_CurrentUpgrade.BuildCost;
            m_BuildTime = m_CurrentUpgrade.BuildTime;
            // At the top level, the upgrade cost, time, port level and next-grade fields are not
            // assigned here and keep whatever values the base class holds.
            if (NextUpgrade != null)
            {
                m_UpgradeCost = NextUpgrade.BuildCost;
                m_UpgradeTime = NextUpgrade.BuildTime;
                m_PortLvl = NextUpgrade.PortLvl;
                m_NextGrade = NextGradeIsAvaliable;
            }

            m_ResourceType = m_CurrentUpgrade.BuildResourceType;
            m_CollectEffect = PrefabsLibrary.Instance.RumCollectEffect;
            m_CollectionIconSpriteName = Utils.RUM_SPRITE;
            m_CollectionIconSpriteNameFull = Utils.RUM_TWICE_SPRITE;
            m_CollectionIconSpriteSizeX = 120;
            m_CollectionIconSpriteSizeY = 130;
            m_CollectionIconSpriteSizeFullX = 140;
            m_CollectionIconSpriteSizeFullY = 130;
        }

        public override void OnAwakeOnShowIsland()
        {
            base.OnAwakeOnShowIsland();
            m_CurrentUpgrade = GetRumFactoryUpgradeData(CurLevel);
        }

        protected override void CreateMainMenu()
        {
            // Returns early once the menu has items, so repeated calls do not add a second collect
            // button.
            if (m_menuList.Count > 0)
            {
                return;
            }

            base.CreateMainMenu();
            // The collect action is left out while the building is being built or upgraded; those
            // menus end here without repositioning.
            if (BuildingIsConstructing || m_buildingIsUpgrading)
            {
                return;
            }

            AddMainMenuItem(OnCollectResources, MenuIconTypes.CollectRumFromFactory);
            // The collect item was just appended, so it is the last entry in the menu list.
            m_CollectResourceInMainMenuIcon = m_menuList[m_menuList.Count - 1].GetComponent<UISprite>();
            SetMainMenuPosition();
        }

        protected override void CollectStructureResourcesReceived(SFSObject data)
        {
            base.CollectStructureResourcesReceived(data);
            // When the server flags that nothing was collected, the player's rum total and the
            // counters are left unchanged.
            if (!data.ContainsKey("NoResourcesToCollect"))
            {
                // The difference must be taken before the next line overwrites the local total;
                // for example, server 1500 minus local 1200 gives 300 collected.
                int collectedRes = data.GetInt("rum") - GameSettings.Instance.Player.PlayerResources.Rum;
                GameSettings.Instance.Player.PlayerResources.Rum = data.GetInt("rum");
                ResourceCollectedHandler(collectedRes, data.GetInt("storedRecourceCount"), Color.blue, AudioManager.Instance.BuildingCollectRumSound, AudioManager.Instance.AddRumSound);

                // Progress achievement
                playerData.AchivementData.AddProgressToAchivement(playerData.AchivementTypes.RumManufacturer, collectedRes);
                analytics.Analytics.TrackCurrencyAccrualAnalytics(collectedRes, "rum", analytics.Analytics.AccuralTypes.Earned);
            }

            // Runs on both branches, so the collect action becomes available again even when
            // nothing was collected.
            CanCollectResources = true;
        }

        protected override bool ResourceIsMoreOrEqualMax()
        {
            // This check and ResourceIsLesslMax below are exact complements against the player's
            // rum cap.
            return GameSettings.Instance.Player.PlayerResources.Rum >= GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum;
        }

        protected override bool ResourceIsLesslMax()
        {
            return GameSettings.Instance.Player.PlayerResources.Rum < GameSettings.Instance.Player.MaxPlayerResourcesAmount.MaxRum;
        }

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            var bu = base.ShowUpgradeInfo(sender);
            // The arrays line up by index: each parameter type has a current, next and max value
            // at the same position.
            bu.ShowBuildingUpgrade(this, new[] { BuildingParamTypes.ProductionRate, BuildingParamTypes.Capacity }, 
                new[] { CurrentUpgrade.ProductionRate, CurrentUpgrade.MaxCapacity },
                new[] { NextUpgrade.ProductionRate, NextUpgrade.MaxCapacity },
                new[] { MaxUpgrade.ProductionRate, MaxUpgrade.MaxCapacity });
            return bu;
        }

        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            m_BuildingInfo = info;
            // The first column shows the live stored amount next to the production rate; the limit
            // column pairs the top level's rate with this level's capacity.
            return new BuildingInfo.InfoParams(new[] { BuildingParamTypes.ProductionRate, BuildingParamTypes.Capacity },
                new[] { CurrentUpgrade.ProductionRate, m_CurResourceState },
                new[] { MaxUpgrade.ProductionRate, CurrentUpgrade.MaxCapacity });
        }
    }
}
