/*
 * Armory building whose level, costs, build time and bonus figures come from one static
 * ArmoryUpgradesData table shared by every instance. SetArmoryUpgradesData must fill the table
 * before OnAwake or OnAwakeOnShowIsland run, since both look up the entry for CurLevel. Levels are
 * 1-based: level n reads table index n-1, and the last entry is the maximum level.
 */
using melritec.unity.pirates.playerData.tables.structures;
using UnityEngine;

namespace melritec.unity.pirates.island{
    public class Armory : GuildBonusStructures{

        public static Armory Instance;

        private static ArmoryUpgradesData[] m_ArmoryUpgradesData;

        private ArmoryUpgradesData m_CurrentUpgrade;

        public int UpgradesLength{
            get { return m_ArmoryUpgradesData.Length; }
        }

        /// <summary>
        /// With 5 entries, levels 1-4 have a next grade and level 5 does not.
        /// </summary>
        public bool NextGradeIsAvaliable{
            get { return CurLevel < m_ArmoryUpgradesData.Length; }
        }

        public ArmoryUpgradesData CurrentUpgrade{
            get { return m_CurrentUpgrade; }
        }

        public ArmoryUpgradesData MaxUpgrade{
            get { return GetArmoryyUpgradeData(m_ArmoryUpgradesData.Length ) ; }
        }

        /// <summary>
        /// Null at max level, so the Next* overrides below are valid only while a next grade
        /// exists.
        /// </summary>
        public ArmoryUpgradesData NextUpgrade{
            get{
                if (NextGradeIsAvaliable){
                    return GetArmoryyUpgradeData(CurLevel + 1);
                }
                return null;
            }
        }

        public static void SetArmoryUpgradesData(ArmoryUpgradesData[] data){
            m_ArmoryUpgradesData = data;
        }

        public static ArmoryUpgradesData GetArmoryyUpgradeData(int level){
            return m_ArmoryUpgradesData[level - 1];
        }

        public static int GetMaxArmoryLevel(){
            return m_ArmoryUpgradesData.Length;
        }

        public override void OnAwake() {
            Instance = this;

            base.OnAwake();

            // CurLevel is read only after base.OnAwake has run.
            m_CurrentUpgrade = GetArmoryyUpgradeData(CurLevel);
            m_BuildCost = m_CurrentUpgrade.BuildCost;

            // Upgrade cost, upgrade time and port level describe the next level; at max level
            // these fields keep whatever values they already held.
            if (NextUpgrade != null) {
                m_UpgradeCost = NextUpgrade.BuildCost;
                m_UpgradeTime = NextUpgrade.BuildTime;
                m_PortLvl = NextUpgrade.PortLvl;
                m_NextGrade = NextGradeIsAvaliable;
            }

            m_BuildTime = m_CurrentUpgrade.BuildTime;
            m_NextGrade = NextGradeIsAvaliable;
            m_ResourceType = m_CurrentUpgrade.BuildResourceType;
        }

        /// <summary>
        /// Lighter setup for showing an island: only the current table entry is refreshed, and the
        /// cost fields are not touched.
        /// </summary>
        public override void OnAwakeOnShowIsland(){

            Instance = this;

            base.OnAwakeOnShowIsland();

            m_CurrentUpgrade = GetArmoryyUpgradeData(CurLevel);
        }

        /// <summary>
        /// Uses lvl directly as the table index, unlike GetBonusID, which subtracts one, so level n
        /// is read here with lvl = n - 1.
        /// </summary>
        public override int GetGuildLvl(int lvl) {
            return m_ArmoryUpgradesData[lvl].GuildLvl;
        }

        public override int GetBonusID(int lvl = 1) {
            return m_ArmoryUpgradesData[lvl - 1].BonusID;
        }

        public override int GetCurrentBonusPercent() {
            return CurrentUpgrade.BonusPercent;
        }

        public override int GetCurrentLevelID() {
            return CurrentUpgrade.Id;
        }

        protected override int GetNextBonusPercent() {
            return NextUpgrade.BonusPercent;
        }

        protected override int GetMaxBonusPercent() {
            return MaxUpgrade.BonusPercent;
        }

        protected override int GetCurrentLevel() {
            return CurrentUpgrade.Level;
        }

        protected override int GetNextLevel() {
            return NextUpgrade.Level;
        }

        protected override int GetMaxLevel() {
            return MaxUpgrade.Level;
        }

        protected override int GetCurLevelID() {
            return CurrentUpgrade.Id;
        }

        protected override int GetNextLevelID() {
            return NextUpgrade.Id;
        }

        protected override int GetMaxLevelID() {
            // Same entry as MaxUpgrade, read directly by index Length - 1.
            return m_ArmoryUpgradesData[m_ArmoryUpgradesData.Length - 1].Id;
        }

        protected override BuildingParamTypes GetType() {
            return BuildingParamTypes.ArmoryType;
        }
    }
}
