/*
 * Manages a cannon tower: it fills a shared per-level stat table from server data, keeping only
 * rows whose tower type is CannonTower. The table must be filled before OnAwake, which reads the
 * current and next levels to set build and upgrade costs and times. Selecting the tower or moving
 * it during placement shows its attack range as Shoot hex cells around its cell. The upgrade and
 * info panels show HP, damage and attack range from the current, next and max levels.
 */
using System.Collections.Generic;
using System;
using Sfs2X.Entities.Data;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    using playerData.networkPacks.data;
    using playerData.tables.structures;

    public class CannonTower : IslandBuilding
    {
        /// <summary>
        /// Shared by every cannon tower; entry k holds the data for level k+1.
        /// </summary>
        private static List<CannonTowerUpgradesData> m_CannonTowerUpgradesData;
        private CannonTowerUpgradesData m_CurrentUpgrade;

        public Battle.BattleObjects.Ships.ShootShip.ShootingPos[] ShootPositions;
        public float ShootAdditionalHeight = 0f;
        public GameObject TowerObj;
        public GameObject CannonBall;

        public bool NextGradeIsAvaliable
        {
            get
            {
                // With 4 cannon tower rows, a level-4 tower has no next grade.
                return CurLevel < m_CannonTowerUpgradesData.Count;
            }
        }

        public CannonTowerUpgradesData CurrentUpgrade
        {
            get
            {
                return m_CurrentUpgrade;
            }
        }

        public CannonTowerUpgradesData MaxUpgrade
        {
            get
            {
                return GetCannonTowerUpgradeData(m_CannonTowerUpgradesData.Count);
            }
        }

        public CannonTowerUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetCannonTowerUpgradeData(CurLevel + 1);
                }
                return null;
            }
        }

        public static void SetCannonTowerUpgradesData(ISFSArray data)
        {
            int index = 0;
            m_CannonTowerUpgradesData = new List<CannonTowerUpgradesData>();
            foreach (SFSObject obj in data)
            {
                // Enum.Parse throws if towerType is not an exact StructureTypes member name, which
                // aborts loading the table.
                StructureTypes type = (StructureTypes)Enum.Parse(typeof(StructureTypes), obj.GetUtfString("towerType"));
                if (type == StructureTypes.CannonTower)
                {
                    // Levels count only matching rows: types CannonTower, other, CannonTower give
                    // levels 1 and 2.
                    m_CannonTowerUpgradesData.Add(new CannonTowerUpgradesData(obj, index + 1));
                    index++;
                }
            }
        }

        public static CannonTowerUpgradesData GetCannonTowerUpgradeData(int level)
        {
            // Throws for a level outside 1..table count, for example before the table is loaded.
            return m_CannonTowerUpgradesData[level - 1];
        }

        public override void OnAwake()
        {
            base.OnAwake();

            //Update local params
            m_CurrentUpgrade = GetCannonTowerUpgradeData(CurLevel);
            // Reads the table, so it throws if SetCannonTowerUpgradesData has not run or CurLevel
            // is outside 1..table count.
            m_BuildCost = m_CurrentUpgrade.BuildCost;
            m_BuildTime = m_CurrentUpgrade.BuildTime;

            //Update next upgrade params
            if (NextUpgrade != null)
            {
                m_UpgradeCost = NextUpgrade.BuildCost;
                m_UpgradeTime = NextUpgrade.BuildTime;
                m_PortLvl = NextUpgrade.PortLvl;
            }
            // Set on every wake, so it turns false when the tower is at max level.
            NextGrade = NextGradeIsAvaliable;
            m_ResourceType = m_CurrentUpgrade.BuildResourceType;
        }

        public override void OnAwakeOnShowIsland()
        {
            base.OnAwakeOnShowIsland();
            m_CurrentUpgrade = GetCannonTowerUpgradeData(CurLevel);
        }

        protected override void CreateMainMenu()
        {
            // Returns early when the menu was already built, so items are not added twice.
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

            // Clears any previous highlight before drawing this tower's range.
            IslandManager.Instance.HexGridController.ClearSelectionHexGrid();
            // Highlights every cell within AttackRange of the tower's map cell.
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
            // Works from the cell under the tower's transform instead of MapPosition, after
            // clearing old Shoot cells, so the range follows the tower while it is being moved.
            IslandManager.Instance.HexGridController.ShowSelectionHexGridAttackRange(HexType.Shoot, MapManager.Instance.GetCellNeighborsIndexes(MapManager.Instance.GetCellIndexByPosition(transform.position), CurrentUpgrade.AttackRange));
        }

        protected override void ClearRadiusSelection()
        {
            IslandManager.Instance.HexGridController.ClearSelectionHexGrid(HexType.Shoot);
        }

        public override GameObject ShowDebris()
        {
            int lvl = 0;
            // Levels 1 and 2 use debris variant 0, and level 3 and above use variant 1.
            if (CurLevel > 2)
            {
                lvl = 1;
            }
            GameObject go = Instantiate(PrefabsLibrary.Instance.GetTowerDebris(0, lvl, CurBuildingType), new Vector3(transform.position.x, 0.02f, transform.position.z), Quaternion.identity);
            return go;
        }

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            BuildingUpgrade up = base.ShowUpgradeInfo(sender);
            // The three arrays are parallel to the stat types: HP, damage, attack range.
            up.ShowBuildingUpgrade(this,
                new BuildingParamTypes[] { BuildingParamTypes.HP, BuildingParamTypes.Attack, BuildingParamTypes.AttackRange },
                new int[] { CurrentUpgrade.Health, CurrentUpgrade.Damage, CurrentUpgrade.AttackRange },
                new int[] { NextUpgrade.Health, NextUpgrade.Damage, NextUpgrade.AttackRange },
                new int[] { MaxUpgrade.Health, MaxUpgrade.Damage, MaxUpgrade.AttackRange }
                );
            return up;
        }

        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            // Always shows the level's full health, not current health, next to the max-level
            // values.
            return new BuildingInfo.InfoParams(new BuildingParamTypes[] { BuildingParamTypes.HP, BuildingParamTypes.Attack, BuildingParamTypes.AttackRange },
                new int[] { CurrentUpgrade.Health, CurrentUpgrade.Damage, CurrentUpgrade.AttackRange },
                new int[] { MaxUpgrade.Health, MaxUpgrade.Damage, MaxUpgrade.AttackRange });
        }
    }
}
