/*
 * Magic tower building whose stats come from a static, 1-based upgrade table shared by all towers
 * and loaded from server data. SetMagicTowerUpgradesData must run before any tower awakes, because
 * OnAwake reads the CurLevel row and the next row to fill the inherited cost, time and port-level
 * fields. Selecting a tower paints its shooting range on the hex grid. The upgrade and info panels
 * read health, damage and range from the current, next and last rows.
 */
using melritec.unity.pirates.playerData.tables.structures;
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class MagicTower : IslandBuilding
    {
        /// <summary>
        /// Rows are kept in level order, and zero-based row i holds level i + 1.
        /// </summary>
        static List<playerData.tables.structures.MagicTowerUpgradesData> m_MagicTowerUpgradesData;
        playerData.tables.structures.MagicTowerUpgradesData m_CurrentUpgrade;

        /// <summary>
        /// Becomes false once CurLevel reaches the row count: with 5 rows, level 4 gives true and
        /// level 5 gives false.
        /// </summary>
        public bool NextGradeIsAvaliable
        {
            get
            {
                return CurLevel < m_MagicTowerUpgradesData.Count;
            }
        }
        public playerData.tables.structures.MagicTowerUpgradesData CurrentUpgrade
        {
            get { return m_CurrentUpgrade; }
        }
        public playerData.tables.structures.MagicTowerUpgradesData MaxUpgrade
        {
            get
            {
                return GetMagicTowerUpgradeData(m_MagicTowerUpgradesData.Count);
            }
        }

        public playerData.tables.structures.MagicTowerUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetMagicTowerUpgradeData(CurLevel + 1);
                }
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the table from scratch. It keeps only entries whose towerType is MagicTower and
        /// numbers them 1, 2, 3 in arrival order, so the entry list MagicTower, other type,
        /// MagicTower yields levels 1 and 2. Enum.Parse throws if a towerType is not a
        /// StructureTypes name.
        /// </summary>
        public static void SetMagicTowerUpgradesData(ISFSArray data)
        {
            int index = 0;
            m_MagicTowerUpgradesData = new List<MagicTowerUpgradesData>();
            foreach (SFSObject param in data)
            {
                StructureTypes type = (StructureTypes)Enum.Parse(typeof(StructureTypes), param.GetUtfString("towerType"));
                if (type == StructureTypes.MagicTower)
                {
                    m_MagicTowerUpgradesData.Add(new playerData.tables.structures.MagicTowerUpgradesData(param, index + 1));
                    index++;
                }
            }
        }
        /// <summary>
        /// Maps a 1-based level to its row, so level 0 or a level above the row count throws.
        /// </summary>
        public static playerData.tables.structures.MagicTowerUpgradesData GetMagicTowerUpgradeData(int level)
        {

            return m_MagicTowerUpgradesData[level - 1];
        }
        #region Overrides
        public override void OnAwake()
        {
            base.OnAwake();
            m_CurrentUpgrade = GetMagicTowerUpgradeData(CurLevel);
            m_BuildCost = m_CurrentUpgrade.BuildCost;
            m_BuildTime = m_CurrentUpgrade.BuildTime;
            // Upgrade cost, time and port level come from the next row; at max level they are not
            // assigned here.
            if (NextUpgrade != null)
            {
                m_UpgradeCost = NextUpgrade.BuildCost;
                m_UpgradeTime = NextUpgrade.BuildTime;
                m_PortLvl = NextUpgrade.PortLvl;
            }
            NextGrade = NextGradeIsAvaliable;
            m_ResourceType = m_CurrentUpgrade.BuildResourceType;
        }
        public override void OnAwakeOnShowIsland()
        {
            base.OnAwakeOnShowIsland();
            m_CurrentUpgrade = GetMagicTowerUpgradeData(CurLevel);
        }
        protected override void CreateMainMenu()
        {
            // Returns early when menu entries already exist, so the menu is built and positioned
            // only once.
            if (m_menuList.Count > 0)
            {
                return;
            }
            base.CreateMainMenu();

            SetMainMenuPosition();
        }
        public override void SelectBuilding()
        {
            base.SelectBuilding();
            // Clears earlier highlights first, then marks Shoot cells around the stored
            // MapPosition out to the current row's AttackRange.
            IslandManager.Instance.HexGridController.ClearSelectionHexGrid();
            IslandManager.Instance.HexGridController.ShowSelectionHexGridAttackRange(HexType.Shoot, MapManager.Instance.GetCellNeighborsIndexes(MapPosition, CurrentUpgrade.AttackRange));
        }
        public override void UnselectBuilding()
        {
            base.UnselectBuilding();
            IslandManager.Instance.HexGridController.ClearSelectionHexGrid();
        }
        public override void SelfSelection(Point p)
        {
            base.SelfSelection(p);
            ClearRadiusSelection();
            // Unlike SelectBuilding, this looks up the center cell from the current transform
            // position rather than the stored MapPosition.
            IslandManager.Instance.HexGridController.ShowSelectionHexGridAttackRange(HexType.Shoot, MapManager.Instance.GetCellNeighborsIndexes(MapManager.Instance.GetCellIndexByPosition(transform.position), CurrentUpgrade.AttackRange));
        }
        protected override void ClearRadiusSelection()
        {
            IslandManager.Instance.HexGridController.ClearSelectionHexGrid(HexType.Shoot);
        }
        public override GameObject ShowDebris()
        {
            int index = 0;
            if (CurLevel > 2)
                index = 1;
            return Instantiate(PrefabsLibrary.Instance.GetTowerDebris(0, index, CurBuildingType),
                    new Vector3(transform.position.x, 0.02f, transform.position.z), Quaternion.identity);
        }
        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            var info = base.ShowUpgradeInfo(sender);
            // The value arrays run parallel to the parameter types (HP, magic attack, attack
            // range) and come from the current, next and last rows.
            info.ShowBuildingUpgrade(this, new BuildingParamTypes[] { BuildingParamTypes.HP, BuildingParamTypes.MagicAttck, BuildingParamTypes.MagicAttackRange },
                 new int[] { CurrentUpgrade.Health, CurrentUpgrade.Damage, CurrentUpgrade.AttackRange }, new int[] { NextUpgrade.Health, NextUpgrade.Damage, NextUpgrade.AttackRange },
                 new int[] { MaxUpgrade.Health, MaxUpgrade.Damage, MaxUpgrade.AttackRange });
            return info;
        }
        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            return new BuildingInfo.InfoParams(new BuildingParamTypes[] { BuildingParamTypes.HP, BuildingParamTypes.MagicAttck, BuildingParamTypes.MagicAttackRange },
                 new int[] { CurrentUpgrade.Health, CurrentUpgrade.Damage, CurrentUpgrade.AttackRange }, new int[] { MaxUpgrade.Health, MaxUpgrade.Damage, MaxUpgrade.AttackRange });
        }
        #endregion
    }
}
