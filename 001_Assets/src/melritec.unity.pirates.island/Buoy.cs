/*
 * Manages a buoy built on water: it looks up its per-level stats from a shared static table and
 * links itself to nearby buoys with ropes. The table must be filled by SetBuoyUpgradesData before
 * any buoy wakes, because OnAwake and OnAwakeOnShowIsland read it by CurLevel. Placing or
 * finishing a buoy runs ShowRopes, which rebuilds this buoy's ropes and makes each old and new
 * neighbour rebuild its own through UpdateRopeState. Repair cost and time are derived from the gap
 * between current health and the level's full health.
 */
using System.Collections.Generic;
using System;
using melritec.framework;
using melritec.framework.net;
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.tables;
using melritec.unity.pirates.playerData.tables.structures;

namespace melritec.unity.pirates.island
{
    public class Buoy : IslandBuilding
    {
        /// <summary>
        /// Shared by every buoy; entry k holds the data for level k+1.
        /// </summary>
        private static BuoyUpgradesData[] m_BuoyUpgradesData;
        private BuoyUpgradesData m_CurrentUpgrade;

        public List<GameObject> RopeList = new List<GameObject>();
        /// <summary>
        /// Buoys this one currently has ropes to, so they can be told to recompute when this buoy
        /// moves.
        /// </summary>
        List<Buoy> BuoyNeighborsList = new List<Buoy>();
        public bool NextGradeIsAvaliable
        {
            get
            {
                // Levels start at 1, so with 5 table entries a level-5 buoy has no next grade.
                return CurLevel < m_BuoyUpgradesData.Length;
            }
        }

        public BuoyUpgradesData CurrentUpgrade
        {
            get
            {
                return m_CurrentUpgrade;
            }
        }

        public BuoyUpgradesData MaxUpgrade
        {
            get
            {
                // The last table entry, since level N maps to index N-1.
                return GetBuoyUpgradeData(m_BuoyUpgradesData.Length);
            }
        }

        public BuoyUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetBuoyUpgradeData(CurLevel + 1);
                }
                return null;
            }
        }

        public static bool CanBuildBuoy = true;

        public static void SetBuoyUpgradesData(ISFSArray data)
        {
            m_BuoyUpgradesData = new BuoyUpgradesData[data.Count];
            int index = 0;
            foreach (SFSObject obj in data)
            {
                // The array index is evaluated before the constructor argument, so with index 0
                // the row goes to slot 0 and is built with level 1.
                m_BuoyUpgradesData[index++] = new BuoyUpgradesData(obj, index);
            }
        }

        public static BuoyUpgradesData GetBuoyUpgradeData(int level)
        {
            return m_BuoyUpgradesData[level - 1];
        }

        public override void OnAwake()
        {
            base.OnAwake();

            //Update local params
            m_CurrentUpgrade = GetBuoyUpgradeData(CurLevel);
            // Reads the table, so it throws if SetBuoyUpgradesData has not run or CurLevel is
            // outside 1..table length.
            BuildCost = CurrentUpgrade.BuildCost;
            BuildTime = CurrentUpgrade.BuildTime;

            //Update next upgrade params
            if (NextUpgrade != null)
            {
                // Upgrade fields are only set when a next level exists and keep their earlier
                // values at max level.
                m_UpgradeCost = NextUpgrade.BuildCost;
                m_UpgradeTime = NextUpgrade.BuildTime;
                m_PortLvl = NextUpgrade.PortLvl;
                m_NextGrade = NextGradeIsAvaliable;
            }

            m_ResourceType = m_CurrentUpgrade.BuildResourceType;
        }

        public override void OnAwakeOnShowIsland()
        {
            base.OnAwakeOnShowIsland();
            // Refreshes the cached level data only, without touching costs or upgrade fields.
            m_CurrentUpgrade = GetBuoyUpgradeData(CurLevel);
        }

        public override void OnApplyBuildingComplete()
        {
            base.OnApplyBuildingComplete();

            ShowRopes(MapPosition);
        }

        protected override void PlaceBuildingOnPosition(Point p)
        {            
            base.PlaceBuildingOnPosition(p);
            ShowRopes(p);
        }

        void ShowRopes(Point p)
        {
            //Ropes
            foreach (GameObject rope in RopeList)
            {
                // Hides every rope first so only ropes to current neighbours end up visible.
                rope.gameObject.SetActive(false);
            }

            // Update current Buoys
            foreach (Buoy buoy in BuoyNeighborsList)
            {
                // Old neighbours recompute before the list is cleared, so they can drop or redraw
                // their rope to this buoy.
                buoy.UpdateRopeState();
            }

            BuoyNeighborsList.Clear();

            // Neighbour i uses RopeList[i], so RopeList needs at least as many ropes as cells
            // returned here.
            Vector3[] neighbors = MapManager.Instance.GetCellNeighbors(p, 1);

            foreach (IslandBuilding building in IslandManager.Instance.BuildingsInScene.Values)
            {                
                if (building.BuildingOnWater)
                {
                    Buoy buoy = building as Buoy;
                    if (buoy != null && buoy != this)
                    {
                        for (int i = 0; i < neighbors.Length; i++)
                        {
                            // Unity's Vector3 equality is approximate, so a buoy counts as a
                            // neighbour if it sits on the cell position within a small tolerance.
                            if (buoy.transform.position == neighbors[i])
                            {
                                BuoyNeighborsList.Add(buoy);

                                float angle;
                                // Vector3.Angle gives an unsigned 0 to 180 degrees; multiplying by
                                // the sign of the direction's x turns it into a left or right yaw.
                                angle = Vector3.Angle(buoy.transform.position - transform.position, buoy.transform.forward) * Mathf.Sign((buoy.transform.position - transform.position).normalized.x);
                                RopeList[i].transform.localRotation = Quaternion.Euler(0, angle, 0);
                                RopeList[i].gameObject.SetActive(true);
                                // The new neighbour also redraws its ropes so the link shows from
                                // both sides.
                                buoy.UpdateRopeState();
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Same rope rebuild as ShowRopes but from MapPosition and without notifying neighbours,
        /// which keeps buoys from calling each other back and forth.
        /// </summary>
        public void UpdateRopeState() {

            foreach (GameObject rope in RopeList)
            {
                rope.gameObject.SetActive(false);
            }

            BuoyNeighborsList.Clear();

            Vector3[] neighbors = MapManager.Instance.GetCellNeighbors(MapPosition, 1);

            foreach (IslandBuilding building in IslandManager.Instance.BuildingsInScene.Values)
            {
                if (building.BuildingOnWater)
                {
                    Buoy buoy = building as Buoy;
                    if (buoy != null && buoy != this)
                    {
                        for (int i = 0; i < neighbors.Length; i++)
                        {
                            if (buoy.transform.position == neighbors[i])
                            {
                                BuoyNeighborsList.Add(buoy);

                                float angle;
                                angle = Vector3.Angle(buoy.transform.position - transform.position, buoy.transform.forward) * Mathf.Sign((buoy.transform.position - transform.position).normalized.x);
                                RopeList[i].transform.localRotation = Quaternion.Euler(0, angle, 0);
                                RopeList[i].gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds ropes against a supplied buoy list instead of the island's scene buildings,
        /// with no on-water check.
        /// </summary>
        public void UpdateRopeStateInGame(List<Buoy> buoyList)
        {
            foreach (GameObject rope in RopeList)
            {
                rope.gameObject.SetActive(false);
            }
            BuoyNeighborsList.Clear();

            Vector3[] neighbors = MapManager.Instance.GetCellNeighbors(MapPosition, 1);

            foreach (Buoy buoy in buoyList)
            {                
                if (buoy != this)
                {
                    for (int i = 0; i < neighbors.Length; i++)
                    {
                        if (buoy.transform.position == neighbors[i])
                        {
                            BuoyNeighborsList.Add(buoy);

                            float angle = Vector3.Angle(buoy.transform.position - transform.position, buoy.transform.forward) * Mathf.Sign((buoy.transform.position - transform.position).normalized.x);
                            RopeList[i].transform.localRotation = Quaternion.Euler(0, angle, 0);
                            RopeList[i].gameObject.SetActive(true);
                        }
                    }
                }
            }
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

        public override int GetRepairCost()
        {
            // Scales the level's base repair gold by the missing health fraction: base 100 with 50
            // of 200 health gives 100 × 0.75 = 75.
            return (int)Math.Round(CurrentUpgrade.RepairGoldBase * (1 - (float)m_CurHealth / (float)CurrentUpgrade.Health));
        }

        public override int GetRepairTime(int healthFromData = -1)
        {
            if (CurrentUpgrade.RepairPerSeconds <= 0)
            {
                return 0;
            }
            // The default -1 means use the buoy's own current health.
            int helth = healthFromData == -1 ? m_CurHealth : healthFromData;

            // Missing health divided by the repair rate, e.g. 200 full, 50 left and 10 per second
            // gives 15 seconds.
            return (int)Math.Round((CurrentUpgrade.Health - helth) / CurrentUpgrade.RepairPerSeconds);
        }

        public override void RepairComplete(int id, int currentHealth)
        {
            base.RepairComplete(id, currentHealth);
            // Resets health to the current level's full value after the base handling.
            m_CurHealth = CurrentUpgrade.Health;
        }

        public override GameObject ShowDebris()
        {
            // Spawns the debris prefab at the buoy's x and z at a fixed height of 0.02.
            GameObject go = Instantiate(PrefabsLibrary.Instance.GetBuidlingDebris(4, 0, CurBuildingType), new Vector3(transform.position.x, 0.02f, transform.position.z), Quaternion.identity);
            return go;
        }

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            BuildingUpgrade up = base.ShowUpgradeInfo(sender);
            // Buoys report HP as their only upgrade stat, as current, next and max values.
            up.ShowBuildingUpgrade(this,
                new BuildingParamTypes[] { BuildingParamTypes.HP },
                new int[] { CurrentUpgrade.Health },
                new int[] { NextUpgrade.Health },
                new int[] { MaxUpgrade.Health }
                );
            return up;
        }

        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            // Shows current health while damaged, otherwise the level's full health.
            int healthToShow = m_buildingIsDamaged ? m_CurHealth : CurrentUpgrade.Health;
            return new BuildingInfo.InfoParams(new BuildingParamTypes[] { BuildingParamTypes.HP },
                new int[] { healthToShow },
                new int[] { CurrentUpgrade.Health });
        }
    }
}
