/*
 * Runs the mortar tower building. It keeps a static per-level table built only from the server's
 * tower rows marked as mortar towers, and on awake fills the base cost, time and next-grade fields
 * from it. When selected or moved, it draws its attack range on the hex grid: the neighbour cells
 * within CurrentUpgrade.AttackRange of its cell, shown and cleared as Shoot hexes. Its upgrade and
 * info panels compare HP, attack and range across the current, next and maximum levels.
 * SetMortarTowerUpgradesData must run before any tower awakes.
 */
using melritec.unity.pirates.playerData.tables.structures;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class MortarTower : IslandBuilding
    {
        /// <summary>
        /// Rebuilt on each set call; element i holds level i + 1, counting mortar rows only.
        /// </summary>
        static List<playerData.tables.structures.MortarTowerUpgradesData> m_MortarTowerUpgradesData;
        playerData.tables.structures.MortarTowerUpgradesData m_CurrentUpgrade;

        public bool NextGradeIsAvaliable
        {
            get
            {
                // With 8 mortar levels, level 7 gives true and level 8 gives false.
                return CurLevel < m_MortarTowerUpgradesData.Count;
            }
        }
        public playerData.tables.structures.MortarTowerUpgradesData CurrentUpgrade
        {
            get { return m_CurrentUpgrade; }
        }
        public playerData.tables.structures.MortarTowerUpgradesData MaxUpgrade
        {
            get
            {
                // The last mortar entry, since level N maps to element N - 1.
                return GetMortarTowerUpgradeData(m_MortarTowerUpgradesData.Count);
            }
        }

        public playerData.tables.structures.MortarTowerUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetMortarTowerUpgradeData(CurLevel + 1);
                }
                return null;
            }
        }

        public Battle.BattleObjects.Ships.ShootShip.ShootingPos[] ShootPositions;
        public float ShootAdditionalHeight;
        public GameObject TowerObj;
        public GameObject CannonBall;
        #region Static
        public static void SetMortarTowerUpgradesData(Sfs2X.Entities.Data.ISFSArray data)
        {
            int index = 0;
            m_MortarTowerUpgradesData = new List<MortarTowerUpgradesData>();
            foreach (Sfs2X.Entities.Data.SFSObject param in data)
            {
                // Enum.Parse throws ArgumentException when towerType does not name a
                // StructureTypes member, which stops the whole load.
                StructureTypes type = (StructureTypes)Enum.Parse(typeof(StructureTypes), param.GetUtfString("towerType"));
                // Other tower types are skipped and do not advance index, so rows of other,
                // mortar, mortar give mortar levels 1 and 2.
                if (type == StructureTypes.MortarTower)
                {
                    m_MortarTowerUpgradesData.Add(new playerData.tables.structures.MortarTowerUpgradesData(param, index + 1));
                    index++;
                }
            }
        }
        public static playerData.tables.structures.MortarTowerUpgradesData GetMortarTowerUpgradeData(int level)
        {
            // List indexing throws ArgumentOutOfRangeException for level 0 or for a level above
            // the mortar row count.
            return m_MortarTowerUpgradesData[level - 1];
        }
        #endregion
        #region Overrides
        public override void OnAwake()
        {
            base.OnAwake();
            m_CurrentUpgrade = GetMortarTowerUpgradeData(CurLevel);
            m_BuildCost = m_CurrentUpgrade.BuildCost;
            m_BuildTime = m_CurrentUpgrade.BuildTime;
            // At the top level the upgrade cost, time and port level keep whatever values they
            // already had.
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
            m_CurrentUpgrade = GetMortarTowerUpgradeData(CurLevel);
        }
        protected override void CreateMainMenu()
        {
            // The menu is built once; later calls keep the existing items instead of adding
            // duplicates.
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
            // Any previous highlight is cleared before the range around MapPosition is drawn.
            IslandManager.Instance.HexGridController.ClearSelectionHexGrid();
            var data = MapManager.Instance.GetCellNeighborsIndexes(MapPosition, CurrentUpgrade.AttackRange);
            IslandManager.Instance.HexGridController.ShowSelectionHexGridAttackRange(HexType.Shoot, data);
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
            // Uses the cell under the current transform position instead of MapPosition, so the
            // drawn range matches where the tower stands now.
            IslandManager.Instance.HexGridController.ShowSelectionHexGridAttackRange(HexType.Shoot, MapManager.Instance.GetCellNeighborsIndexes(MapManager.Instance.GetCellIndexByPosition(transform.position), CurrentUpgrade.AttackRange));
        }
        protected override void ClearRadiusSelection()
        {
            // Only Shoot hexes are cleared, which leaves other highlight types on the grid.
            IslandManager.Instance.HexGridController.ClearSelectionHexGrid(HexType.Shoot);
        }
        public override GameObject ShowDebris()
        {
            int index = 0;
            // Levels 1 to 5 use debris variant 0, and levels 6 and above use variant 1.
            if (CurLevel > 5)
                index = 1;
            // The debris is placed at the tower's x and z, at a height of 0.02.
            return Instantiate(PrefabsLibrary.Instance.GetTowerDebris(1, index, CurBuildingType),
                    new Vector3(transform.position.x, 0.02f, transform.position.z), Quaternion.identity);
        }
        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            var info = base.ShowUpgradeInfo(sender);
            // The arrays run parallel to the parameter types (HP, attack, range) for the current,
            // next and maximum levels. This reads NextUpgrade, which is null at the top level, so
            // it expects a level above the current one.
            info.ShowBuildingUpgrade(this, new BuildingParamTypes[] { BuildingParamTypes.HP, BuildingParamTypes.Attack, BuildingParamTypes.AttackRange },
                 new int[] { CurrentUpgrade.Health, CurrentUpgrade.Damage, CurrentUpgrade.AttackRange }, new int[] { NextUpgrade.Health, NextUpgrade.Damage, NextUpgrade.AttackRange },
                 new int[] { MaxUpgrade.Health, MaxUpgrade.Damage, MaxUpgrade.AttackRange });
            return info;
        }
        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            // Uses the same parameters as the upgrade panel but compares only the current level
            // with the maximum, so it has no need for a next level.
            return new BuildingInfo.InfoParams(new BuildingParamTypes[] { BuildingParamTypes.HP, BuildingParamTypes.Attack, BuildingParamTypes.AttackRange },
                 new int[] { CurrentUpgrade.Health, CurrentUpgrade.Damage, CurrentUpgrade.AttackRange }, new int[] { MaxUpgrade.Health, MaxUpgrade.Damage, MaxUpgrade.AttackRange });
        }
        #endregion
    }
}
