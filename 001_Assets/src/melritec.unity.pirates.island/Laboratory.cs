/*
 * Runs the island laboratory building. Its per-level stats come from a static table filled from
 * server data, and on awake it copies the current and next level's cost, time and port level into
 * the base building fields. Construction and moving are handed to the shared Builder. While
 * SkillUpgrader reports a skill upgrade in progress, a timer is shown over the building and
 * removed with a firework when it ends. SetLaboratoryhUpgradesData must run before any laboratory
 * awakes, because every level lookup indexes that table.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

namespace melritec.unity.pirates.island
{
    public class Laboratory : IslandBuilding
    {
        /// <summary>
        /// Set to the most recently awakened laboratory; with more than one, the last OnAwake wins.
        /// </summary>
        public static Laboratory Instance;
        /// <summary>
        /// Shared by all laboratories; element i holds the data for level i + 1.
        /// </summary>
        static playerData.tables.structures.LaboratoryUpgradesData[] m_LaboratoryUpgradesData;
        playerData.tables.structures.LaboratoryUpgradesData m_CurrentUpgrade;
        public bool NextGradeIsAvaliable
        {
            get
            {
                // True while a higher level exists: with 5 entries, level 4 gives true and level 5
                // gives false.
                return CurLevel < m_LaboratoryUpgradesData.Length;
            }
        }
        public playerData.tables.structures.LaboratoryUpgradesData CurrentUpgrade
        {
            get { return m_CurrentUpgrade; }
        }
        public playerData.tables.structures.LaboratoryUpgradesData MaxUpgrade
        {
            // The last table entry, since level N maps to element N - 1.
            get { return GetLaboratoryhUpgradeData(m_LaboratoryUpgradesData.Length); }
        }

        public playerData.tables.structures.LaboratoryUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetLaboratoryhUpgradeData(CurLevel + 1);
                }
                return null;
            }
        }

        public static void SetLaboratoryhUpgradesData(ISFSArray data)
        {
            m_LaboratoryUpgradesData = new playerData.tables.structures.LaboratoryUpgradesData[data.Count];
            int index = 0;
            foreach (SFSObject param in data)
            {
                // The array slot is evaluated before the constructor arguments, so index++ stores
                // into the old slot and passes the incremented value: the first row goes to
                // element 0 as level 1, the second to element 1 as level 2.
                m_LaboratoryUpgradesData[index++] = new playerData.tables.structures.LaboratoryUpgradesData(param, index);
            }
        }
        public static playerData.tables.structures.LaboratoryUpgradesData GetLaboratoryhUpgradeData(int level)
        {
            // Levels start at 1; a level of 0 or above the table length throws
            // IndexOutOfRangeException.
            return m_LaboratoryUpgradesData[level - 1];
        }
        #region Overrides
        public override void OnAwake()
        {
            // Assigned before base.OnAwake, so anything reached through the base call already sees
            // this laboratory as Instance.
            Instance = this;
            base.OnAwake();
            m_CurrentUpgrade = GetLaboratoryhUpgradeData(CurLevel);
            m_BuildCost = m_CurrentUpgrade.BuildCost;
            m_BuildTime = m_CurrentUpgrade.BuildTime;
            // At the top level there is no next entry, and the upgrade cost, time and port level
            // keep whatever values they already had.
            if (NextUpgrade != null)
            {
                m_UpgradeCost = NextUpgrade.BuildCost;
                m_UpgradeTime = NextUpgrade.BuildTime;
                m_PortLvl = NextUpgrade.PortLvl;
            }
            m_NextGrade = NextGradeIsAvaliable;
            m_ResourceType = m_CurrentUpgrade.BuildResourceType;
        }
        public override void OnAwakeOnShowIsland()
        {
            base.OnAwakeOnShowIsland();
            m_CurrentUpgrade = GetLaboratoryhUpgradeData(CurLevel);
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
            // While building or upgrading, the base menu items stay, but the lab item is not added
            // and the menu is not repositioned.
            if(BuildingIsConstructing || m_buildingIsUpgrading)
            {
                return;
            }
            AddMainMenuItem(ShowLaboratoryInfo, IslandBuilding.MenuIconTypes.LabMenu);

            SetMainMenuPosition();
        }

        public override void OnApplyBuildingComplete()
        {
            base.OnApplyBuildingComplete();
            // After the base completion handling, the Builder is told this job is finished.
            FinishConstructing();
        }
        protected override void Start()
        {
            base.Start();
        }
        protected override void StartConstructing()
        {
            Builder.Instance.BuilderStateSendToBuild(this);
        }
        protected override void FinishConstructing()
        {
            Builder.Instance.BuilderStateFinishBuilding(this);
        }
        public override void StartMoving()
        {
            // Moving pauses the builder's work on this building; FinishMoving resumes it with
            // false.
            Builder.Instance.BuilderStatePauseBuilding(this, true);
        }
        protected override void FinishMoving()
        {
            Builder.Instance.BuilderStatePauseBuilding(this, false);
        }

        #endregion

        #region SkillUpgrade
        public void CheckSkillState()
        {
            if (SkillUpgrader.Instance.SkillIsUpgrading)
            {
                int timeLeft = SkillUpgrader.Instance.SkillLeftTime;
                int totalTime = SkillUpgrader.Instance.SkillTotalTime;
                // Elapsed time, clamped at zero: a total of 600 with 150 left gives 450, and 700
                // left gives 0.
                int startPosition = Mathf.Max(totalTime - timeLeft, 0);
                ShowTimer(timeLeft, totalTime, startPosition);
                if (Selected)
                {
                    UnselectBuilding();
                }
            }
        }
        void ShowTimer(int leftTime, int totalTime, int startPositionInTime)
        {
            // OnUpgradeEnd runs when the timer finishes and tears the display down through
            // EndTimer.
            StartTimer(leftTime, totalTime, startPositionInTime, OnUpgradeEnd, false);
            m_progressBar.SkillUpgrading.gameObject.SetActive(true);
        }

        void OnUpgradeEnd(timer.Timer sender)
        {
            EndTimer();
        }
        public void EndTimer()
        {
            ShowFireWork();
            ResetTimer();
            // The progress bar may already be gone, so it is destroyed only when present.
            if (m_progressBar != null)
            {
                Destroy(m_progressBar.gameObject);
            }
            if (Selected)
            {
                UnselectBuilding();
            }
        }
        #endregion
        public void ShowLaboratoryInfo(object sender)
        {
            ui.island.IslandUIManager.Instance.ShowLaboratory();
        }
        public override void UpgradeBuilding()
        {
            base.UpgradeBuilding();
        }
        protected override void DestroyBuilding(IslandBuilding obj)
        {
            base.DestroyBuilding(obj);
        }
        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            var info = base.ShowUpgradeInfo(sender);
            // The base call creates the upgrade panel; this fills it with the laboratory's own
            // data.
            info.ShowBuildingUpgrade(this);
            return info;
        }
    }
}
