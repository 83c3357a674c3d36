/*
 * Runs the pirate stash building, whose levels differ in how much gold and rum it can hold. Its
 * level data comes from a static table filled by SetPirateStashUpgradesData, and on awake it
 * copies the current and next level's cost, time and port level into the base fields. Construction
 * and moving are handed to the shared Builder. Its upgrade and info panels show gold and rum
 * capacity for the current, next and maximum levels. The table must be set before any stash
 * awakes, since every level lookup indexes it.
 */
using melritec.unity.pirates.playerData.tables.structures;
using Sfs2X.Entities.Data;

namespace melritec.unity.pirates.island
{
    public class PirateStash : IslandBuilding
    {
        /// <summary>
        /// Shared by every stash; element i holds level i + 1.
        /// </summary>
        static playerData.tables.structures.PirateStashUpgradesData[] m_PirateStasUpgradesData;
        playerData.tables.structures.PirateStashUpgradesData m_CurrentUpgrade;

        public bool NextGradeIsAvaliable
        {
            get
            {
                // With 6 entries, level 5 gives true and level 6 gives false, so NextUpgrade
                // becomes null.
                return CurLevel < m_PirateStasUpgradesData.Length;
            }
        }
        public playerData.tables.structures.PirateStashUpgradesData CurrentUpgrade
        {
            get { return m_CurrentUpgrade; }
        }
        public playerData.tables.structures.PirateStashUpgradesData MaxUpgrade
        {
            get
            {
                return GetPirateStashUpgradeData(m_PirateStasUpgradesData.Length);
            }
        }

        public playerData.tables.structures.PirateStashUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetPirateStashUpgradeData(CurLevel + 1);
                }
                return null;
            }
        }

        public static void SetPirateStashUpgradesData(ISFSArray data)
        {
            m_PirateStasUpgradesData = new playerData.tables.structures.PirateStashUpgradesData[data.Count];
            int index = 0;
            foreach (SFSObject param in data)
            {
                // The slot is evaluated before the constructor arguments, so the first row is
                // stored at element 0 with level 1, the second at element 1 with level 2.
                m_PirateStasUpgradesData[index++] = new playerData.tables.structures.PirateStashUpgradesData(param, index);
            }
        }

        public static playerData.tables.structures.PirateStashUpgradesData GetPirateStashUpgradeData(int level)
        {
            // Levels start at 1; a level of 0 or above the table length throws
            // IndexOutOfRangeException.
            return m_PirateStasUpgradesData[level - 1];
        }
        #region Overrides
        public override void OnAwake()
        {
            base.OnAwake();
            m_CurrentUpgrade = GetPirateStashUpgradeData(CurLevel);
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
            // Only the current-level data is refreshed; the costs and times copied in OnAwake stay
            // as they were.
            m_CurrentUpgrade = GetPirateStashUpgradeData(CurLevel);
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

        public override void OnApplyBuildingComplete()
        {
            base.OnApplyBuildingComplete();
            // After the base completion handling, the Builder is told this job is finished.
            FinishConstructing();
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
            // Moving pauses the builder's work on this stash; FinishMoving resumes it with false.
            Builder.Instance.BuilderStatePauseBuilding(this, true);
        }
        protected override void FinishMoving()
        {
            Builder.Instance.BuilderStatePauseBuilding(this, false);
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
            // Gold and rum capacities are passed as parallel arrays for the current, next and
            // maximum levels. NextUpgrade is null at the top level, so this expects a level above
            // the current one.
            info.ShowBuildingUpgrade(this, new BuildingParamTypes[] { BuildingParamTypes.PirateStashGoldCapacity, BuildingParamTypes.PirateStashRumCapacity },
                 new int[] { CurrentUpgrade.GoldCapacity, CurrentUpgrade.RumCapacity }, new int[] { NextUpgrade.GoldCapacity, NextUpgrade.RumCapacity },
                 new int[] { MaxUpgrade.GoldCapacity, MaxUpgrade.RumCapacity });
            return info;
        }
        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            // Compares only the current level with the maximum, so it needs no next level.
            return new BuildingInfo.InfoParams(new BuildingParamTypes[] { BuildingParamTypes.PirateStashGoldCapacity, BuildingParamTypes.PirateStashRumCapacity },
                 new int[] { CurrentUpgrade.GoldCapacity, CurrentUpgrade.RumCapacity }, new int[] { MaxUpgrade.GoldCapacity, MaxUpgrade.RumCapacity });
        }
        #endregion
    }
}
