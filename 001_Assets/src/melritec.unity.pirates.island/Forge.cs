/*
 * A forge is a guild bonus structure whose level table is a static ForgeUpgradesData array set by
 * SetForgeUpgradesData, with level N at index N-1. OnAwake and OnAwakeOnShowIsland set the static
 * Instance and cache the current level entry. OnAwake also copies cost, time and resource values
 * for the current and next level into the base building fields. The remaining overrides answer
 * GuildBonusStructures' queries about bonus percent, level and level id for the current, next and
 * maximum level, all read from that table.
 */
using melritec.unity.pirates.playerData.tables.structures;
using melritec.unity.pirates.playerData;
using melritec.unity.pirates.playerData.tables;
using melritec.unity.pirates.windows;
using melritec.unity.pirates.playerData.items;
using melritec.unity.pirates.playerData.events;
using melritec.framework;
using melritec.framework.net;
using Sfs2X.Requests;

namespace melritec.unity.pirates.island{
	public class Forge : GuildBonusStructures
	{
		public static Forge Instance;

        /// <summary>
        /// This array is shared by all forges, and SetForgeUpgradesData must run before any forge
        /// wakes.
        /// </summary>
        private static ForgeUpgradesData[] m_ForgeUpgradesData;
        private ForgeUpgradesData m_CurrentUpgrade;

        public int UpgradesLength
        {
            get
            {
                return m_ForgeUpgradesData.Length;
            }
        }

        public bool NextGradeIsAvaliable
        {
            get
            {
                return CurLevel < m_ForgeUpgradesData.Length;
            }
        }

        public ForgeUpgradesData CurrentUpgrade
        {
            get
            {
                return m_CurrentUpgrade;
            }
        }

        public ForgeUpgradesData MaxUpgrade
        {
            get
            {
                return GetForgeUpgradeData(m_ForgeUpgradesData.Length);
            }
        }

        public ForgeUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetForgeUpgradeData(CurLevel + 1);
                }
                return null;
            }
        }        

        public static void SetForgeUpgradesData(ForgeUpgradesData[] data)
        {
            // Stores the caller's array reference itself rather than a copy.
            m_ForgeUpgradesData = data;            
        }

        public static ForgeUpgradesData GetForgeUpgradeData(int level)
        {
            return m_ForgeUpgradesData[level-1];
        }

        public static int GetForgeLevel()
        {
            // Returns the number of table entries, which is the highest level.
            return m_ForgeUpgradesData.Length;
        }        

        public override void OnAwake()
        {
            Instance = this;
            base.OnAwake();

            //Update local params
            m_CurrentUpgrade = GetForgeUpgradeData(CurLevel);
            m_BuildCost = m_CurrentUpgrade.BuildCost;

            //Update next upgrade params
            if (NextUpgrade != null)
            {
                m_UpgradeCost = NextUpgrade.BuildCost;
                m_UpgradeTime = NextUpgrade.BuildTime;
                m_PortLvl = NextUpgrade.PortLvl;
                m_NextGrade = NextGradeIsAvaliable;
            }
            m_BuildTime = m_CurrentUpgrade.BuildTime;
            m_NextGrade = NextGradeIsAvaliable;
            m_ResourceType = m_CurrentUpgrade.BuildResourceType;
        }

        public override void OnAwakeOnShowIsland()
        {
            // Instance is set again so that it points at the forge on the island now being shown.
            Instance = this;
            base.OnAwakeOnShowIsland();
            m_CurrentUpgrade = GetForgeUpgradeData(CurLevel);
        }

        public override int GetGuildLvl(int lvl)
        {
            return m_ForgeUpgradesData[lvl].GuildLvl;
        }

        /// <summary>
        /// The default lvl of 1 reads the first entry.
        /// </summary>
        public override int GetBonusID(int lvl = 1)
        {
            return m_ForgeUpgradesData[lvl - 1].BonusID;
        }

        public override int GetCurrentBonusPercent()
        {
            return CurrentUpgrade.BonusPercent;
        }

        public override int GetCurrentLevelID()
        {
            return CurrentUpgrade.Id;
        }

        protected override int GetNextBonusPercent()
        {
            // NextUpgrade is null at the top level, so this getter and the other Next getters
            // apply only while NextGradeIsAvaliable.
            return NextUpgrade.BonusPercent;
        }

        protected override int GetMaxBonusPercent()
        {
            return MaxUpgrade.BonusPercent;
        }

        protected override int GetCurrentLevel()
        {
            return CurrentUpgrade.Level;
        }

        protected override int GetNextLevel()
        {
            return NextUpgrade.Level;
        }

        protected override int GetMaxLevel()
        {
            return MaxUpgrade.Level;
        }

        protected override int GetCurLevelID()
        {
            return CurrentUpgrade.Id;
        }

        protected override int GetNextLevelID()
        {
            return NextUpgrade.Id;
        }

        protected override int GetMaxLevelID()
        {
            // This reads the same entry as MaxUpgrade.
            return m_ForgeUpgradesData[m_ForgeUpgradesData.Length - 1].Id;
        }

        protected override BuildingParamTypes GetType()
        {
            // Identifies this structure to the base class as the forge type.
            return BuildingParamTypes.ForgeType;
        }
    }
}
