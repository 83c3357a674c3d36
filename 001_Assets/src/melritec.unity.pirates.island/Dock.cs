/*
 * A dock building whose level data lives in a static array loaded from an SFS array, where level N
 * is entry N-1. OnAwake copies the current and next level's cost, time and resource values into
 * the base building fields, so SetDockUpgradesData must run before any dock wakes. The static
 * Instance lets other code drive the repair progress bar. ShowProgressBar starts the bar and plays
 * the crane animation, UpdateProgressBar advances it, and HideProgressBar destroys it and stops
 * the crane. The menu adds a repair queue button, and the upgrade and info windows show only the
 * HP parameter.
 */
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using melritec.unity.pirates.windows;

namespace melritec.unity.pirates.island
{
    using melritec.unity.pirates.island.maps;
    using playerData.tables.structures;

    public class Dock : IslandBuilding
    {
        public static Dock Instance;
        public GameObject DockCrane;
        /// <summary>
        /// This array is shared by all docks and is filled by SetDockUpgradesData.
        /// </summary>
        private static DockUpgradeData[] m_DockUpgradesData;
        private DockUpgradeData m_CurrentUpgrade;
        private bool m_HideUpgrades;

        public bool HideUpgrades
        {
            get
            {
                return m_HideUpgrades;
            }
            set
            {
                m_HideUpgrades = value;
            }
        }

        public bool NextGradeIsAvaliable
        {
            get
            {
                // With 6 entries, levels 1 to 5 have a next grade and level 6 does not.
                return CurLevel < m_DockUpgradesData.Length;
            }
        }

        public DockUpgradeData CurrentUpgrade
        {
            get
            {
                return m_CurrentUpgrade;
            }
        }

        public DockUpgradeData MaxUpgrade
        {
            get
            {
                // This is the last entry, because levels are 1-based.
                return GetDockUpgradeData(m_DockUpgradesData.Length);
            }
        }

        public DockUpgradeData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    // Level CurLevel+1 maps to array index CurLevel.
                    return GetDockUpgradeData(CurLevel + 1);
                }
                return null;
            }
        }

        public static void SetDockUpgradesData(ISFSArray data)
        {
            m_DockUpgradesData = new DockUpgradeData[data.Count];
            int index = 0;
            foreach (SFSObject obj in data)
            {
                // index++ is evaluated before the right side, so entry 0 is built with 1 and entry
                // 1 with 2, matching the 1-based level lookup.
                m_DockUpgradesData[index++] = new DockUpgradeData(obj, index);
            }
        }

        public static DockUpgradeData GetDockUpgradeData(int level)
        {
            // Level is 1-based, so level 0, or any level above the array length, is out of range.
            return m_DockUpgradesData[level - 1];
        }

        public override void OnAwake()
        {
            // This is set before base.OnAwake so that Instance already refers to this dock while
            // the base setup runs.
            Instance = this;

            base.OnAwake();

            //Update local params
            m_CurrentUpgrade = GetDockUpgradeData(CurLevel);
            m_BuildCost = m_CurrentUpgrade.BuildCost;
            m_BuildTime = m_CurrentUpgrade.BuildTime;

            //Update next upgrade params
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
            // Only the cached current level entry is re-read here.
            m_CurrentUpgrade = GetDockUpgradeData(CurLevel);
        }

        public override void OnApplyBuildingComplete()
        {
            base.OnApplyBuildingComplete();
            FinishConstructing();
        }

        protected override void CreateMainMenu()
        {
            if (m_menuList.Count > 0)
            {
                return;
            }

            base.CreateMainMenu();

            // While the dock is being built, no repair queue button is added.
            if (!m_buildingIsConstructing)
            {
                // Repair Queue button
                AddMainMenuItem(new UIButtonClick.MouseUpClickHeadler(ShowRepairQueue), IslandBuilding.MenuIconTypes.RepairQueue);
            }
            
            SetMainMenuPosition();
        }

        void ShowRepairQueue(object sender)
        {
            IslandWindowsManager.Instance.ShowRepairQueueInformationWindow();
        }

        public void ShowProgressBar(int timePassed, int totalTime)
        {
            if (m_progressBar == null)
            {
                CreateProgressBar();
            }
            else
            {
                // An existing bar is reused, and its start position is reset before the new timing
                // is applied.
                m_progressBar.ResetStartPosition(0.0f);
            }

            m_progressBar.Reparing.gameObject.SetActive(true);
            m_progressBar.StartSize = 0.0f;
            // Example: timePassed 30 and totalTime 120 place the bar at 30 and start a timer with
            // 90 of 120 remaining.
            m_progressBar.SetStartPosition(timePassed);
            m_progressBar.StartTimer(totalTime - timePassed, totalTime);

            if (DockCrane != null)
            {
                DockCrane.GetComponent<Animation>().Play("crane");
            }
        }
        
        /// <summary>
        /// The argument order is total first and then elapsed, unlike ShowProgressBar, and the bar
        /// must already exist from ShowProgressBar.
        /// </summary>
        public void UpdateProgressBar(int totalTime, int curTime)
        {
            // Remaining time is totalTime minus curTime, so 120 and 45 give 75.
            m_progressBar.UpdateTimer(totalTime - curTime, totalTime);
        }

        public void HideProgressBar()
        {
            if (m_progressBar != null)
            {
                Destroy(m_progressBar.gameObject);
            }

            if (DockCrane != null)
            {
                DockCrane.GetComponent<Animation>().Stop("crane");
            }
        }

        public override GameObject ShowDebris()
        {
            int lvl = 0;
            // Maps the dock level to one of three debris variants: levels 1-2 give 0, 3-4 give 1,
            // 5-6 give 2, and any other level falls to 0 through default.
            switch (m_CurLevel)
            {
                default:
                case 1:
                case 2:
                    lvl = 0;
                    break;
                case 3:
                case 4:
                    lvl = 1;
                    break;
                case 5:
                case 6:
                    lvl = 2;
                    break;
            }

            // The debris is placed at the dock's x and z, just above the ground at y 0.02.
            GameObject go = Instantiate(PrefabsLibrary.Instance.GetBuidlingDebris(5, lvl, CurBuildingType), new Vector3(transform.position.x, 0.02f, transform.position.z), Quaternion.identity);
            return go;
        }

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            BuildingUpgrade up = base.ShowUpgradeInfo(sender);
            // The upgrade window compares only HP across the current, next and max levels.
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
            // The info view passes the current health in both value slots.
            return new BuildingInfo.InfoParams(new BuildingParamTypes[] { BuildingParamTypes.HP },
                new int[] { CurrentUpgrade.Health },
                new int[] { CurrentUpgrade.Health });
        }
    }
}
