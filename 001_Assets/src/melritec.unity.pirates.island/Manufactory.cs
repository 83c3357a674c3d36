/*
 * Manufactory building that feeds guild bonus values to its GuildBonusStructures base from a
 * static upgrade table indexed by 1-based level. SetManufactoryUpgradesData hands in the table as
 * a ready array, and it must be set before OnAwake, which loads the CurLevel row and the next-row
 * upgrade fields. Each awake also stores this object in the static Instance, so Instance points at
 * the most recently awakened manufactory.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

namespace melritec.unity.pirates.island
{
    public class Manufactory : GuildBonusStructures
    {
        public static Manufactory Instance;
        /// <summary>
        /// The array reference is stored as given, and zero-based row i holds level i + 1.
        /// </summary>
        static playerData.tables.structures.ManufactoryUpgradesData[] m_ManufactoryUpgradesData;
        playerData.tables.structures.ManufactoryUpgradesData m_CurrentUpgrade;
        public int UpgradesLength
        {
            get { return m_ManufactoryUpgradesData.Length; }
        }
        public bool NextGradeIsAvaliable
        {
            get
            {
                return CurLevel < m_ManufactoryUpgradesData.Length;
            }
        }
        public playerData.tables.structures.ManufactoryUpgradesData CurrentUpgrade
        {
            get { return m_CurrentUpgrade; }
        }
        public playerData.tables.structures.ManufactoryUpgradesData MaxUpgrade
        {
            get
            {
                return GetManufactoryUpgradeData(m_ManufactoryUpgradesData.Length);
            }
        }

        public playerData.tables.structures.ManufactoryUpgradesData NextUpgrade
        {
            get
            {
                if (NextGradeIsAvaliable)
                {
                    return GetManufactoryUpgradeData(CurLevel + 1);
                }
                return null;
            }
        }

        public static void SetManufactoryUpgradesData(playerData.tables.structures.ManufactoryUpgradesData[] data)
        {
            m_ManufactoryUpgradesData = data;
        }
        public static playerData.tables.structures.ManufactoryUpgradesData GetManufactoryUpgradeData(int level)
        {
            return m_ManufactoryUpgradesData[level - 1];
        }
        public static int GetMaxManufactoryLevel()
        {
            return m_ManufactoryUpgradesData.Length;
        }
        #region Overrides
        public override void OnAwake()
        {
            // Set before base.OnAwake so that code reached from the base already finds this
            // manufactory through Instance.
            Instance = this;
            base.OnAwake();
            m_CurrentUpgrade = GetManufactoryUpgradeData(CurLevel);
            m_BuildCost = m_CurrentUpgrade.BuildCost;
            // The upgrade fields are filled only when a next row exists; at max level they are not
            // assigned here.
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
            Instance = this;
            base.OnAwakeOnShowIsland();
            m_CurrentUpgrade = GetManufactoryUpgradeData(CurLevel);
        }
        public override int GetGuildLvl(int lvl)
        {
            // Indexes the table with lvl directly, so lvl is used here as a zero-based row index.
            return m_ManufactoryUpgradesData[lvl].GuildLvl;
        }
        public override int GetBonusID(int lvl = 1)
        {
            // The default lvl of 1 reads the first row; lvl is shifted to a zero-based index, as
            // in GetManufactoryUpgradeData.
            return m_ManufactoryUpgradesData[lvl - 1].BonusID;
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
            // NextUpgrade is null once CurLevel equals the table length, so this getter and the
            // other next-row getters need a further level to exist.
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
            // Reads the last row directly, which is the same row MaxUpgrade returns.
            return m_ManufactoryUpgradesData[m_ManufactoryUpgradesData.Length - 1].Id;
        }
        protected override BuildingParamTypes GetType()
        {
            return BuildingParamTypes.ManufactoryType;
        }
        #endregion
    }
}
