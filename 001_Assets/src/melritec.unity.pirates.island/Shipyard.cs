/*
 * Runs the island's shipyard building. Static tables of shipyard levels and per-level ship
 * allowances are filled from SFS arrays. The instance reads those tables by its current level to
 * set build and upgrade costs and the HP shown in info panels. Lookups are 1-based into the level
 * array, so SetShipyardUpgradesData must run before any instance awakes. The instance also drives
 * a progress timer and crane animation for ship construction, upgrading and repair, tears them
 * down when the timer ends, and offers menu entries that open the ship shop, management or repair
 * windows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using melritec.unity.pirates;
using melritec.unity.pirates.Battle.BattleObjects.Ships;
using melritec.unity.pirates.timer;
using melritec.unity.pirates.ui.island.shipUpgrade;
using melritec.unity.pirates.windows;
using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class Shipyard : IslandBuilding
    {
        /// <summary>
        /// Points at the last shipyard to run OnAwake, where it is assigned before the base class's
        /// own awake logic.
        /// </summary>
        public static Shipyard Instance;
        public GameObject ShipyardCrane;

        /// <summary>
        /// Holds one row per shipyard level at slot level minus one. It is shared by all instances
        /// and replaced wholesale by SetShipyardUpgradesData.
        /// </summary>
        private static playerData.tables.structures.ShipyardUpgradesData[] m_ShipyardUpgradesData;
        /// <summary>
        /// Maps a shipyard level to the ship types and counts allowed at that level.
        /// </summary>
        private static Dictionary<int, List<ShipyardShipsUpgradeData>> m_ShipyardShipsUpgradesData;
        private playerData.tables.structures.ShipyardUpgradesData m_CurrentUpgrade;
        
        private bool m_HideUpgrades;

        /// <summary>
        /// Set to true by the repair menu entry; nothing in this class sets it back to false.
        /// </summary>
        public bool HideUpgrades
        {
            get { return m_HideUpgrades; }
            set { m_HideUpgrades = value; }
        }

        public bool NextGradeIsAvaliable
        {
            // True while a higher level exists: with 5 rows, levels 1 to 4 have a next grade and
            // level 5 does not.
            get { return CurLevel < m_ShipyardUpgradesData.Length; }
        }
        
        public playerData.tables.structures.ShipyardUpgradesData CurrentUpgrade
        {
            get { return m_CurrentUpgrade; }
        }

        public playerData.tables.structures.ShipyardUpgradesData MaxUpgrade
        {
            // Treating Length as a 1-based level selects the last row, the highest grade.
            get { return GetShipyardUpgradeData(m_ShipyardUpgradesData.Length); }
        }

        public playerData.tables.structures.ShipyardUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetShipyardUpgradeData(CurLevel + 1);
                }

                // Null at the highest level, so callers must check before reading fields.
                return null;
            }
        }

        public static void SetShipyardUpgradesData(ISFSArray data)
        {
            m_ShipyardUpgradesData = new playerData.tables.structures.ShipyardUpgradesData[data.Count];
            int index = 0;
            foreach (SFSObject structure in data)
            {
                // index++ supplies the array slot before the constructor arguments are evaluated,
                // so the first structure lands in slot 0 but is built with index 1. This matches
                // GetShipyardUpgradeData's level minus one lookup.
                m_ShipyardUpgradesData[index++] = new playerData.tables.structures.ShipyardUpgradesData(structure, index);
            }
        }
        
        public static void SetShipyardShipsUpgradesData(ISFSArray data)
        {
            // Rebuilt from scratch on each call, discarding earlier entries; rows sharing a level
            // are grouped into one list in input order.
            m_ShipyardShipsUpgradesData = new Dictionary<int, List<ShipyardShipsUpgradeData>>();
            foreach (SFSObject structure in data)
            {
                int shipyardLvl = structure.GetInt("shipyardLevel");
                var enumString = structure.GetUtfString("shipType");
                var count = structure.GetInt("count");
                // Enum.Parse throws if the text is not a ShipTypes member name.
                ShipTypes shipType = (ShipTypes)Enum.Parse(typeof(ShipTypes), enumString);
                List<ShipyardShipsUpgradeData> shipsList = null;
                if (m_ShipyardShipsUpgradesData.ContainsKey(shipyardLvl))
                {
                    shipsList = m_ShipyardShipsUpgradesData[shipyardLvl];
                }
                else
                {
                    shipsList = new List<ShipyardShipsUpgradeData>();
                    m_ShipyardShipsUpgradesData.Add(shipyardLvl, shipsList);
                }
                shipsList.Add(new ShipyardShipsUpgradeData(shipyardLvl,shipType,count));
            }
        }

        public static playerData.tables.structures.ShipyardUpgradesData GetShipyardUpgradeData(int level)
        {
            // Levels start at 1; level 0 or a level above the row count throws
            // IndexOutOfRangeException.
            return m_ShipyardUpgradesData[level - 1];
        }

        public static List<ShipyardShipsUpgradeData> GetShipyardShips(int level)
        {
            // Returns the stored list itself, not a copy; a level with no rows throws
            // KeyNotFoundException.
            return m_ShipyardShipsUpgradesData[level];
        }

        public static int GetShipyardShipsAvailableCount(int shipyardLevel,ShipTypes shipType)
        {
            // An unknown level throws here, while a known level without the requested type falls
            // through to return 0. Only the first row matching the type is used.
            List<ShipyardShipsUpgradeData> currentYardShipsList = m_ShipyardShipsUpgradesData[shipyardLevel];
            foreach (ShipyardShipsUpgradeData item in currentYardShipsList)
            {
                if (item.ShipType == shipType)
                {
                    return item.Count;
                }
            }
            return 0;
        }
        
        public static bool IsHealShip(ShipTypes sType)
        {
            // Support and Phoenix are the two types counted as healing ships.
            return (sType == ShipTypes.Support || sType == ShipTypes.Phoenix);
        }

        public override void OnAwake()
        {
            Instance = this;
            base.OnAwake();
            // Requires CurLevel to be a valid 1-based level, because the current row feeds the
            // build cost, build time and resource type.
            m_CurrentUpgrade = GetShipyardUpgradeData(CurLevel);
            m_BuildCost = m_CurrentUpgrade.BuildCost;
            m_BuildTime = m_CurrentUpgrade.BuildTime;
            // At the highest level there is no next row, so the upgrade cost, time, port level and
            // next-grade flag keep whatever values they already had.
            if (NextUpgrade != null)
            {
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
            // Re-reads the row for CurLevel each time the island is shown, so CurrentUpgrade
            // follows the level at that moment.
            m_CurrentUpgrade = GetShipyardUpgradeData(CurLevel);
        }

        public override void OnApplyBuildingComplete()
        {
            base.OnApplyBuildingComplete();
            FinishConstructing();
        }

        protected override void StartConstructing()
        {
            // If no Builder exists yet, construction is deferred to a coroutine instead of being
            // dropped.
            if (Builder.Instance != null)
            {
                Builder.Instance.BuilderStateSendToBuild(this);
            }
            else
            {
                StartCoroutine(StartWaitForBuilders());
            }
        }

        protected override void FinishConstructing()
        {
            // Needs Builder.Instance to exist when construction finishes.
            Builder.Instance.BuilderStateFinishBuilding(this);
        }

        /// <summary>
        /// Polls once per frame until Builder.Instance appears, then retries StartConstructing,
        /// which now takes its first branch.
        /// </summary>
        private IEnumerator StartWaitForBuilders()
        {
            while (Builder.Instance == null)
            {
                yield return null;
            }

            StartConstructing();
        }

        public void StartTimerShipConstruction(int leftTime, int totalTime, int startPositionInTime)
        {
            // Does nothing while the building itself is under construction, so a ship timer never
            // starts during the shipyard's own build.
            if (BuildingIsConstructing)
            {
                return;
            }
            // The timer's start position is the time already elapsed: 30 seconds left of 100 gives
            // 70.
            ShowTimer(leftTime,totalTime,totalTime - leftTime);
            m_progressBar.Constructing.gameObject.SetActive(true);
        }
        
        public void StartTimerShipUpgrading(int leftTime, int totalTime, int startPositionInTime)
        {
            if (BuildingIsConstructing)
            {
                return;
            }
            ShowTimer(leftTime,totalTime,totalTime - leftTime);
            m_progressBar.Upgrading.gameObject.SetActive(true);
        }

        public void StartTimerShipReparing(int leftTime, int totalTime, int startPositionInTime)
        {
            if (BuildingIsConstructing)
            {
                return;
            }
            ShowTimer(leftTime,totalTime,totalTime - leftTime);
            m_progressBar.Reparing.gameObject.SetActive(true);
        }

        private void ShowTimer(int leftTime, int totalTime, int startPositionInTime)
        {
            if (ShipyardCrane != null)
            {
                // The crane animation keeps running until OnUpgradeRepairEnd stops it.
                ShipyardCrane.GetComponent<Animation>().Play("CraneTurn");
            }
            StartTimer(leftTime,totalTime,startPositionInTime, OnUpgradeRepairEnd, false);
        }

        /// <summary>
        /// Runs when the timer completes, or through EndTimer with a null sender; the sender is
        /// never read.
        /// </summary>
        private void OnUpgradeRepairEnd(Timer sender)
        {
            // The progress bar is kept while the building is constructing, because it then shows
            // the construction itself.
            if (m_progressBar != null && !BuildingIsConstructing)
            {
                ResetTimer();
                Destroy(m_progressBar.gameObject);
            }

            if (ShipyardCrane != null)
            {
                ShipyardCrane.GetComponent<Animation>().Stop("CraneTurn");
            }
                
            // Fireworks play only when the ship upgrade window is not open.
            if (UIShipUpgrade.Instance == null)
            {
                ShowFireWork();
            }

            if (Selected)
            {
                UnselectBuilding();
            }
        }
        
        public void EndTimer()
        {
            OnUpgradeRepairEnd(null);
        }

        /// <summary>
        /// Removes only the progress bar; the timer, crane animation and selection are left as they
        /// are.
        /// </summary>
        public void EndTShipTimer()
        {
            Destroy(m_progressBar.gameObject);
        }
        
        protected override void CreateMainMenu()
        {
            // The menu is built once; later calls return while items already exist.
            if (m_menuList.Count > 0)
            {
                return;
            }

            base.CreateMainMenu();
            // During construction or upgrading, the only entry offered is the repair screen.
            if (BuildingIsConstructing || m_buildingIsUpgrading)
            {
                AddMainMenuItem(ShowRepairShipScreen, MenuIconTypes.RepairShip);
                SetMainMenuPosition();
                return;
            }

            AddMainMenuItem(ShowBuyShipScreen, MenuIconTypes.ShipShopButton);
            AddMainMenuItem(ShowMangeShipScreen, MenuIconTypes.ManageShipsButton);
            SetMainMenuPosition();
        }

        private void ShowRepairShipScreen(object sender)
        {
            // The flag is set before the window opens, so it is already true when the window is
            // shown.
            HideUpgrades = true;
            IslandWindowsManager.Instance.ShowShipUpgradeWindow();
            UnselectBuilding();
        }

        private void ShowBuyShipScreen(object sender)
        {
            IslandWindowsManager.Instance.ShowShipShopWindow();
            UnselectBuilding();
        }
        
        private void ShowMangeShipScreen(object sender)
        {
            // With no ships, a message is shown instead and the building stays selected.
            if (GameSettings.Instance.Player.PlayerUnits.Count > 0)
            {
                IslandWindowsManager.Instance.ShowShipUpgradeWindow();
                UnselectBuilding();
            }
            else
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.NoShipsAvailable);
            }
        }

        /// <summary>
        /// Returns true and shows a message for the first unit found upgrading or repairing, in
        /// dictionary order. Otherwise it checks whether any ship is being built. A false result
        /// means the shipyard is free.
        /// </summary>
        public bool DisableActionWhenOcupied()
        {
            foreach (playerData.UnitData unit in GameSettings.Instance.Player.PlayerUnits.Values)
            {
                switch (unit.status)
                {
                    case playerData.UnitStatus.Upgrade:
                        IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.ShipIsUpgrading);
                        return true;
                    case playerData.UnitStatus.Repair:
                        IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.ShipInRepair);
                        return true;
                }
            }

            if (ShipBuilder.Instance.IsAnyShipBuilding)
            {
                IslandWindowsManager.Instance.ShowMessageString(StringShow.StringsType.ShipIsBuilding);
                return true;
            }
            return false;
        }

        public override GameObject ShowDebris()
        {
            int bulidingLevel = 0;
            // Level 1 uses debris variant 0, and every higher level uses variant 1.
            if (CurLevel > 1) bulidingLevel = 1;
            return Instantiate(PrefabsLibrary.Instance.GetBuidlingDebris(1, bulidingLevel, CurBuildingType),
                new Vector3(transform.position.x, 0.02f, transform.position.z),
                Quaternion.identity);
        }

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            var bu = base.ShowUpgradeInfo(sender);
            // Only HP is compared, using the current, next and highest-level health values.
            bu.ShowBuildingUpgrade(this, new[] { BuildingParamTypes.HP }, 
                new[] { CurrentUpgrade.Health },
                new[] { NextUpgrade.Health },
                new[] { MaxUpgrade.Health }); 
            return bu;
        }

        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            // The info panel receives the current health in both value arrays.
            return new BuildingInfo.InfoParams(new[] { BuildingParamTypes.HP },
                new[] { CurrentUpgrade.Health },
                new[] { CurrentUpgrade.Health });
        }
    }
}
