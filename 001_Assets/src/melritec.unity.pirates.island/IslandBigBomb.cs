/*
 * Represents the big bomb building, whose per-level stats sit in a static table indexed by level
 * minus one. SetBigBombUpgradesData fills that table, and OnAwake then takes the current level's
 * entry and, when one exists, the next level's cost, time and port level. Repair cost and time
 * scale with missing health against the level's maximum. Upgrade and info panels show its damage
 * as the attack value.
 */
using UnityEngine;
using melritec.unity.pirates.playerData;
using Sfs2X.Entities.Data;
using melritec.unity.pirates.windows;
using System.Collections.Generic;
using melritec.unity.pirates.playerData.tables.structures;
using System;

namespace melritec.unity.pirates.island
{
    public class IslandBigBomb : IslandBuilding
    {
        /// <summary>
        /// Shared by all bombs; entry i holds level i + 1.
        /// </summary>
        static BigBombUpgradesData[] m_BigBombUpgradesData = null;

        BigBombUpgradesData m_CurrentUpgrade;

        public IslandBigBomb()
        {

        }
        
        public bool NextGradeIsAvaliable { get { return CurLevel < m_BigBombUpgradesData.Length; } }

        public BigBombUpgradesData CurrentUpgrade { get { return m_CurrentUpgrade; } }
        public BigBombUpgradesData MaxUpgrade { get { return GetBigBombUpgradeData(m_BigBombUpgradesData.Length); } }
        public BigBombUpgradesData NextUpgrade { get { if (NextGradeIsAvaliable) return GetBigBombUpgradeData(CurLevel + 1); else return null; } }

        #region BigBombBase

        #region Static

        public static void SetBigBombUpgradesData(List<ISFSObject> data)
        {

            m_BigBombUpgradesData = new BigBombUpgradesData[data.Count];
            int upgradeIndex = 0;
            foreach (SFSObject levelBG in data)
            {
                // The index expression runs first, so the first object goes to slot 0 and is built
                // with level 1 after the increment.
                m_BigBombUpgradesData[upgradeIndex++] = new BigBombUpgradesData(levelBG, upgradeIndex);
            }

        }

        public static BigBombUpgradesData GetBigBombUpgradeData(int level)
        {
            // Levels are 1-based; valid input is 1 through the table length.
            return m_BigBombUpgradesData[level - 1];
        }

        #endregion


        public override void OnAwake()
        {
            base.OnAwake();
            m_CurrentUpgrade = GetBigBombUpgradeData(CurLevel);
            m_BuildCost = CurrentUpgrade.BuildCost;
            m_BuildTime = CurrentUpgrade.BuildTime;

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
            m_CurrentUpgrade = GetBigBombUpgradeData(CurLevel);
        }

        protected override void CreateMainMenu()
        {
            if (m_menuList.Count > 0 ) return;
            base.CreateMainMenu();

            SetMainMenuPosition();
        }

        public override int GetRepairCost()
        {
            // Cost is the base times the missing share of health: base 100, health 1000 and 250
            // left give 100 × 0.75 = 75; full health gives 0.
            int cost = (int)System.Math.Round(CurrentUpgrade.RepairGoldBase * (float)(1- ((float)m_CurHealth / (float)CurrentUpgrade.Health)));

            return cost;
        }

        public override int GetRepairTime(int healthFromData = -1)
        {
            // A rate of zero or less returns 0 rather than dividing by it.
            if (CurrentUpgrade.RepairPerSeconds <= 0)
                return 0;

            // Passing -1 uses the live health; any other value is repair time from that health.
            int health = healthFromData == -1 ? m_CurHealth : healthFromData;            

            // Missing health over the rate: max 1000, health 400 and rate 20 give 600 / 20 = 30.
            return (int)Math.Round((CurrentUpgrade.Health - health) / CurrentUpgrade.RepairPerSeconds);

        }

        public override void RepairComplete(int id, int currentHealth)
        {
            base.RepairComplete(id, currentHealth);
            // After repair, health is set to the current level's maximum.
            m_CurHealth = CurrentUpgrade.Health;
        }

        public override GameObject ShowDebris()
        {
            // The debris is placed at the building's x and z with a fixed height of 0.02.
            return GameObject.Instantiate(PrefabsLibrary.Instance.GetBuidlingDebris(IslandDecoration.DecorationType.BigBombDebris, 0, CurBuildingType), new Vector3(transform.position.x, 0.02f, transform.position.z), Quaternion.identity);
        }

        protected override BuildingUpgrade ShowUpgradeInfo(object sender)
        {
            BuildingUpgrade res = base.ShowUpgradeInfo(sender);          
         
            // Reads NextUpgrade.Damage, so it needs a level above the current one, since
            // NextUpgrade is null at max level.
            res.ShowBuildingUpgrade(this, new BuildingParamTypes[] { BuildingParamTypes.Attack }, 
                new int[] { CurrentUpgrade.Damage}, 
                new int[] { NextUpgrade.Damage}, 
                new int[] { MaxUpgrade.Damage});

            return res;
        }

        protected override BuildingInfo.InfoParams GetInfoParams(BuildingInfo info)
        {
            // The current damage is passed as both value arrays.
            return new BuildingInfo.InfoParams(
                new BuildingParamTypes[] { BuildingParamTypes.Attack },
                new int[] { CurrentUpgrade.Damage },
                new int[] { CurrentUpgrade.Damage });
        }

        #endregion BigBombBase
    }


}
